/*
 * Feature data provider that returns an article's texts as a string-to-string dictionary.
 */
using System.Collections.Generic;

namespace Structure.LUMsearchManufFeatures.Features
{
    public interface IDeepLinkProvider : IFeatureDataProvider
    {
        Dictionary<string, string> GetTexts(Article articleReference);
    }
}
