/*
 * Implements IAttributeDataAccess without storing anything: SaveAttributeData throws
 * NotSupportedException on every call.
 */
using System;

namespace Structure.LumSearchDataAccess
{
  public class TaggedAttributeDataAccessDxb : IAttributeDataAccess
  {
    public bool SaveAttributeData(Structure.LumSearchDataAccess.DataStructure.ArticleAttribute attribute, int articleId)
    {
      throw new NotSupportedException();
    }
  }
}
