using System;

namespace Structure
{
    /// <summary>
    /// One searchable property of an article; several entries may share a Name and differ only by
    /// LangId.
    /// </summary>
    [Serializable]
    public class UserProperty
    {
        public string Name { get; set; }
        public short LangId { get; set; }
        /// <summary>
        /// DisplayName attribute to be able to use Filters with English names in the LumSearch
        /// </summary>
        public string DisplayName { get; set; }
        /// <summary>
        /// Usually a string, but may hold other objects such as a list of accessory combinations.
        /// </summary>
        public object Value { get; set; }

        public UserProperty(string name, short langId, string displayName, object value)
        {
            Name = name;
            LangId = langId;
            DisplayName = displayName;
            Value = value;
        }
    }
}
