/*
 * Base geometry node: most shape values forward to a GeometryData that is created on first write,
 * while reads go to a shared static default until then. The 3D model is the Files entry with
 * NodeSubType 6, and part name and rotation order are info values. Per-axis modifications and the
 * spectrum are plain references. Parent links are allowed only between luminaire-case geometries.
 */
using System;
using Dial.Dialux.UnifiedLuminaireData;
using Structure.Serializables;

namespace Structure
{
	[Serializable]
	public class Geometry : BasicFilesObject
	{
		/// <summary>
		/// Per-axis modification settings; each stays null until it is assigned.
		/// </summary>
		private GeometryModification m_ModX;
		private GeometryModification m_ModY;
		private GeometryModification m_ModZ;

		private Spectrum m_SpectrumRef; // reference to associated spectrum

		/// <summary>
		/// Null until a setter calls TestAndCreateGeoData or GeoData is assigned.
		/// </summary>
		private GeometryData m_GeoData;
		/// <summary>
		/// Static and shared by every instance, it is a read-only fallback for getters; writing to
		/// it would change the defaults seen by all geometries that have no data yet.
		/// </summary>
		private static readonly GeometryData m_InitialGeoData = new GeometryData();

		private Geometry m_Parent;

		/// <summary>
		/// Every setter backed by GeometryData calls this before writing, so the first write
		/// creates the instance; getters never create it.
		/// </summary>
		private void TestAndCreateGeoData()
		{
			if (m_GeoData == null)
			{
				m_GeoData = new GeometryData();
			}
		}

		public File M3D
		{
			get
			{
				// Returns the first non-null file with NodeSubType 6, or null.
				foreach (File file in Files)
				{
					if (file != null && file.NodeSubType == 6)
						return file;
				}

				return null;
			}
			set { SetM3DFile(value); }
		}

		/// <summary>
		/// Replaces the first subtype-6 entry, or removes it when the new file is null. The
		/// incoming file is forced to subtype 6 so that the M3D getter finds it again. The loop
		/// stops right after RemoveAt, so the shifted indices are never read. The file is appended
		/// only if there was no existing entry and it is not null.
		/// </summary>
		private void SetM3DFile(File m3DFile)
		{
			bool replaced = false;
			for (int i = 0; i < Files.Count; i++)
			{
				if (Files[i] != null && Files[i].NodeSubType == 6)
				{
					// 3D-Geometry of Files
					if (m3DFile != null)
					{
						m3DFile.NodeSubType = 6; // 3D-Geometry
						Files[i] = m3DFile;
						replaced = true;
					}
					else
						Files.RemoveAt(i);

					break;
				}
			}

			if (!replaced && m3DFile != null)
			{
				m3DFile.NodeSubType = 6; // 3D-Geometry
				Files.Add(m3DFile);
			}
		}

		/// <summary>
		/// May return null; assigning null sends every getter back to the shared defaults.
		/// </summary>
		public GeometryData GeoData
		{
			get
			{
				return m_GeoData;
			}
			set
			{
				m_GeoData = value;
			}
		}

		public int GeoDataID
		{
			get
			{
				// Reads fall back to the shared default instance and leave m_GeoData null.
				if (m_GeoData != null)
				{
					return m_GeoData.ID;
				}
				else
				{
					return m_InitialGeoData.ID;
				}
			}
			set
			{
				TestAndCreateGeoData();
				m_GeoData.ID = value;
			}
		}

		public int GeometryTypeID
		{
			get
			{
				if (m_GeoData != null)
				{
					return m_GeoData.GeometryTypeID;
				}
				else
				{
					return m_InitialGeoData.GeometryTypeID;
				}
			}
			set
			{
				TestAndCreateGeoData();
				m_GeoData.GeometryTypeID = value;
			}
		}

		public int Shape2D
		{
			get
			{
				if (m_GeoData != null)
				{
					return m_GeoData.Shape2D;
				}
				else
				{
					return m_InitialGeoData.Shape2D;
				}
			}
			set
			{
				TestAndCreateGeoData();
				m_GeoData.Shape2D = value;
			}
		}

		public int Shape3D
		{
			get
			{
				if (m_GeoData != null)
				{
					return m_GeoData.Shape3D;
				}
				else
				{
					return m_InitialGeoData.Shape3D;
				}
			}
			set
			{
				TestAndCreateGeoData();
				m_GeoData.Shape3D = value;
			}
		}

		public double SizeX
		{
			get
			{
				if (m_GeoData != null)
				{
					return m_GeoData.SizeX;
				}
				else
				{
					return m_InitialGeoData.SizeX;
				}
			}
			set
			{
				// Negative sizes are ignored without any error: SizeX = -1 keeps the old value and
				// does not create GeometryData.
				if (value >= 0)
				{
					TestAndCreateGeoData();
					m_GeoData.SizeX = value;
				}
			}
		}

		public double SizeY
		{
			get
			{
				if (m_GeoData != null)
				{
					return m_GeoData.SizeY;
				}
				else
				{
					return m_InitialGeoData.SizeY;
				}
			}
			set
			{
				if (value >= 0)
				{
					TestAndCreateGeoData();
					m_GeoData.SizeY = value;
				}
			}
		}

		public double SizeZ
		{
			get
			{
				if (m_GeoData != null)
				{
					return m_GeoData.SizeZ;
				}
				else
				{
					return m_InitialGeoData.SizeZ;
				}
			}
			set
			{
				if (value >= 0)
				{
					TestAndCreateGeoData();
					m_GeoData.SizeZ = value;
				}
			}
		}

		public GeometryModification ModX
		{
			get
			{
				return m_ModX;
			}
			set
			{
				m_ModX = value;
			}
		}

		public GeometryModification ModY
		{
			get
			{
				return m_ModY;
			}
			set
			{
				m_ModY = value;
			}
		}

		public GeometryModification ModZ
		{
			get
			{
				return m_ModZ;
			}
			set
			{
				m_ModZ = value;
			}
		}

		public int Color
		{
			get
			{
				if (m_GeoData != null)
				{
					return m_GeoData.Color;
				}
				else
				{
					return m_InitialGeoData.Color;
				}
			}
			set
			{
				TestAndCreateGeoData();
				m_GeoData.Color = value;
			}
		}

		public Spectrum SpectrumRef
		{
			get
			{
				return m_SpectrumRef;
			}
			set
			{
				m_SpectrumRef = value;
			}
		}

		public string PartName
		{
			get
			{
				return this.GetDialDefinedInfoValue(StructureEnums.InfoTypes.DIAL_PARTS_LEONAME_MK, string.Empty);
			}
			set
			{
				this.SetDialDefinedInfoValue(StructureEnums.InfoTypes.DIAL_PARTS_LEONAME_MK, value);
			}
		}

		public int RotationOrder
		{
			// Stored as a double, with 4 as the fallback, and truncated to int on read.
			get { return (int) this.GetDialDefinedInfoValue(StructureEnums.InfoTypes.DIAL_PARTS_ROTATION_ORDER, 4d); }
			set { this.SetDialDefinedInfoValue(StructureEnums.InfoTypes.DIAL_PARTS_ROTATION_ORDER, value); }
		}

		public Geometry Parent
		{
			get { return m_Parent; }
			set
			{
				// Null is always accepted and clears the parent. Any other parent is allowed only
				// if both this node and the new parent have subtype LuminaireCase; otherwise the
				// parent stays unchanged and the exception is thrown.
				if (value == null || (NodeSubType == (int) ConstNodeSubType.LuminaireCase && value.NodeSubType == (int) ConstNodeSubType.LuminaireCase))
				{
					m_Parent = value;
				}
				else
				{
					throw new InvalidOperationException("Both Geometry objects must have NodeSubType LuminaireCase!");
				}
			}
		}

		public bool IncludedInMeasurement
		{
			get
			{
				if (m_GeoData != null)
				{
					return m_GeoData.IncludedInMeasurement;
				}
				else
				{
					return m_InitialGeoData.IncludedInMeasurement;
				}
			}
			set
			{
				TestAndCreateGeoData();
				m_GeoData.IncludedInMeasurement = value;
			}
		}

		public bool Rotatable
		{
			get
			{
				if (m_GeoData != null)
				{
					return m_GeoData.Rotatable;
				}
				else
				{
					return m_InitialGeoData.Rotatable;
				}
			}
			set
			{
				TestAndCreateGeoData();
				m_GeoData.Rotatable = value;
			}
		}

		/// <summary>
		/// Sets only the node type; subclasses such as Equipment set NodeSubType themselves.
		/// </summary>
		public Geometry()
		{
			NodeType = (int)StructureEnums.Nodes.Geometry;
		}

		public Geometry(int id) : this()
		{
			// ID is assigned after the chained constructor has set NodeType.
			ID = id;
		}
	}
}
