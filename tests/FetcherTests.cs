/*
 * Checks Fetcher.Search against the shared CacheUtil. Each test stores a search state, runs a
 * search over stub templates, then polls the cache and the search Status with SpinWait until the
 * expected state or a timeout. The tests cover per-merchant results and placeholders, argument
 * checks, reuse of the last search's session, and logging of a failed request.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using FenriTor.Indexus.BusinessObject.Loader;
using FenriTor.Indexus.Common.Enumeration;
using FenriTor.Indexus.Common.Handler;
using FenriTor.Indexus.Common.IndexusInterface;
using FenriTor.Indexus.ObjectModel.Branches.Itinerary;
using FenriTor.Indexus.ObjectModel.Branches.Query;
using FenriTor.Indexus.ObjectModel.SearchBase;
using Xunit;

namespace FenriTor.Indexus.Tests
{
    public class FetcherTests
    {
        /// <summary>
        /// Stub merchant: when Release is set, it holds GetItems until signalled, and Saves decides
        /// whether it stores an itinerary with HasResults true.
        /// </summary>
        private sealed class Template : TemplateBase
        {
            public bool Saves { get; set; }
            public ManualResetEventSlim Release { get; set; }

            public override void GetItems(IQuery query, int maxItems, CultureInfo cultureInfo, string sessionID)
            {
                Release?.Wait();
                if (Saves)
                {
                    SaveIternaryItemsToCache(new ItineraryResultBase { HasResults = true }, query, sessionID);
                }
            }
        }

        /// <summary>
        /// Registers the search state before Search runs, as Program does, and fixes maxItems at 10
        /// and the wait at five seconds.
        /// </summary>
        private static SearchItemCache StartSearch(Fetcher fetcher, AirplaneQuery query, string sessionKey, params TemplateBase[] templates)
        {
            var search = new SearchItemCache();
            CacheUtil.Insert(CacheUtil.CreateCacheKey(sessionKey, query.Id.ToString(), string.Empty), search);
            var collection = new TemplateCollection();
            foreach (var template in templates)
            {
                collection.Add(template);
            }

            fetcher.Search(collection, query, 10, TimeSpan.FromSeconds(5), CultureInfo.InvariantCulture, sessionKey);
            return search;
        }

        private static ItineraryResultBase Cached(string sessionKey, AirplaneQuery query, int merchantId)
        {
            return (ItineraryResultBase)CacheUtil.Get(CacheUtil.CreateCacheKey(sessionKey, query.Id.ToString(), merchantId.ToString()));
        }

        [Fact]
        public void SearchCachesEachMerchantAndTurnsSuccess()
        {
            var query = new AirplaneQuery();
            var release = new ManualResetEventSlim();
            var search = StartSearch(new Fetcher(), query, "search", new Template { MerchantId = 1, Saves = true }, new Template { MerchantId = 2, TemplateId = 20, Release = release });

            Assert.True(SpinWait.SpinUntil(() => Cached("search", query, 1).HasResults, TimeSpan.FromSeconds(10)));
            // Merchant 2 is still held by its Release, so Status must not reach Success within
            // half a second even though merchant 1 is done.
            Assert.False(SpinWait.SpinUntil(() => search.Status == SearchStatus.Success, TimeSpan.FromMilliseconds(500)));
            release.Set();
            Assert.True(SpinWait.SpinUntil(() => search.Status == SearchStatus.Success, TimeSpan.FromSeconds(10)));
            // Merchant 2 saved nothing, so its entry is expected to be a placeholder. It should
            // have HasResults false, TemplateID 20, and exactly one flight with empty fields in
            // each list.
            var placeholder = Cached("search", query, 2);
            Assert.False(placeholder.HasResults);
            Assert.Equal(20, placeholder.TemplateID);
            Assert.Equal(string.Empty, Assert.Single(placeholder.FareDestinationTo).Airline);
            Assert.Equal(string.Empty, Assert.Single(placeholder.FareDestinationBack).Number);
        }

        [Fact]
        public void SearchRejectsNullQueryNullAndEmptyTemplates()
        {
            var templates = new TemplateCollection { new Template() };
            var query = new AirplaneQuery();
            Assert.Throws<ArgumentNullException>(() => new Fetcher().Search(templates, null, 1, TimeSpan.Zero, CultureInfo.InvariantCulture, "s"));
            Assert.Throws<ArgumentNullException>(() => new Fetcher().Search(null, query, 1, TimeSpan.Zero, CultureInfo.InvariantCulture, "s"));
            // An empty collection is rejected with the same exception type as the null arguments.
            Assert.Throws<ArgumentNullException>(() => new Fetcher().Search(new TemplateCollection(), query, 1, TimeSpan.Zero, CultureInfo.InvariantCulture, "s"));
        }

        [Fact]
        public void AddNoResultsForMerchantToCacheUsesTheLastSearch()
        {
            var fetcher = new Fetcher();
            var query = new AirplaneQuery();
            StartSearch(fetcher, query, "last", new Template { MerchantId = 3 });

            // No session or query is passed, so the placeholder is expected under the session
            // "last" and the query of this fetcher's previous Search.
            fetcher.AddNoResultsForMerchantToCache(new Template { MerchantId = 4, TemplateId = 40 });

            var placeholder = Cached("last", query, 4);
            Assert.Equal(4, placeholder.MerchantID);
            Assert.Equal(40, placeholder.TemplateID);
            Assert.Equal("last", placeholder.UserSessionId);
        }

        [Fact]
        public void FailingRequestIsLoggedAndThePoolGoesOn()
        {
            var log = new StringWriter();
            var error = Console.Error;
            // Console.Error is swapped for the whole process so that LogHandler's output can be
            // searched. The finally block restores it even when the assert fails.
            Console.SetError(log);
            try
            {
                // A null session key is expected to produce an ArgumentNullException that shows up
                // in the log rather than escaping the test.
                StartSearch(new Fetcher(), new AirplaneQuery(), null, new Template { MerchantId = 5 });
                Assert.True(SpinWait.SpinUntil(() => log.ToString().Contains("ArgumentNullException"), TimeSpan.FromSeconds(10)));
            }
            finally
            {
                Console.SetError(error);
            }

            // A later search still reaching Success shows that the failure did not stop the
            // workers.
            var search = StartSearch(new Fetcher(), new AirplaneQuery(), "after", new Template { MerchantId = 6 });
            Assert.True(SpinWait.SpinUntil(() => search.Status == SearchStatus.Success, TimeSpan.FromSeconds(10)));
        }
    }
}
