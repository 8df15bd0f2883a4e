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
			throw new NotImplementedException();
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
			throw new NotImplementedException();
		}

		public IDeepLinkProvider GetDeepLingProvider()
		{
			throw new NotImplementedException();
		}

		public IAdditionalProductImageProvider GetAdditionalProductImagesProvider()
		{
			return new RealDataAdditionalProductImageProvider();
		}
	}
}
