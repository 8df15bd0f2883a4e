using System;
using System.Collections.Generic;

namespace Structure
{
	/// <summary>
	/// A catalogue group; its texts are the contents of its content list.
	/// </summary>
	[Serializable]
	public class Group : BasicObject
	{
		public List<GroupContentItem> ContentList { get; set; }

		public Group()
		{
			NodeType = (int)StructureEnums.Nodes.Group;
			ContentList = new List<GroupContentItem>();
		}
	}

	[Serializable]
	public class GroupContentItem
	{
		public object Content { get; set; }
	}
}
