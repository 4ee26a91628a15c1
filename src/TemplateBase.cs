using System.Globalization;
using FenriTor.Indexus.Common.Handler;
using FenriTor.Indexus.Common.IndexusInterface;
using FenriTor.Indexus.ObjectModel.Branches.Itinerary;
using FenriTor.Indexus.ObjectModel.Branches.Query;

namespace FenriTor.Indexus.ObjectModel.SearchBase
{
    /// <summary>
    /// A merchant's template: gets and parses the merchant's results for a query and saves them.
    /// </summary>
    public abstract class TemplateBase
    {
        public int MerchantId { get; set; }
        public int TemplateId { get; set; }

        public abstract void GetItems(IQuery query, int maxItems, CultureInfo cultureInfo, string sessionID);

        /// <summary>
        /// Stores the itinerary under this merchant's key for the query, replacing what was there.
        /// </summary>
        public void SaveIternaryItemsToCache(ItineraryResultBase itineraryResult, IQuery query, string sessionID)
        {
            var queryID = ((AirplaneQuery)query)?.Id.ToString();
            CacheUtil.Insert(CacheUtil.CreateCacheKey(sessionID, queryID, MerchantId.ToString()), itineraryResult);
        }
    }
}
