/*
 * Feature data provider that returns, for one article, its Application entries from the feature
 * container namespace.
 */
using System.Collections.Generic;
using Structure.LUMsearchManufFeatures.Container;

namespace Structure.LUMsearchManufFeatures.Features
{
    public interface IApplicationImageProvider : IFeatureDataProvider
    {
        List<Application> GetApplications(Article articleReference);
    }
}
