namespace Structure.LUMsearchManufFeatures.Features
{
    /// <summary>
    /// A provider of one kind of extra data for an article.
    /// </summary>
    public interface IFeatureDataProvider
    {
    }
}
