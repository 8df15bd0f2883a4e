namespace Structure.LumSearchDataAccess.DataStructure
{
    /// <summary>
    /// Tracks the edit state of one attribute value. SaveAttributeData does not save Empty or
    /// Unchanged data.
    /// </summary>
    public enum DataState
    {
        /// <summary>
        /// Indicating the data is empty either because the product phase doesn't have the data or the user has deleted that data
        /// </summary>
        Empty,
        /// <summary>
        /// Indicates the data has not been entered, loaded from file, or changed
        /// </summary>
        Unchanged,
        /// <summary>
        /// Indicates  the user entered new data that needs confirmation
        /// </summary>
        UnconfirmedChange,
        /// <summary>
        /// Indicates th user changed data from the loaded data confirmed with OK button
        /// </summary>
        ConfirmedChange,
        /// <summary>
        /// Indicates the value is not a single value but indicates more than one attribute in a multiphase configurator or equipment
        /// </summary>
        MultipleValues
    }

}
