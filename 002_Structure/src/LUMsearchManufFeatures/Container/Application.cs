using System.Collections.Generic;

namespace Structure.LUMsearchManufFeatures.Container
{
    /// <summary>
    /// An application of an article: name and description by language, and its picture.
    /// </summary>
    public class Application
    {
        public Dictionary<string, string> Name { get; set; }
        public Dictionary<string, string> Description { get; set; }
        public File Image { get; set; }
    }

    /// <summary>
    /// An additional PDF document of an article, with its file.
    /// </summary>
    public class AdditionalPDF
    {
        public string Name { get; set; }
        public File Pdf { get; set; }
    }
}
