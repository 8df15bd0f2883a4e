/*
 * Stores and loads search attributes in the LS_ tables of a product database through a DBA that
 * this class never opens or closes. Attributes form a tree: top-level rows have ParentId 0 and
 * details point at their parent's ID. Every group and attribute keeps its translations in
 * LS_Translation, keyed by ReplicationId. Reads rebuild the tree recursively with one query per
 * node, and saves write it back with delete-then-insert inside one transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Structure.LumSearchDataAccess.DataStructure;
using Structure.Repositories;

namespace Structure.LumSearchDataAccess
{
    /// <summary>
    /// The search attributes of a product database, read and written through its DBA. Article
    /// values are kept as text: "True"/"False" for tagged, a number, a text, "min;max" for a range
    /// and "a;b;c" for several numbers.
    /// </summary>
    public class LumsearchAttributeDataAccess : ILumsearchAttributeDataAccess
    {
        private readonly DBA _dba;

        internal LumsearchAttributeDataAccess(DBA dba)
        {
            _dba = dba;
        }

        /// <summary>
        /// The checksum recorded for the last imported attribute XML; null when none is recorded.
        /// </summary>
        public string GetImportedXmlCheckSum()
        {
            // Reads the first row only; a DBNull checksum also yields null through the as cast.
            var table = _dba.ExecuteDBQuery("SELECT CheckSum FROM LS_ImportInfo");
            return table.Rows.Count == 0 ? null : table.Rows[0][0] as string;
        }

        public AttributeGroup GetLocalizedGroupAttributeInitData(string attributeGroupReplicationId)
        {
            // Null when no group has this ReplicationId; only the first matching row is used.
            var table = Query("SELECT ID, ReplicationId, GroupDisplayName FROM LS_AttributeGroup WHERE ReplicationId = [ReplicationId:]", attributeGroupReplicationId);
            if (table.Rows.Count == 0)
            {
                return null;
            }
            var row = table.Rows[0];
            var group = new AttributeGroup
            {
                Id = Convert.ToInt32(row["ID"]),
                ReplicationId = row["ReplicationId"] as string,
                GroupDisplayName = row["GroupDisplayName"] as string,
                Translations = GetTranslations(attributeGroupReplicationId)
            };
            // Takes only top-level attributes, in ID order, and reloads each by its ReplicationId
            // so ReadAttribute also fills in its translations and nested details.
            group.Attributes = Query("SELECT ReplicationId FROM LS_Attribute WHERE GroupId = [GroupId:] AND ParentId = 0 ORDER BY ID", group.Id)
                .Rows.Cast<DataRow>().Select(r => GetLocalizedAttributeInitData((string)r[0])).ToList();
            return group;
        }

        public ArticleAttribute GetLocalizedAttributeInitData(string attributeReplicationId)
        {
            var table = Query("SELECT * FROM LS_Attribute WHERE ReplicationId = [ReplicationId:]", attributeReplicationId);
            // Null when the ReplicationId is unknown; otherwise the whole subtree of details comes
            // with it.
            return table.Rows.Count == 0 ? null : ReadAttribute(table.Rows[0]);
        }

        /// <summary>
        /// Writes the groups with their attributes, details and translations, replacing the rows of
        /// the same ids.
        /// </summary>
        public void SaveAttributeGroups(IList<AttributeGroup> attributeGroups)
        {
            // The deletes and inserts of all groups commit together in EndTransaction; any
            // exception rolls every one back and is rethrown to the caller.
            _dba.BeginTransaction();
            try
            {
                foreach (var group in attributeGroups)
                {
                    // Deleting first replaces the group row with the same ID, so saving twice
                    // still leaves one row.
                    Execute("DELETE FROM LS_AttributeGroup WHERE ID = [ID:]", group.Id);
                    Execute("INSERT INTO LS_AttributeGroup (ID, ReplicationId, GroupDisplayName) VALUES ([ID:], [ReplicationId:], [GroupDisplayName:])",
                        group.Id, group.ReplicationId, group.GroupDisplayName);
                    SaveTranslations(group.ReplicationId, group.Translations);
                    foreach (var attribute in group.Attributes ?? new List<ArticleAttribute>())
                    {
                        SaveAttribute(attribute, group.Id);
                    }
                }
                _dba.EndTransaction();
            }
            catch (Exception)
            {
                _dba.RollBackTransaction();
                throw;
            }
        }

        /// <summary>
        /// The attributes an article has values for, with their typed values.
        /// </summary>
        public IEnumerable<ArticleAttribute> GetAttributesByArticleId(int articleId)
        {
            // Joins each value row to its attribute definition; results follow the order in which
            // the values were stored.
            var table = Query(@"SELECT LS_Attribute.*, LS_ArticleAttribute.Value FROM LS_Attribute
                INNER JOIN LS_ArticleAttribute ON LS_ArticleAttribute.AttributeID = LS_Attribute.ID
                WHERE LS_ArticleAttribute.ArticleID = [ArticleID:] ORDER BY LS_ArticleAttribute.ID", articleId);
            return table.Rows.Cast<DataRow>().Select(row =>
            {
                var attribute = ReadAttribute(row);
                // A DBNull value becomes null through the as cast; ReadValue passes that through
                // and the attribute is marked Empty.
                attribute.Data = ReadValue(attribute.Type, row["Value"] as string);
                attribute.DataState = attribute.Data == null ? DataState.Empty : DataState.Unchanged;
                // ToList runs every row's reads now, including the nested detail and translation
                // queries, instead of waiting until the caller enumerates.
                return attribute;
            }).ToList();
        }

        private void SaveAttribute(ArticleAttribute attribute, int groupId)
        {
            // Details are saved under the same group id as their top-level attribute, each with
            // its own ParentId, which ReadAttribute later follows to rebuild the tree.
            Execute("DELETE FROM LS_Attribute WHERE ID = [ID:]", attribute.Id);
            // LocalizedDisplayName goes into the InternalName column, the column ReadAttribute
            // reads it back from.
            Execute(@"INSERT INTO LS_Attribute (ID, ReplicationId, GroupId, ParentId, AttributeType, InternalName, DataMiningKeywords)
                VALUES ([ID:], [ReplicationId:], [GroupId:], [ParentId:], [AttributeType:], [InternalName:], [DataMiningKeywords:])",
                attribute.Id, attribute.ReplicationId, groupId, attribute.ParentId, (int)attribute.Type, attribute.LocalizedDisplayName, attribute.DataMiningKeywords);
            SaveTranslations(attribute.ReplicationId, attribute.Translations);
            foreach (var detail in attribute.Details ?? new List<ArticleAttribute>())
            {
                SaveAttribute(detail, groupId);
            }
        }

        private void SaveTranslations(string replicationId, List<KeyValuePair<int, string>> translations)
        {
            // All translations of the ReplicationId are removed first, so the saved list fully
            // replaces the old one and a null or empty list clears them.
            Execute("DELETE FROM LS_Translation WHERE ReplicationId = [ReplicationId:]", replicationId);
            foreach (var translation in translations ?? new List<KeyValuePair<int, string>>())
            {
                Execute("INSERT INTO LS_Translation (ReplicationId, LangID, Text) VALUES ([ReplicationId:], [LangID:], [Text:])",
                    replicationId, translation.Key, translation.Value);
            }
        }

        private ArticleAttribute ReadAttribute(DataRow row)
        {
            var attribute = new ArticleAttribute
            {
                Id = Convert.ToInt32(row["ID"]),
                ReplicationId = row["ReplicationId"] as string,
                ParentId = Convert.ToInt32(row["ParentId"]),
                Type = (AttributeType)Convert.ToInt32(row["AttributeType"]),
                LocalizedDisplayName = row["InternalName"] as string,
                DataMiningKeywords = row["DataMiningKeywords"] as string
            };
            attribute.Translations = GetTranslations(attribute.ReplicationId);
            // Each detail row goes through ReadAttribute again, loading its own translations and
            // details one level deeper.
            attribute.Details = Query("SELECT * FROM LS_Attribute WHERE ParentId = [ParentId:] ORDER BY ID", attribute.Id)
                .Rows.Cast<DataRow>().Select(ReadAttribute).ToList();
            return attribute;
        }

        private List<KeyValuePair<int, string>> GetTranslations(string replicationId)
        {
            return Query("SELECT LangID, Text FROM LS_Translation WHERE ReplicationId = [ReplicationId:] ORDER BY ID", replicationId)
                .Rows.Cast<DataRow>().Select(r => new KeyValuePair<int, string>(Convert.ToInt32(r["LangID"]), r["Text"] as string)).ToList();
        }

        private static object ReadValue(AttributeType type, string value)
        {
            if (value == null)
            {
                return null;
            }
            switch (type)
            {
                case AttributeType.Tagged:
                    // Tagged values are stored as "True" or "False"; bool.Parse throws
                    // FormatException on other text.
                    return bool.Parse(value);
                case AttributeType.Numeric:
                    // The invariant culture keeps '.' as the decimal point whatever the machine's
                    // locale, so "1.5" reads as 1.5.
                    return double.Parse(value, CultureInfo.InvariantCulture);
                case AttributeType.Range:
                    // Example: "0.5;2" gives Min 0.5 and Max 2.
                    var bounds = value.Split(';');
                    return new RangeValue { Min = double.Parse(bounds[0], CultureInfo.InvariantCulture), Max = double.Parse(bounds[1], CultureInfo.InvariantCulture) };
                case AttributeType.MultipleNumeric:
                    // Example: "1;2;3" gives a list holding 1, 2 and 3.
                    return value.Split(';').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToList();
                default:
                    return value;
            }
        }

        private DataTable Query(string sql, params object[] values)
        {
            // Callers list their values in the order in which the bracketed markers appear in the
            // SQL.
            return _dba.ExecuteDBQuery(sql, StructureRepository.Parameters(values), false);
        }

        private void Execute(string sql, params object[] values)
        {
            _dba.ExecuteDBNonQuery(sql, StructureRepository.Parameters(values), true);
        }
    }
}
