using System;
using System.Linq;

namespace Structure
{
	/// <summary>
	/// How the geometry of a light-emitting surface relates to the one in the 3D model.
	/// </summary>
	public enum OverrideModelGeometryEnum
	{
		No = 0,
		Yes = 1
	}

	/// <summary>
	/// A light-emitting surface with its light distribution (LDC) file.
	/// </summary>
	[Serializable]
	public class PhotometricGeometry : Geometry
	{
		public OverrideModelGeometryEnum OverrideModelGeometryEnum { get; set; }

		public PhotometricGeometry()
		{
			NodeSubType = (int)StructureEnums.SubTypeGeometry.LightEmittingSurface;
		}

		public File LDC
		{
			get { return Files.FirstOrDefault(f => f != null && f.NodeSubType == 3); }
		}
	}
}
