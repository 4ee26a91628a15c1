/*
 * Runs one flight search end to end. It stores a search state, hands two ListTemplate merchants to
 * Fetcher.Search, and waits up to ten seconds for Success. Then it reads each merchant's itinerary
 * back from CacheUtil by session, query and merchant id, and prints either the flights or "no
 * results".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using FenriTor.Indexus.BusinessObject.Loader;
using FenriTor.Indexus.Common.Enumeration;
using FenriTor.Indexus.Common.Handler;
using FenriTor.Indexus.Common.IndexusInterface;
using FenriTor.Indexus.ObjectModel.Basic.Flight;
using FenriTor.Indexus.ObjectModel.Branches.Itinerary;
using FenriTor.Indexus.ObjectModel.Branches.Query;
using FenriTor.Indexus.ObjectModel.SearchBase;

// A caller's part of one search: two merchants, one with three flights and one with none.
const string sessionKey = "example-session";
var query = new AirplaneQuery();
var search = new SearchItemCache();
// The merchant part is empty, so the key is "example-session|<query id>|" and cannot clash with a
// merchant key ending in "|1". The wait below reads Status on this same instance.
CacheUtil.Insert(CacheUtil.CreateCacheKey(sessionKey, query.Id.ToString(), string.Empty), search);

var templates = new TemplateCollection
{
    new ListTemplate { MerchantId = 1, TemplateId = 10, Flights = { new Flight { Airline = "LH", Number = "400" }, new Flight { Airline = "BA", Number = "117" }, new Flight { Airline = "AF", Number = "22" } } },
    new ListTemplate { MerchantId = 2, TemplateId = 20 }
};
var maxWaiting = TimeSpan.FromSeconds(10);
new Fetcher().Search(templates, query, 2, maxWaiting, CultureInfo.InvariantCulture, sessionKey);

// CacheUtil.Get gives null for a missing key, and casting null succeeds, so the loop below depends
// on every merchant having an entry.
ItineraryResultBase Result(TemplateBase template) =>
    (ItineraryResultBase)CacheUtil.Get(CacheUtil.CreateCacheKey(sessionKey, query.Id.ToString(), template.MerchantId.ToString()));

// Waits until every template has finished and the search is Success.
SpinWait.SpinUntil(() => search.Status == SearchStatus.Success, maxWaiting);
foreach (var template in templates)
{
    var result = Result(template);
    Console.WriteLine("Merchant " + template.MerchantId + ": " + (result.HasResults
        ? string.Join(", ", result.FareDestinationTo.Select(flight => flight.Airline + " " + flight.Number))
        : "no results"));
}

Console.WriteLine("Search status: " + search.Status);

/// <summary>
/// A merchant template that answers with at most maxItems of the flights it was given.
/// </summary>
internal class ListTemplate : TemplateBase
{
    public List<Flight> Flights { get; } = new List<Flight>();

    public override void GetItems(IQuery query, int maxItems, CultureInfo cultureInfo, string sessionID)
    {
        // Merchant 2 has no flights, so it returns here without saving anything under its key.
        if (Flights.Count == 0)
        {
            return;
        }

        var itineraryResult = new ItineraryResultBase();
        itineraryResult.HasResults = true;
        itineraryResult.MerchantID = MerchantId;
        itineraryResult.TemplateID = TemplateId;
        itineraryResult.UserSessionId = sessionID;
        // Take keeps list order. With maxItems 2, merchant 1's three flights become LH 400 and BA
        // 117. A count of zero or less gives an empty list, yet HasResults stays true.
        itineraryResult.FareDestinationTo = Flights.Take(maxItems).ToList();
        SaveIternaryItemsToCache(itineraryResult, query, sessionID);
    }
}
