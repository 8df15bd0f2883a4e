using System;
using System.Collections.Generic;

namespace Structure
{
	/// <summary>
	/// A module of light channels; its photometry is its own or that of its channels.
	/// </summary>
	[Serializable]
	public class Module : Geometry
	{
		public List<Geometry> Geometries { get; set; }
		public List<Channel> Channels { get; set; }
		public bool LinkOnly { get; set; }

		public Module()
		{
			NodeType = (int)StructureEnums.NodeTypePhoto.Module;
			Geometries = new List<Geometry>();
			Channels = new List<Channel>();
		}
	}

	/// <summary>
	/// One channel of a module with its equipments and lamps.
	/// </summary>
	[Serializable]
	public class Channel : BasicObject
	{
		public List<Geometry> Geometries { get; set; }

		public Channel()
		{
			NodeType = (int)StructureEnums.NodeTypePhoto.Channel;
			Geometries = new List<Geometry>();
		}
	}
}
