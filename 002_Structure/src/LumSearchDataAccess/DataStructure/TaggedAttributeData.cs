/*
 * Typed wrapper over an ArticleAttribute holding a bool tag. The constructor copies the listed
 * properties and feeds the source data through Data, so a null source leaves IsTagged false.
 */
using System;

namespace Structure.LumSearchDataAccess.DataStructure
{
  public class TaggedAttributeData : ArticleAttribute
  {
    private bool _isTagged;

    public TaggedAttributeData(ArticleAttribute articleAttribute)
    {
      DataState = articleAttribute.DataState;
      Data = articleAttribute.Data;
 
      Type = AttributeType.Tagged;

      Id = articleAttribute.Id;
      ReplicationId = articleAttribute.ReplicationId;
      Translations = articleAttribute.Translations;
      IsDataMined = articleAttribute.IsDataMined;
      DataMinerVersion = articleAttribute.DataMinerVersion;
    }

    public bool IsTagged
    {
      get { return _isTagged; }
      set
      {
        bool previous = _isTagged;
        _isTagged = value;

        if (previous != value)
          OnDataChanged("IsTagged");

        _data = value;
      }
    }

    public new object Data
    {
      get { return IsTagged; }
      set
      {
        if (value == null)
          return;

        // This is an unboxing cast: only a boxed bool works, and a string "true" or an int throws
        // InvalidCastException.
        IsTagged = (bool)value;
        _data = value;
      }
    }
  }
}
