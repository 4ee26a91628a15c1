using System;
using System.Net;

namespace FenriTor.Indexus.ObjectModel.Branches.Itinerary
{
    /// <summary>
    /// Where to send the user to book an itinerary, with the merchant's cookies.
    /// </summary>
    [Serializable]
    public class RedirectData
    {
        public string Path { get; set; }
        public CookieCollection CookieCollection { get; set; }
    }
}
