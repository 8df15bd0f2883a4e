using System;
using System.Collections.Generic;

namespace Structure
{
	/// <summary>
	/// A light-emitting object: its surface, filters and lamp data.
	/// </summary>
	[Serializable]
	public class LEO
	{
		public PhotometricGeometry LightEmittingSurface { get; set; }
		public Filter Filter { get; set; }
		public List<Filter> FilterOptionals { get; set; }
		public LampData LampData { get; set; }
		public List<LampData> LampDataOptionals { get; set; }

		public LEO()
		{
			FilterOptionals = new List<Filter>();
			LampDataOptionals = new List<LampData>();
		}
	}

	/// <summary>
	/// A data item of a luminaire: its geometry and its light-emitting objects.
	/// </summary>
	[Serializable]
	public class DataItem
	{
		public Geometry Geo { get; set; }
		public List<LEO> LEOList { get; set; }

		public DataItem()
		{
			LEOList = new List<LEO>();
		}
	}
}
