/*
 * Supplies the providers that read an article's own data, one getter per kind of feature data.
 * Each call builds a new provider, so nothing is shared between callers or calls and the getters
 * can be called in any order.
 */
using System;

namespace Structure.LUMsearchManufFeatures.Features
{
    /// <summary>
    /// Hands out the providers that read the article's own data.
    /// </summary>
    [Serializable]
    public class RealDataFeatureDataProviderFactory : IFeatureDataProviderFactory
    {
        public IPdfProvider GetAdditionalPdfProvider()
        {
            return new RealDataPdfProvider();
        }

        public IApplicationImageProvider GetApplicationImageProvider()
        {
            return new RealDataApplicationImageProvider();
        }

        public IPhotometricFilesProvider GetPhotometricFilesProvider()
        {
            return new PhotometricFilesProvider();
        }

        public ISketchImageProvider GetSketchImageProvider()
        {
            return new RealDataSketchImageProvider();
        }

        /// <summary>
        /// Returns the deep-link provider, which keys the link texts by language.
        /// </summary>
        public IDeepLinkProvider GetDeepLingProvider()
        {
            return new RealDataDeepLinkProvider();
        }

        public IAdditionalProductImageProvider GetAdditionalProductImagesProvider()
        {
            return new RealDataAdditionalProductImageProvider();
        }
    }
}
