/*
 * Typed wrapper over an ArticleAttribute holding one double. The constructor copies the listed
 * properties and passes the source data through the Data setter, which leaves Value at 0 when that
 * data is null.
 */
using System;

namespace Structure.LumSearchDataAccess.DataStructure
{
  public class NumericAttributeData : ArticleAttribute
  {
    private double _value;

    public NumericAttributeData(ArticleAttribute articleAttribute)
    {
      DataState = articleAttribute.DataState;
      Data = articleAttribute.Data;
      Type = AttributeType.Numeric;

      Id = articleAttribute.Id;
      ReplicationId = articleAttribute.ReplicationId;
      Translations = articleAttribute.Translations;

      IsDataMined = articleAttribute.IsDataMined;
      DataMinerVersion = articleAttribute.DataMinerVersion;
    }

    public double Value
    {
      get { return _value; }
      set
      {
        var previous = _value;
        _value = value;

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
        if (value == null)
          return;

        Value = Convert.ToDouble(value);
        _data = value;
      }
    }
  }
}
