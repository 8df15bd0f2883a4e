/*
 * Turns each LUMsearch application of an article into an Application. The name and the description
 * become dictionaries keyed by language, and the picture is passed through as the image. Any
 * exception while reading an application drops every application already built, and the caller
 * gets an empty list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Structure.LUMsearchManufFeatures.Container;


namespace Structure.LUMsearchManufFeatures.Features
{
    [Serializable]
    public class RealDataApplicationImageProvider : IApplicationImageProvider
    {
        #region Public Methods

        public List<Application> GetApplications(Article articleReference)
        {
            try
            {
                var result = new List<Application>();
                // The applications keep the order of articleReference.LUMSearchApplications, one
                // output entry per input entry.
                foreach (LUMsearchApplication lumsearchApplication in articleReference.LUMSearchApplications)
                {
                    Dictionary<string, string> name = this.TransformLangDepInfoToDictionary(lumsearchApplication.GetNameLDI());
                    Dictionary<string, string> description = this.TransformLangDepInfoToDictionary(lumsearchApplication.Description);
                    result.Add(new Application { Description = description, Name = name, Image = lumsearchApplication.Picture });
                }
                return result;
            }
            catch (Exception)
            {
            }

            return new List<Application>();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// The "en" key always holds ldi.Content, and each translation is added under its language
        /// id rendered with the invariant culture. Translations {7: "x"} with Content "y" give
        /// {"en": "y", "7": "x"}. A null ldi throws here and is handled by the catch in
        /// GetApplications.
        /// </summary>
        private Dictionary<string, string> TransformLangDepInfoToDictionary(LanguageDependentInformation ldi)
        {
            var result = new Dictionary<string, string>();
            // use substituteLanguage fallback
            result.Add("en", ldi.Content);
            foreach (var languageId in ldi.Translations.Keys)
            {
                string languageKey = languageId.ToString(CultureInfo.InvariantCulture);
                if (!result.ContainsKey(languageKey))
                {
                    result.Add(languageKey, ldi.Translations[languageId]);
                }
            }
            return result;
        }
        #endregion
    }
}
