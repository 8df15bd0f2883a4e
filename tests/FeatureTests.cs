/*
 * Extends the sample database by SQL and loads article 100 once through DBA. It then checks what
 * the feature provider built on that article returns for photometries, pictures, sketches, PDFs,
 * deep links and applications. The connection is closed before any getter runs, so the provider is
 * expected to answer from the loaded article alone.
 */
using System.Linq;
using Structure;
using Xunit;

namespace Tests
{
	public class FeatureTests
	{
		[Fact]
		public void FeatureProvidersReadTheArticlesFilesTextsAndApplications()
		{
			// Article 100 has an additional picture (150, linked twice here) and gets a sketch (161), a
			// PDF (162), a deep link and application 170 with its picture (163).
			var dba = new DBA(TestDatabase.CreateSample(@"
				INSERT INTO Node (ID, NodeTypeID, NodeSubTypeID) VALUES (161, 5, 61), (162, 5, 62), (163, 5, 1), (170, 12, 0);
				INSERT INTO NodeLink (ParentID, ChildID) VALUES (100, 150), (100, 161), (100, 162), (100, 170), (170, 163);
				INSERT INTO File (ID, FileName, FileContentID) VALUES (11, 'sketch.png', NULL), (12, 'mounting.pdf', NULL), (13, 'office.png', NULL);
				INSERT INTO Link (ParentID, ChildID, ChildTableNameId) VALUES (161, 11, 2), (162, 12, 2), (163, 13, 2);
				INSERT INTO LanguageDependentInfo (ID, LanguageDependentInfoTypeID, Content) VALUES (90, 8, 'https://example.org/sl-100'), (91, 0, 'Office'), (92, 2, 'Open-plan offices');
				INSERT INTO LanguageDependentInfoTranslation (LanguageDependentInfoID, LangID, Content) VALUES (90, 1031, 'https://example.org/de/sl-100'), (91, 1031, 'Büro');
				INSERT INTO LanguageDependentInfoLink (ParentID, ChildID) VALUES (100, 90), (170, 91), (170, 92);"));
			dba.OpenDBConnection();
			var features = new Structure.LUMsearchManufFeatures.LUMsearchManufFeatures(dba.GetLuminaireUsingFileCache(100, 0));
			dba.CloseDBConnection();

			Assert.Equal(new[] { "sample.ldt" }, features.GetAllPhotometricFiles().Select(f => f.FileName));
			// Picture 150 is reached through two links but appears once, so duplicate links yield
			// one entry.
			Assert.Equal(new[] { "front.png" }, features.GetAllAdditionalProductPictures().Select(f => f.FileName));
			Assert.Equal(new[] { "sketch.png" }, features.GetAllSketches().Select(f => f.FileName));
			Assert.Equal(new[] { "mounting.pdf" }, features.GetAllAdditionalPDFs().Select(p => p.Name));
			var links = features.GetDeeplinks();
			// Deep links and application texts are keyed by "en" for the base content and by the
			// language number as a string for each translation.
			Assert.Equal("https://example.org/sl-100", links["en"]);
			Assert.Equal("https://example.org/de/sl-100", links["1031"]);
			var application = features.GetAllApplications().Single();
			Assert.Equal("Büro", application.Name["1031"]);
			// Description 92 has no translation, so only its base text under "en" is checked.
			Assert.Equal("Open-plan offices", application.Description["en"]);
			// The application's image comes from picture node 163, linked below application 170
			// rather than below the article.
			Assert.Equal("office.png", application.Image.FileName);
		}
	}
}
