/*
 * Inserts attribute rows from a template database that are missing in the product database, across
 * four `DA_` tables, using one transaction on the product connection. Both connections stay open
 * through `DbaConnectionScope` for the whole using block.
 */
namespace Structure.FixTools
{
    /// <summary>
    /// As of TFS#77392 certain attribute sections/categories/Photometry nodes might be missing.
    /// Try to insert these missing entries if they are missing in the database.
    /// </summary>
    internal class CreateAttributeEntries : DbSetSyncFixer
    {
        private readonly string _pathToTemplateDatabase;

        public CreateAttributeEntries(string pathToTemplateDatabase)
        {
            _pathToTemplateDatabase = pathToTemplateDatabase;
        }

        public override void FixIssue(string pathToDatabaseToUpdate)
        {
            using (var prodScope = new DbaConnectionScope(new DBA(pathToDatabaseToUpdate)))
            using (var templateScope = new DbaConnectionScope(new DBA(_pathToTemplateDatabase)))
            {
                var prod = prodScope.Dba;
                var template = templateScope.Dba;
                // `EndTransaction` is reached only after all four syncs return; an exception in
                // any of them leaves the using block before that call.
                prod.BeginTransaction();
                // These three tables include `ID` in their inserted columns, so template IDs are
                // copied and also used in the existence check.
                SyncTableIfDbSetsAreMissing(prod, template, "DA_Category", new[] { "ID", "Name", "SectionId" });
                SyncTableIfDbSetsAreMissing(prod, template, "DA_Section", new[] { "ID", "Name", "NodeType", "NodeSubType" });
                SyncTableIfDbSetsAreMissing(prod, template, "DA_Type", new[] { "ID", "Name" });
                // Passing "SectionId" as the id column means no generated `ID` is added. A row
                // counts as present only when `SectionId`, `NodeTypeId` and `NodeSubTypeId` all
                // match.
                SyncTableIfDbSetsAreMissing(prod, template, "DA_SectionNodes", "SectionId", new[] { "SectionId", "NodeTypeId", "NodeSubTypeId" });
                prod.EndTransaction();
            }
        }

        public override bool UpdateRequired()
        {
            return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.9.1.0");
        }
    }
}
