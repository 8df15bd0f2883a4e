/*
 * Base attribute record used by the XML importer and by the typed attribute subclasses, each of
 * which hides Data with its own typed version.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Structure.LumSearchDataAccess.DataStructure
{
  public class ArticleAttribute : INotifyPropertyChanged, IArticleAttribute
  {
    /// <summary>
    /// Subclass setters also write their current value here. Reading Data through an
    /// ArticleAttribute reference therefore returns the same value as the subclass's typed
    /// property.
    /// </summary>
    protected object _data;
    /// <summary>
    /// The XML importer sets this to 0 for top-level attributes and to the owning attribute's Id
    /// for details.
    /// </summary>
    public int ParentId;

    public string DataMiningKeywords { set; get; }

    public bool IsDataMined { get; set; }

    public int DataMinerVersion { get; set; }

    public AttributeType Type { set; get; }
    public int Id { set; get; }
    public string ReplicationId { set; get; }
    public string LocalizedDisplayName { get; set; }
    public DataState DataState { set; get; }
    public List<ArticleAttribute> Details { get; set; }
    public List<KeyValuePair<int, string>> Translations { set; get; }

    public object Data
    {
      get { return _data; }
      set { _data = value; }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raises PropertyChanged for a change of the subclass's value.
    /// </summary>
    protected void OnDataChanged(string propertyName)
    {
      OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
    }

    protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
    {
      PropertyChanged?.Invoke(this, e);
    }


  }
}
