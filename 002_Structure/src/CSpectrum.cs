using System;

namespace CSpectrumUtilities
{
	/// <summary>
	/// A spectrum as wavelength/value pairs, made from a spectrum's text.
	/// </summary>
	public class CSpectrum
	{
		public double[] m_arrdIntensities;

		public CSpectrum(string content, string label)
		{
			throw new NotImplementedException();
		}

		public int DataPairCount
		{
			get { throw new NotImplementedException(); }
		}

		public CSpectrum Interpolate()
		{
			throw new NotImplementedException();
		}

		public CSpectrum ConvertToULDValues()
		{
			throw new NotImplementedException();
		}
	}
}
