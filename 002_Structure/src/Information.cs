using System;

namespace Structure
{
	/// <summary>
	/// One Information row of a node: a typed number or text.
	/// </summary>
	[Serializable]
	public class Information
	{
		public int ID { get; set; }
		public int InformationTypeID { get; set; }
		public double NumericContent { get; set; }
		public string TextContent { get; set; }
		public bool DialDefined { get; set; }

		internal Information Copy()
		{
			return (Information)MemberwiseClone();
		}
	}
}
