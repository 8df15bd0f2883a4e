/*
 * Handles the lifecycle of attribute templates: create one, load it by integer id, save it, and
 * delete it either by instance or by id.
 */
using Structure.LumSearchDataAccess.DataStructure;

namespace Structure.LumSearchDataAccess
{
    public interface ITemplateManager
    {
        AttributeTemplate CreateTemplate();
        AttributeTemplate LoadTemplate(int id);
        void SaveTemplate(AttributeTemplate template);
        void DeleteTemplate(AttributeTemplate template);
        void DeleteTemplate(int id);
    }
}
