using System;
using System.Globalization;
using System.Linq;

namespace CSpectrumUtilities
{
	/// <summary>
	/// A spectrum as wavelength/value pairs, made from a spectrum's text: one pair a line,
	/// separated by whitespace or ';', numbers in invariant culture, empty lines ignored.
	/// </summary>
	public class CSpectrum
	{
		/// <summary>
		/// The values of the pairs, in the order of rising wavelength.
		/// </summary>
		public double[] m_arrdIntensities;
		private readonly double[] m_arrdWavelengths;
		private readonly string m_strLabel;

		public CSpectrum(string content, string label)
		{
			var pairs = content.Split('\n')
				.Select(line => line.Split(new[] { ' ', '\t', ';', '\r' }, StringSplitOptions.RemoveEmptyEntries))
				.Where(parts => parts.Length > 0)
				.Select(parts => parts.Take(2).Select(part => double.Parse(part, NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray())
				.OrderBy(pair => pair[0])
				.ToArray();
			m_arrdWavelengths = pairs.Select(pair => pair[0]).ToArray();
			m_arrdIntensities = pairs.Select(pair => pair[1]).ToArray();
			m_strLabel = label;
		}

		private CSpectrum(double[] wavelengths, double[] intensities, string label)
		{
			m_arrdWavelengths = wavelengths;
			m_arrdIntensities = intensities;
			m_strLabel = label;
		}

		public int DataPairCount
		{
			get { return m_arrdIntensities.Length; }
		}

		/// <summary>
		/// Resampled by linear interpolation onto 380..780 nm in 5 nm steps (81 pairs); outside the
		/// given range the end values hold.
		/// </summary>
		public CSpectrum Interpolate()
		{
			if (DataPairCount == 0)
				throw new InvalidOperationException("The spectrum '" + m_strLabel + "' has no values.");
			double[] wavelengths = Enumerable.Range(0, 81).Select(i => 380.0 + 5 * i).ToArray();
			return new CSpectrum(wavelengths, wavelengths.Select(ValueAt).ToArray(), m_strLabel);
		}

		private double ValueAt(double wavelength)
		{
			int last = DataPairCount - 1;
			if (wavelength <= m_arrdWavelengths[0]) return m_arrdIntensities[0];
			if (wavelength >= m_arrdWavelengths[last]) return m_arrdIntensities[last];
			int i = 1;
			while (m_arrdWavelengths[i] < wavelength) i++;
			if (m_arrdWavelengths[i] == wavelength) return m_arrdIntensities[i];
			double share = (wavelength - m_arrdWavelengths[i - 1]) / (m_arrdWavelengths[i] - m_arrdWavelengths[i - 1]);
			return m_arrdIntensities[i - 1] + share * (m_arrdIntensities[i] - m_arrdIntensities[i - 1]);
		}

		/// <summary>
		/// The spectrum on the ULD grid: m_arrdIntensities holds the 81 values at 380..780 nm. Pairs
		/// already on that grid keep their values, since the interpolation meets them exactly.
		/// </summary>
		public CSpectrum ConvertToULDValues()
		{
			return Interpolate();
		}
	}
}
