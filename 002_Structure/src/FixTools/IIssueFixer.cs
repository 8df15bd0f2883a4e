/*
 * Contract for a repair step that can be applied to a database file given by its path.
 */
namespace Structure.FixTools
{
    public interface IIssueFixer
    {
        void FixIssue(string pathToDatabaseToUpdate);
        bool UpdateRequired();
    }
}
