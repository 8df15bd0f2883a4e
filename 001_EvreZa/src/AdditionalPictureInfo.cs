/*
 * Holds a picture's name and alternative text with an integer parent id, filled by the
 * three-argument constructor or set through properties.
 */
using System;
using System.Windows;

namespace EvreZa
{
    public class AdditionalPictureInfo
    {
        public int ParentId { get; set; }
        public String AlternativeText { get; set; }
        public String Name { get; set; }

        public AdditionalPictureInfo(int parentId, String name, String alternativeText)
        {
            this.ParentId = parentId;
            this.Name = name;
            this.AlternativeText = alternativeText;
        }
        /// <summary>
        /// Leaves the strings null and ParentId zero until set.
        /// </summary>
        public AdditionalPictureInfo()
        {

        }
    }
}
