namespace Structure
{
    /// <summary>
    /// Interface for objects that can be modified by other objects, e.g. AssociatedDataManipulators.
    /// </summary>
    /// <typeparam name="T">Specifies the type of the modificated object.</typeparam>
    public interface IObjectModificator<in T>
    {
        /// <summary>
        /// Modifies the operand.
        /// </summary>
        /// <param name="operand">Input for modification.</param>
        void Modify(T operand);
    }
}
