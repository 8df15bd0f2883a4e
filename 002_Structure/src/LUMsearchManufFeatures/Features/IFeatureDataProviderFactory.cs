/*
 * Single access point that hands out each kind of article feature provider; callers get a provider
 * here, then query it once per Article.
 */
namespace Structure.LUMsearchManufFeatures.Features
{
    public interface IFeatureDataProviderFactory
    {
        IPdfProvider GetAdditionalPdfProvider();
        IApplicationImageProvider GetApplicationImageProvider();
        IPhotometricFilesProvider GetPhotometricFilesProvider();
        ISketchImageProvider GetSketchImageProvider();
        IDeepLinkProvider GetDeepLingProvider();
        IAdditionalProductImageProvider GetAdditionalProductImagesProvider();
    }
}
