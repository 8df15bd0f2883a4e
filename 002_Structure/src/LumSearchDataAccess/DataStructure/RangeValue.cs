/*
 * Value type that holds a numeric interval as a Min and Max pair.
 */
namespace Structure.LumSearchDataAccess.DataStructure
{
    public struct RangeValue
    {
        public double Min;
        public double Max;
    }

}
