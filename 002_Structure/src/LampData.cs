using System;

namespace Structure
{
	/// <summary>
	/// A LampData row (colour temperature, colour index, power, flux, absolute photometry) and, for
	/// a light-emitting object, one of its lamp sets: the equipment with its lamp or module. Main
	/// lamp data have OptionalID -1, optional ones the index of their optional group.
	/// </summary>
	[Serializable]
	public class LampData : IComparable<LampData>
	{
		public int ID { get; set; }
		public string ColorTemperature { get; set; }
		public int ColorIndex { get; set; }
		public double Power { get; set; }
		public double Flux { get; set; }
		public bool IsAbsolutePhotometry { get; set; }

		public Equipment Equip { get; set; }
		public LampGeometry Lamp { get; set; }
		public Module Module { get; set; }
		public int OptionalID { get; set; }

		public LampData()
		{
			ID = -1;
			OptionalID = -1;
		}

		/// <summary>
		/// Sorted by optional group, then by equipment.
		/// </summary>
		public int CompareTo(LampData other)
		{
			int result = OptionalID.CompareTo(other.OptionalID);
			if (result != 0 || Equip == null || other.Equip == null)
			{
				return result;
			}
			return Equip.CompareTo(other.Equip);
		}
	}
}
