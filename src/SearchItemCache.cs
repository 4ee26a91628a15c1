using System;
using FenriTor.Indexus.Common.Enumeration;

namespace FenriTor.Indexus.ObjectModel.SearchBase
{
    /// <summary>
    /// A search's state in the cache, under the session and query key with an empty merchant part.
    /// </summary>
    [Serializable]
    public class SearchItemCache
    {
        public SearchStatus Status { get; set; }
    }
}
