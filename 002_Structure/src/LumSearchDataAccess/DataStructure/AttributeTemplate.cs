/*
 * Named list of attributes with a Saved flag. The flag starts false, and replacing Name or
 * Attributes resets it to false.
 */
using System.Collections.Generic;

namespace Structure.LumSearchDataAccess.DataStructure
{
  public class AttributeTemplate
  {
    private List<ArticleAttribute> _attributes;
    private string _name;

    public AttributeTemplate(int id)
    {
      Id = id;
      _attributes = new List<ArticleAttribute>();
    }

    public int Id { get; private set; }

    public string Name
    {
      get { return _name; }
      set
      {
        _name = value;
        Saved = false;
      }
    }

    /// <summary>
    /// Adding or removing items in the returned list leaves Saved alone; only assigning a new list
    /// clears it.
    /// </summary>
    public List<ArticleAttribute> Attributes
    {
      get { return _attributes; }
      set
      {
        _attributes = value;
        Saved = false;
      }
    }

    public bool Saved { get; set; }
  }
}
