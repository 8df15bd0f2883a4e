using Structure.LumSearchDataAccess.DataStructure;

namespace Structure.LumSearchDataAccess
{
    /// <summary>
    /// Writes a single attribute value of one article.
    /// </summary>
    public interface IAttributeDataAccess
    {
        /// <summary>
        /// Saves the attribute data for an article
        /// </summary>
        /// <param name="attribute"></param>
        /// <param name="articleId"></param>
        /// <returns>True if the attribute was saved. False if the attribute was not saved because data was deleted or there the data state was UnchangedData.</returns>
        bool SaveAttributeData(ArticleAttribute attribute, int articleId);        
    }

}
