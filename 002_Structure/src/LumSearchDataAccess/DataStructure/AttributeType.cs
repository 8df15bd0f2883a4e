/*
 * Kinds of attribute value, with each member's integer value set explicitly.
 */
namespace Structure.LumSearchDataAccess.DataStructure
{
    public enum AttributeType
    {
        Tagged = 0,
        Numeric = 1,
        String = 2,
        Range = 3,
        MultipleNumeric = 4
    }

}
