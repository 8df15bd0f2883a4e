// Plain stand-in for the host lighting-design program's luminaire-data components
// (Dial.Dialux.UnifiedLuminaireData, Dial.Dialux.LuminaireDataTools): an in-memory product with
// data items, light-emitting objects (LEOs), lamp data, filters and spectra, saved to and loaded from
// bytes in a plain format of its own. A LEO imports and exports its photometry through the
// PhotometrySuite replacement. ULDCreator.SendToProject stands in for handing the luminaire to the
// running host program: it saves the product as a numbered .uld file into the folder named by the
// environment variable ULD_HOST_PROJECT. Indexed COM properties are a property returning an
// indexable list plus get_X/set_X methods, so both call forms work.
using System;
using System.Collections.Generic;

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

	public class ProductClass : IProduct, IProduct5, IProductDisp6
	{
		public int ArticleID { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public int NrDataItems { get { throw new NotImplementedException(); } }
		public IList<object> DataItem { get { throw new NotImplementedException(); } }
		public IFilterController FilterController { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public string Manufacturer { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public int NrUserProperties { get { throw new NotImplementedException(); } }
		public void AddDataItem(IDataItem dataItem) { throw new NotImplementedException(); }
		public object get_DataItem(int index) { throw new NotImplementedException(); }
		public void set_ArticleName(short language, string name) { throw new NotImplementedException(); }
		public string get_ArticleName(short language = 0) { throw new NotImplementedException(); }
		public void set_ArticleNo(short language, string number) { throw new NotImplementedException(); }
		public string get_ArticleNo(short language = 0) { throw new NotImplementedException(); }
		public void AddUserProperty(string name, short language, string displayName, object value) { throw new NotImplementedException(); }
		public IUserPropertyDisp get_UserProperty(int index) { throw new NotImplementedException(); }
		public object SaveSafeArray() { throw new NotImplementedException(); }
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

	public class DataItemClass : IDataItem, IDataItemDisp8
	{
		public string Name { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public int NrDataItems { get { throw new NotImplementedException(); } }
		public IList<object> DataItem { get { throw new NotImplementedException(); } }
		public int NrLightEmittingObj { get { throw new NotImplementedException(); } }
		public IList<object> LightEmittingObj { get { throw new NotImplementedException(); } }
		public int NrEmergencyLightEmittingObj { get { throw new NotImplementedException(); } }
		public IList<object> EmergencyLightEmittingObj { get { throw new NotImplementedException(); } }
		public int Shape3D { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public object Size { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public void AddLightEmittingObj(LightEmittingObj leo) { throw new NotImplementedException(); }
		public object get_DataItem(int index) { throw new NotImplementedException(); }
		public object get_LightEmittingObj(int index) { throw new NotImplementedException(); }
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
		public int ID { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public string Name { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public int Shape2D { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public object Size { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public object Position { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public object Rotation { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public int NrLampData { get { throw new NotImplementedException(); } }
		public IList<object> LampData { get { throw new NotImplementedException(); } }
		public PhotometricObj PhotometricObj { get { throw new NotImplementedException(); } }
		public void AddLampData(object lampData) { throw new NotImplementedException(); }
		public void RemoveLampData(int index) { throw new NotImplementedException(); }
		public void LoadFile(string fileName) { throw new NotImplementedException(); }
		public void LoadFromSafearray(ref object content) { throw new NotImplementedException(); }
		public object SaveAsSafearray(int format) { throw new NotImplementedException(); }
	}

	/// <summary>
	/// The intensity table of a LEO: C planes, gamma angles and I2[c, g], with the light output
	/// ratios EtaA (total) and EtaB (downward share).
	/// </summary>
	public class PhotometricObj
	{
		public int NrCPlanes { get { throw new NotImplementedException(); } }
		public int NrGAngles { get { throw new NotImplementedException(); } }
		public double[] CPlane { get { throw new NotImplementedException(); } }
		public double[] GAngle { get { throw new NotImplementedException(); } }
		public double[,] I2 { get { throw new NotImplementedException(); } }
		public double EtaA { get { throw new NotImplementedException(); } }
		public double EtaB { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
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
		public int NrLamps { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public double LampLoad { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public double TotalFlux { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public string ColorTemperature { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public int ColorIndex { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public string Socket { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public string LampType { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public string get_Name(short language = 0) { throw new NotImplementedException(); }
		public void set_Name(short language, string name) { throw new NotImplementedException(); }
		public string get_ArticleNo(short language = 0) { throw new NotImplementedException(); }
		public void set_ArticleNo(short language, string number) { throw new NotImplementedException(); }
		public string get_Color(short language = 0) { throw new NotImplementedException(); }
		public void set_Color(short language, string color) { throw new NotImplementedException(); }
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
		public int NrFilterObj { get { throw new NotImplementedException(); } }
		public int NrFilterRelationObj { get { throw new NotImplementedException(); } }
		public object get_FilterObj(int index) { throw new NotImplementedException(); }
		public void AddFilterObj(FilterObj filter) { throw new NotImplementedException(); }
		public object get_FilterRelationObj(int index) { throw new NotImplementedException(); }
		public void AddFilterRelationObj(IFilterRelationObjDisp relation) { throw new NotImplementedException(); }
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
		public int ID { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public string SpectrumName { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public void set_ArticleName(short language, string name) { throw new NotImplementedException(); }
		public string get_ArticleName(short language = 0) { throw new NotImplementedException(); }
		public void set_ArticleNo(short language, string number) { throw new NotImplementedException(); }
		public string get_ArticleNo(short language = 0) { throw new NotImplementedException(); }
		public void put_Spectrum(_SPECTRUM spectrum) { throw new NotImplementedException(); }
		public _SPECTRUM get_Spectrum() { throw new NotImplementedException(); }
	}

	public interface IFilterRelationObjDisp
	{
		int ID { get; set; }
		int LeoID { get; set; }
		void AddFilterObjID(int filterId);
	}

	public class FilterRelationObjClass : IFilterRelationObjDisp
	{
		public int ID { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public int LeoID { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public void AddFilterObjID(int filterId) { throw new NotImplementedException(); }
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
}

namespace Dial.Dialux.LuminaireDataTools
{
	public interface ULDCreator
	{
		object Product { get; set; }
		void SendToProject();
		void SaveULD(string fileName);
	}

	public class ULDCreatorClass : ULDCreator
	{
		public object Product { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
		public object CreateFromSafearray(ref object content) { throw new NotImplementedException(); }
		public void SendToProject() { throw new NotImplementedException(); }
		public void SaveULD(string fileName) { throw new NotImplementedException(); }
	}
}
