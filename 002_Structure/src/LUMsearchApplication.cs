using System;

namespace Structure
{
	/// <summary>
	/// An application of an article: its name, description and picture.
	/// </summary>
	[Serializable]
	public class LUMsearchApplication : BasicObject
	{
		public LanguageDependentInformation Description { get; set; }
		public File Picture { get; set; }

		public LUMsearchApplication()
		{
			NodeType = (int)StructureEnums.Nodes.Application;
		}

		public LanguageDependentInformation GetNameLDI()
		{
			return Name;
		}
	}
}
