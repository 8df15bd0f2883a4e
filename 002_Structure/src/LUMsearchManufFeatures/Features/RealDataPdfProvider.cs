/*
 * Collects an article's PDF documents by filtering its files on node subtype 62 and wrapping each
 * in an AdditionalPDF named after its file name.
 */
using System;
using System.Collections.Generic;
using Structure.LUMsearchManufFeatures.Container;

namespace Structure.LUMsearchManufFeatures.Features
{
    [Serializable]
    public class RealDataPdfProvider : IPdfProvider
    {
        #region Public Methods

        /// <summary>
        /// Returns the files of node subtype 62 (PDF documents) with their file names.
        /// </summary>
        public List<AdditionalPDF> GetPdfs(Article articleReference)
        {
            var result = new List<AdditionalPDF>();
            // Files keep their order and are not deduplicated, so a file listed twice yields two
            // entries.
            foreach (File file in articleReference.Files)
            {
                if (file.NodeSubType == 62)
                {
                    result.Add(new AdditionalPDF { Name = file.FileName, Pdf = file });
                }
            }
            return result;
        }

        #endregion
    }
}
