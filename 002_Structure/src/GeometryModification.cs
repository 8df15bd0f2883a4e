using System;
using Structure.Serializables;

namespace Structure
{
	/// <summary>
	/// Rotation limits in degrees, or limits for moving along the axis, for one axis of a geometry.
	/// </summary>
	[Serializable]
	public class GeometryModification : BasicObject
	{
		// all degree angle values
		private double m_MinAngle; // lower bound for angle in degree
		private double m_MaxAngle; // upper bound for angle in degree
		private double m_Step; // steps size in degree
		private double m_DefaultAngle; // default degree rotation of geometry in LEO configuration
		private double m_BasicAngle; // gets used if rotation is not possible -> containment angle for photometry-file (example: rotatable degree lamp geometry)

		// scaling values
		private double m_MinDisplacement;
		private double m_MaxDisplacement;
		private double m_Displacement; // translational unit vector out of geometry combination for translational scaling (absolute value in m)

		/// <summary>
		/// Codes 1 to 3 mean rotation and 11 to 13 mean moving along an axis, so the code picks
		/// which fields apply.
		/// </summary>
		private int m_Axis; // associated axis for angle modification (1-X, 2-Y, 3-Z) or translational modification (11-X, 12-Y, 13-Z)

		public int Axis
		{
			get
			{
				return m_Axis;
			}
			set
			{
				m_Axis = value;
			}
		}

		public double MinAngle
		{
			get
			{
				return m_MinAngle;
			}
			set
			{
				m_MinAngle = value;
			}
		}

		public double MaxAngle
		{
			get
			{
				return m_MaxAngle;
			}
			set
			{
				m_MaxAngle = value;
			}
		}

		public double Step
		{
			get
			{
				return m_Step;
			}
			set
			{
				m_Step = value;
			}
		}

		public double DefaultAngle
		{
			get
			{
				return m_DefaultAngle;
			}
			set
			{
				m_DefaultAngle = value;
			}
		}

		public double BasicAngle
		{
			get
			{
				return m_BasicAngle;
			}
			set
			{
				m_BasicAngle = value;
			}
		}

		public double MinDisplacement
		{
			get
			{
				return m_MinDisplacement;
			}
			set
			{
				m_MinDisplacement = value;
			}
		}

		public double MaxDisplacement
		{
			get
			{
				return m_MaxDisplacement;
			}
			set
			{
				m_MaxDisplacement = value;
			}
		}

		public double Displacement
		{
			get
			{
				return m_Displacement;
			}
			set
			{
				m_Displacement = value;
			}
		}
	}
}
