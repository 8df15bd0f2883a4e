using System;
using System.Collections.Generic;

namespace Structure
{
	[Serializable]
	public class Accessory : BasicObject
	{
		public Accessory()
		{
			NodeType = (int)StructureEnums.Nodes.Accessory;
		}
	}

	/// <summary>
	/// A modification of an article; its additional texts are its language-dependent infos.
	/// </summary>
	[Serializable]
	public class Modification : BasicObject
	{
		public Modification()
		{
			NodeType = (int)StructureEnums.Nodes.Modification;
		}
	}

	[Serializable]
	public class ModificationCombi : BasicObject
	{
		public List<Modification> Modifications { get; set; }

		public ModificationCombi()
		{
			Modifications = new List<Modification>();
		}
	}
}
