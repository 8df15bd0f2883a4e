using System;

namespace Structure.Serializables
{
	/// <summary>
	/// The GeometryData row of a geometry: its shape, size, colour and flags.
	/// </summary>
	[Serializable]
	public class GeometryData
	{
		public int ID { get; set; }
		public int GeometryTypeID { get; set; }
		public int Shape2D { get; set; }
		public int Shape3D { get; set; }
		public double SizeX { get; set; }
		public double SizeY { get; set; }
		public double SizeZ { get; set; }
		public int Color { get; set; }
		public bool IncludedInMeasurement { get; set; }
		public bool Rotatable { get; set; }

		public GeometryData()
		{
			ID = -1;
			IncludedInMeasurement = true;
		}
	}
}
