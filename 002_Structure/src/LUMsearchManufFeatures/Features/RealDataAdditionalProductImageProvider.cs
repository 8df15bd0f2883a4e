/*
 * Returns the distinct files of an article whose NodeSubType is 60, in the order they appear in
 * article.Files.
 */
using System;
using System.Collections.Generic;

namespace Structure.LUMsearchManufFeatures.Features
{
    [Serializable]
    public class RealDataAdditionalProductImageProvider : IAdditionalProductImageProvider
    {
        #region Public Methods

        public List<File> GetFiles(Article articleReference)
        {
            try
            {
                var result = new List<File>();
                foreach (File file in articleReference.Files)
                {
                    // A repeated file is kept once. If the loop throws, the partial list is
                    // dropped and an empty list is returned instead.
                    if (file.NodeSubType == 60 && result.Contains(file) == false)
                    {
                        result.Add(file);
                    }
                }
                return result;
            }
            catch
            {
            }

            return new List<File>();
        }

        #endregion
    }
}
