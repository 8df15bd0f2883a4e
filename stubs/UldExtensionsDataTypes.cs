// Stand-in for the data types of the host program's ULD extensions (Dial.Dialux.UldExtensions):
// an accessory combination as written into a luminaire's user properties.
using System;

namespace Dial.Dialux.UldExtensions.DataTypes
{
	[Serializable]
	public class AccessoryCombination
	{
		public string Name { get; set; }
		public string Number { get; set; }
		public int CombinationId { get; set; }
		public string AdditionalText1 { get; set; }
		public string AdditionalText2 { get; set; }
		public string AdditionalText3 { get; set; }
		public string AdditionalText4 { get; set; }
		public string AdditionalText5 { get; set; }
		public string AdditionalText6 { get; set; }
		public string AdditionalText7 { get; set; }
		public string AdditionalText8 { get; set; }
		public string AdditionalText9 { get; set; }
		public string AdditionalText10 { get; set; }
	}
}
