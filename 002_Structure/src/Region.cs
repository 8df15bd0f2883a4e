using System;
using System.Collections.Generic;

namespace Structure
{
	/// <summary>
	/// A region and the countries it holds. Template regions are those of subtype 1.
	/// </summary>
	[Serializable]
	public class Region : BasicObject
	{
		public HashSet<Country> Countries { get; set; }

		public Region()
		{
			NodeType = (int)StructureEnums.Nodes.Region;
			Countries = new HashSet<Country>();
		}
	}

	[Serializable]
	public class Country
	{
		public int ID { get; set; }
		public string CountryCode { get; set; }
	}
}
