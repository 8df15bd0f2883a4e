/*
 * Adds the ProductPart and SearchCategory columns, each VarChar(255), to DA_Attributes when
 * missing; checking before altering leaves an already updated database unchanged.
 */
namespace Structure.FixTools
{
  internal class AddSearchTableColumns : IIssueFixer
  {
    private DBA _dba;

    public void FixIssue(string pathToDatabaseToUpdate)
    {
      using (var dbaScope = new DbaConnectionScope(new DBA(pathToDatabaseToUpdate)))
      {
        // The column checks below go through this field, so it is assigned before them.
        _dba = dbaScope.Dba;

        if (!IsProductPartColumnExists())
          dbaScope.Dba.ExecuteDBNonQuery("ALTER TABLE DA_Attributes ADD COLUMN `ProductPart` VarChar(255)");
        if (!IsSearchCategoryColumnExists())
          dbaScope.Dba.ExecuteDBNonQuery("ALTER TABLE DA_Attributes ADD COLUMN `SearchCategory` VarChar(255)");
      }
    }

    public bool UpdateRequired()
    {
      return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.9.1.0");
    }

    private bool IsProductPartColumnExists() => IsColumnExistsWithinTable("ProductPart");
    private bool IsSearchCategoryColumnExists() => IsColumnExistsWithinTable("SearchCategory");

    private bool IsColumnExistsWithinTable(string columnName)
    {
      var columns = _dba.ExecuteDBQuery("SELECT TOP 1 * FROM DA_Attributes").Columns;

      return columns.Contains(columnName);
    }
  }
}
