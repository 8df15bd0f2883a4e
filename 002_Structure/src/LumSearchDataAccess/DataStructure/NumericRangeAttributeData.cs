/*
 * Typed wrapper over an ArticleAttribute holding a RangeValue. The constructor copies the listed
 * properties and passes the source data through Data. It then assigns Value from Data's getter,
 * which returns the Value just stored.
 */
using System;

namespace Structure.LumSearchDataAccess.DataStructure
{
  public class NumericRangeAttributeData : ArticleAttribute
  {
    private RangeValue _value;

    public NumericRangeAttributeData(ArticleAttribute articleAttribute)
    {
      DataState = articleAttribute.DataState;
      Data = articleAttribute.Data;

      Value = (RangeValue)Data;

      Type = AttributeType.Range;

      Id = articleAttribute.Id;
      ReplicationId = articleAttribute.ReplicationId;
      Translations = articleAttribute.Translations;
      IsDataMined = articleAttribute.IsDataMined;
      DataMinerVersion = articleAttribute.DataMinerVersion;
    }

    public RangeValue Value
    {
      get { return _value; }
      set
      {
        RangeValue previous = Value;
        _value = value;

        // Notification happens when Min or Max changes; _data always holds the value.
        if (previous.Min != value.Min || previous.Max != value.Max)
        {
          OnDataChanged("RangeValue");
        }
        _data = Value;
      }
    }

    public new object Data
    {
      get { return Value; }
      set
      {
        if (value == null)
          return;

        // Unlike the sibling classes, _data is not set here, because the Value setter already
        // stores it.
        Value = (RangeValue)value;
      }
    }
  }
}
