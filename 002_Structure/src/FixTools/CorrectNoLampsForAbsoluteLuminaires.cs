/*
 * For every `LampData` row flagged as absolute photometry, follows links from the lamp data
 * through node links to an equipment node. It then forces that node's information of type 4 to 1
 * when it is larger. The lookup and update happen on one open connection, one lamp data row at a
 * time. An exception stops the remaining rows and is added to the shared error list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics.CodeAnalysis;
using Dial.Data.OleDatabases;

namespace Structure.FixTools
{
    internal class CorrectNoLampsForAbsoluteLuminaires : IIssueFixer
    {
        private readonly List<ErrorItem> _errors;

        public CorrectNoLampsForAbsoluteLuminaires(List<ErrorItem> errors)
        {
            _errors = errors;
        }

        public void FixIssue(string pathToDatabaseToUpdate)
        {
            var dba = new DBA(pathToDatabaseToUpdate);
            // Opened outside the try, so a failure to open goes to the caller and is not recorded
            // in `_errors`.
            dba.OpenDBConnection();

            try
            {
                var lampDataQuery = "SELECT ID, Load, Flux, IsAbsolutePhotometry FROM LampData WHERE IsAbsolutePhotometry = 1;";
                foreach (DataRow lampData in dba.ExecuteDBQuery(lampDataQuery, null, false).Rows)
                {
                    int lampDataId = Convert.ToInt32(lampData["ID"]);
                    CorrectNumberOfLamps(dba, lampDataId);
                }
            }
            catch (Exception ex)
            {
                _errors.Add(new ErrorItem(ex, "Error during correction of number lamps for absolute luminaires"));
            }
            finally
            {
                dba.CloseDBConnection();
            }
        }

        public bool UpdateRequired()
        {
            return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.8.6.0");
        }

        private void CorrectNumberOfLamps(DBA dba, int lampDataId)
        {
            // Joins `LampData` to its parent lamp node via `Link`, up one `NodeLink` to a parent
            // node, then down another `NodeLink` to an equipment node. The query keeps only the
            // fixed node type and subtype pairs for lamp and equipment nodes and
            // `InformationTypeID` 4.
            var statement = @"SELECT Information.ID, Information.NumericContent
                                        FROM Information INNER JOIN (InformationLink INNER JOIN ((((((LampData INNER JOIN Link ON LampData.ID = Link.ChildID) INNER JOIN Node AS LampNode ON Link.ParentID = LampNode.ID) INNER JOIN NodeLink ON LampNode.ID = NodeLink.ChildID) INNER JOIN Node ON NodeLink.ParentID = Node.ID) INNER JOIN NodeLink AS NodeLink_1 ON Node.ID = NodeLink_1.ParentID) INNER JOIN Node AS EquipNode ON NodeLink_1.ChildID = EquipNode.ID) ON InformationLink.ParentID = EquipNode.ID) ON Information.ID = InformationLink.ChildID
                                        WHERE (((LampData.ID)=[lampDataId:]) AND ((LampNode.NodeTypeID)=1) AND ((LampNode.NodeSubTypeID)=2) AND ((EquipNode.NodeTypeID)=1) AND ((EquipNode.NodeSubTypeID)=1) AND ((Information.InformationTypeID)=4));
                                        ";

            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
            {
                new OleDatabaseCommandParameter("[lampDataId:]", OleDbType.Integer, lampDataId)
            };

            var informationData = dba.ExecuteDBQuery(statement, parameters, false);
            // Only the first returned row is checked. A value of 3 is reset to 1, while 1, 0 or no
            // rows leave the database unchanged.
            if (informationData.Rows.Count > 0 && Convert.ToInt32(informationData.Rows[0]["NumericContent"]) > 1)
            {
                SetNumberOfLamps(dba, Convert.ToInt32(informationData.Rows[0]["ID"]));
            }
        }

        private void SetNumberOfLamps(DBA dba, int informationId)
        {
            var parameter = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
            {
                new OleDatabaseCommandParameter("[ID:]", OleDbType.Integer, informationId)
            };

            // Updates by Information ID, so the one row found for this lamp data is changed.
            var statement = "UPDATE Information SET NumericContent = 1 WHERE ID = [ID:]";
            dba.ExecuteDBNonQuery(statement, parameter, false);
        }
    }
}
