using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Structure;
using Structure.LUMsearchManufFeatures.Features;

namespace PhotometryExport
{
	public enum PhotometryType
	{
		Eulumdat,
		Ies
	}

	/// <summary>
	/// Writes the photometry files of articles into a folder as LDT or IES, named after the
	/// manufacturer and the article; a name is never written twice by one exporter.
	/// </summary>
	public class PhotometryExporter
	{
		private readonly DBA _dba;
		private readonly HashSet<string> _writtenFileNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		public PhotometryExporter(string dbPath)
		{
			_dba = new DBA(dbPath);
		}

		public void OpenCon()
		{
			_dba.OpenDBConnection();
		}

		public void CloseCon()
		{
			_dba.CloseDBConnection();
		}

		/// <summary>
		/// Exports the photometry files of each article, as PhotometricFilesProvider finds them.
		/// Without allowInvalidPhotometries an invalid photometry is skipped. An article that fails
		/// does not stop the others.
		/// </summary>
		public void ExportPhotometries(List<int> articleNodeIds, int language, string folder, string manufacturerName, PhotometryType type, bool allowInvalidPhotometries)
		{
			foreach (int articleNodeId in articleNodeIds)
			{
				try
				{
					Article article = _dba.GetLuminaireUsingFileCache(articleNodeId, language);
					List<Structure.File> files = new PhotometricFilesProvider().GetFiles(article);
					for (int i = 0; i < files.Count; i++)
					{
						if (!allowInvalidPhotometries && IsInvalidPhotometry(files[i]))
						{
							continue;
						}
						string name = manufacturerName + "_" + (article.GetNumber(language) ?? article.GetName(language) ?? article.ID.ToString());
						if (files.Count > 1)
						{
							name += "_" + (i + 1);
						}
						System.IO.File.WriteAllBytes(Path.Combine(folder, UniqueFileName(Helper.CreateProperFileName(name), type)), Export(files[i], type));
					}
				}
				catch (Exception)
				{
					// The article is left out; the export goes on with the next one.
				}
			}
		}

		private static bool IsInvalidPhotometry(Structure.File file)
		{
			var surface = new PhotometricGeometry();
			surface.Files.Add(file);
			return ULDEngine.IsInvalidPhotometryFile(file) || ULDEngine.HasLeoInvalidPhotometry(new LEO { LightEmittingSurface = surface });
		}

		private static byte[] Export(Structure.File file, PhotometryType type)
		{
			using (var stream = new MemoryStream(file.BinaryContent))
			{
				var data = Dial.PhotometrySuite.Import.Module.CreatePhotometryParser().Parse(stream, false);
				if (type == PhotometryType.Ies)
				{
					return Dial.PhotometrySuite.Export.Module.CreateIesExport().ExportAsByteArray(data, Encoding.UTF8);
				}
				return Dial.PhotometrySuite.Export.Module.CreateLdtExport().ExportAsByteArray(data, Encoding.UTF8);
			}
		}

		private string UniqueFileName(string name, PhotometryType type)
		{
			string extension = type == PhotometryType.Ies ? ".ies" : ".ldt";
			string fileName = name + extension;
			for (int n = 1; _writtenFileNames.Contains(fileName); n++)
			{
				fileName = name + "_" + n + extension;
			}
			_writtenFileNames.Add(fileName);
			return fileName;
		}
	}
}
