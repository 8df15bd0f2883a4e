using System;
using System.Collections.Generic;
using System.Globalization;

namespace Structure.LUMsearchManufFeatures.Features
{
    [Serializable]
    public class RealDataDeepLinkProvider : IDeepLinkProvider
    {
        /// <summary>Language-dependent information type of an article's deep link.</summary>
        private const int DeepLinkInfoType = 8;

        #region Public Methods

        /// <summary>
        /// Returns the article's deep link by language: "en" for the untranslated link and the
        /// language id for each translation, as the application provider keys its texts.
        /// </summary>
        public Dictionary<string, string> GetTexts(Article articleReference)
        {
            var result = new Dictionary<string, string>();
            LanguageDependentInformation link = articleReference.GetLangDepInfo(DeepLinkInfoType);
            if (link == null)
            {
                return result;
            }
            result.Add("en", link.Content);
            foreach (var translation in link.Translations)
            {
                string languageKey = translation.Key.ToString(CultureInfo.InvariantCulture);
                if (!result.ContainsKey(languageKey))
                {
                    result.Add(languageKey, translation.Value);
                }
            }
            return result;
        }

        #endregion
    }
}
