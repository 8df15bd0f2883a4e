/*
 * Shape of an article attribute: identifiers, a display name, an edit state, nested detail
 * attributes, translations keyed by integer, and a value.
 */
using System.Collections.Generic;

namespace Structure.LumSearchDataAccess.DataStructure
{
    public interface IArticleAttribute
    {
        int Id { get; set; }
        string ReplicationId { get; set; }
        string LocalizedDisplayName { get; set; }        

        DataState DataState { get; set; }
        List<ArticleAttribute> Details { get; set; }
        List<KeyValuePair<int, string>> Translations { get; set; }
        /// <summary>
        /// The value is untyped, so callers must cast it.
        /// </summary>
        object Data { get; set; }

    }
}
