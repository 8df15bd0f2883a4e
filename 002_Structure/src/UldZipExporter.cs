/*
 * Exports one ZIP per article with one ULD per equipment. The article is loaded and turned into
 * one complete ULD, and all LEOs are checked for equal lamp data counts. The ULD is then split
 * into copies that each keep lamp data index i. Each copy is named from a configurable placeholder
 * pattern with duplicate suffixes, and the archive is written into the target folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

namespace Structure
{
	public class UldZipExporter
	{
		private readonly DBA _dba;
		private readonly string _folderPath;

		/// <summary>
		/// Used only when the UldZipFileNamePattern setting is empty.
		/// </summary>
		private string DefaultZipFileNamePattern =>
			"<Manufacturer_Name>_<Article_Name>_<Article_EAN>_<Lamp_Name>_<Lamp_Power>_" +
			"<Lamp_Number>_<Lamp_ZVEI>_<Lamp_Flux>_<Lamp_CCT>_<Lamp_Socket>_<Lamp_LightColour>_" +
			"<Lamp_CRI>_<Lamp_Type>_<Lamp_Ilcos>";

		public UldZipExporter(DBA dba, string folderPath)
		{
			_dba = dba;
			_folderPath = folderPath;
		}

		public void ExportUldForEachEquipment(int articleNodeId)
		{
			var article = _dba.GetLuminaireUsingFileCache(articleNodeId, 0);
			var uldComplete = ULDEngine.CreateComplexULD(article, false);

			// Must run before the split, because the split count comes from the first LEO and
			// index i is applied to every LEO.
			CheckLeosForLampDataCountEquality(uldComplete);

			var ulds = CreateUldsWithOneEquipment(uldComplete).ToList();
			ZipAndSaveUlds(ulds, article);
		}

		private void CheckLeosForLampDataCountEquality(Dial.Dialux.UnifiedLuminaireData.IProductDisp6 uldToSplit)
		{
			var leos = uldToSplit.GetLeos();
			// A ULD with no LEOs throws here, because index 0 does not exist.
			int lampDataCountOfFirstLeo = leos[0].NrLampData;

			if (!leos.TrueForAll(leo => leo.NrLampData == lampDataCountOfFirstLeo))
			{
				throw new InvalidOperationException("ULD requires the same amount of Equipments and Lamps for all LEOs");
			}
		}

		private IEnumerable<Dial.Dialux.UnifiedLuminaireData.IProductDisp6> CreateUldsWithOneEquipment(Dial.Dialux.UnifiedLuminaireData.IProductDisp6 uldToSplit)
		{
			// Yields lazily, one full copy per lamp data index, so 3 entries give 3 ULDs; the
			// caller's ToList forces all of them.
			var lampDataCount = uldToSplit.GetLeos()[0].NrLampData;

			for (int i = 0; i < lampDataCount; i++)
			{
				var singleLampUld = uldToSplit.CreateCopy();
				singleLampUld.RemoveAllLampDatasExcept(i);

				yield return singleLampUld;
			}
		}

		private void ZipAndSaveUlds(List<Dial.Dialux.UnifiedLuminaireData.IProductDisp6> ulds, Article article)
		{
			var uldsWithNames = new List<Tuple<string, byte[]>>();
			// Shared across all ULDs of the article so that repeated names get numeric suffixes.
			var setOfFileNames = new HashSet<string>();

			for (int i = 0; i < ulds.Count; i++)
			{
				string fileName = GetUldFilename(ulds[i], article, setOfFileNames);
				byte[] content = (byte[])ulds[i].SaveSafeArray();
				uldsWithNames.Add(new Tuple<string, byte[]>(fileName, content));
			}

			string zipFilePath = GetZipFilePath(article);

			CreateZipArchive(uldsWithNames, zipFilePath);
		}

		private void CreateZipArchive(IEnumerable<Tuple<string, byte[]>> uldsWithNames, string zipFilePath)
		{
			using (var memoryStream = new MemoryStream())
			using (var zipOutputStream = new ZipOutputStream(memoryStream))
			{
				// SharpZipLib levels run from 0 to 9; 3 is light compression.
				zipOutputStream.SetLevel(3); 

				foreach (var uldWithName in uldsWithNames)
				{
					var entry = new ZipEntry(uldWithName.Item1){DateTime = DateTime.Now};

					zipOutputStream.PutNextEntry(entry);
					StreamUtils.Copy(new MemoryStream(uldWithName.Item2), zipOutputStream, new byte[4096]);
				}

				zipOutputStream.CloseEntry();
				// Closing the zip stream writes the end of the archive; with IsStreamOwner false
				// this leaves memoryStream to the using block, and ToArray then reads the complete
				// archive.
				zipOutputStream.IsStreamOwner = false;
				zipOutputStream.Close();
				memoryStream.Position = 0;

				byte[] result = memoryStream.ToArray();

				System.IO.File.WriteAllBytes(zipFilePath, result);
			}
		}

		private string GetZipFilePath(Article article)
		{
            // The Helper naming is preferred and forced to a .zip extension; otherwise the cleaned
            // article name plus ".zip" is used.
            if (Helper.CreateUldFileName(article, out string zipFileName))
			{
				return Path.Combine(_folderPath, Path.ChangeExtension(zipFileName, "zip"));
			}

			zipFileName = Helper.CreateProperFileName(article.GetName(0));
			return Path.Combine(_folderPath, zipFileName + ".zip");
		}

		private string GetUldFilename(Dial.Dialux.UnifiedLuminaireData.IProductDisp6 uld, Article article,
			HashSet<string> existingFileNames)
		{
			// If pattern naming fails, a GUID is returned directly, with no .uld extension and no
			// entry in the name set.
			if (!CreateFileNameFromUldZipPattern(uld, article, out string uldFileName))
			{
				return Guid.NewGuid().ToString();
			}

			uldFileName = Helper.CreateProperFileName(uldFileName);

			// Duplicates are checked before the extension is added, so the set holds names without
			// ".uld".
			uldFileName = IncrementFileNameIfRequired(uldFileName, existingFileNames);

			// The extension check ignores case, so "X.ULD" is kept as it is.
			if (!uldFileName.ToLower().EndsWith(".uld"))
			{
				return uldFileName + ".uld";
			}

			return uldFileName;
		}

		public bool CreateFileNameFromUldZipPattern(Dial.Dialux.UnifiedLuminaireData.IProductDisp6 uld, Article article, out string fileName)
		{
			string pattern = ToolSettingsAccess.GetOptionSave("UldZipFileNamePattern", string.Empty);
			fileName = string.Empty;

			if (uld == null || article == null)
			{
				return false;
			}

			// Names come from the first LEO's first lamp data; after the split, that is the
			// equipment this ULD kept.
			var lampData = (Dial.Dialux.UnifiedLuminaireData.ILampDataDisp5) uld.GetLeos().First().LampData[0];

			if (string.IsNullOrEmpty(pattern))
			{
				pattern = DefaultZipFileNamePattern;
			}

			pattern = pattern.Replace("<Manufacturer_Name>", article.Manufacturer);
			pattern = pattern.Replace("<Article_ID>", article.ID.ToString());
			pattern = pattern.Replace("<Article_Name>", article.GetName());
			pattern = pattern.Replace("<Article_Number>", article.GetNumber());
			pattern = pattern.Replace("<Article_Identifier>", article.InternalIdentifier);
            pattern = pattern.Replace("<Article_EAN>", article.Ean);
			pattern = pattern.Replace("<Lamp_Name>", lampData.get_Name());
			pattern = pattern.Replace("<Lamp_Power>", lampData.LampLoad.ToString(CultureInfo.InvariantCulture));
			pattern = pattern.Replace("<Lamp_Number>", lampData.get_ArticleNo());
			pattern = pattern.Replace("<Lamp_Flux>", lampData.TotalFlux.ToString(CultureInfo.InvariantCulture));
			pattern = pattern.Replace("<Lamp_CCT>", lampData.ColorTemperature.ToString());
			pattern = pattern.Replace("<Lamp_Socket>", lampData.Socket);
			pattern = pattern.Replace("<Lamp_LightColour>", lampData.get_Color());
			pattern = pattern.Replace("<Lamp_CRI>", lampData.ColorIndex.ToString());
			pattern = pattern.Replace("<Lamp_Type>", lampData.LampType);

			// The result is cleaned here and cleaned again by GetUldFilename.
			fileName = Helper.CreateProperFileName(pattern);

			return true;
		}

		private string IncrementFileNameIfRequired(string fileName, HashSet<string> existingFileNames)
		{
			if (existingFileNames.Contains(fileName))
			{
				fileName = AppendFileNameIncrement(fileName, existingFileNames);
			}

			// The final name is recorded so that later duplicates see it.
			existingFileNames.Add(fileName);

			return fileName;
		}

		private string AppendFileNameIncrement(string fileName, HashSet<string> existingFileNames)
		{
			int fileNameIncrement = 1;
			string incrementedFileName = fileName;

			// Tries base_1, base_2 and so on: with {A, A_1} already taken, "A" becomes "A_2".
			while (existingFileNames.Contains(incrementedFileName))
			{
				incrementedFileName = fileName + $"_{fileNameIncrement++}";
			}

			return incrementedFileName;
		}
	}
}
