using System;
using System.Data;
using System.Data.OleDb;
using Dial.Data.OleDatabases;

namespace Structure.FixTools
{
    /// <summary>
    /// For every article linked to node 30, replaces that link with links to nodes 28 and 29.
    /// </summary>
    internal class DcAdjustabilityFixer : IIssueFixer
    {
        public void FixIssue(string pathToDatabaseToUpdate)
        {
            DBA dba = new DBA(pathToDatabaseToUpdate);
            // Any failure goes to the caller; the connection is closed in either case.
            dba.OpenDBConnection();
            try
            {
                // DISTINCT keeps an article from being remapped twice.
                string query = "SELECT DISTINCT ArticleID FROM _ArticleStatus"; //_ArticleStatus-table: all articles have an entry in this table

                var articleRows = dba.ExecuteDBQuery(query, null, false).Rows;
                foreach (DataRow row in articleRows)
                {
                    int articleNodeId = Convert.ToInt32(row["ArticleID"]);

                    if (IsRotatableAndTiltableSet(dba, articleNodeId))
                    {
                        RemapDcAdjustability(dba, articleNodeId);
                    }
                }
            }
            finally
            {
                dba.CloseDBConnection();
            }
        }

        public bool UpdateRequired()
        {
            // DcAdjustabilityFixer must be executed before RemoveDC-FixersAndUpdatePerformers only for updating from versions < 3.8.3.2.
            // Because updating from versions > 3.8.3.2 properly deletes DC values that are > 1 led chip only (TFS#73182).
            return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.8.3.1");
        }

        private bool IsRotatableAndTiltableSet(DBA productDatabaseAccess, int articleNodeId)
        {
            string query = "SELECT DISTINCT * FROM NodeLink WHERE ParentID = [ParentID:] AND ChildID = [ChildID:]";
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                {
                    new OleDatabaseCommandParameter("[ParentID:]", OleDbType.Integer, articleNodeId),
                    new OleDatabaseCommandParameter("[ChildID:]", OleDbType.Integer, 30)
                };

            DataTable linkData = productDatabaseAccess.ExecuteDBQuery(query, parameters, false);
            return linkData.Rows.Count > 0;
        }

        private void RemapDcAdjustability(DBA dba, int articleNodeId)
        {
            /* 1. step: delete relation between this article and "rotatable and tiltable" node in NodeLink table */
            string query = "DELETE FROM NodeLink WHERE ParentID = [ParentID:] AND ChildID = [ChildID:]";
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                {
                    new OleDatabaseCommandParameter("[ParentID:]", OleDbType.Integer, articleNodeId),
                    new OleDatabaseCommandParameter("[ChildID:]", OleDbType.Integer, 30)
                };

            // The old link is deleted before the new ones are created. Running it again finds no
            // link to node 30 and does nothing.
            dba.ExecuteDBNonQuery(query, parameters, false);

            /* 2. step: add relation between this article and "1-chip-rotatable" node in NodeLink table */
            dba.CreateLink(articleNodeId, StructureEnums.TableNames.Node, 28,
                StructureEnums.TableNames.Node, (int)StructureEnums.LinkTypes.Normal);

            /* 3. step: add relation between this article and "2-chip-tiltable" node in NodeLink table */
            dba.CreateLink(articleNodeId, StructureEnums.TableNames.Node, 29,
                StructureEnums.TableNames.Node, (int)StructureEnums.LinkTypes.Normal);
        }
    }
}
