/*
 * A GeometryOptional node that holds a list of Geometry objects. The list starts empty, and the
 * setter replaces the reference, null included.
 */
using System;
using System.Collections.Generic;
using Structure.Serializables;

namespace Structure
{
	[Serializable]
	public class GeometryOptional : BasicFilesObject
	{
		private List<Geometry> m_OptionalGeometries = new List<Geometry>();
		
		public GeometryOptional()
		{
			NodeType = (int)StructureEnums.Nodes.GeometryOptional;
		}

		public List<Geometry> Geometries
		{
			get
			{
				return m_OptionalGeometries;
			}
			set
			{
				m_OptionalGeometries = value;
			}
		}
	}
}
