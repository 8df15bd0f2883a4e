using System;

namespace Structure
{
	/// <summary>
	/// A filter geometry; its transmittance is the spectrum it refers to.
	/// </summary>
	[Serializable]
	public class Filter : Geometry
	{
		public Filter()
		{
			NodeSubType = (int)StructureEnums.SubTypeGeometry.Filter;
		}
	}
}
