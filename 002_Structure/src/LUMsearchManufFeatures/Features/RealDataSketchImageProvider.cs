/*
 * Lists an article's sketch files, those of node subtype 61, in the order of the article's files.
 */
using System;
using System.Collections.Generic;

namespace Structure.LUMsearchManufFeatures.Features
{
    [Serializable]
    public class RealDataSketchImageProvider : ISketchImageProvider
    {
        #region Public Methods

        /// <summary>
        /// Returns the files of node subtype 61 (sketches), each once.
        /// </summary>
        public List<File> GetFiles(Article articleReference)
        {
            var result = new List<File>();
            foreach (File file in articleReference.Files)
            {
                // List.Contains drops repeats, so a file listed twice in Files is returned once.
                if (file.NodeSubType == 61 && !result.Contains(file))
                {
                    result.Add(file);
                }
            }
            return result;
        }

        #endregion
    }
}
