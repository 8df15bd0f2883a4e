/*
 * Picks an IAttributeDataAccess for a given attribute, which can then save that attribute's data.
 */
using Structure.LumSearchDataAccess.DataStructure;

namespace Structure.LumSearchDataAccess
{
    public interface IAbstractAttributeDataAccessFactory
    {
        IAttributeDataAccess CreateDataAccess(ArticleAttribute attribute);
    }
}
