/*
 * Turns node operations into parameterized SQL for the Node, NodeLink, Information and
 * LanguageDependentInfo tables and their link and translation tables, all sent through the DBI
 * given at construction. Before each insert, a new row gets its id from GetNextFreeID, and that id
 * is written back onto the object so the link rows can use it. Each method passes its transaction
 * flag straight on, except CreateLinkIfNotExists, which always passes true. The static Parameters
 * helper builds the positional parameter list for every statement.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using Dial.Data.OleDatabases;
using StructureEnums;

namespace Structure.Repositories
{
    /// <summary>
    /// Reads and writes nodes, their links, information values and language-dependent texts.
    /// </summary>
    public class StructureRepository
    {
        private readonly DBI _dbi;

        public StructureRepository(DBI dbi)
        {
            _dbi = dbi;
        }

        /// <summary>
        /// Gets the next free Node id first, then inserts the row under that id and returns it, so
        /// the caller can link the new node.
        /// </summary>
        public int CreateNewNode(int nodeTypeId, int nodeSubTypeId, string name, bool transaction)
        {
            int id = _dbi.GetNextFreeID("Node", "ID", transaction);
            // Values bind by position: id, type, subtype and name become [0:] to [3:]. A null name
            // is sent as DBNull.
            _dbi.ExecuteDBNonQuery("INSERT INTO Node (ID, NodeTypeID, NodeSubTypeID, Name) VALUES ([ID:], [NodeTypeID:], [NodeSubTypeID:], [Name:])",
                Parameters(id, nodeTypeId, nodeSubTypeId, name), transaction);
            return id;
        }

        /// <summary>
        /// Writes the node's information values as new rows linked to it.
        /// </summary>
        public void SaveInformationList(BasicObject node, bool transaction)
        {
            // Each entry is inserted as a new row whatever ID it had before. node.ID must already
            // be set, because it becomes the link's ParentID.
            foreach (var info in node.Infos)
            {
                // The fresh id replaces the entry's old ID on the object, so the link below and
                // later callers see the stored row.
                info.ID = _dbi.GetNextFreeID("Information", "ID", transaction);
                // NumericContent is a double and DialDefined is a bool, so both go in as
                // OleDbType.Variant; Parameters types only int and string.
                _dbi.ExecuteDBNonQuery("INSERT INTO Information (ID, InformationTypeID, NumericContent, TextContent, DialDefined) VALUES ([ID:], [InformationTypeID:], [NumericContent:], [TextContent:], [DialDefined:])",
                    Parameters(info.ID, info.InformationTypeID, info.NumericContent, info.TextContent, info.DialDefined), transaction);
                // Written after the Information row, so ChildID refers to an id that has already
                // been inserted.
                _dbi.ExecuteDBNonQuery("INSERT INTO InformationLink (ParentID, ChildID) VALUES ([ParentID:], [ChildID:])", Parameters(node.ID, info.ID), transaction);
            }
        }

        /// <summary>
        /// Writes the node's language-dependent texts and their translations as new rows linked to
        /// it.
        /// </summary>
        public void SaveLangDepInfoList(BasicObject node, bool transaction)
        {
            // Follows the pattern of SaveInformationList, but the link goes through DBI.CreateLink
            // with the LanguageDependentInfo table instead of a direct insert.
            foreach (var info in node.LangDepInfos)
            {
                info.ID = _dbi.GetNextFreeID("LanguageDependentInfo", "ID", transaction);
                _dbi.ExecuteDBNonQuery("INSERT INTO LanguageDependentInfo (ID, LanguageDependentInfoTypeID, DialDefined, LangID, Content) VALUES ([ID:], [LanguageDependentInfoTypeID:], [DialDefined:], [LangID:], [Content:])",
                    Parameters(info.ID, info.InformationTypeID, info.DialDefined, info.LangID, info.Content), transaction);
                // One row per Translations entry: the key is the language id and the value is that
                // language's text.
                foreach (var translation in info.Translations)
                {
                    _dbi.ExecuteDBNonQuery("INSERT INTO LanguageDependentInfoTranslation (LanguageDependentInfoID, LangID, Content) VALUES ([LanguageDependentInfoID:], [LangID:], [Content:])",
                        Parameters(info.ID, translation.Key, translation.Value), transaction);
                }
                // Linked last, once the text and all its translations exist.
                _dbi.CreateLink(node.ID, TableNames.Node, info.ID, TableNames.LanguageDependentInfo, (int)LinkTypes.Normal, transaction);
            }
        }

        public void CreateLinkIfNotExists(int parentId, TableNames parentTable, int childId, TableNames childTable)
        {
            // Looks only in NodeLink for this parent and child pair. The table arguments reach
            // CreateLink only.
            var existing = _dbi.ExecuteDBQuery("SELECT ID FROM NodeLink WHERE ParentID = [ParentID:] AND ChildID = [ChildID:]", Parameters(parentId, childId), true);
            // Writes only when no row matches; with one or more matching rows, the links are left
            // as they are.
            if (existing.Rows.Count == 0)
            {
                _dbi.CreateLink(parentId, parentTable, childId, childTable, (int)LinkTypes.Normal, true);
            }
        }

        public void DeleteAllInfoLinks(int nodeId, bool transaction)
        {
            // Removes only the link rows; the Information rows they pointed to stay in their
            // table.
            _dbi.ExecuteDBNonQuery("DELETE FROM InformationLink WHERE ParentID = [ParentID:]", Parameters(nodeId), transaction);
        }

        public void DeleteAllLangDepInfoLinks(int nodeId, bool transaction)
        {
            // Removes only the link rows; the LanguageDependentInfo rows and their translations
            // stay.
            _dbi.ExecuteDBNonQuery("DELETE FROM LanguageDependentInfoLink WHERE ParentID = [ParentID:]", Parameters(nodeId), transaction);
        }

        /// <summary>
        /// Deletes the links from the node to its children.
        /// </summary>
        public void DeleteAllNodeLinks(int nodeId, bool transaction)
        {
            // Matches on ParentID, so the node's links from its own parents stay; DeleteNodeLinks
            // removes those.
            _dbi.ExecuteDBNonQuery("DELETE FROM NodeLink WHERE ParentID = [ParentID:]", Parameters(nodeId), transaction);
        }

        /// <summary>
        /// Deletes the links from the node's parents to it.
        /// </summary>
        public void DeleteNodeLinks(int nodeId, bool transaction)
        {
            _dbi.ExecuteDBNonQuery("DELETE FROM NodeLink WHERE ChildID = [ChildID:]", Parameters(nodeId), transaction);
        }

        public void DeleteNode(int nodeId, bool transaction)
        {
            // Deletes only the Node row. Its link rows go only through the Delete*Links methods.
            _dbi.ExecuteDBNonQuery("DELETE FROM Node WHERE ID = [ID:]", Parameters(nodeId), transaction);
        }

        /// <summary>
        /// The node's type; -1 when there is no such node.
        /// </summary>
        public int GetNodeTypeId(int nodeId, bool transaction)
        {
            var node = _dbi.ExecuteDBQuery("SELECT NodeTypeID FROM Node WHERE ID = [ID:]", Parameters(nodeId), transaction);
            // Reads the first column of the first row. A NULL NodeTypeID makes Convert.ToInt32
            // throw instead of returning -1.
            return node.Rows.Count == 0 ? -1 : Convert.ToInt32(node.Rows[0][0]);
        }

        public int GetNodeSubTypeId(int nodeId, bool transaction)
        {
            var node = _dbi.ExecuteDBQuery("SELECT NodeSubTypeID FROM Node WHERE ID = [ID:]", Parameters(nodeId), transaction);
            // Same as GetNodeTypeId, for the subtype column.
            return node.Rows.Count == 0 ? -1 : Convert.ToInt32(node.Rows[0][0]);
        }

        public List<Information> GetInformationList(int nodeId, bool transaction)
        {
            // The join through InformationLink returns only values linked to this node, ordered by
            // their own ID.
            var rows = _dbi.ExecuteDBQuery(@"SELECT Information.ID, Information.InformationTypeID, Information.NumericContent, Information.TextContent, Information.DialDefined
                FROM Information INNER JOIN InformationLink ON Information.ID = InformationLink.ChildID
                WHERE InformationLink.ParentID = [ParentID:] ORDER BY Information.ID", Parameters(nodeId), transaction);
            // NULL columns become defaults: NumericContent 0, DialDefined false, and TextContent
            // null, because "as string" gives null for DBNull.
            return rows.Rows.Cast<DataRow>().Select(row => new Information
            {
                ID = Convert.ToInt32(row["ID"]),
                InformationTypeID = Convert.ToInt32(row["InformationTypeID"]),
                NumericContent = row["NumericContent"] is DBNull ? 0d : Convert.ToDouble(row["NumericContent"]),
                TextContent = row["TextContent"] as string,
                DialDefined = !(row["DialDefined"] is DBNull) && Convert.ToBoolean(row["DialDefined"])
            }).ToList();
        }

        /// <summary>
        /// The node's texts with all their translations. For a language other than 0, Content is
        /// the text in that language where it has one.
        /// </summary>
        public List<LanguageDependentInformation> GetLanguageDependentInformationList(int nodeId, int language, bool transaction)
        {
            // The texts linked to the node, read through LanguageDependentInfoLink.
            var rows = _dbi.ExecuteDBQuery(@"SELECT LanguageDependentInfo.ID, LanguageDependentInfo.LanguageDependentInfoTypeID, LanguageDependentInfo.DialDefined,
                LanguageDependentInfo.LangID, LanguageDependentInfo.Content
                FROM LanguageDependentInfo INNER JOIN LanguageDependentInfoLink ON LanguageDependentInfo.ID = LanguageDependentInfoLink.ChildID
                WHERE LanguageDependentInfoLink.ParentID = [ParentID:] ORDER BY LanguageDependentInfo.ID", Parameters(nodeId), transaction);
            // One query for every translation of all those texts, instead of one query per text.
            var translations = _dbi.ExecuteDBQuery(@"SELECT LanguageDependentInfoTranslation.LanguageDependentInfoID, LanguageDependentInfoTranslation.LangID, LanguageDependentInfoTranslation.Content
                FROM LanguageDependentInfoTranslation INNER JOIN LanguageDependentInfoLink ON LanguageDependentInfoTranslation.LanguageDependentInfoID = LanguageDependentInfoLink.ChildID
                WHERE LanguageDependentInfoLink.ParentID = [ParentID:]", Parameters(nodeId), transaction);
            var result = new List<LanguageDependentInformation>();
            foreach (DataRow row in rows.Rows)
            {
                var info = new LanguageDependentInformation
                {
                    ID = Convert.ToInt32(row["ID"]),
                    InformationTypeID = Convert.ToInt32(row["LanguageDependentInfoTypeID"]),
                    DialDefined = !(row["DialDefined"] is DBNull) && Convert.ToBoolean(row["DialDefined"]),
                    LangID = row["LangID"] is DBNull ? 0 : Convert.ToInt32(row["LangID"]),
                    Content = row["Content"] as string
                };
                // Matches translations to texts in memory. Every text scans the whole translation
                // table, so 5 texts and 20 translations make 100 comparisons.
                foreach (DataRow translation in translations.Rows.Cast<DataRow>().Where(t => Convert.ToInt32(t["LanguageDependentInfoID"]) == info.ID))
                {
                    // Indexer assignment, so a later row with the same LangID replaces an earlier
                    // one.
                    info.Translations[Convert.ToInt32(translation["LangID"])] = translation["Content"] as string;
                }
                // Runs only after Translations is filled. The Content read from the row is
                // replaced by what GetText returns for the requested language.
                info.Content = info.GetText(language);
                result.Add(info);
            }
            return result;
        }

        /// <summary>
        /// The node's children, in the order they were linked.
        /// </summary>
        public List<Node> GetSubNodes(int nodeId, bool transaction)
        {
            var rows = _dbi.ExecuteDBQuery("SELECT ChildID FROM NodeLink WHERE ParentID = [ParentID:] ORDER BY ID", Parameters(nodeId), transaction);
            // Only Id is filled on each Node; any other data about the child needs its own query.
            return rows.Rows.Cast<DataRow>().Select(row => new Node { Id = Convert.ToInt32(row[0]) }).ToList();
        }

        /// <summary>
        /// Parameters in the order given; each marker in the SQL takes the next one.
        /// </summary>
        internal static OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> Parameters(params object[] values)
        {
            // Parameter names come from the running count: "[0:]", "[1:]" and so on. They follow
            // argument order, not the marker names in the SQL.
            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            foreach (var value in values)
            {
                // int maps to Integer and string to VarWChar. Anything else, including double,
                // bool and null, maps to Variant.
                var type = value is int ? OleDbType.Integer : value is string ? OleDbType.VarWChar : OleDbType.Variant;
                // A null value is sent as DBNull.Value under the name it takes by its position.
                parameters.Add(new OleDatabaseCommandParameter("[" + parameters.Count + ":]", type, value ?? DBNull.Value));
            }
            return parameters;
        }
    }
}
