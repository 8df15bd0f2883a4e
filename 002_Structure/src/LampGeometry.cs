using System;
using System.Linq;

namespace Structure
{
	/// <summary>
	/// A lamp: a geometry with its lamp data row and its own photometry file.
	/// </summary>
	[Serializable]
	public class LampGeometry : Geometry
	{
		public LampData LampData { get; set; }
		public int LampTypeID { get; set; }
		public string LampColor { get; set; }
		/// <summary>
		/// Set for lamps that are only referenced by a combination, not owned by it.
		/// </summary>
		public bool LinkOnly { get; set; }

		public LampGeometry()
		{
			NodeSubType = (int)StructureEnums.SubTypeGeometry.Lamp;
			LampData = new LampData();
		}

		public File PhotometryFile
		{
			get { return Files.FirstOrDefault(f => f != null && f.NodeSubType == 3); }
		}

		public string GetLampColor()
		{
			return LampColor;
		}
	}
}
