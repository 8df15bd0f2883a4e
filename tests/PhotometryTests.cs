/*
 * Tests the photometry modifier on the sample files, the rotation of a working photometric object,
 * and copying a product with its lamp data. Most tests load a file from the Data folder and run
 * one modifier operation. They then compare absolute state, format and integrated flux of input
 * and output.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Dial.Dialux.UnifiedLuminaireData;
using Dial.PhotometrySuite.Core.BaseFormat;
using Structure;
using Structure.PhotometryCorrection.Implementation;
using Xunit;
using File = Structure.File;

namespace Tests
{
	/// <summary>
	/// Photometry correction, rotation and the luminaire data the photometry travels in. The test
	/// files: relative.ldt (LOR 96 %, table fits it), absolute.ldt (luminaire flux 1200 lm, table
	/// only 1080 lm), relative.ies (2 x 500 lm, table 800 lm), absolute.ies, asymmetric.ldt (no
	/// symmetry, DFF 77.5 %).
	/// </summary>
	public class PhotometryTests
	{
		/// <summary>
		/// xUnit creates a new class instance for each test, so each test gets its own modifier.
		/// </summary>
		private readonly PhotometryModifier _modifier = new PhotometryModifier();

		private static string DataPath(string name)
		{
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name);
		}

		private static File Load(string name)
		{
			return new File { FileName = name, BinaryContent = System.IO.File.ReadAllBytes(DataPath(name)) };
		}

		private static bool IsIes(File file)
		{
			// IES files begin with IESNA, so this tells whether a conversion kept the input's
			// format.
			return Encoding.ASCII.GetString(file.BinaryContent).StartsWith("IESNA");
		}

		private double Flux(File file)
		{
			var photometry = _modifier.ConvertStructureFiletoIPhotometryObject(file);
			// Converts the file and sums the integrated fluxes of the first light emitting
			// object's distribution.
			return ((LightDistribution)photometry.ReadModel.Leos[0].Photometry.LightDistribution).IntegratedFluxes.Sum;
		}

		[Theory]
		[InlineData("relative.ldt", false)]
		[InlineData("absolute.ldt", true)]
		[InlineData("relative.ies", false)]
		[InlineData("absolute.ies", true)]
		public void TellsAbsolutePhotometry(string name, bool absolute)
		{
			var file = Load(name);
			Assert.Equal(absolute, _modifier.IsAbsolutePhotometry(file));
			Assert.Equal(absolute, _modifier.IsAbsolutePhotometry(new MemoryStream(file.BinaryContent)));
		}

		[Theory]
		[InlineData("relative.ldt", 5, true)]
		[InlineData("relative.ldt", 3, false)]
		[InlineData("relative.ldt", 0, false)]
		[InlineData("relative.ies", 25, true)]
		[InlineData("relative.ies", 5, false)]
		public void ConvertsRelativeToAbsoluteOnlyWithinTheLorTolerance(string name, int tolerance, bool converted)
		{
			var input = Load(name);
			File output;
			Assert.Equal(converted, _modifier.TryConvertRelativeToAbsolute(input, out output, tolerance));
			if (!converted)
			{
				// A refused conversion leaves output null.
				Assert.Null(output);
				return;
			}
			Assert.True(_modifier.IsAbsolutePhotometry(output));
			Assert.Equal(IsIes(input), IsIes(output));
			Assert.Equal(name, output.FileName);
		}

		[Theory]
		[InlineData("relative.ldt", 960)]
		[InlineData("relative.ies", 800)]
		public void ConvertsRelativeToAbsoluteWithoutLorCheck(string name, double luminaireFlux)
		{
			File output;
			Assert.True(_modifier.TryConvertRelativeToAbsolute(Load(name), out output));
			Assert.True(_modifier.IsAbsolutePhotometry(output));
			Assert.False(_modifier.IsCorrectionOfITablesInAbsolutePhotometryNecessary(output));
			// Without a tolerance the conversion succeeds for both files, and the IES result
			// carries the table's 800 lm.
			Assert.Equal(luminaireFlux, Flux(output), 0);
		}

		[Theory]
		[InlineData("absolute.ldt", true)]
		[InlineData("absolute.ies", false)]
		[InlineData("relative.ldt", false)]
		public void CorrectsTheITableOfAbsolutePhotometryWhoseFluxDiffers(string name, bool necessary)
		{
			var input = Load(name);
			Assert.Equal(necessary, _modifier.IsCorrectionOfITablesInAbsolutePhotometryNecessary(input));

			File output;
			Assert.Equal(necessary, _modifier.TryCorrectITablesInAbsolutePhotometryFile(input, out output));
			byte[] streamOutput;
			Assert.Equal(necessary, _modifier.TryCorrectITablesInAbsolutePhotometryFile(new MemoryStream(input.BinaryContent), out streamOutput));
			// output is read even when no correction was needed, so for readable files the file
			// overload is expected to hand back a result either way.
			Assert.Equal(output.BinaryContent, streamOutput);

			Assert.Equal(IsIes(input), IsIes(output));
			Assert.Equal(_modifier.IsAbsolutePhotometry(input), _modifier.IsAbsolutePhotometry(output));
			Assert.False(_modifier.IsCorrectionOfITablesInAbsolutePhotometryNecessary(output));
			// absolute.ldt is rescaled from its 1080 lm table to the 1200 lm luminaire flux; files
			// that needed nothing keep their flux, to six decimals.
			Assert.Equal(necessary ? 1200 : Flux(input), Flux(output), 6);
		}

		[Fact]
		public void UnreadablePhotometryIsRejected()
		{
			var file = new File { BinaryContent = Encoding.ASCII.GetBytes("no photometry\r\n") };
			// The two overloads differ on unreadable content: the file overload throws
			// ArgumentException, the stream overload returns false.
			Assert.Throws<ArgumentException>(() => _modifier.IsAbsolutePhotometry(file));
			Assert.False(_modifier.IsAbsolutePhotometry(new MemoryStream(file.BinaryContent)));
			Assert.False(_modifier.IsCorrectionOfITablesInAbsolutePhotometryNecessary(file));
			File output;
			Assert.False(_modifier.TryCorrectITablesInAbsolutePhotometryFile(file, out output));
			Assert.Null(output);
			Assert.False(_modifier.TryConvertRelativeToAbsolute(file, out output));
			Assert.False(_modifier.TryConvertRelativeToAbsolute(file, out output, 5));
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void RotatingTwiceAroundC0C180RestoresTheTable(bool fromFile)
		{
			string path = DataPath("asymmetric.ldt");
			byte[] content = System.IO.File.ReadAllBytes(path);
			var photometry = fromFile ? new WorkingPhotometricObject(path) : new WorkingPhotometricObject(content);
			var original = ReadLdtTable(content);

			photometry.Rotate180AroundC0C180();
			var once = ReadLdtTable(photometry.GetPhotometry(false, null));
			Assert.Equal(original.Count, once.Count);
			foreach (var entry in original)
			{
				// One rotation maps each (C, gamma) to ((360 - C) mod 360, 180 - gamma), e.g. (90,
				// 30) to (270, 150) and (0, 0) to (0, 180).
				Assert.Equal(entry.Value, once[Tuple.Create((360 - entry.Key.Item1) % 360, 180 - entry.Key.Item2)]);
			}
			// EtaB changes from 77.5 to 100 - 77.5 = 22.5; the second rotation restores both the
			// table and 77.5.
			Assert.Equal(22.5, photometry.EtaB, 6);

			photometry.Rotate180AroundC0C180();
			Assert.Equal(original, ReadLdtTable(photometry.GetPhotometry(false, null)));
			Assert.Equal(77.5, photometry.EtaB, 6);
		}

		[Fact]
		public void PhotometryWithDatabaseEditorInfoKeepsTheTextsAndFillsAnEmptyFileName()
		{
			// Code page 28591 is Latin-1, which keeps ü as one byte each way, so the text compares
			// exactly.
			var latin1 = Encoding.GetEncoding(28591);
			string[] lines = latin1.GetString(System.IO.File.ReadAllBytes(DataPath("relative.ldt"))).Split(new[] { "\r\n" }, StringSplitOptions.None);
			lines[8] = "Leuchte für Büros";
			// Entry 8 gets non-ASCII text and entry 10 is emptied. With true and a name, the text
			// must survive and the empty entry be filled with the given name.
			lines[10] = "";

			var output = latin1.GetString(new WorkingPhotometricObject(latin1.GetBytes(string.Join("\r\n", lines))).GetPhotometry(true, "new.ldt")).Replace("\r\n", "\n").Split('\n');

			Assert.Equal("Leuchte für Büros", output[8]);
			Assert.Equal("new.ldt", output[10]);
		}

		/// <summary>
		/// The intensities of an LDT without symmetry, by C and gamma angle.
		/// </summary>
		private static Dictionary<Tuple<double, double>, double> ReadLdtTable(byte[] ldt)
		{
			// Assumes CRLF lines and a 0 at index 2, the no-symmetry case this reader handles.
			string[] lines = Encoding.ASCII.GetString(ldt).Split(new[] { "\r\n" }, StringSplitOptions.None);
			Assert.Equal("0", lines[2]);
			int mc = int.Parse(lines[3]), ng = int.Parse(lines[5]), lampSets = int.Parse(lines[25]);
			// The numeric block starts after 26 header entries, six per lamp set and ten more. It
			// holds mc C angles, then ng gamma angles, then the intensities C by C.
			double[] numbers = lines.Skip(26 + 6 * lampSets + 10).Where(l => l.Length > 0)
				.Select(l => double.Parse(l, CultureInfo.InvariantCulture)).ToArray();
			var table = new Dictionary<Tuple<double, double>, double>();
			for (int c = 0; c < mc; c++)
			{
				for (int g = 0; g < ng; g++)
				{
					// The intensity for C index c and gamma index g sits at mc + ng + c * ng + g;
					// with mc = 4 and ng = 3, c = 1 and g = 2 gives 4 + 3 + 3 + 2 = 12.
					table.Add(Tuple.Create(numbers[c], numbers[mc + g]), numbers[mc + ng + c * ng + g]);
				}
			}
			return table;
		}

		[Fact]
		public void ProductCopyKeepsThePhotometryAndOnlyTheChosenLampData()
		{
			var leo = new LightEmittingObjClass { ID = 7, Name = "Top" };
			leo.LoadFile(DataPath("relative.ies"));
			foreach (double flux in new[] { 800.0, 1600.0 })
			{
				var lamp = new LampDataClass { NrLamps = 1, TotalFlux = flux };
				lamp.set_Name(0, "LED " + flux);
				leo.AddLampData(lamp);
			}
			var dataItem = new DataItemClass();
			dataItem.AddLightEmittingObj(leo);
			var product = new ProductClass();
			product.AddDataItem(dataItem);

			var copy = product.CreateCopy();
			// Keeps only lamp data index 1, the 1600 lm one, in the copy.
			copy.RemoveAllLampDatasExcept(1);

			var copiedLeo = copy.GetLeos().Single();
			Assert.Equal(1, copiedLeo.NrLampData);
			Assert.Equal("LED 1600", ((ILampDataDisp5)copiedLeo.LampData[0]).get_Name());
			Assert.Equal(leo.Size, copiedLeo.Size);
			Assert.Equal(leo.SaveAsSafearray(1), ((LightEmittingObj)copiedLeo).SaveAsSafearray(1));
			// The original still has both lamp data, so removing them in the copy did not touch
			// the source.
			Assert.Equal(2, leo.NrLampData);
		}
	}
}
