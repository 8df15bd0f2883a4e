// Plain stand-in for the host lighting-design program's luminaire-data components
// (Dial.Dialux.UnifiedLuminaireData, Dial.Dialux.LuminaireDataTools): an in-memory product with
// data items, light-emitting objects (LEOs), lamp data, filters and spectra, saved to and loaded from
// bytes in a plain XML format of its own (the LEO photometry inside as LDT text in base64). A LEO
// imports LDT or IES and exports LDT through the PhotometrySuite replacement; its PhotometricObj
// holds the full-circle table in cd/klm, EtaA = light output ratio % and EtaB = downward share %,
// and its Size is taken from the photometry's luminous area (m). ULDCreator.SendToProject stands in
// for handing the luminaire to the running host program: it saves the product as the next numbered
// .uld file (1.uld, 2.uld, ...) into the folder named by the environment variable ULD_HOST_PROJECT
// (default: uld-host-project in the temp folder). Indexed COM properties are a property returning
// an indexable list plus get_X/set_X methods, so both call forms work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Dial.Dialux.UldExtensions.DataTypes;
using Dial.PhotometrySuite.Core;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Import;

namespace Dial.Dialux.UnifiedLuminaireData
{
	public interface IProduct
	{
		void AddDataItem(IDataItem dataItem);
	}

	public interface IProduct5
	{
		int ArticleID { get; set; }
	}

	public interface IProductDisp6
	{
		int NrDataItems { get; }
		IList<object> DataItem { get; }
		object get_DataItem(int index);
		IFilterController FilterController { get; set; }
		string Manufacturer { get; set; }
		void set_ArticleName(short language, string name);
		string get_ArticleName(short language = 0);
		void set_ArticleNo(short language, string number);
		string get_ArticleNo(short language = 0);
		int NrUserProperties { get; }
		void AddUserProperty(string name, short language, string displayName, object value);
		IUserPropertyDisp get_UserProperty(int index);
		object SaveSafeArray();
	}

	public interface IUserPropertyDisp
	{
		string Name { get; }
		short Language { get; }
		string DisplayName { get; }
		object Value { get; }
	}

	/// <summary>
	/// Texts by language; a language without its own text reads the one of language 0.
	/// </summary>
	internal class Texts : Dictionary<short, string>
	{
		internal string Get(short language)
		{
			string text;
			return TryGetValue(language, out text) || TryGetValue(0, out text) ? text : "";
		}
	}

	internal class UserProperty : IUserPropertyDisp
	{
		public string Name { get; set; }
		public short Language { get; set; }
		public string DisplayName { get; set; }
		public object Value { get; set; }
	}

	public class ProductClass : IProduct, IProduct5, IProductDisp6
	{
		private readonly List<object> _dataItems = new List<object>();
		internal readonly Texts ArticleNames = new Texts();
		internal readonly Texts ArticleNumbers = new Texts();
		internal readonly List<IUserPropertyDisp> UserProperties = new List<IUserPropertyDisp>();

		public int ArticleID { get; set; }
		public int NrDataItems { get { return _dataItems.Count; } }
		public IList<object> DataItem { get { return _dataItems; } }
		public IFilterController FilterController { get; set; }
		public string Manufacturer { get; set; }
		public int NrUserProperties { get { return UserProperties.Count; } }
		public void AddDataItem(IDataItem dataItem) { _dataItems.Add(dataItem); }
		public object get_DataItem(int index) { return _dataItems[index]; }
		public void set_ArticleName(short language, string name) { ArticleNames[language] = name; }
		public string get_ArticleName(short language = 0) { return ArticleNames.Get(language); }
		public void set_ArticleNo(short language, string number) { ArticleNumbers[language] = number; }
		public string get_ArticleNo(short language = 0) { return ArticleNumbers.Get(language); }

		public void AddUserProperty(string name, short language, string displayName, object value)
		{
			UserProperties.Add(new UserProperty { Name = name, Language = language, DisplayName = displayName, Value = value });
		}

		public IUserPropertyDisp get_UserProperty(int index) { return UserProperties[index]; }

		/// <summary>
		/// The whole product as bytes (see UldFormat).
		/// </summary>
		public object SaveSafeArray() { return UldFormat.Save(this); }
	}

	public interface IDataItem
	{
		void AddLightEmittingObj(LightEmittingObj leo);
	}

	public interface IDataItemDisp8
	{
		string Name { get; set; }
		int NrDataItems { get; }
		IList<object> DataItem { get; }
		object get_DataItem(int index);
		int NrLightEmittingObj { get; }
		IList<object> LightEmittingObj { get; }
		object get_LightEmittingObj(int index);
		int NrEmergencyLightEmittingObj { get; }
		IList<object> EmergencyLightEmittingObj { get; }
		int Shape3D { get; set; }
		object Size { get; set; }
	}

	/// <summary>
	/// A data item; its lists are live, so child data items and emergency LEOs are added to them.
	/// </summary>
	public class DataItemClass : IDataItem, IDataItemDisp8
	{
		private readonly List<object> _dataItems = new List<object>();
		private readonly List<object> _leos = new List<object>();
		private readonly List<object> _emergencyLeos = new List<object>();

		public string Name { get; set; } = "";
		public int NrDataItems { get { return _dataItems.Count; } }
		public IList<object> DataItem { get { return _dataItems; } }
		public int NrLightEmittingObj { get { return _leos.Count; } }
		public IList<object> LightEmittingObj { get { return _leos; } }
		public int NrEmergencyLightEmittingObj { get { return _emergencyLeos.Count; } }
		public IList<object> EmergencyLightEmittingObj { get { return _emergencyLeos; } }
		public int Shape3D { get; set; }
		public object Size { get; set; } = new object[] { 0.0, 0.0, 0.0 };
		public void AddLightEmittingObj(LightEmittingObj leo) { _leos.Add(leo); }
		public object get_DataItem(int index) { return _dataItems[index]; }
		public object get_LightEmittingObj(int index) { return _leos[index]; }
	}

	public interface LightEmittingObj
	{
		void LoadFile(string fileName);
		void LoadFromSafearray(ref object content);
		object SaveAsSafearray(int format);
		PhotometricObj PhotometricObj { get; }
	}

	public interface ILightEmittingObjDisp8
	{
		int ID { get; set; }
		string Name { get; set; }
		int Shape2D { get; set; }
		object Size { get; set; }
		object Position { get; set; }
		object Rotation { get; set; }
		int NrLampData { get; }
		IList<object> LampData { get; }
		void AddLampData(object lampData);
		void RemoveLampData(int index);
		void LoadFromSafearray(ref object content);
	}

	public class LightEmittingObjClass : LightEmittingObj, ILightEmittingObjDisp8
	{
		private readonly List<object> _lampData = new List<object>();
		// The photometry last loaded; its header is written again by SaveAsSafearray.
		private PhotometryData _photometry;

		public int ID { get; set; }
		public string Name { get; set; } = "";
		public int Shape2D { get; set; }
		public object Size { get; set; } = new object[] { 0.0, 0.0, 0.0 };
		public object Position { get; set; } = new object[] { 0.0, 0.0, 0.0 };
		public object Rotation { get; set; } = new object[] { 0.0, 0.0, 0.0 };
		public int NrLampData { get { return _lampData.Count; } }
		public IList<object> LampData { get { return _lampData; } }
		public PhotometricObj PhotometricObj { get; private set; } = new PhotometricObj();
		internal bool HasPhotometry { get { return _photometry != null; } }
		public void AddLampData(object lampData) { _lampData.Add(lampData); }
		public void RemoveLampData(int index) { _lampData.RemoveAt(index); }

		public void LoadFile(string fileName)
		{
			object content = System.IO.File.ReadAllBytes(fileName);
			LoadFromSafearray(ref content);
		}

		/// <summary>
		/// Imports LDT or IES bytes: the table, EtaA/EtaB and the size of the luminous area.
		/// </summary>
		public void LoadFromSafearray(ref object content)
		{
			var data = (PhotometryData)new PhotometryParser(LorReturnMode.Tried).Parse(new MemoryStream((byte[])content), true);
			double[] cPlanes;
			double[,] i2;
			data.GetFullTablePerKlm(out cPlanes, out i2);
			PhotometricObj = new PhotometricObj(cPlanes, (double[])data.GAngles.Clone(), i2, data.EffectiveLorPercent, data.Dff);
			Size = data.LuminousSizeMetres().Cast<object>().ToArray();
			_photometry = data;
		}

		/// <summary>
		/// Format 1: LDT (ISO-8859-1) of the current PhotometricObj table with the loaded header.
		/// </summary>
		public object SaveAsSafearray(int format)
		{
			if (format != 1) throw new ArgumentOutOfRangeException(nameof(format), "Only format 1 (LDT) is written.");
			if (_photometry == null) throw new InvalidOperationException("No photometry is loaded.");
			var p = PhotometricObj;
			return PhotometryText.Latin1.GetBytes(Ldt.Write(_photometry.WithTable(p.CPlane, p.GAngle, p.I2, p.EtaA, p.EtaB)));
		}
	}

	/// <summary>
	/// The intensity table of a LEO: C planes, gamma angles and I2[c, g], with the light output
	/// ratios EtaA (total) and EtaB (downward share).
	/// </summary>
	public class PhotometricObj
	{
		public PhotometricObj() : this(new double[0], new double[0], new double[0, 0], 0, 0)
		{
		}

		internal PhotometricObj(double[] cPlanes, double[] gAngles, double[,] i2, double etaA, double etaB)
		{
			CPlane = cPlanes;
			GAngle = gAngles;
			I2 = i2;
			EtaA = etaA;
			EtaB = etaB;
		}

		public int NrCPlanes { get { return CPlane.Length; } }
		public int NrGAngles { get { return GAngle.Length; } }
		public double[] CPlane { get; }
		public double[] GAngle { get; }
		public double[,] I2 { get; }
		public double EtaA { get; }
		public double EtaB { get; set; }
	}

	public interface ILampDataDisp5
	{
		int NrLamps { get; set; }
		double LampLoad { get; set; }
		double TotalFlux { get; set; }
		string ColorTemperature { get; set; }
		int ColorIndex { get; set; }
		string Socket { get; set; }
		string LampType { get; set; }
		string get_Name(short language = 0);
		void set_Name(short language, string name);
		string get_ArticleNo(short language = 0);
		void set_ArticleNo(short language, string number);
		string get_Color(short language = 0);
		void set_Color(short language, string color);
	}

	public class LampDataClass : ILampDataDisp5
	{
		internal readonly Texts Names = new Texts();
		internal readonly Texts ArticleNumbers = new Texts();
		internal readonly Texts Colors = new Texts();

		public int NrLamps { get; set; }
		public double LampLoad { get; set; }
		public double TotalFlux { get; set; }
		public string ColorTemperature { get; set; } = "";
		public int ColorIndex { get; set; }
		public string Socket { get; set; } = "";
		public string LampType { get; set; } = "";
		public string get_Name(short language = 0) { return Names.Get(language); }
		public void set_Name(short language, string name) { Names[language] = name; }
		public string get_ArticleNo(short language = 0) { return ArticleNumbers.Get(language); }
		public void set_ArticleNo(short language, string number) { ArticleNumbers[language] = number; }
		public string get_Color(short language = 0) { return Colors.Get(language); }
		public void set_Color(short language, string color) { Colors[language] = color; }
	}

	public interface IFilterController
	{
	}

	public interface IFilterControllerDisp
	{
		int NrFilterObj { get; }
		object get_FilterObj(int index);
		void AddFilterObj(FilterObj filter);
		int NrFilterRelationObj { get; }
		object get_FilterRelationObj(int index);
		void AddFilterRelationObj(IFilterRelationObjDisp relation);
	}

	public class FilterControllerClass : IFilterController, IFilterControllerDisp
	{
		internal readonly List<FilterObj> Filters = new List<FilterObj>();
		internal readonly List<IFilterRelationObjDisp> Relations = new List<IFilterRelationObjDisp>();

		public int NrFilterObj { get { return Filters.Count; } }
		public int NrFilterRelationObj { get { return Relations.Count; } }
		public object get_FilterObj(int index) { return Filters[index]; }
		public void AddFilterObj(FilterObj filter) { Filters.Add(filter); }
		public object get_FilterRelationObj(int index) { return Relations[index]; }
		public void AddFilterRelationObj(IFilterRelationObjDisp relation) { Relations.Add(relation); }
	}

	public interface FilterObj
	{
		int ID { get; set; }
		string SpectrumName { get; set; }
		void set_ArticleName(short language, string name);
		string get_ArticleName(short language = 0);
		void set_ArticleNo(short language, string number);
		string get_ArticleNo(short language = 0);
		void put_Spectrum(_SPECTRUM spectrum);
		_SPECTRUM get_Spectrum();
	}

	public class FilterObjClass : FilterObj
	{
		internal readonly Texts ArticleNames = new Texts();
		internal readonly Texts ArticleNumbers = new Texts();
		private _SPECTRUM _spectrum;

		public int ID { get; set; }
		public string SpectrumName { get; set; }
		public void set_ArticleName(short language, string name) { ArticleNames[language] = name; }
		public string get_ArticleName(short language = 0) { return ArticleNames.Get(language); }
		public void set_ArticleNo(short language, string number) { ArticleNumbers[language] = number; }
		public string get_ArticleNo(short language = 0) { return ArticleNumbers.Get(language); }
		public void put_Spectrum(_SPECTRUM spectrum) { _spectrum = spectrum; }
		public _SPECTRUM get_Spectrum() { return _spectrum; }
	}

	public interface IFilterRelationObjDisp
	{
		int ID { get; set; }
		int LeoID { get; set; }
		void AddFilterObjID(int filterId);
	}

	public class FilterRelationObjClass : IFilterRelationObjDisp
	{
		internal readonly List<int> FilterIds = new List<int>();

		public int ID { get; set; }
		public int LeoID { get; set; }
		public void AddFilterObjID(int filterId) { FilterIds.Add(filterId); }
	}

	public struct _SPECTRUM
	{
		public double[] Values;
		public tagSpectrumType Type;
	}

	public enum tagSpectrumType
	{
		tagSpectrumType_Transmittance
	}

	/// <summary>
	/// The stand-in's own product file: UTF-8 XML, one element per object (Product, DataItem, Leo,
	/// EmergencyLeo, LampData, UserProperty, FilterController, Filter, FilterRelation), texts per
	/// language as child elements, numbers in XML form, vectors as space-separated numbers and a
	/// LEO's photometry as base64 LDT.
	/// </summary>
	internal static class UldFormat
	{
		internal static byte[] Save(ProductClass product)
		{
			var filters = product.FilterController as FilterControllerClass;
			var root = new XElement("Product",
				new XAttribute("ArticleID", product.ArticleID),
				Attribute("Manufacturer", product.Manufacturer),
				SaveTexts("ArticleName", product.ArticleNames),
				SaveTexts("ArticleNo", product.ArticleNumbers),
				product.UserProperties.Select(SaveUserProperty),
				product.DataItem.Select(d => SaveDataItem((DataItemClass)d)),
				filters == null ? null : new XElement("FilterController",
					filters.Filters.Select(f => SaveFilter((FilterObjClass)f)),
					filters.Relations.Select(r => (FilterRelationObjClass)r).Select(r => new XElement("FilterRelation",
						new XAttribute("ID", r.ID), new XAttribute("LeoID", r.LeoID), new XAttribute("FilterIds", string.Join(" ", r.FilterIds))))));
			using (var stream = new MemoryStream())
			{
				new XDocument(root).Save(stream);
				return stream.ToArray();
			}
		}

		internal static ProductClass Load(byte[] content)
		{
			XElement root;
			using (var stream = new MemoryStream(content))
			{
				root = XDocument.Load(stream).Root;
			}
			var product = new ProductClass { ArticleID = (int)root.Attribute("ArticleID"), Manufacturer = (string)root.Attribute("Manufacturer") };
			LoadTexts(root, "ArticleName", product.ArticleNames);
			LoadTexts(root, "ArticleNo", product.ArticleNumbers);
			foreach (var e in root.Elements("UserProperty"))
			{
				object value = e.Attribute("Value") != null ? (object)(string)e.Attribute("Value")
					: e.Attribute("Combinations") != null ? e.Elements("AccessoryCombination").Select(LoadCombination).ToList() : null;
				product.AddUserProperty((string)e.Attribute("Name"), (short)(int)e.Attribute("Language"), (string)e.Attribute("DisplayName"), value);
			}
			foreach (var e in root.Elements("DataItem")) product.AddDataItem(LoadDataItem(e));
			var controller = root.Element("FilterController");
			if (controller != null)
			{
				var filters = new FilterControllerClass();
				foreach (var e in controller.Elements("Filter")) filters.AddFilterObj(LoadFilter(e));
				foreach (var e in controller.Elements("FilterRelation"))
				{
					var relation = new FilterRelationObjClass { ID = (int)e.Attribute("ID"), LeoID = (int)e.Attribute("LeoID") };
					foreach (double id in Numbers((string)e.Attribute("FilterIds"))) relation.AddFilterObjID((int)id);
					filters.AddFilterRelationObj(relation);
				}
				product.FilterController = filters;
			}
			return product;
		}

		private static XAttribute Attribute(string name, object value)
		{
			return value == null ? null : new XAttribute(name, value);
		}

		private static XAttribute Vector(string name, object values)
		{
			return values == null ? null : new XAttribute(name, string.Join(" ", ((IEnumerable)values).Cast<object>().Select(v => XmlConvert.ToString(Convert.ToDouble(v, CultureInfo.InvariantCulture)))));
		}

		private static double[] Numbers(string text)
		{
			return text == null ? null : text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(XmlConvert.ToDouble).ToArray();
		}

		private static object[] LoadVector(XElement e, string name)
		{
			double[] values = Numbers((string)e.Attribute(name));
			return values == null ? null : values.Cast<object>().ToArray();
		}

		private static IEnumerable<XElement> SaveTexts(string name, Texts texts)
		{
			return texts.Select(t => new XElement(name, new XAttribute("Language", t.Key), t.Value));
		}

		private static void LoadTexts(XElement parent, string name, Texts texts)
		{
			foreach (var e in parent.Elements(name)) texts[(short)(int)e.Attribute("Language")] = e.Value;
		}

		/// <summary>
		/// A value is a text (attribute Value) or a list of accessory combinations (attribute
		/// Combinations and one child element each); other values are kept as their text.
		/// </summary>
		private static XElement SaveUserProperty(IUserPropertyDisp property)
		{
			var combinations = property.Value as List<AccessoryCombination>;
			return new XElement("UserProperty",
				Attribute("Name", property.Name), new XAttribute("Language", property.Language), Attribute("DisplayName", property.DisplayName),
				combinations != null ? new XAttribute("Combinations", combinations.Count) : Attribute("Value", property.Value == null ? null : Convert.ToString(property.Value, CultureInfo.InvariantCulture)),
				combinations == null ? null : combinations.Select(c => new XElement("AccessoryCombination",
					typeof(AccessoryCombination).GetProperties().Select(p => Attribute(p.Name, p.GetValue(c))))));
		}

		private static AccessoryCombination LoadCombination(XElement e)
		{
			var combination = new AccessoryCombination();
			foreach (var p in typeof(AccessoryCombination).GetProperties())
			{
				var a = e.Attribute(p.Name);
				if (a != null) p.SetValue(combination, Convert.ChangeType(a.Value, p.PropertyType, CultureInfo.InvariantCulture));
			}
			return combination;
		}

		private static XElement SaveDataItem(DataItemClass item)
		{
			return new XElement("DataItem",
				Attribute("Name", item.Name), new XAttribute("Shape3D", item.Shape3D), Vector("Size", item.Size),
				item.LightEmittingObj.Select(l => SaveLeo("Leo", (LightEmittingObjClass)l)),
				item.EmergencyLightEmittingObj.Select(l => SaveLeo("EmergencyLeo", (LightEmittingObjClass)l)),
				item.DataItem.Select(d => SaveDataItem((DataItemClass)d)));
		}

		private static DataItemClass LoadDataItem(XElement e)
		{
			var item = new DataItemClass { Name = (string)e.Attribute("Name"), Shape3D = (int)e.Attribute("Shape3D"), Size = LoadVector(e, "Size") };
			foreach (var l in e.Elements("Leo")) item.AddLightEmittingObj(LoadLeo(l));
			foreach (var l in e.Elements("EmergencyLeo")) item.EmergencyLightEmittingObj.Add(LoadLeo(l));
			foreach (var d in e.Elements("DataItem")) item.DataItem.Add(LoadDataItem(d));
			return item;
		}

		private static XElement SaveLeo(string name, LightEmittingObjClass leo)
		{
			return new XElement(name,
				new XAttribute("ID", leo.ID), Attribute("Name", leo.Name), new XAttribute("Shape2D", leo.Shape2D),
				Vector("Size", leo.Size), Vector("Position", leo.Position), Vector("Rotation", leo.Rotation),
				leo.HasPhotometry ? new XElement("Photometry", Convert.ToBase64String((byte[])leo.SaveAsSafearray(1))) : null,
				leo.LampData.Select(l => SaveLampData((LampDataClass)l)));
		}

		private static LightEmittingObjClass LoadLeo(XElement e)
		{
			var leo = new LightEmittingObjClass();
			var photometry = e.Element("Photometry");
			if (photometry != null)
			{
				object content = Convert.FromBase64String(photometry.Value);
				leo.LoadFromSafearray(ref content);
			}
			leo.ID = (int)e.Attribute("ID");
			leo.Name = (string)e.Attribute("Name");
			leo.Shape2D = (int)e.Attribute("Shape2D");
			leo.Size = LoadVector(e, "Size");
			leo.Position = LoadVector(e, "Position");
			leo.Rotation = LoadVector(e, "Rotation");
			foreach (var l in e.Elements("LampData")) leo.AddLampData(LoadLampData(l));
			return leo;
		}

		private static XElement SaveLampData(LampDataClass lamp)
		{
			return new XElement("LampData",
				new XAttribute("NrLamps", lamp.NrLamps), new XAttribute("LampLoad", lamp.LampLoad), new XAttribute("TotalFlux", lamp.TotalFlux),
				Attribute("ColorTemperature", lamp.ColorTemperature), new XAttribute("ColorIndex", lamp.ColorIndex),
				Attribute("Socket", lamp.Socket), Attribute("LampType", lamp.LampType),
				SaveTexts("Name", lamp.Names), SaveTexts("ArticleNo", lamp.ArticleNumbers), SaveTexts("Color", lamp.Colors));
		}

		private static LampDataClass LoadLampData(XElement e)
		{
			var lamp = new LampDataClass
			{
				NrLamps = (int)e.Attribute("NrLamps"), LampLoad = (double)e.Attribute("LampLoad"), TotalFlux = (double)e.Attribute("TotalFlux"),
				ColorTemperature = (string)e.Attribute("ColorTemperature"), ColorIndex = (int)e.Attribute("ColorIndex"),
				Socket = (string)e.Attribute("Socket"), LampType = (string)e.Attribute("LampType")
			};
			LoadTexts(e, "Name", lamp.Names);
			LoadTexts(e, "ArticleNo", lamp.ArticleNumbers);
			LoadTexts(e, "Color", lamp.Colors);
			return lamp;
		}

		private static XElement SaveFilter(FilterObjClass filter)
		{
			var spectrum = filter.get_Spectrum();
			return new XElement("Filter",
				new XAttribute("ID", filter.ID), Attribute("SpectrumName", filter.SpectrumName),
				new XAttribute("SpectrumType", (int)spectrum.Type), Vector("Spectrum", spectrum.Values),
				SaveTexts("ArticleName", filter.ArticleNames), SaveTexts("ArticleNo", filter.ArticleNumbers));
		}

		private static FilterObjClass LoadFilter(XElement e)
		{
			var filter = new FilterObjClass { ID = (int)e.Attribute("ID"), SpectrumName = (string)e.Attribute("SpectrumName") };
			filter.put_Spectrum(new _SPECTRUM { Values = Numbers((string)e.Attribute("Spectrum")), Type = (tagSpectrumType)(int)e.Attribute("SpectrumType") });
			LoadTexts(e, "ArticleName", filter.ArticleNames);
			LoadTexts(e, "ArticleNo", filter.ArticleNumbers);
			return filter;
		}
	}
}

namespace Dial.Dialux.LuminaireDataTools
{
	using Dial.Dialux.UnifiedLuminaireData;

	public interface ULDCreator
	{
		object Product { get; set; }
		void SendToProject();
		void SaveULD(string fileName);
	}

	public class ULDCreatorClass : ULDCreator
	{
		public object Product { get; set; }

		/// <summary>
		/// A new product loaded from the bytes SaveSafeArray wrote.
		/// </summary>
		public object CreateFromSafearray(ref object content)
		{
			return UldFormat.Load((byte[])content);
		}

		/// <summary>
		/// Saves the product as the next numbered file n.uld into the host project folder.
		/// </summary>
		public void SendToProject()
		{
			string folder = Environment.GetEnvironmentVariable("ULD_HOST_PROJECT");
			if (string.IsNullOrEmpty(folder)) folder = Path.Combine(Path.GetTempPath(), "uld-host-project");
			Directory.CreateDirectory(folder);
			int number;
			int last = Directory.GetFiles(folder, "*.uld")
				.Select(f => int.TryParse(Path.GetFileNameWithoutExtension(f), NumberStyles.None, CultureInfo.InvariantCulture, out number) ? number : 0)
				.DefaultIfEmpty(0).Max();
			SaveULD(Path.Combine(folder, (last + 1).ToString(CultureInfo.InvariantCulture) + ".uld"));
		}

		public void SaveULD(string fileName)
		{
			System.IO.File.WriteAllBytes(fileName, (byte[])((IProductDisp6)Product).SaveSafeArray());
		}
	}
}
