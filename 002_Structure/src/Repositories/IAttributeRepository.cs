using System.Collections.Generic;
using System.Data;
using StructureEnums;

namespace Structure.Repositories
{
    /// <summary>
    /// Reads and writes dynamic attributes, their categories, sections and masked synonyms. Most
    /// members have one overload taking DynamicAttributeSection and one taking the raw int, and
    /// both must stay in step.
    /// </summary>
    public interface IAttributeRepository
    {
        /// <summary>
        ///     Get all dynamic attributes assigned to a section.
        ///     Dynamic attributes are no longer built in, they exist independent on an luminaire, with a name and unique synonym.
        ///     They have a value and can belong to several sections at the same time (e.g. LIGHTING == 0, HOUSING == 1).
        /// </summary>
        /// <param name="section">The ID of the section.</param>
        IEnumerable<DynamicAttribute> GetAllAttributesBySectionId(DynamicAttributeSection section);

        /// <summary>
        /// Takes the section as its raw int id. Overloads taking the enum should give the same
        /// result for the same id.
        /// </summary>
        IEnumerable<DynamicAttribute> GetAllAttributesBySectionId(int section);

        /// <summary>
        /// Returns an untyped DataTable rather than DynamicAttribute objects, so callers depend on
        /// its column names.
        /// </summary>
        DataTable GetAllAttributesBySectionAndCategory(int section, string category);
        DataTable GetAllAttributesBySectionAndCategory(DynamicAttributeSection section, string category);
        DynamicAttribute GetAttributeById(int id);
        /// <summary>
        /// Lists the hidden synonyms stored for one attribute, as written by SaveMasking.
        /// </summary>
        IEnumerable<DynamicAttributeMasking> GetAllMaskedAttributes(int attributeId);
        /// <summary>
        /// Counts how many uses point at the attribute. Check it before RemoveAttributeById so
        /// attributes still in use are not removed by accident.
        /// </summary>
        int GetNumberOfAssignedAttributes(int attributeId);
        /// <summary>
        /// Counts how many attributes are assigned to a category. Check it before
        /// RemoveCategoryById.
        /// </summary>
        int GetNumberOfAssignedCategories(int categoryId);
        /// <summary>
        /// Overloads with the int and enum section forms must return the same set.
        /// </summary>
        IEnumerable<DynamicAttributeCategory> GetAllCategoriesBySection(int section);

        IEnumerable<DynamicAttributeCategory> GetAllCategoriesBySection(DynamicAttributeSection section);

        /// <summary>
        ///     Gets all available sections where dynamic attributes can be assigned to.
        /// </summary>
        Dictionary<int, string> GetAllSections();

        /// <summary>
        ///     Gets all available types that dynamic attributes can be.
        /// </summary>
        Dictionary<int, string> GetAllTypes();

        /// <summary>
        ///     Removes the dynamic attribute by it's ID.
        /// </summary>
        /// <param name="id">The id of the attribute.</param>
        void RemoveAttributeById(int id);

        /// <summary>
        ///     Removes the category by it's ID.
        /// </summary>
        /// <param name="categoryId">The id of the dynamic attribute category.</param>
        void RemoveCategoryById(int categoryId);

        /// <summary>
        ///     Removes all masked synonyms of the desired dynamic attribute.
        /// </summary>
        /// <param name="attributeId">The dynamic attributes ID.</param>
        void ClearMaskingByAttributeId(int attributeId);

        /// <summary>
        ///     Removes all saved values assigned to the dynamic attribute.
        /// </summary>
        /// <param name="attributeId">The id.</param>
        int RemoveUsedAttributeValues(int attributeId);

        /// <summary>
        ///     Saves a new or existing dynamic attribute.
        /// </summary>
        /// <param name="attribute">The dynamic attribute.</param>
        DbCommandTypeResult SaveAttribute(DynamicAttribute attribute);

        /// <summary>
        ///     Adds a new dynamic attribute synonym that should act as hidden.
        /// </summary>
        /// <param name="id">The id of the new hidden synonym.</param>
        /// <param name="rule">The new hidden synonym itself.</param>
        /// <param name="name">The name of the dynamic attribute, the hidden synonyms should belong to.</param>
        /// <param name="isHidden">Determines whethe the synonym should be hidden or not. (This should always assigned as true.)</param>
        void SaveMasking(int id, string rule, string name, bool isHidden);

        /// <summary>
        ///     Saves a new or existing category to a defined section.
        /// </summary>
        /// <param name="id">The categories id.</param>
        /// <param name="name">The name for the new or existing category.</param>
        /// <param name="section">The section the category belongs to.</param>
        void SaveCategory(int id, string name, DynamicAttributeSection section);

        /// <summary>
        /// The int section form must match the DynamicAttributeSection values.
        /// </summary>
        void SaveCategory(int id, string name, int section);

        /// <summary>
        ///     Saves the specified category.
        /// </summary>
        /// <param name="category">The category.</param>
        void SaveCategory(DynamicAttributeCategory category);

        /// <summary>
        ///     Determines whether the specified dynamic attribute is already defined.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        bool IsAttributeDefined(DynamicAttribute attribute);

        /// <summary>
        ///     Determines whether the specified category is already defined.
        /// </summary>
        /// <param name="name">The category name.</param>
        /// <param name="section">The category section.</param>
        bool IsCategoryDefined(int id, string name, DynamicAttributeSection section);

        /// <summary>
        /// The int section form of the duplicate check. It must agree with the enum overload.
        /// </summary>
        bool IsCategoryDefined(int id, string name, int section);

        /// <summary>
        ///     Determines whether the specified category is already defined.
        /// </summary>
        /// <param name="category">The category.</param>
        bool IsCategoryDefined(DynamicAttributeCategory category);
    }
}
