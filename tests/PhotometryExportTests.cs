/*
 * Checks the photometry exporter end to end on the sample database, and the I-table fixer on files
 * saved into a fresh one. The exporter is opened, given article ids, a language, a folder, a name
 * prefix and a format, then closed. The fixer is pointed at the database path and reports bad
 * files in its error list while it still processes the rest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PhotometryExport;
using Structure;
using Structure.FixTools;
using Structure.PhotometryCorrection.Implementation;
using Xunit;

namespace Tests
{
	public class PhotometryExportTests
	{
		[Theory]
		[InlineData(PhotometryType.Eulumdat, ".ldt", Dial.PhotometrySuite.Import.Public.PhotometryFileType.Eulumdat)]
		[InlineData(PhotometryType.Ies, ".ies", Dial.PhotometrySuite.Import.Public.PhotometryFileType.Ies)]
		public void ExporterWritesTheValidPhotometriesOfEachArticleUnderTheirOwnNames(PhotometryType type, string extension, Dial.PhotometrySuite.Import.Public.PhotometryFileType fileType)
		{
			// Article 400 has a surface whose photometry file (422) is marked as missing its LOR.
			var path = TestDatabase.CreateSample(@"
				INSERT INTO Node (ID, NodeTypeID, NodeSubTypeID, Name) VALUES (400, 4, 0, 'SL-400'), (410, 1, 5, NULL), (420, 2, 0, NULL), (421, 1, 3, NULL), (422, 5, 3, NULL);
				INSERT INTO NodeLink (ParentID, ChildID) VALUES (400, 410), (400, 420), (420, 421), (420, 124), (421, 422);
				INSERT INTO Link (ParentID, ChildID, ChildTableNameId) VALUES (422, 1, 2);
				INSERT INTO LanguageDependentInfo (ID, LanguageDependentInfoTypeID, Content) VALUES (70, 1, 'SL-400');
				INSERT INTO LanguageDependentInfoLink (ParentID, ChildID) VALUES (400, 70);
				INSERT INTO Information (ID, InformationTypeID) VALUES (70, 40);
				INSERT INTO InformationLink (ParentID, ChildID) VALUES (422, 70);");
			// A new folder per run, so Directory.GetFiles sees only this export's files.
			string folder = Path.Combine(Path.GetTempPath(), "evreza-export-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			var exporter = new PhotometryExporter(path);
			exporter.OpenCon();

			// Of these ids only 100 yields files, and 400 and 999 yield none. The repeated 100
			// gets a second file with the suffix _1 instead of overwriting the first.
			exporter.ExportPhotometries(new List<int> { 400, 100, 999, 100 }, 0, folder, "Draderex", type, false);

			exporter.CloseCon();
			Assert.Equal(new[] { "Draderex_SL-100" + extension, "Draderex_SL-100_1" + extension }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n).ToArray());
			using (var stream = new MemoryStream(System.IO.File.ReadAllBytes(Path.Combine(folder, "Draderex_SL-100" + extension))))
			{
				// The content is detected as the requested format and is not absolute photometry.
				Assert.Equal(fileType, Dial.PhotometrySuite.Import.Module.CreateFileTypeDetector().GetPhotometryTypeByContent(stream));
				Assert.False(new PhotometryModifier().IsAbsolutePhotometry(stream));
			}
		}

		[Fact]
		public void ITableFixerCorrectsAbsoluteFilesAndLeavesCorrectOnesAlone()
		{
			// File 1, a photometry file without content, comes first; it is reported, not fatal.
			var path = TestDatabase.Create(@"INSERT INTO DatabaseInfo VALUES ('3.10.0.0');
				INSERT INTO Node (ID, NodeTypeID, NodeSubTypeID) VALUES (1, 5, 3);
				INSERT INTO File (ID, FileName, FileContentID) VALUES (1, 'empty.ldt', NULL);
				INSERT INTO Link (ParentID, ChildID, ChildTableNameId) VALUES (1, 1, 2);");
			var dba = new DBA(path);
			dba.OpenDBConnection();
			var files = new[] { "absolute.ldt", "absolute.ies", "relative.ldt" }.Select(name => new Structure.File
			{
				ID = -1,
				NodeSubType = 3,
				FileName = name,
				BinaryContent = System.IO.File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name))
			}).ToList();
			// The later GetFile calls use files[i].ID, so the test relies on SaveFile replacing
			// the -1 with the stored ID.
			files.ForEach(f => dba.SaveFile(f, false));
			dba.CloseDBConnection();
			var modifier = new PhotometryModifier();
			// Precondition: absolute.ldt needs correction before the fixer runs.
			Assert.True(modifier.IsCorrectionOfITablesInAbsolutePhotometryNecessary(files[0]));
			var errors = new List<ErrorItem>();

			new AbsPhotometryITableFixer(errors).FixIssue(path);

			// Exactly one error, for the empty file; the fixer carries on with the files saved
			// after it.
			Assert.Contains("empty.ldt", Assert.Single(errors).Message);
			dba.OpenDBConnection();
			var corrected = dba.GetFile(files[0].ID, true, false);
			// Only absolute.ldt changes, and it stays absolute with nothing left to correct;
			// absolute.ies and relative.ldt keep their bytes.
			Assert.NotEqual(files[0].BinaryContent, corrected.BinaryContent);
			Assert.True(modifier.IsAbsolutePhotometry(corrected));
			Assert.False(modifier.IsCorrectionOfITablesInAbsolutePhotometryNecessary(corrected));
			Assert.Equal(files[1].BinaryContent, dba.GetFile(files[1].ID, true, false).BinaryContent);
			Assert.Equal(files[2].BinaryContent, dba.GetFile(files[2].ID, true, false).BinaryContent);
			dba.CloseDBConnection();
		}
	}
}
