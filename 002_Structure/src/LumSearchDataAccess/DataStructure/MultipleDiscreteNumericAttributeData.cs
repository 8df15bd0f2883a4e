/*
 * Typed wrapper over an ArticleAttribute whose data is a list of doubles. The constructor copies
 * the listed properties and converts the source data through the Data setter below.
 */
using System.Collections.Generic;

namespace Structure.LumSearchDataAccess.DataStructure
{
  public class MultipleDiscreteNumericAttributeData : ArticleAttribute
  {
    private List<double> _values;

    public MultipleDiscreteNumericAttributeData(ArticleAttribute articleAttribute)
    {
      DataState = articleAttribute.DataState;
      Data = articleAttribute.Data;
      Type = AttributeType.MultipleNumeric;

      Id = articleAttribute.Id;
      ReplicationId = articleAttribute.ReplicationId;
      Translations = articleAttribute.Translations;
      IsDataMined = articleAttribute.IsDataMined;
      DataMinerVersion = articleAttribute.DataMinerVersion;
    }

    public List<double> Values
    {
      get { return _values; }
      set
      {
        var previous = _values;
        _values = value;

        // Compares list references. Assigning a new list with the same numbers raises the event;
        // changing the current list in place does not.
        if (previous != value)
          OnDataChanged("MultipleDiscreteNumericValues");

        _data = value;
      }
    }

    public new object Data
    {
      get { return Values; }
      set
      {
        if (value == null)
          return;

        // Any value that isn't a List<double> makes this cast throw InvalidCastException.
        Values = (List<double>)value;
        _data = value;
      }
    }
  }
}
