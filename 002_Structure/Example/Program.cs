/*
 * Loads one article from the catalogue named on the command line and writes its ULD file. It then
 * exports its photometry as Eulumdat into the folder and prints each new file with its size. The
 * DBA connection is closed before the exporter opens its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PhotometryExport;
using Structure;

namespace Example
{
	/// <summary>
	/// Saves an article's luminaire data file and exports its photometry as LDT into a folder.
	/// Usage: Example.exe catalogue.dxb articleNodeId folder
	/// </summary>
	internal static class Program
	{
		private static int Main(string[] args)
		{
			// Wrong usage exits with 2; success exits with 0.
			if (args.Length != 3)
			{
				Console.Error.WriteLine("Usage: Example.exe catalogue.dxb articleNodeId folder");
				return 2;
			}
			string database = args[0];
			// A non-numeric id throws here.
			int articleNodeId = int.Parse(args[1]);
			string folder = args[2];
			Directory.CreateDirectory(folder);
			// Snapshot taken so only new files are reported at the end; a file overwritten under
			// an existing name is not listed.
			var before = Directory.GetFiles(folder);

			var dba = new DBA(database);
			dba.OpenDBConnection();
			Article article = dba.GetLuminaireUsingFileCache(articleNodeId, 0);
			dba.CloseDBConnection();
			string uldFileName;
			if (!Helper.CreateUldFileName(article, out uldFileName))
			{
				// Without a name from Helper the node id is used, e.g. 42 gives "42.uld".
				uldFileName = articleNodeId + ".uld";
			}
			ULDEngine.CreateULDAndSaveToFile(article, Path.Combine(folder, uldFileName));

			var exporter = new PhotometryExporter(database);
			exporter.OpenCon();
			exporter.ExportPhotometries(new List<int> { articleNodeId }, 0, folder, article.Manufacturer, PhotometryType.Eulumdat, false);
			exporter.CloseCon();

			foreach (var file in Directory.GetFiles(folder).Except(before).OrderBy(f => f))
			{
				Console.WriteLine("Wrote " + file + " (" + new FileInfo(file).Length + " bytes)");
			}
			return 0;
		}
	}
}
