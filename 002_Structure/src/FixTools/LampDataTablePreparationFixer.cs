/*
 * Sets IsReusableLed to null on every LampData row in one transaction, but only if that column
 * exists. AbsoluteEquipmentFixer writes 1 for kept lamps and turns NULL rows into 0.
 */
using System;

namespace Structure.FixTools
{
  internal class LampDataTablePreparationFixer : IIssueFixer
  {
    private  DBA _dba;

    public void FixIssue(string pathToDatabaseToUpdate)
    {
      _dba = new DBA(pathToDatabaseToUpdate, false);

      try
      {
        _dba.OpenDBConnection();
        if (ColumnExistsWithinTable("IsReusableLed"))
        {
          _dba.BeginTransaction();
          _dba.ExecuteDBNonQuery("UPDATE LampData SET IsReusableLed = null;", null, true);
          _dba.EndTransaction();
        }
      }
      catch (Exception)
      {
        _dba.RollBackTransaction();
        // Rethrown after the rollback; the finally block still closes the connection.
        throw;
      }
      finally
      {
        _dba.CloseDBConnection();
      }
    }

    private bool ColumnExistsWithinTable(string columnName)
    {
      var columns = _dba.ExecuteDBQuery("SELECT TOP 1 * FROM LampData").Columns;

      return columns.Contains(columnName);
    }

    public bool UpdateRequired()
    {
      return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.11.0.0");
    }
  }
}
