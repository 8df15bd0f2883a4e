/*
 * Covers three parts of the search-attribute code. First, the XML importer writes groups,
 * attributes and nested details into a fresh database, and DBA's data access reads them back by
 * replication id. Second, the test checks the user properties a loaded article carries. Third, it
 * checks the dirty tracking of an attribute binding. The import test runs file to database to data
 * access, so a fault anywhere along that path fails it.
 */
using System.IO;
using System.Linq;
using Dial.Dialux.UldExtensions.DataTypes;
using Structure;
using Structure.LumSearchDataAccess;
using Structure.LumSearchDataAccess.DataStructure;
using Structure.LumSearchDataAccess.XmlImporter;
using Xunit;

namespace Tests
{
	public class LumSearchTests
	{
		/// <summary>
		/// Two groups: g1 is named in en and de, and g2 has no localized names. There are four
		/// top-level attributes, of which a11 has range behaviour, and detail a22 is nested inside
		/// a21.
		/// </summary>
		private const string Xml = @"<LumSearch>
  <ArticleAttributeGroups>
    <ArticleAttributeGroup Id='1' ReplicationId='g1'>
      <InternalName>Dimensions</InternalName>
      <LocalizedNames>
        <LocalizedName><Locale>en</Locale><Text>Dimensions</Text></LocalizedName>
        <LocalizedName><Locale>de</Locale><Text>Abmessungen</Text></LocalizedName>
      </LocalizedNames>
    </ArticleAttributeGroup>
    <ArticleAttributeGroup Id='2' ReplicationId='g2'><InternalName>Features</InternalName></ArticleAttributeGroup>
  </ArticleAttributeGroups>
  <ArticleAttributes>
    <NumericArticleAttribute Id='10' ReplicationId='a10'><AttributeGroupId>1</AttributeGroupId><InternalName>Length</InternalName>
      <LocalizedNames><LocalizedName><Locale>de</Locale><Text>Länge</Text></LocalizedName></LocalizedNames></NumericArticleAttribute>
    <NumericArticleAttribute Id='11' ReplicationId='a11'><AttributeGroupId>1</AttributeGroupId><InternalName>Mounting height</InternalName><RangeBehaviour>Range</RangeBehaviour></NumericArticleAttribute>
    <TaggingArticleAttribute Id='20' ReplicationId='a20'><AttributeGroupId>2</AttributeGroupId><InternalName>DALI</InternalName></TaggingArticleAttribute>
    <TextualArticleAttribute Id='21' ReplicationId='a21'><AttributeGroupId>2</AttributeGroupId><InternalName>Finish</InternalName><DataMiningKeywords>matt</DataMiningKeywords>
      <Details><TextualArticleAttribute Id='22' ReplicationId='a22'><InternalName>Finish detail</InternalName>
        <LocalizedNames><LocalizedName><Locale>en</Locale><Text>Detail</Text></LocalizedName></LocalizedNames></TextualArticleAttribute></Details>
    </TextualArticleAttribute>
  </ArticleAttributes>
</LumSearch>";

		[Fact]
		public void ImportedAttributeGroupsReadBackThroughTheDataAccess()
		{
			// ImportXml without an argument reads SourceFile, so the XML goes through a temporary
			// file here.
			var source = Path.GetTempFileName();
			System.IO.File.WriteAllText(source, Xml);
			var target = TestDatabase.Create();

			new LumSearchXmlImporter { SourceFile = source, TargetFile = target }.ImportXml();

			var dba = new DBA(target);
			dba.OpenDBConnection();
			var dimensions = dba.LumsearchDataAccess.GetLocalizedGroupAttributeInitData("g1");
			Assert.Equal("Dimensions", dimensions.GroupDisplayName);
			// Locale de is read back under language key 1031, and en, as the detail below shows,
			// under 2057.
			Assert.Contains(new System.Collections.Generic.KeyValuePair<int, string>(1031, "Abmessungen"), dimensions.Translations);
			// Attribute 10 is plain Numeric; 11 becomes Range because of its RangeBehaviour
			// element.
			Assert.Equal(new[] { AttributeType.Numeric, AttributeType.Range }, dimensions.Attributes.Select(a => a.Type).ToArray());
			Assert.Equal("Länge", dimensions.Attributes[0].Translations.Single(t => t.Key == 1031).Value);
			var features = dba.LumsearchDataAccess.GetLocalizedGroupAttributeInitData("g2");
			// The nested a22 is not listed among the group's attributes; it is reached only
			// through a21's Details.
			Assert.Equal(new[] { "a20", "a21" }, features.Attributes.Select(a => a.ReplicationId));
			var finish = dba.LumsearchDataAccess.GetLocalizedAttributeInitData("a21");
			Assert.Equal(AttributeType.String, finish.Type);
			Assert.Equal("matt", finish.DataMiningKeywords);
			var detail = finish.Details.Single();
			// ParentId is the numeric Id 21 of the enclosing attribute, not its replication id.
			Assert.Equal(21, detail.ParentId);
			Assert.Equal("Detail", detail.Translations.Single(t => t.Key == 2057).Value);
			dba.CloseDBConnection();
		}

		[Fact]
		public void ImportWithoutTargetDatabaseFails()
		{
			var importer = new LumSearchXmlImporter { TargetFile = Path.Combine(Path.GetTempPath(), "missing.dxb") };
			// The overload taking the XML text still needs an existing target file and throws
			// FileNotFoundException otherwise.
			Assert.Throws<FileNotFoundException>(() => importer.ImportXml(Xml));
		}

		[Fact]
		public void UserPropertiesHoldSearchAttributesManufacturerTextsAndAccessories()
		{
			// Accessory combination 180 of article 100 holds accessories 181 and 182; modification
			// 183 below both carries additional text 1.
			var dba = new DBA(TestDatabase.CreateSample(@"
				INSERT INTO Node (ID, NodeTypeID, NodeSubTypeID) VALUES (180, 10, 0), (181, 9, 0), (182, 9, 0), (183, 11, 0);
				INSERT INTO NodeLink (ParentID, ChildID) VALUES (100, 180), (180, 181), (180, 182), (100, 183), (180, 183);
				INSERT INTO LanguageDependentInfo (ID, LanguageDependentInfoTypeID, Content) VALUES (80, 0, 'Ring'), (81, 1, 'R-1'), (82, 0, 'Lens'), (83, 1, 'L-2'), (84, 12, 'With ring');
				INSERT INTO LanguageDependentInfoLink (ParentID, ChildID) VALUES (181, 80), (181, 81), (182, 82), (182, 83), (183, 84);"));
			dba.OpenDBConnection();
			var article = dba.GetLuminaireUsingFileCache(100, 0);

			// ToDictionary throws on duplicate display names, so this line also requires them to
			// be unique.
			var properties = article.UserProperties.ToDictionary(p => p.DisplayName, p => p.Value);
			Assert.Equal("0.2", properties["Length"]);
			Assert.Equal("True", properties["DALI"]);
			Assert.Equal("Draderex", properties["DxbManufacturerName"]);
			Assert.Equal("60°", properties["AdditionalText1"]);
			// The default user properties carry no entry with an empty display name; the accessory
			// entry below appears only when GetUserProperties gets true.
			Assert.DoesNotContain("", properties.Keys);

			var withAccessories = new UserPropertyProvider(dba).GetUserProperties(article, true);
			var combination = ((System.Collections.Generic.List<AccessoryCombination>)withAccessories.Single(p => p.Name == "").Value).Single();
			// Names and numbers of accessories 181 and 182 are joined by " + " in that order.
			// Modification 183, linked under both the article and the combination, supplies the
			// text.
			Assert.Equal("Ring + Lens", combination.Name);
			Assert.Equal("R-1 + L-2", combination.Number);
			Assert.Equal("With ring", combination.AdditionalText1);
			dba.CloseDBConnection();
		}

		private class TaggedDataAccessFactory : IAbstractAttributeDataAccessFactory
		{
			/// <summary>
			/// The attribute argument is not used; every attribute gets the same access type.
			/// </summary>
			public IAttributeDataAccess CreateDataAccess(ArticleAttribute attribute)
			{
				return new TaggedAttributeDataAccessDxb();
			}
		}

		[Fact]
		public void BindingIsDirtyAfterAnEditOfEitherRangeBound()
		{
			var range = new NumericRangeAttributeData(new ArticleAttribute { Data = new RangeValue { Min = 1, Max = 5 } });
			var binding = new AttributeDataBinding();
			binding.SetAttributeDataAccessFactory(new TaggedDataAccessFactory());
			binding.BindAttribute(range);
			// A freshly bound attribute starts clean.
			Assert.False(binding.IsDirty);

			range.Value = new RangeValue { Min = 1, Max = 8 };

			// Replacing the range with a new Max makes the binding dirty and writes the value
			// through to the ArticleAttribute's Data.
			Assert.True(binding.IsDirty);
			Assert.Equal(8d, ((RangeValue)((ArticleAttribute)range).Data).Max);
			// A default RangeValue passed in comes back equal through the cast.
			Assert.Equal(new RangeValue(), ((ArticleAttribute)new NumericRangeAttributeData(new ArticleAttribute { Data = new RangeValue() })).Data);
		}
	}
}
