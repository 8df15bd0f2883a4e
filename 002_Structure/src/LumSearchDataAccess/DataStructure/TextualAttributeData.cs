/*
 * Typed wrapper over an ArticleAttribute holding a string. The constructor copies the listed
 * properties and feeds the source data through Data.
 */
using System;

namespace Structure.LumSearchDataAccess.DataStructure
{
  public class TextualAttributeData : ArticleAttribute
  {
    private string _value;

    public TextualAttributeData(ArticleAttribute articleAttribute)
    {
      DataState = articleAttribute.DataState;
      Data = articleAttribute.Data;
      Type = AttributeType.String;

      Id = articleAttribute.Id;
      ReplicationId = articleAttribute.ReplicationId;
      Translations = articleAttribute.Translations;
      IsDataMined = articleAttribute.IsDataMined;
      DataMinerVersion = articleAttribute.DataMinerVersion;
    }

    public string Value
    {
      get { return _value; }
      set
      {
        var previous = _value;
        _value = value;
        // String != compares contents, so assigning an equal but separate string raises no change.
        if (previous != value)
          OnDataChanged("NumericValue");

        _data = value;
      }
    }

    public new object Data
    {
      get { return Value; }
      set
      {
        // Because null is skipped here, Value can be cleared only through its own setter.
        if (value == null)
          return;

        Value = (string)value;
        _data = value;
      }
    }
  }
}
