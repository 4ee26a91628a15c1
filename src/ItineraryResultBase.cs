/*
 * Serializable record of one merchant's itinerary for a search, stored under its session, query
 * and merchant key. RedirectData starts as an empty instance, while both flight lists stay null
 * until set.
 */
using System;
using System.Collections.Generic;
using FenriTor.Indexus.ObjectModel.Basic.Flight;

namespace FenriTor.Indexus.ObjectModel.Branches.Itinerary
{
    /// <summary>
    /// One merchant's itinerary for a search, as kept in the cache.
    /// </summary>
    [Serializable]
    public class ItineraryResultBase
    {
        public bool HasResults { get; set; }
        public int MerchantID { get; set; }
        public int TemplateID { get; set; }
        public string AffiliatePath { get; set; }
        public string UserSessionId { get; set; }
        public RedirectData RedirectData { get; set; } = new RedirectData();
        public List<Flight> FareDestinationTo { get; set; }
        public List<Flight> FareDestinationBack { get; set; }
    }
}
