namespace FenriTor.Indexus.Common.IndexusInterface
{
    /// <summary>
    /// A search query handed to the merchant templates.
    /// </summary>
    public interface IQuery
    {
    }
}
