/*
 * Adds the Flag (BIT) and SortNo (INTEGER) columns to DA_Category when they are missing, so a
 * second run on an updated database changes nothing.
 */
namespace Structure.FixTools
{
  internal class AddDynAttrSortNoAndFlagColumnFixer : IIssueFixer
  {
    private DBA _dba;

    public void FixIssue(string pathToDatabaseToUpdate)
    {
      using (var dbaScope = new DbaConnectionScope(new DBA(pathToDatabaseToUpdate)))
      {
        // Must be set before the column checks, which read the database through this field.
        _dba = dbaScope.Dba;

        if (!IsFlagColumnExists())
          dbaScope.Dba.ExecuteDBNonQuery("ALTER TABLE DA_Category ADD COLUMN `Flag` BIT");
        if (!IsSortNumberColumnExists())
          dbaScope.Dba.ExecuteDBNonQuery("ALTER TABLE DA_Category ADD COLUMN `SortNo` INTEGER");
      }
    }

    public bool UpdateRequired()
    {
      return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.9.1.0");
    }

    private bool IsFlagColumnExists() => IsColumnExistsWithinTable("Flag");
    private bool IsSortNumberColumnExists() => IsColumnExistsWithinTable("SortNo");

    private bool IsColumnExistsWithinTable(string columnName)
    {
      // Column presence comes from the schema of a one-row query; each check runs its own query.
      var columns = _dba.ExecuteDBQuery("SELECT TOP 1 * FROM DA_Category").Columns;

      return columns.Contains(columnName);
    }
  }
}
