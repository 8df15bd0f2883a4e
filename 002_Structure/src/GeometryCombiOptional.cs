/*
 * A GeometryCombiOptional node that wraps a list of GeometryCombi. The list starts empty, and the
 * setter swaps in the caller's list reference, null included.
 */
using System;
using System.Collections.Generic;
using Structure.Serializables;

namespace Structure
{
	[Serializable]
	public class GeometryCombiOptional : BasicFilesObject
	{
		private List<GeometryCombi> m_OptionalGeometryCombis;

		public GeometryCombiOptional()
		{
			m_OptionalGeometryCombis = new List<GeometryCombi>();
			NodeType = (int)StructureEnums.Nodes.GeometryCombiOptional;
		}

		public List<GeometryCombi> GeometryCombis
		{
			get
			{
				return m_OptionalGeometryCombis;
			}
			set
			{
				m_OptionalGeometryCombis = value;
			}
		}
	}
}
