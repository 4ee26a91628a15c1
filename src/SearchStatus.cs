namespace FenriTor.Indexus.Common.Enumeration
{
    /// <summary>
    /// The state of a search in the cache.
    /// </summary>
    public enum SearchStatus
    {
        Searching,
        Success
    }
}
