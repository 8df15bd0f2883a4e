namespace Structure
{
	using System;
	using Dial.Dialux.UnifiedLuminaireData;

	public static partial class ULDEngine
	{
		/// <summary>
		/// Builds the host program's luminaire data (ULD) product of an article.
		/// </summary>
		internal static IProductDisp6 CreateComplexULD(Article luminaire, bool allowInvalidPhotometries)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Shape, size, position and rotation of a light-emitting object, by its name.
		/// </summary>
		private class LeoGeometryValues
		{
			public LeoGeometryValues(string leoName)
			{
				LeoName = leoName;
			}

			public string LeoName { get; private set; }
			public int Shape2DId { get; set; }
			public double[] Size { get; set; }
			public double[] Position { get; set; }
			public double[] Rotation { get; set; }
		}
	}
}
