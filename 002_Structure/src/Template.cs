using System;
using System.Collections.Generic;

namespace Structure
{
	/// <summary>
	/// A node template with the nodes it links. ID -1 means not saved yet.
	/// </summary>
	[Serializable]
	public class Template : BasicObject
	{
		public List<Node> SubNodes { get; set; }

		public Template()
		{
			ID = -1;
			NodeType = (int)StructureEnums.Nodes.Template;
			SubNodes = new List<Node>();
		}
	}

	/// <summary>
	/// A node known by its id only.
	/// </summary>
	[Serializable]
	public class Node
	{
		public int Id { get; set; }
	}
}
