using System;
using System.Collections.Generic;

namespace Structure
{
	/// <summary>
	/// A text of a node with its translations, keyed by language id. Content is the untranslated
	/// text, in language LangID.
	/// </summary>
	[Serializable]
	public class LanguageDependentInformation
	{
		public int ID { get; set; }
		public int InformationTypeID { get; set; }
		public int LangID { get; set; }
		public bool DialDefined { get; set; }
		public string Content { get; set; }
		public Dictionary<int, string> Translations { get; set; }

		public LanguageDependentInformation()
		{
			Translations = new Dictionary<int, string>();
		}

		internal LanguageDependentInformation Copy()
		{
			var copy = (LanguageDependentInformation)MemberwiseClone();
			copy.Translations = new Dictionary<int, string>(Translations);
			return copy;
		}

		/// <summary>
		/// The text in the given language, or Content where that language has no text.
		/// </summary>
		public string GetText(int language)
		{
			string text;
			if (language != 0 && Translations.TryGetValue(language, out text) && !string.IsNullOrEmpty(text))
			{
				return text;
			}
			return Content;
		}
	}
}
