/*
 * Builds a NewDbSupporter over the sample catalogue, using a search-table profile read from the
 * test output folder. The first test checks the search table it produces: the column layout and
 * integer id columns, and the German texts, numbers and ids recorded for each product part and
 * category. The second test checks which languages count as present in that table. It also checks
 * that article 100 still loads through the supporter's DBA in every language and that CloseCon
 * leaves the connection closed.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using NewDatabaseSupport;
using Xunit;

namespace Tests
{
	public class SearchTableTests
	{
		/// <summary>
		/// The profile SQL is passed as raw bytes, with an empty string as the second constructor
		/// argument.
		/// </summary>
		private static NewDbSupporter Supporter(string path)
		{
			var profile = System.IO.File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SearchTableProfile.sql"));
			return new NewDbSupporter(path, string.Empty, profile);
		}

		/// <summary>
		/// Filters rows by ProductPart and Category and returns one column as text. Single makes
		/// the assertion fail when a pair has zero rows or several rows.
		/// </summary>
		private static string Value(DataTable table, string part, string category, string column = "Value")
		{
			return table.Select($"ProductPart='{part}' AND Category='{category}'").Single()[column].ToString();
		}

		[Fact]
		public void SearchTableHoldsTheArticleGroupsAndLampsInTheRequestedLanguage()
		{
			var table = Supporter(TestDatabase.CreateSample()).GetDataBaseSearchTable(1031);

			Assert.Equal(new[] { "Language", "ProductPart", "Category", "Value", "NumericValue", "ParentId", "ArticleNodeId", "Id" },
				table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
			Assert.All(new[] { "ParentId", "ArticleNodeId", "Id" }, c => Assert.Equal(typeof(int), table.Columns[c].DataType));
			Assert.Equal("Beispiel-Downlight", Value(table, "Article", "Name"));
			Assert.Equal("SL-100", Value(table, "Article", "Number"));
			Assert.Equal("LED-Einbaudownlight", Value(table, "Article", "DescriptionText"));
			Assert.Equal("60°", Value(table, "Article", "AdditionalText1"));
			Assert.Equal("0.2;0.2;0.1", Value(table, "Article", "DimensionOfFirstDataItem"));
			Assert.Equal("150", Value(table, "Article", "AdditionalPicture", "Id"));
			Assert.Equal("Downlights", Value(table, "Group2", "Name"));
			Assert.Equal("301", Value(table, "Group2", "Name", "ParentId"));
			Assert.Equal("LED", Value(table, "Group9", "Name"));
			// Lamp flux rows may repeat, so Distinct and OrderBy reduce them to the values 2000
			// and 3000 before comparing.
			Assert.Equal(new[] { 2000d, 3000d }, table.Select("ProductPart='Lamp' AND Category='Flux'").Select(r => (double)r["NumericValue"]).Distinct().OrderBy(v => v).ToArray());
			// Every row of the table must belong to article node 100.
			Assert.All(table.Rows.Cast<DataRow>(), r => Assert.Equal(100, (int)r["ArticleNodeId"]));
		}

		/// <summary>
		/// 0 and 1031 count as present and 1036 does not, yet article 100 still loads with number
		/// SL-100 in all three languages.
		/// </summary>
		[Theory]
		[InlineData(0, true)]
		[InlineData(1031, true)]
		[InlineData(1036, false)]
		public void LanguageIsInTheSearchTableWhenItHasTexts(int language, bool present)
		{
			var supporter = Supporter(TestDatabase.CreateSample());
			Assert.Equal(present, supporter.IsLanguageInSearchTable(language));
			supporter.Dba.OpenDBConnection();
			Assert.Equal("SL-100", supporter.Dba.GetLuminaireUsingFileCache(100, language).GetNumber());
			supporter.CloseCon();
			Assert.Equal(ConnectionState.Closed, supporter.Dba.State);
		}
	}
}
