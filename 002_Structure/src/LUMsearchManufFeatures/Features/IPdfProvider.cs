/*
 * Feature data provider that lists the AdditionalPDF entries for one article.
 */
using System.Collections.Generic;
using Structure.LUMsearchManufFeatures.Container;

namespace Structure.LUMsearchManufFeatures.Features
{
    public interface IPdfProvider : IFeatureDataProvider
    {
        List<AdditionalPDF> GetPdfs(Article articleReference);
    }
}
