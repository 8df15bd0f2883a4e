using System;
using System.IO;
using System.Linq;

namespace Structure
{
	public static class Helper
	{
		/// <summary>
		/// The program version recorded in the database that was opened last; "0.0.0.0" when that
		/// database records none.
		/// </summary>
		public static string LastOpenendWithDmsVersion { get; internal set; } = "0.0.0.0";

		/// <summary>
		/// True when the second four-part version is bigger than the first. Missing parts count as
		/// 0, and a text that is no version counts as 0.0.0.0.
		/// </summary>
		public static bool IsSecondVersionBigger(string first, string second)
		{
			return ParseVersion(second).CompareTo(ParseVersion(first)) > 0;
		}

		private static Version ParseVersion(string version)
		{
			var parts = (version ?? string.Empty).Split('.');
			var numbers = new int[4];
			for (int i = 0; i < parts.Length && i < 4; i++)
			{
				if (!int.TryParse(parts[i].Trim(), out numbers[i]) || numbers[i] < 0)
				{
					return new Version(0, 0, 0, 0);
				}
			}
			return new Version(numbers[0], numbers[1], numbers[2], numbers[3]);
		}

		/// <summary>
		/// The file name of an article's luminaire data file: number and name, ending in ".uld".
		/// False when the article has neither.
		/// </summary>
		public static bool CreateUldFileName(Article article, out string fileName)
		{
			fileName = null;
			if (article == null)
			{
				return false;
			}
			var parts = new[] { article.GetNumber(0), article.GetName(0) }.Where(p => !string.IsNullOrEmpty(p)).ToArray();
			if (parts.Length == 0)
			{
				return false;
			}
			fileName = CreateProperFileName(string.Join("_", parts)) + ".uld";
			return true;
		}

		/// <summary>
		/// Replaces every character that a file name may not hold with '_'.
		/// </summary>
		public static string CreateProperFileName(string name)
		{
			if (name == null)
			{
				return string.Empty;
			}
			var invalid = Path.GetInvalidFileNameChars().Concat("<>:\"/\\|?*").ToArray();
			return new string(name.Select(c => invalid.Contains(c) || char.IsControl(c) ? '_' : c).ToArray());
		}
	}
}
