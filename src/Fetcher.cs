/*
 * Starts a flight search by handing each template to a shared thread pool, and tracks when all of
 * them are done. Search stores the session key and query on the instance and records how many
 * templates are pending under the search's cache key. It then caches an empty no-results
 * placeholder for each template and posts GetItems through the UrlFetcher delegate. Each pool call
 * lets its template fetch its own results, then decrements the shared count. The call that brings
 * the count to zero marks the cached search item as Success.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using FenriTor.Indexus.Common.Handler;
using FenriTor.Indexus.Common.IndexusInterface;
using FenriTor.Indexus.Common.Pool;
using FenriTor.Indexus.ObjectModel.Basic.Flight;
using FenriTor.Indexus.ObjectModel.Branches.Itinerary;
using FenriTor.Indexus.ObjectModel.Branches.Query;
using FenriTor.Indexus.ObjectModel.SearchBase;

namespace FenriTor.Indexus.BusinessObject.Loader
{
    [Serializable]
    public class Fetcher
    {
        /// <summary>
        /// Both fields are set by Search and read by AddNoResultsForMerchantToCache, so each Search
        /// call replaces the values left by the previous one on this instance.
        /// </summary>
        private IQuery query;
        private string sessionID = string.Empty;

        // Templates still running, by the search's cache key.
        private static readonly ConcurrentDictionary<string, int> PendingTemplates = new ConcurrentDictionary<string, int>();

        /// <summary>
        /// Caches a placeholder result with HasResults false for one template, so the template has
        /// an entry before its worker runs. It reads the query and sessionID fields, so Search must
        /// set them first, and item must not be null. One empty Flight instance is added to both
        /// the outbound and return lists.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId="0#")]
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId="1#")]
        public void AddNoResultsForMerchantToCache(TemplateBase item)
        {
            var itineraryResult = new ItineraryResultBase();
            itineraryResult.HasResults = false;
            itineraryResult.MerchantID = item.MerchantId;
            itineraryResult.TemplateID = item.TemplateId;
            itineraryResult.AffiliatePath = string.Empty;
            itineraryResult.UserSessionId = sessionID;
            itineraryResult.RedirectData.Path = string.Empty;
            itineraryResult.RedirectData.CookieCollection = null;
            itineraryResult.FareDestinationBack = new System.Collections.Generic.List<Flight>();
            itineraryResult.FareDestinationTo = new System.Collections.Generic.List<Flight>();

            var flight = new Flight();
            flight.NumberMerchant = string.Empty;
            flight.FlightInformation = new FlightInformation();
            flight.CodeShare = false;
            flight.FlightInformation.CodeSharedBy = string.Empty;
            flight.Airline = string.Empty;
            flight.Number = string.Empty;
            flight.FlightInformation.AirplaneType = string.Empty;
            flight.FlightInformation.ArrivalAt = string.Empty;
            flight.FlightInformation.ArrivalTerminal = string.Empty;
            flight.FlightInformation.DepartureFrom = string.Empty;
            flight.FlightInformation.DepartureTerminal = string.Empty;

            itineraryResult.FareDestinationBack.Add(flight);
            itineraryResult.FareDestinationTo.Add(flight);

            // Storage is handed to the template, together with the current query and session key.
            item.SaveIternaryItemsToCache(itineraryResult, query, sessionID);
        }

        /// <summary>
        /// Start The Search 
        /// </summary>
        /// <param name="templates">List Of Templates To Be Used To </param>
        /// <param name="query">The Query Object</param>
        /// <param name="cultureInfo">Represents Information About A Specific Culture.</param>
        /// <param name="maxItems">Total Items To Return.</param>
        /// <param name="maxWaiting">Represents Max Time To Wait For Response </param>
        /// <param name="sessionKey">Session Key</param>
        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId="run")]
        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId="start")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId="maxWaiting")]
        public void Search(TemplateCollection templates, IQuery query, int maxItems, TimeSpan maxWaiting, CultureInfo cultureInfo, string sessionKey)
        {
            if (query == null)
            {
                throw new ArgumentNullException("An externally visible method dereferences one of its reference arguments without verifying whether that argument is null (Nothing in Visual Basic).");
            }

            if (templates == null)
            {
                throw new ArgumentNullException("An externally visible method dereferences one of its reference arguments without verifying whether that argument is null (Nothing in Visual Basic).");
            }

            // These must be set before the loop, because AddNoResultsForMerchantToCache reads
            // them.
            sessionID = sessionKey;
            this.query = query;

            if (templates != null && templates.Count > 0)
            {
                //to calculate alive threads
                DateTime start = DateTime.Now;
                const bool run = true;

                //the thread doing the work
                //to request urls
                FenriTor.Indexus.Common.Pool.ThreadPoolManagement.ThreadPoolInit();
                // GetItems is static, so the pool worker gets every value it needs from the
                // parameter array rather than from this instance.
                var urlFetcher = new UrlFetcher(GetItems);
                // The count is added before any work is posted, so no worker can bring it to zero
                // early. For example, three templates on a new key store 3, and if two from an
                // earlier call are still pending the entry becomes 5. The cast to AirplaneQuery
                // throws InvalidCastException for any other IQuery.
                PendingTemplates.AddOrUpdate(CacheUtil.CreateCacheKey(sessionID, ((AirplaneQuery)query).Id.ToString(), string.Empty), templates.Count, (key, count) => count + templates.Count);
                foreach (TemplateBase template in templates)
                {
                    // The placeholder is cached before the request is posted, so it is already
                    // there even if the template finds nothing.
                    AddNoResultsForMerchantToCache(template);

                    // The array order must match the UrlFetcher parameters: template, query,
                    // maxItems, cultureInfo, sessionID.
                    object[] param =
                        {template, query, maxItems, cultureInfo, sessionID };
                        FenriTor.Indexus.Common.Pool.ThreadPoolManagement.PostRequest(urlFetcher, param);
                }
            }
            else
            {
                // An empty collection is rejected here, before any count or placeholder is
                // written.
                throw new ArgumentNullException("No templates Available [OMSB.TemplateCollection]");
            }

        }

        /// <summary>
        /// The Template (TemplateBase)
        /// </summary>
        /// <param name="query">Query Object</param>
        /// <param name="maxItems">Max Results To Return</param>
        /// <param name="cultureInfo">Represents Information About A Specific Culture.</param>
        /// <param name="sessionID">Session Key</param>
        private static void GetItems(TemplateBase template, IQuery query, int maxItems, CultureInfo cultureInfo, string sessionID)
        {
            if (sessionID == null)
            {
                throw new ArgumentNullException("An externally visible method dereferences one of its reference arguments without verifying whether that argument is null (Nothing in Visual Basic).");
            }
            else
            {
                //you must call the template to parse itself - for flexability sake.
                template.GetItems(query, maxItems, cultureInfo, sessionID);

                // The key is built the same way as in Search, so it finds the same pending count
                // and cached search item.
                var searchKey = CacheUtil.CreateCacheKey(sessionID, ((AirplaneQuery)query).Id.ToString(), string.Empty);
                var item = (SearchItemCache)CacheUtil.Get(searchKey);
                // The decrement happens whether or not the item was found. With 3 pending, the
                // three calls return 2, 1 and 0, and only the last sets Success. If the key has no
                // entry, one is added with 0 and 0 is returned.
                var pending = PendingTemplates.AddOrUpdate(searchKey, 0, (key, count) => count - 1);
                if (item != null)
                {
                    // The search shows Success once the last of its templates completes.
                    if (pending == 0)
                    {
                        item.Status = FenriTor.Indexus.Common.Enumeration.SearchStatus.Success;
                    }
                }
                else
                {
                    // Without a cached item there is nothing to mark, so the error is logged and
                    // no exception is thrown.
                    LogHandler.Error(new Exception("Item couldn not taken from cache!"));
                }
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId="item")]
        private void AfterGetItems(IAsyncResult result)
        {
            var item = (SearchItemCache)CacheUtil.Get(CacheUtil.CreateCacheKey(sessionID, ((AirplaneQuery)query).Id.ToString(), string.Empty));
            LogHandler.Info("Completed:" + result.AsyncState);             
        }
    }
}
