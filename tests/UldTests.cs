/*
 * Checks ULDEngine's export of articles: each test builds a sample database, loads an article
 * through DBA, sends or saves it, and reads the written .uld bytes back through ULDCreatorClass.
 * From those bytes it inspects the article name and id, light-emitting surfaces, lamp data,
 * filter, spectrum and user properties. HostProject sets ULD_HOST_PROJECT to a new temporary
 * folder, and the tests that call it then read only their own sent files from there. Further tests
 * cover sending one selected equipment, size and rotation from an .m4d model, invalid photometry,
 * the zip export per equipment, equipment hashing and test sends with negative ids.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Dial.Dialux.LuminaireDataTools;
using Dial.Dialux.UnifiedLuminaireData;
using Structure;
using Xunit;

namespace Tests
{
	public class UldTests
	{
		// Article 200 "Shoulder light" has one data item (210) whose surface LES1 has two equipments:
		// the 20 W main one and the 30 W optional one of the sample.
		private const string ShoulderLight = @"
			INSERT INTO Node (ID, NodeTypeID, NodeSubTypeID, Name) VALUES (200, 4, 0, 'SL-200'), (210, 1, 5, NULL), (220, 2, 0, NULL);
			INSERT INTO NodeLink (ParentID, ChildID) VALUES (200, 210), (200, 220), (220, 121), (220, 124), (220, 127);
			INSERT INTO LanguageDependentInfo (ID, LanguageDependentInfoTypeID, Content) VALUES (70, 0, 'Shoulder light'), (71, 1, 'SL-200');
			INSERT INTO LanguageDependentInfoLink (ParentID, ChildID) VALUES (200, 70), (200, 71);
			INSERT INTO Link (ParentID, ChildID, ChildTableNameId) VALUES (210, 1, 5);";

		/// <summary>
		/// The folder is only named, not created here. The environment variable is process-wide, so
		/// the most recent call decides where later sends go.
		/// </summary>
		private static string HostProject()
		{
			string folder = Path.Combine(Path.GetTempPath(), "evreza-host-" + Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("ULD_HOST_PROJECT", folder);
			return folder;
		}

		/// <summary>
		/// The bytes are passed by ref as an object so that the COM creator receives them as a safe
		/// array; the result is cast to IProductDisp6.
		/// </summary>
		private static IProductDisp6 ReadProduct(byte[] content)
		{
			object safeArray = content;
			return (IProductDisp6)new ULDCreatorClass().CreateFromSafearray(ref safeArray);
		}

		[Fact]
		public void SentArticleReachesTheHostProjectWithItsDataItemsLampsFilterAndUserProperties()
		{
			string project = HostProject();

			ULDEngine.CreateULDAndSendToProject(TestDatabase.LoadArticle(TestDatabase.CreateSample(), 100), false);

			var product = ReadProduct(System.IO.File.ReadAllBytes(Directory.GetFiles(project, "*.uld").Single()));
			Assert.Equal("Sample downlight", product.get_ArticleName());
			Assert.Equal(100, ((IProduct5)product).ArticleID);
			Assert.Equal(2, product.NrDataItems);
			var leos = product.GetLeos();
			Assert.Equal(new[] { "LES1", "LES2" }, leos.Select(l => l.Name).ToArray());
			// The first surface carries the lamp data of both equipments in order: flux 2000 with
			// load 20, then flux 3000 with load 30.
			var lampData = leos[0].LampData.Cast<ILampDataDisp5>().ToList();
			Assert.Equal(new[] { 2000d, 3000d }, lampData.Select(l => l.TotalFlux).ToArray());
			Assert.Equal(new[] { 20d, 30d }, lampData.Select(l => l.LampLoad).ToArray());
			Assert.Equal("LED module 2000", lampData[0].get_Name());
			Assert.Equal(1, leos[1].NrLampData);
			var filters = (IFilterControllerDisp)product.FilterController;
			var filter = (FilterObj)filters.get_FilterObj(0);
			Assert.Equal(1, filters.NrFilterObj);
			Assert.Equal("Frosted", filter.SpectrumName);
			Assert.Equal("Frosted cover", filter.get_ArticleName());
			var spectrum = filter.get_Spectrum().Values;
			// The spectrum holds 81 values; index 20 is compared to six decimal places.
			Assert.Equal(81, spectrum.Length);
			Assert.Equal(0.825, spectrum[20], 6);
			// User properties are read by index into a dictionary keyed by display name, so a
			// repeated display name would make ToDictionary throw.
			var properties = Enumerable.Range(0, product.NrUserProperties).Select(product.get_UserProperty).ToDictionary(p => p.DisplayName, p => p.Value);
			Assert.Equal("0.2", properties["Length"]);
			Assert.Equal("Draderex", properties["DxbManufacturerName"]);
		}

		[Fact]
		public void FilterWithoutSpectrumIsSentWithoutSpectrumValues()
		{
			string project = HostProject();

			// Every Link row with ChildTableNameId 6 is deleted, after which the filter keeps its
			// article name but is sent without a spectrum name.
			ULDEngine.CreateULDAndSendToProject(TestDatabase.LoadArticle(TestDatabase.CreateSample("DELETE FROM Link WHERE ChildTableNameId = 6;"), 100), false);

			var filter = (FilterObj)((IFilterControllerDisp)ReadProduct(System.IO.File.ReadAllBytes(Directory.GetFiles(project, "*.uld").Single())).FilterController).get_FilterObj(0);
			Assert.Equal("Frosted cover", filter.get_ArticleName());
			Assert.Null(filter.SpectrumName);
		}

		[Fact]
		public void SendWithSelectedEquipmentKeepsOnlyThatEquipmentsLampData()
		{
			string project = HostProject();
			var article = TestDatabase.LoadArticle(TestDatabase.CreateSample(), 100);

			// Equipment 129 is the one whose lamp data has flux 3000.
			var selected = article.GetEquipments().Single(e => e.ID == 129);

			ULDEngine.CreateULDAndSendToProjectWithSelectedEquipment(article, selected, false);
			// Sending twice writes two files with the same derived ArticleID, while article.ID
			// itself stays 100.
			ULDEngine.CreateULDAndSendToProjectWithSelectedEquipment(article, selected, false);

			Assert.Equal(100, article.ID);
			var products = Directory.GetFiles(project, "*.uld").Select(f => ReadProduct(System.IO.File.ReadAllBytes(f))).ToList();
			// The sent id is 100 XOR the equipment's hash; for example, a hash of 5 would give 100
			// ^ 5 = 97.
			Assert.Equal(new[] { 100 ^ selected.GetHashCode(), 100 ^ selected.GetHashCode() }, products.Select(p => ((IProduct5)p).ArticleID).ToArray());
			var leos = products[0].GetLeos();
			Assert.Equal(new[] { 3000d }, leos[0].LampData.Cast<ILampDataDisp5>().Select(l => l.TotalFlux).ToArray());
			// Only the selected equipment's lamp data is kept, so the second surface ends up with
			// none.
			Assert.Equal(0, leos[1].NrLampData);
		}

		[Fact]
		public void SurfaceOfAnM4dModelTakesTheModelsSizeAndRotation()
		{
			// Data item 110 gets the model model.m4d (node 180) with one light-emitting object.
			string model = BitConverter.ToString(Encoding.UTF8.GetBytes("LEO-A;0.15;0.05;0;0;90;45")).Replace("-", "");
			string project = HostProject();

			// The model is the text "LEO-A;0.15;0.05;0;0;90;45" written as a hex blob literal. The
			// first surface is expected to take 0.15, 0.05 and 0 as its size and 0, 90 and 45 as
			// its rotation.
			ULDEngine.CreateULDAndSendToProject(TestDatabase.LoadArticle(TestDatabase.CreateSample($@"
				INSERT INTO Node (ID, NodeTypeID, NodeSubTypeID) VALUES (180, 5, 6);
				INSERT INTO NodeLink (ParentID, ChildID) VALUES (110, 180);
				INSERT INTO File (ID, FileName, FileContentID) VALUES (20, 'model.m4d', 20);
				INSERT INTO FileContent (ID, Content) VALUES (20, X'{model}');
				INSERT INTO Link (ParentID, ChildID, ChildTableNameId) VALUES (180, 20, 2);"), 100), false);

			var leo = ReadProduct(System.IO.File.ReadAllBytes(Directory.GetFiles(project, "*.uld").Single())).GetLeos()[0];
			// Size and Rotation come back as object arrays holding doubles.
			Assert.Equal(new[] { 0.15, 0.05, 0 }, ((object[])leo.Size).Cast<double>().ToArray());
			Assert.Equal(new[] { 0d, 90, 45 }, ((object[])leo.Rotation).Cast<double>().ToArray());
		}

		[Fact]
		public void SavedFileAndReturnedSafeArrayHoldTheSameProduct()
		{
			var article = TestDatabase.LoadArticle(TestDatabase.CreateSample(), 100);
			string file = Path.GetTempFileName();

			ULDEngine.CreateULDAndSaveToFile(article, file);

			// The returned safe array must match the saved file byte for byte.
			Assert.Equal(ULDEngine.CreateULDAndReturnSafearray(article), System.IO.File.ReadAllBytes(file));
		}

		[Fact]
		public void ArticleWithInvalidPhotometryIsSentOnlyWhenAllowed()
		{
			var path = TestDatabase.CreateSample();
			var dba = new DBA(path);
			dba.OpenDBConnection();
			var photometry = dba.GetFile(122, true, false);
			var lines = Encoding.ASCII.GetString(photometry.BinaryContent).TrimEnd().Split(new[] { "\r\n" }, StringSplitOptions.None);
			// Replaces the last 19 lines of the photometry text with 19 lines of "0", keeping CRLF
			// line ends and a final CRLF. For example, 100 lines become 81 original lines followed
			// by 19 zeros.
			photometry.BinaryContent = Encoding.ASCII.GetBytes(string.Join("\r\n", lines.Take(lines.Length - 19).Concat(Enumerable.Repeat("0", 19))) + "\r\n");
			dba.SaveFile(photometry, false);
			dba.CloseDBConnection();
			var article = TestDatabase.LoadArticle(path, 100);
			string project = HostProject();

			Assert.True(ULDEngine.HasArticleInvalidPhotometries(article));
			ULDEngine.CreateULDAndSendToProject(article, false);
			// Without permission nothing is written: the folder either never appears or stays
			// empty.
			Assert.False(Directory.Exists(project) && Directory.GetFiles(project).Any());
			// The object cast picks the overload that takes an object; with true the invalid
			// article is written.
			ULDEngine.CreateULDAndSendToProject((object)article, true);
			Assert.Single(Directory.GetFiles(project, "*.uld"));
		}

		[Fact]
		public void ZipExportHoldsOneLuminaireFilePerEquipment()
		{
			var dba = new DBA(TestDatabase.CreateSample(ShoulderLight));
			string folder = Path.Combine(Path.GetTempPath(), "evreza-zip-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			dba.OpenDBConnection();

			// Article 200 yields one zip named from its number and name, holding one entry per
			// equipment.
			new UldZipExporter(dba, folder).ExportUldForEachEquipment(200);

			dba.CloseDBConnection();
			var zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(Directory.GetFiles(folder).Single());
			Assert.Equal("SL-200_Shoulder light.zip", Path.GetFileName(zip.Name));
			var entries = zip.Cast<ICSharpCode.SharpZipLib.Zip.ZipEntry>().ToList();
			Assert.Equal(2, entries.Count);
			var fluxes = entries.Select(e =>
			{
				using (var stream = zip.GetInputStream(e))
				using (var memory = new MemoryStream())
				{
					stream.CopyTo(memory);
					// Each entry must hold exactly one surface with one lamp data record; Single
					// fails otherwise.
					return ReadProduct(memory.ToArray()).GetLeos().Single().LampData.Cast<ILampDataDisp5>().Single().TotalFlux;
				}
			});
			Assert.Equal(new[] { 2000d, 3000d }, fluxes.OrderBy(f => f).ToArray());
			zip.Close();
		}

		[Fact]
		public void EquipmentHashTellsLampCountAndLoadApart()
		{
			// The first constructor argument does not change the hash, but swapping 2, 58 for 25,
			// 8 must give a different hash.
			Assert.NotEqual(new Equipment(1, 2, 58).CreateHash(), new Equipment(2, 25, 8).CreateHash());
			Assert.Equal(new Equipment(1, 2, 58).CreateHash(), new Equipment(3, 2, 58).CreateHash());
		}
	
		[Fact]
		public void TestSendsGetADecreasingNegativeArticleIdAndTheLanguagesOfTheArticle()
		{
			string project = HostProject();
			var article = TestDatabase.LoadArticle(TestDatabase.CreateSample(), 100);

			ULDEngine.CreateTestULDAndSendToProject(article);
			ULDEngine.CreateTestULDAndSendToProject(article);

			// Files are sorted by name, and the second test send must carry the first id minus
			// one.
			var ids = Directory.GetFiles(project, "*.uld").OrderBy(f => f)
				.Select(f => ((IProduct5)ReadProduct(System.IO.File.ReadAllBytes(f))).ArticleID).ToArray();
			Assert.True(ids[0] < 0);
			Assert.Equal(ids[0] - 1, ids[1]);
			// Only language 0 counts as complete, while 1031 still appears among all of the
			// article's languages.
			Assert.Equal(new[] { 0 }, ULDEngine.GetCompleteLanguages(article).ToArray());
			Assert.Equal(new[] { 0, 1031 }, ULDEngine.GetAllLanguageIds(article).OrderBy(l => l).ToArray());
		}
	}
}
