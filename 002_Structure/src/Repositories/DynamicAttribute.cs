namespace Structure.Repositories
{
    /// <summary>
    /// A dynamic attribute of the DA_* tables: a name with its unique synonym.
    /// </summary>
    public class DynamicAttribute
    {
    }

    /// <summary>
    /// A category of dynamic attributes within a section.
    /// </summary>
    public class DynamicAttributeCategory
    {
    }

    /// <summary>
    /// A hidden synonym of a dynamic attribute.
    /// </summary>
    public class DynamicAttributeMasking
    {
    }
}
