/*
 * Maps language codes from imported XML to numeric language ids through fixed switch tables. Any
 * code not listed, including null or another letter case such as "DE", maps to 0.
 */
using Structure.LumSearchDataAccess.DataStructure;

namespace Structure.LumSearchDataAccess.XmlImporter
{
  internal static class LangIdConverter
  {
    /// <summary>
    /// Knows only "de" and "en", which give the same ids as "DEU" (1031) and "ENG" (2057) below.
    /// LumSearchXmlImporter uses it for every Locale element, so "fr" yields 0.
    /// </summary>
    public static int IsoToLangId(string isoCode)
    {
      switch (isoCode)
      {
        case "de":
          return 1031;
        case "en":
          return 2057;
        default:
          return 0;
      }
    }

    /// <summary>
    /// Three-letter codes, matched exactly; e.g. "FRA" returns 1036 and "FRB" returns 2060, while
    /// "fra" falls to the default 0.
    /// </summary>
    public static int LanguageAbbreviationToLangId(string languageAbbreviation)
    {
      switch (languageAbbreviation)
      {
        case "CSY":
          return 1029;
        case "DAN":
          return 1030;
        case "DEU":
          return 1031;
        case "ELL":
          return 1032;
        case "ENU":
          return 1033;
        case "ESP":
          return 1034;
        case "FIN":
          return 1035;
        case "FRA":
          return 1036;
        case "HUN":
          return 1038;
        case "ISL":
          return 1039;
        case "ITA":
          return 1040;
        case "NLD":
          return 1043;
        case "NOR":
          return 1044;
        case "PLK":
          return 1045;
        case "PTB":
          return 1046;
        case "RUS":
          return 1049;
        case "SKY":
          return 1051;
        case "SVE":
          return 1053;
        case "TRK":
          return 1055;
        case "DES":
          return 2055;
        case "ENG":
          return 2057;
        case "ESM":
          return 2058;
        case "FRB":
          return 2060;
        case "ITS":
          return 2064;
        case "NLB":
          return 2067;
        case "NON":
          return 2068;
        case "PTG":
          return 2070;
        case "DEA":
          return 3079;
        case "ENA":
          return 3081;
        case "ESN":
          return 3082;
        case "FRC":
          return 3084;
        case "ENC":
          return 4105;
        case "FRS":
          return 4108;
        case "ENZ":
          return 5129;
        case "ENI":
          return 6153;
        default:
          return 0;
      }
    }




  }
}
