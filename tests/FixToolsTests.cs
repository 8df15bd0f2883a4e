/*
 * Exercises the repair tools under Structure.FixTools against small databases made by
 * TestDatabase.Create. Each fixer answers UpdateRequired from the version of the database opened
 * last, and FixIssue changes the database file given by path. The tests seed rows by SQL, run the
 * fixer, then read the result back through Query. Fixers given an error list report problems
 * there, and the tests expect it empty after a clean run. Two tests run a fixer twice to show that
 * a second run adds nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Structure;
using Structure.FixTools;
using Xunit;

namespace Tests
{
	public class FixToolsTests
	{
		/// <summary>
		/// Opens its own DBA for one statement; the finally closes the connection even when the
		/// query throws, so no connection stays open into the next fixer run or assertion.
		/// </summary>
		private static DataTable Query(string path, string sql)
		{
			var dba = new DBA(path);
			dba.OpenDBConnection();
			try
			{
				return dba.ExecuteDBQuery(sql);
			}
			finally
			{
				dba.CloseDBConnection();
			}
		}

		[Theory]
		[InlineData("LampDataTablePreparation", "3.10.9.9", true)]
		[InlineData("LampDataTablePreparation", "3.11.0.0", false)]
		[InlineData("AbsolutePhotometry", "3.7.99.9", false)]
		[InlineData("AbsolutePhotometry", "3.8.0.0", true)]
		[InlineData("AbsolutePhotometry", "3.8.1.1", false)]
		[InlineData("CorrectNoLamps", "3.8.5.9", true)]
		[InlineData("CorrectNoLamps", "3.8.6.0", false)]
		[InlineData("AbsPhotometryITable", "3.10.2.9", true)]
		[InlineData("DcAdjustability", "3.8.3.1", false)]
		[InlineData("DcAdjustability", "3.8.3.0", true)]
		[InlineData("AddDynAttr", "3.9.0.9", true)]
		[InlineData("AddSearchTableColumns", "3.9.1.0", false)]
		[InlineData("CreateAttributeEntries", "3.9.0.0", true)]
		[InlineData("AfricanRegionTemplate", "3.10.2.0", true)]
		[InlineData("CountryToRegion", "3.10.2.1", false)]
		public void UpdateRequiredFollowsTheVersionOfTheDatabaseOpenedLast(string fixer, string lastVersion, bool required)
		{
			var path = TestDatabase.Create($"INSERT INTO DatabaseInfo VALUES ('{lastVersion}');");
			// Opening and closing the connection is needed only so this database's version becomes
			// the one the fixers read; UpdateRequired runs afterwards with no connection open.
			var dba = new DBA(path);
			dba.OpenDBConnection();
			dba.CloseDBConnection();

			var errors = new List<ErrorItem>();
			IIssueFixer issueFixer;
			switch (fixer)
			{
				case "LampDataTablePreparation": issueFixer = new LampDataTablePreparationFixer(); break;
				case "AbsolutePhotometry": issueFixer = new AbsolutePhotometryFixer(errors); break;
				case "CorrectNoLamps": issueFixer = new CorrectNoLampsForAbsoluteLuminaires(errors); break;
				case "AbsPhotometryITable": issueFixer = new AbsPhotometryITableFixer(errors); break;
				case "DcAdjustability": issueFixer = new DcAdjustabilityFixer(); break;
				case "AddDynAttr": issueFixer = new AddDynAttrSortNoAndFlagColumnFixer(); break;
				case "AddSearchTableColumns": issueFixer = new AddSearchTableColumns(); break;
				// CreateAttributeEntries takes a database path in its constructor, here the same
				// file.
				case "CreateAttributeEntries": issueFixer = new CreateAttributeEntries(path); break;
				case "AfricanRegionTemplate": issueFixer = new AfricanRegionTemplateFixer(errors); break;
				default: issueFixer = new CountryToRegionAssignmentFixer(errors); break;
			}
			Assert.Equal(required, issueFixer.UpdateRequired());
		}

		[Fact]
		public void DcAdjustabilityFixerRelinksRotatableAndTiltableArticles()
		{
			var path = TestDatabase.Create(@"
				INSERT INTO Node (ID, NodeTypeID) VALUES (28, 0), (29, 0), (30, 0), (100, 4), (101, 4);
				INSERT INTO _ArticleStatus VALUES (100), (101), (100);
				INSERT INTO NodeLink (ParentID, ChildID) VALUES (100, 30), (101, 28);");
			// Precondition: the link to 30 exists before the fix, so its absence afterwards is the
			// fixer's doing.
			Assert.Equal(1, Query(path, "SELECT * FROM NodeLink WHERE ChildID = 30").Rows.Count);

			new DcAdjustabilityFixer().FixIssue(path);

			var links = Query(path, "SELECT ParentID, ChildID FROM NodeLink ORDER BY ParentID, ChildID").Rows.Cast<DataRow>()
				.Select(r => r["ParentID"] + "-" + r["ChildID"]).ToArray();
			// Article 100 loses its link to 30 and gains 28 and 29, while article 101, already on
			// 28, gets nothing more. The duplicate status row for 100 produces no duplicate links.
			Assert.Equal(new[] { "100-28", "100-29", "101-28" }, links);
		}

		[Fact]
		public void ColumnFixersAddOnlyTheMissingColumns()
		{
			// SortNo already exists, so the fixers must add only Flag to DA_Category without
			// failing on the column that is present.
			var path = TestDatabase.Create("ALTER TABLE DA_Category ADD COLUMN SortNo INTEGER;");
			Assert.False(Query(path, "SELECT TOP 1 * FROM DA_Category").Columns.Contains("Flag"));
			Assert.False(Query(path, "SELECT TOP 1 * FROM DA_Attributes").Columns.Contains("ProductPart"));

			new AddDynAttrSortNoAndFlagColumnFixer().FixIssue(path);
			new AddSearchTableColumns().FixIssue(path);
			// The second run of AddSearchTableColumns finds its columns present and must leave the
			// table as it is.
			new AddSearchTableColumns().FixIssue(path);

			var category = Query(path, "SELECT TOP 1 * FROM DA_Category").Columns;
			Assert.True(category.Contains("Flag") && category.Contains("SortNo"));
			var attributes = Query(path, "SELECT TOP 1 * FROM DA_Attributes").Columns;
			Assert.True(attributes.Contains("ProductPart") && attributes.Contains("SearchCategory"));
		}

		[Fact]
		public void CreateAttributeEntriesCopiesTheRowsTheProductDatabaseLacks()
		{
			var template = TestDatabase.Create(@"
				INSERT INTO DA_Category VALUES (1, 'Housing', 1), (2, 'Optics', 1);
				INSERT INTO DA_Section VALUES (1, 'Lighting', 4, 0);
				INSERT INTO DA_Type VALUES (1, 'Text');
				INSERT INTO DA_SectionNodes VALUES (1, 4, 0), (1, 1, 1);");
			var product = TestDatabase.Create(@"
				INSERT INTO DA_Category VALUES (1, 'Housing', 1);
				INSERT INTO DA_SectionNodes VALUES (1, 4, 0);");

			// Run twice: the product database ends with exactly the template's rows, two
			// categories, one section, one type and two section nodes. Rows that were already
			// present or copied by the first run are not added again.
			new CreateAttributeEntries(template).FixIssue(product);
			new CreateAttributeEntries(template).FixIssue(product);

			Assert.Equal(new[] { "Housing", "Optics" }, Query(product, "SELECT Name FROM DA_Category ORDER BY ID").Rows.Cast<DataRow>().Select(r => (string)r[0]));
			Assert.Equal(1, Query(product, "SELECT * FROM DA_Section").Rows.Count);
			Assert.Equal(1, Query(product, "SELECT * FROM DA_Type").Rows.Count);
			Assert.Equal(2, Query(product, "SELECT * FROM DA_SectionNodes").Rows.Count);
		}

		[Fact]
		public void LampDataTablePreparationClearsTheReusableFlags()
		{
			var path = TestDatabase.Create("INSERT INTO LampData (ID, IsReusableLed) VALUES (1, 1), (2, 0);");

			new LampDataTablePreparationFixer().FixIssue(path);

			// Both the set flag and the cleared one end as DBNull, not 0.
			Assert.All(Query(path, "SELECT IsReusableLed FROM LampData").Rows.Cast<DataRow>(), r => Assert.IsType<DBNull>(r[0]));
		}

		[Fact]
		public void CorrectNoLampsSetsOneLampOnTheEquipmentOfAnAbsoluteLamp()
		{
			// Combination 20 holds equipment 11 and lamp 10; lamp 10 has absolute lamp data 1.
			// Combination 21 holds equipment 13 and lamp 12 with relative lamp data 2.
			var path = TestDatabase.Create(@"
				INSERT INTO Node (ID, NodeTypeID, NodeSubTypeID) VALUES (10, 1, 2), (11, 1, 1), (12, 1, 2), (13, 1, 1), (20, 2, 0), (21, 2, 0);
				INSERT INTO NodeLink (ParentID, ChildID) VALUES (20, 10), (20, 11), (21, 12), (21, 13);
				INSERT INTO LampData (ID, Load, Flux, IsAbsolutePhotometry) VALUES (1, 20, 2000, 1), (2, 58, 5200, 0);
				INSERT INTO Link (ParentID, ChildID, ChildTableNameId) VALUES (10, 1, 3), (12, 2, 3);
				INSERT INTO Information (ID, InformationTypeID, NumericContent) VALUES (100, 4, 3), (101, 4, 2);
				INSERT INTO InformationLink (ParentID, ChildID) VALUES (11, 100), (13, 101);");
			var errors = new List<ErrorItem>();

			new CorrectNoLampsForAbsoluteLuminaires(errors).FixIssue(path);

			Assert.Empty(errors);
			// Information 100, on equipment 11 beside absolute lamp 10, goes from 3 to 1, while
			// 101, on equipment 13 beside relative lamp 12, keeps 2.
			Assert.Equal(new[] { 1d, 2d }, Query(path, "SELECT NumericContent FROM Information ORDER BY ID").Rows.Cast<DataRow>().Select(r => (double)r[0]));
		}
	
		[Fact]
		public void AbsoluteEquipmentRepairRunsOnlyWhenAskedAndNotOnTheAutoUpdater()
		{
			var path = TestDatabase.Create();
			var fixer = new AbsoluteEquipmentFixer();
			// Only the flag passed to the DBA constructor decides the result; the fixer gets no
			// DBA, so the flag is process-wide state.
			new DBA(path, true);
			Assert.True(fixer.UpdateRequired());
			DBA.IsRunningOnAutoUpdater = true;
			Assert.False(fixer.UpdateRequired());
			// Reset before the next step, since the auto-updater flag is static and all tests
			// share the process.
			DBA.IsRunningOnAutoUpdater = false;
			new DBA(path, false);
			Assert.False(fixer.UpdateRequired());
		}

		[Fact]
		public void AbsoluteEquipmentFixerMergesEqualAbsoluteLamps()
		{
			// Lamps 10 and 12 are equal absolute lamps in combinations 20 and 21; lamp 14 has no parent.
			var path = TestDatabase.Create(@"
				INSERT INTO Node (ID, NodeTypeID, NodeSubTypeID) VALUES (10, 1, 2), (11, 1, 1), (12, 1, 2), (13, 1, 1), (14, 1, 2), (20, 2, 0), (21, 2, 0);
				INSERT INTO NodeLink (ParentID, ChildID) VALUES (20, 11), (20, 10), (21, 13), (21, 12);
				INSERT INTO LampData (ID, LightColor, ColorTemperature, ColorIndex, Load, Flux, IsAbsolutePhotometry, IsReusableLed) VALUES
					(1, '830', '3000', 80, 20, 2000, 1, NULL), (2, '830', '3000', 80, 20, 2000, 1, NULL), (3, '840', '4000', 80, 20, 2000, 1, NULL);
				INSERT INTO Spectrum (ID, Label) VALUES (1, 'LED');
				INSERT INTO Link (ParentID, ChildID, ChildTableNameId) VALUES (10, 1, 3), (12, 2, 3), (14, 3, 3), (10, 1, 6), (12, 1, 6), (14, 1, 6);");

			new AbsoluteEquipmentFixer().FixIssue(path);

			// Lamp 12, equal to lamp 10, is deleted and combination 21 relinked to 10; lamp 14,
			// which has no parent, is deleted too.
			Assert.Equal(new[] { 10, 11, 13, 20, 21 }, Query(path, "SELECT ID FROM Node ORDER BY ID").Rows.Cast<DataRow>().Select(r => (int)r[0]));
			Assert.Equal(new[] { "20-10", "20-11", "21-10", "21-13" }, Query(path, "SELECT ParentID, ChildID FROM NodeLink ORDER BY ParentID, ChildID").Rows.Cast<DataRow>()
				.Select(r => r["ParentID"] + "-" + r["ChildID"]));
			// Only lamp data 1 survives, and its IsReusableLed changes from NULL to True.
			Assert.Equal(new[] { "1:True" }, Query(path, "SELECT ID, IsReusableLed FROM LampData").Rows.Cast<DataRow>().Select(r => r[0] + ":" + r[1]));
		}

		[Fact]
		public void AbsolutePhotometryFixerMovesThePhotometryPictureToTheSingleAbsoluteLamp()
		{
			var path = TestDatabase.Create(@"
				INSERT INTO DatabaseInfo VALUES ('3.8.0.0');
				INSERT INTO Node (ID, NodeTypeID, NodeSubTypeID) VALUES (10, 1, 2), (11, 1, 1), (20, 2, 0);
				INSERT INTO NodeLink (ParentID, ChildID) VALUES (20, 11), (20, 10);
				INSERT INTO LampData (ID, IsAbsolutePhotometry) VALUES (1, 1);
				INSERT INTO Link (ParentID, ChildID, ChildTableNameId) VALUES (10, 1, 3);
				INSERT INTO LanguageDependentInfo (ID, LanguageDependentInfoTypeID, DialDefined, Content) VALUES (7, 7, 1, 'ldc.png');
				INSERT INTO LanguageDependentInfoLink (ParentID, ChildID) VALUES (11, 7);");
			new DBA(path).OpenDBConnection();
			var errors = new List<ErrorItem>();

			new AbsolutePhotometryFixer(errors).FixIssue(path);

			Assert.Empty(errors);
			// Info 7 moves from equipment 11 to the absolute lamp 10.
			Assert.Equal(new[] { "10-7" }, Query(path, "SELECT ParentID, ChildID FROM LanguageDependentInfoLink").Rows.Cast<DataRow>().Select(r => r[0] + "-" + r[1]));
		}

		[Fact]
		public void RegionFixersRemoveSwitzerlandFromAfrica()
		{
			// Region 50 is the template region, 51 the ordinary one; both are Africa with CH.
			var path = TestDatabase.Create(@"
				INSERT INTO Node (ID, NodeTypeID, NodeSubTypeID) VALUES (50, 6, 1), (51, 6, 0), (52, 6, 0);
				INSERT INTO LanguageDependentInfo (ID, LanguageDependentInfoTypeID, Content) VALUES (1, 0, 'Africa'), (2, 0, 'Africa'), (3, 0, 'Europe');
				INSERT INTO LanguageDependentInfoLink (ParentID, ChildID) VALUES (50, 1), (51, 2), (52, 3);
				INSERT INTO Country (ID, CountryCode) VALUES (1, 'CH'), (2, 'ZA');
				INSERT INTO Link (ParentID, ChildID, ChildTableNameId) VALUES (50, 1, 7), (50, 2, 7), (51, 1, 7), (51, 2, 7), (52, 1, 7);");
			var errors = new List<ErrorItem>();

			new AfricanRegionTemplateFixer(errors).FixIssue(path);
			// The template fixer removes country 1 (CH) only from template region 50; ordinary
			// region 51 still holds it until the country fixer runs.
			Assert.Equal(new[] { "50-2", "51-1", "51-2", "52-1" }, Query(path, "SELECT ParentID, ChildID FROM Link ORDER BY ParentID, ChildID").Rows.Cast<DataRow>().Select(r => r[0] + "-" + r[1]));
			new CountryToRegionAssignmentFixer(errors).FixIssue(path);

			Assert.Empty(errors);
			// The country fixer then removes CH from the ordinary African region 51, while
			// European region 52 keeps it and ZA stays where it was.
			Assert.Equal(new[] { "50-2", "51-2", "52-1" }, Query(path, "SELECT ParentID, ChildID FROM Link ORDER BY ParentID, ChildID").Rows.Cast<DataRow>().Select(r => r[0] + "-" + r[1]));
		}

		[Fact]
		public void CountryToRegionFixerWithoutADatabaseRecordsTheError()
		{
			var errors = new List<ErrorItem>();

			// An empty path makes the fixer fail inside, yet FixIssue returns normally and the
			// failure arrives as a NullReferenceException in the error list.
			new CountryToRegionAssignmentFixer(errors).FixIssue(string.Empty);

			Assert.IsType<NullReferenceException>(errors.Single().Exception);
		}
	}
}
