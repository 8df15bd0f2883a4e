using System;

namespace Structure
{
	/// <summary>
	/// A spectrum: its label and its wavelength/value pairs as text, one pair a line.
	/// </summary>
	[Serializable]
	public class Spectrum
	{
		public int ID { get; set; }
		public string Label { get; set; }
		public string Content { get; set; }
	}

	public enum ConstNodeSubType
	{
		LuminaireCase = 20
	}
}
