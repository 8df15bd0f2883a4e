namespace Structure.LumSearchDataAccess
{
    /// <summary>
    /// Windows language IDs (LCIDs) offered for search translations; the comment beside each entry
    /// names its locale.
    /// </summary>
    public static class LumSearchLanguages
    {
        public static int[] Languages = new[]
        {
            2057, //English - United Kingdom
            1036, //French - France
            1040, //Italian - Italy
            1031, //German - Germany
            1049, //Russian - Russia
            1033, //English - United States
            1034, //Spanish - Spain
            2052  //Chinese - China
        };
    }
}
