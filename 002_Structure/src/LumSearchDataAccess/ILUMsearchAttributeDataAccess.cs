/*
 * Data access for attribute groups: reads a stored checksum of the imported XML, loads localized
 * starting data by replication id, and saves groups as a batch.
 */
using System.Collections.Generic;
using Structure.LumSearchDataAccess.DataStructure;

namespace Structure.LumSearchDataAccess
{
    public interface ILumsearchAttributeDataAccess
    {
        string GetImportedXmlCheckSum();
        #region Localized data access for the product table

        AttributeGroup GetLocalizedGroupAttributeInitData(string attributeGroupReplicationId);
        ArticleAttribute GetLocalizedAttributeInitData(string attributeReplicationId);

        #endregion

        void SaveAttributeGroups(IList<AttributeGroup> attributeGroups);
    }
}
