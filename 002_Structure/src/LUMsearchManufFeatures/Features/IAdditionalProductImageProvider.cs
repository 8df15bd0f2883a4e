/*
 * Feature data provider that returns the additional product image files for one article.
 */
using System.Collections.Generic;

namespace Structure.LUMsearchManufFeatures.Features
{
    public interface IAdditionalProductImageProvider : IFeatureDataProvider
    {
        List<File> GetFiles(Article articleReference);
    }
}
