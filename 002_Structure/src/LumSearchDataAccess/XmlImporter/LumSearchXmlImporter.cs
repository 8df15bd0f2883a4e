/*
 * Reads attribute groups from an XML document and saves them to the database at TargetFile. Each
 * ImportXml overload checks its files, loads the document into _document and calls
 * SaveGroups(ReadGroups()). Reading builds each AttributeGroup with its top-level attributes, each
 * attribute's details and every level's translations. The reading methods depend on _document
 * being loaded first. Saving opens the DBA connection only around the single SaveAttributeGroups
 * call.
 */
using Structure.LumSearchDataAccess.DataStructure;
using System.Collections.Generic;
using System.IO;
using System;
using System.Xml;

namespace Structure.LumSearchDataAccess.XmlImporter
{
  public class LumSearchXmlImporter
  {
    private DBA _dba;
    private XmlDocument _document; // source xml

    public string SourceFile { set; get; }
    public string TargetFile { set; get; }

    #region Public Methods 

    public void ImportXml()
    {
      // check whether source and target exist
      if (!System.IO.File.Exists(SourceFile))
        throw new FileNotFoundException("Source file not found");

      if (!System.IO.File.Exists(TargetFile))
        throw new FileNotFoundException("Target file not found");

      _dba = new DBA(TargetFile);
      _document = new XmlDocument();
      // Disabling the resolver stops the document from fetching external DTDs or entities while
      // loading.
      _document.XmlResolver = null;
      _document.Load(SourceFile);

      SaveGroups(ReadGroups());
    }

    /// <summary>
    /// Works like the file overload but takes the XML text directly, so SourceFile is neither
    /// checked nor used.
    /// </summary>
    public void ImportXml(string xmlContent)
    {
      if (!System.IO.File.Exists(TargetFile))
        throw new FileNotFoundException("Target file not found");

      _dba = new DBA(TargetFile);
      _document = new XmlDocument();
      _document.XmlResolver = null;
      _document.InnerXml = xmlContent;

      SaveGroups(ReadGroups());
    }

    #endregion

    #region Private Methods

    #region Reading
    private List<AttributeGroup> ReadGroups()
    {
      // InnerText joins all text content, so a document whose elements carry only XML attributes
      // and no text also counts as empty and yields null.
      if (string.IsNullOrEmpty(_document.InnerText))
        return null;

      var groups = new List<AttributeGroup>();

      // Matches ArticleAttributeGroup elements at any depth. A group without an Id attribute keeps
      // Id 0, and a non-numeric Id makes Convert.ToInt32 throw FormatException.
      var groupNodes = _document.GetElementsByTagName("ArticleAttributeGroup");


      foreach (XmlNode groupNode in groupNodes)
      {
        var group = new AttributeGroup();
        foreach (XmlAttribute attribute in groupNode.Attributes)
        {
          if (attribute.Name == "Id")
          {
            group.Id = Convert.ToInt32(attribute.InnerText);
          }
          if (attribute.Name == "ReplicationId")
          {
            group.ReplicationId = attribute.InnerText;
          }
        }

        foreach (XmlNode child in groupNode.ChildNodes)
        {
          if (child.Name == "InternalName")
          {
            group.GroupDisplayName = child.InnerText;
          }
        }

        group.Attributes = ReadAttributes(group.Id);
        group.Translations = ReadTranslations(groupNode);

        groups.Add(group);
      }

      return groups;
    }

    private List<ArticleAttribute> ReadAttributes(int groupId)
    {
      var attributes = new List<ArticleAttribute>();

      

      // Rescans every child of the first ArticleAttributes element for each group and keeps those
      // whose AttributeGroupId equals groupId. With groups 3 and 4, an attribute naming 4 lands
      // only in group 4, and one naming 9 lands in neither. One with no AttributeGroupId matches a
      // group whose Id is 0.
      foreach (XmlNode attributeNode in _document.GetElementsByTagName("ArticleAttributes")[0].ChildNodes)
      {
        var attribute = new ArticleAttribute();

        attribute.Type = GetAttributeType(attributeNode);

        // Stays empty when the node has no Details child.
        attribute.Details = new List<ArticleAttribute>();
        int parentId = 0;
        // XML attributes are read before the child elements, so attribute.Id is known when the
        // Details case passes it as the details' parent id.
        foreach (XmlAttribute xmlAttribute in attributeNode.Attributes)
        {
          switch (xmlAttribute.Name)
          {
            case "Id":
              attribute.Id = Convert.ToInt32(xmlAttribute.InnerText);
              break;
            case "ReplicationId":
              attribute.ReplicationId = xmlAttribute.InnerText;
              break;
          }
        }

        foreach (XmlNode node in attributeNode.ChildNodes)
        {
          switch (node.Name)
          {
            case "AttributeGroupId":
              parentId = Convert.ToInt32(node.InnerText);
              break;
            case "InternalName":
              attribute.LocalizedDisplayName = node.InnerText;
              break;
            case "Details":
              attribute.Details = ReadAttributeDetails(attribute.Id, node);
              break;
            case "DataMiningKeywords":
              attribute.DataMiningKeywords = node.InnerText;
              break;
          }
        }

        if (parentId == groupId)
        {
          // Top-level attributes get ParentId 0; only details carry their owner's Id.
          attribute.ParentId = 0;
          attribute.Translations = ReadTranslations(attributeNode);
          attributes.Add(attribute);
        }
      }   

      return attributes;
    }   

    private List<ArticleAttribute> ReadAttributeDetails(int parentId, XmlNode parentNode)
    {
      var details = new List<ArticleAttribute>();

      // Each child of Details becomes one detail attribute with this parent's Id. Its own Details
      // children are not read, so nesting stops at one level.
      foreach (XmlNode detailNode in parentNode.ChildNodes)
      {
        var detail = new ArticleAttribute();

        detail.Type = GetAttributeType(detailNode);
 

        foreach (XmlAttribute xmlAttribute in detailNode.Attributes)
        {
          switch (xmlAttribute.Name)
          {
            case "Id":
              detail.Id = Convert.ToInt32(xmlAttribute.InnerText);
              break;
            case "ReplicationId":
              detail.ReplicationId = xmlAttribute.InnerText;
              break;
          }
        }

        foreach (XmlNode node in detailNode.ChildNodes)
        {
          switch (node.Name)
          {
            case "InternalName":
              detail.LocalizedDisplayName = node.InnerText;
              break;
            case "DataMiningKeywords":
              detail.DataMiningKeywords = node.InnerText;
              break;
          }
        }

        detail.ParentId = parentId;
        detail.Translations = ReadTranslations(detailNode);
        details.Add(detail);
      }
      return details;
    }

    private List<KeyValuePair<int, string>> ReadTranslations(XmlNode parentNode)
    {
      var translations = new List<KeyValuePair<int, string>>();

      // Only direct LocalizedNames children count; each of their children becomes one pair, and
      // duplicates and order are kept.
      foreach (XmlNode localizedNode in parentNode.ChildNodes)
      {
        if (localizedNode.Name != "LocalizedNames") continue;

        foreach (XmlNode localizedName in localizedNode.ChildNodes)
        {
          var locale = string.Empty;
          var text = string.Empty;

          foreach (XmlNode item in localizedName.ChildNodes)
          {
            switch (item.Name)
            {
              case "Locale":
                locale = item.InnerText;
                break;
              case "Text":
                text = item.InnerText;
                break;
            }
          }
          // An unknown or missing Locale gives key 0, e.g. "fr" with text "Lampe" becomes (0,
          // "Lampe").
          var languageId = LangIdConverter.IsoToLangId(locale);
          translations.Add(new KeyValuePair<int, string>(languageId, text));
        }
      }

      return translations;
    }
    #endregion

    #region Saving

    private void SaveGroups(List<AttributeGroup> groups)
    {
      try
      {
        _dba.OpenDBConnection();
        _dba.LumsearchDataAccess.SaveAttributeGroups(groups);

      }
      finally
      {
        // The connection is closed even when saving throws; the exception still reaches the
        // ImportXml caller.
        _dba.CloseDBConnection();
      }
    }
    #endregion


    /// <summary>
    /// Chooses the type from the element name: TextualArticleAttribute gives String, and
    /// TaggingArticleAttribute or any unknown name gives Tagged. A NumericArticleAttribute gives
    /// Range or MultipleNumeric when a RangeBehaviour child reads exactly "Range" or
    /// "MultipleDiscrete". Otherwise it gives Numeric, e.g. for RangeBehaviour "Single" or none at
    /// all.
    /// </summary>
    private AttributeType GetAttributeType(XmlNode attributeXmlNode)
    {
      switch (attributeXmlNode.Name)
      {
        case "TextualArticleAttribute":
          return AttributeType.String;
        case "TaggingArticleAttribute":
          return AttributeType.Tagged;
        case "NumericArticleAttribute":
          {
            foreach (XmlNode child in attributeXmlNode.ChildNodes)
            {
              if (child.Name == "RangeBehaviour")
              {
                switch (child.InnerText)
                  {
                    case "Range":
                      return AttributeType.Range;
                    case "MultipleDiscrete":
                      return AttributeType.MultipleNumeric;
                  }
              }
            }
          }
          break;
        default:
          return AttributeType.Tagged;
      }
      return AttributeType.Numeric;
    }
    #endregion
  }
}
