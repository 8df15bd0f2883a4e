/*
 * Moves a photometry picture-info link from a piece of equipment to its single lamp when that lamp
 * uses absolute photometry. FixIssue runs only for an existing database file and when
 * UpdateRequired holds. It selects the Node-to-LanguageDependentInfo links that match the fixed
 * ids in the query. For each qualifying equipment it creates the lamp link and deletes the
 * equipment link in one transaction. Failures are added to the shared error list instead of being
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using StructureEnums;

namespace Structure.FixTools
{
  internal class AbsolutePhotometryFixer : IIssueFixer
  {
    private readonly List<ErrorItem> _errors;
    private string _pathToDatabase;

    public AbsolutePhotometryFixer(List<ErrorItem> errors)
    {
      _errors = errors;
    }

    public void FixIssue(string pathToDatabaseToUpdate)
    {
      if (string.IsNullOrEmpty(pathToDatabaseToUpdate) || !System.IO.File.Exists(pathToDatabaseToUpdate))
        return;

      _pathToDatabase = pathToDatabaseToUpdate;
      if (!UpdateRequired())
        return;

      var dba = new DBA(_pathToDatabase, false);

      const string query =
@"SELECT 
LanguageDependentInfoLink.ParentID,
LanguageDependentInfoLink.ChildID
FROM LanguageDependentInfo 
INNER JOIN (Node 
INNER JOIN LanguageDependentInfoLink 
ON Node.ID = LanguageDependentInfoLink.ParentID) 
ON LanguageDependentInfo.ID = LanguageDependentInfoLink.ChildID 
WHERE (((Node.NodeTypeID)=1) 
AND ((Node.NodeSubTypeID)=1) 
AND ((LanguageDependentInfo.DialDefined)=1) 
AND ((LanguageDependentInfo.LanguageDependentInfoTypeID)=7));";

      try
      {
        dba.OpenDBConnection();

        using (DataTable linkTable = dba.ExecuteDBQuery(query))
        {
          foreach (DataRow linkRow in linkTable.Rows)
          {
            var equipmentId = (int)(linkRow["ParentID"]);
            var pictureInfoId = (int)(linkRow["ChildID"]);

            IList<LampGeometry> lamps = dba.GetEquipmentLamps(equipmentId);

            // Equipment with zero or several lamps, or whose one lamp lacks absolute photometry,
            // keeps its link unchanged.
            if (lamps.Count == 1 && lamps[0].LampData.IsAbsolutePhotometry)
            {
              try
              {
                dba.BeginTransaction();
                dba.CreateLink(lamps[0].ID, TableNames.TBL_NODE, pictureInfoId, TableNames.TBL_PHOTOMETRY_PICTURE_INFO, (int)LinkTypes.Normal, true);
                dba.DeleteLink(equipmentId, TableNames.TBL_NODE, pictureInfoId, TableNames.TBL_PHOTOMETRY_PICTURE_INFO, true);
                dba.EndTransaction();
              }
              catch (Exception ex)
              {
                // A failed transaction is rolled back and recorded, and the loop carries on with
                // the next link row.
                _errors.Add(new ErrorItem(ex, "Exception occured in AbsolutePhotometryFixer. While transaction."));
                dba.RollBackTransaction();
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        // Any other failure, such as opening the connection or running the query, ends the whole
        // run after being recorded.
        _errors.Add(new ErrorItem(ex, "Exception occured in AbsolutePhotometryFixer."));
      }
      finally
      {
        if (dba.State == ConnectionState.Open)
          dba.CloseDBConnection();
      }
    }
    public bool UpdateRequired()
    {
      // True only when the first comparison returns true and the second returns false.
      return Helper.IsSecondVersionBigger("3.7.99.9", Helper.LastOpenendWithDmsVersion) //needs ALL versions after 3.7.99.9
        && !Helper.IsSecondVersionBigger("3.8.1.0", Helper.LastOpenendWithDmsVersion); //but not for versions after 3.8.1.0
    }
  }
}
