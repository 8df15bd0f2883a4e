using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Structure
{
	/// <summary>
	/// A node of the product database: its id, type, sort number, its information values and its
	/// language-dependent texts.
	/// </summary>
	[Serializable]
	public class BasicObject
	{
		/// <summary>Language-dependent information type of a node's name.</summary>
		internal const int NameInfoType = 0;
		/// <summary>Language-dependent information type of a node's number.</summary>
		internal const int NumberInfoType = 1;

		public int ID { get; set; }
		public int NodeType { get; set; }
		public int NodeSubType { get; set; }
		public int SortNo { get; set; }
		public List<Information> Infos { get; set; }
		public List<LanguageDependentInformation> LangDepInfos { get; set; }

		public BasicObject()
		{
			Infos = new List<Information>();
			LangDepInfos = new List<LanguageDependentInformation>();
		}

		public LanguageDependentInformation Name
		{
			get { return GetLangDepInfo(NameInfoType); }
		}

		public LanguageDependentInformation Number
		{
			get { return GetLangDepInfo(NumberInfoType); }
		}

		public string GetName()
		{
			return GetName(0);
		}

		/// <summary>
		/// The name in the given language; the untranslated text where that language has none.
		/// </summary>
		public string GetName(int language)
		{
			return GetText(NameInfoType, language);
		}

		public string GetNumber()
		{
			return GetNumber(0);
		}

		public string GetNumber(int language)
		{
			return GetText(NumberInfoType, language);
		}

		internal LanguageDependentInformation GetLangDepInfo(int informationTypeId)
		{
			return LangDepInfos.FirstOrDefault(i => i.InformationTypeID == informationTypeId);
		}

		internal string GetText(int informationTypeId, int language)
		{
			var info = GetLangDepInfo(informationTypeId);
			return info == null ? null : info.GetText(language);
		}

		public double GetDialDefinedInfoValue(StructureEnums.InfoTypes type, double defaultValue)
		{
			var info = Infos.FirstOrDefault(i => i.InformationTypeID == (int)type);
			return info == null ? defaultValue : info.NumericContent;
		}

		public string GetDialDefinedInfoValue(StructureEnums.InfoTypes type, string defaultValue)
		{
			var info = Infos.FirstOrDefault(i => i.InformationTypeID == (int)type);
			return info == null || info.TextContent == null ? defaultValue : info.TextContent;
		}

		public void SetDialDefinedInfoValue(StructureEnums.InfoTypes type, double value)
		{
			GetOrAddInfo(type).NumericContent = value;
		}

		public void SetDialDefinedInfoValue(StructureEnums.InfoTypes type, string value)
		{
			GetOrAddInfo(type).TextContent = value;
		}

		private Information GetOrAddInfo(StructureEnums.InfoTypes type)
		{
			var info = Infos.FirstOrDefault(i => i.InformationTypeID == (int)type);
			if (info == null)
			{
				info = new Information { ID = -1, InformationTypeID = (int)type, DialDefined = true };
				Infos.Add(info);
			}
			return info;
		}

		/// <summary>
		/// The nodes below this one.
		/// </summary>
		public virtual IEnumerable GetSubNodes()
		{
			return new List<BasicObject>();
		}
	}
}
