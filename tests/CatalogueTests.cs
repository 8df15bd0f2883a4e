/*
 * Checks what the catalogue layer builds from the sample database. It loads an article in a given
 * language with its data items and light emitting objects, and saves a geometry combination and
 * reads it back through one open DBA. It also checks how GetLEO treats a combination without a
 * surface. Every test creates its own database with TestDatabase, so only the process-wide state
 * noted in the assembly attributes is shared.
 */
using System.Linq;
using Structure;
using Xunit;

namespace Tests
{
	public class CatalogueTests
	{
		[Theory]
		[InlineData(0, "Sample downlight", "Frosted cover")]
		[InlineData(1031, "Beispiel-Downlight", "Satinierte Abdeckung")]
		public void ArticleLoadsWithItsDataItemsInTheRequestedLanguage(int language, string name, string filterName)
		{
			var article = TestDatabase.LoadArticle(TestDatabase.CreateSample(), 100, language);

			Assert.Equal(name, article.GetName());
			Assert.Equal("SL-100", article.GetNumber());
			Assert.Equal("Draderex", article.Manufacturer);
			var dataItems = ULDEngine.GetDataItems(article);
			Assert.Equal(2, dataItems.Count);
			Assert.Equal(new[] { 0.2, 0.2, 0.1 }, new[] { dataItems[0].Geo.SizeX, dataItems[0].Geo.SizeY, dataItems[0].Geo.SizeZ });

			var leo = dataItems[0].LEOList.Single();
			Assert.Equal("LES1", leo.LightEmittingSurface.PartName);
			Assert.Equal("sample.ldt", leo.LightEmittingSurface.LDC.FileName);
			Assert.NotEmpty(leo.LightEmittingSurface.LDC.BinaryContent);
			// GetName(0) gets the same argument in both rows, yet the expected text follows the
			// language row, so the filter's names are loaded in the requested language.
			Assert.Equal(filterName, leo.Filter.GetName(0));
			Assert.Equal("Frosted", leo.Filter.SpectrumRef.Label);
			Assert.Equal(20d, leo.LampData.Equip.TotalLoad);
			Assert.Equal(2000d, leo.LampData.Lamp.LampData.Flux);
			var optional = leo.LampDataOptionals.Single();
			Assert.Equal(0, optional.OptionalID);
			Assert.Equal("LED module 3000", optional.Lamp.GetName());

			var second = dataItems[1].LEOList.Single();
			Assert.Equal("LES2", second.LightEmittingSurface.PartName);
			// Assert.Same, not Equal: both data items must hold the one lamp object and the one
			// photometry file object, not separate copies.
			Assert.Same(leo.LampData.Lamp, second.LampData.Lamp);
			Assert.Same(leo.LightEmittingSurface.LDC, second.LightEmittingSurface.LDC);
		}

		[Fact]
		public void GetLeoWithoutASurfaceThrowsOnlyWhenAsked()
		{
			var combi = new GeometryCombi();
			// Passing false turns the missing surface into a null result, while the default call
			// throws ArgumentException.
			Assert.Null(ULDEngine.GetLEO(combi, false));
			Assert.Throws<System.ArgumentException>(() => ULDEngine.GetLEO(combi));
		}

		[Fact]
		public void GeometryCombinationSavedAndReloadedKeepsItsParts()
		{
			var dba = new DBA(TestDatabase.CreateSample());
			dba.OpenDBConnection();
			var combi = dba.GetGeometryCombi(124);
			combi.Geometries.Remove(combi.Geometries.OfType<LampGeometry>().Single());
			combi.Geometries.Add(dba.GetLampUsingFileCache(130));

			dba.SaveGeometryCombi(combi);

			var reloaded = dba.GetGeometryCombi(124);
			// The kept part 125 comes first and the added lamp 130 after it, and the flux 3000 is
			// the reloaded lamp's.
			Assert.Equal(new[] { 125, 130 }, reloaded.Geometries.Select(g => g.ID));
			Assert.Equal(3000d, reloaded.Geometries.OfType<LampGeometry>().Single().LampData.Flux);
			dba.CloseDBConnection();
		}
	}
}
