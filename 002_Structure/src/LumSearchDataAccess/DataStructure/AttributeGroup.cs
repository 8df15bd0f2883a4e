/*
 * One attribute group as the XML importer reads it: ids, display name, top-level attributes and
 * translations keyed by language id.
 */
using System.Collections.Generic;

namespace Structure.LumSearchDataAccess.DataStructure
{
  public class AttributeGroup
  {
    public int Id { set; get; }
    public string ReplicationId { set; get; }
    public string GroupDisplayName { set; get; }
    public List<ArticleAttribute> Attributes { set; get; }
    public List<KeyValuePair<int, string>> Translations { get; set; }

  }
}
