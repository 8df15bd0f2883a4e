/*
 * Binds one article to a feature data provider factory and forwards each feature query to it. Each
 * Get method asks the factory for the matching provider and passes the stored article to that
 * provider. The factory starts as RealDataFeatureDataProviderFactory but can be replaced through
 * the public property.
 */
using System;
using System.Collections.Generic;
using Structure.LUMsearchManufFeatures.Container;
using Structure.LUMsearchManufFeatures.Features;


namespace Structure.LUMsearchManufFeatures
{
    [Serializable]
    public class LUMsearchManufFeatures : BasicObject
    {
        /// <summary>
        /// Set once in the constructor and passed unchanged to every provider call.
        /// </summary>
        private readonly Article _articleReference;

        public LUMsearchManufFeatures(Article article)
        {
            _articleReference = article;
            FeatureDataProviderFactory = new RealDataFeatureDataProviderFactory();
        }
        
        public List<AdditionalPDF> GetAllAdditionalPDFs()
        {
            return FeatureDataProviderFactory.GetAdditionalPdfProvider().GetPdfs(_articleReference);
        }
        
        public Dictionary<string, string> GetDeeplinks()
        {
            return FeatureDataProviderFactory.GetDeepLingProvider().GetTexts(_articleReference);
        }

        public List<File> GetAllAdditionalProductPictures()
        {
            return FeatureDataProviderFactory.GetAdditionalProductImagesProvider().GetFiles(_articleReference);
        }

        public List<File> GetAllSketches()
        {
            return FeatureDataProviderFactory.GetSketchImageProvider().GetFiles(_articleReference);
        }

        public List<Application> GetAllApplications()
        {
            return FeatureDataProviderFactory.GetApplicationImageProvider().GetApplications(_articleReference);
        }

        public List<File> GetAllPhotometricFiles()
        {
            return FeatureDataProviderFactory.GetPhotometricFilesProvider().GetFiles(_articleReference);
        }

        /// <summary>
        /// Read on every Get call, so a replacement takes effect on the next query. Setting it to
        /// null makes each Get method throw.
        /// </summary>
        public IFeatureDataProviderFactory FeatureDataProviderFactory { get; set; }
    }
}
