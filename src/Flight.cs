/*
 * Plain serializable holder of one flight's airline, number, merchant number, code-share flag and
 * optional FlightInformation details.
 */
using System;

namespace FenriTor.Indexus.ObjectModel.Basic.Flight
{
    /// <summary>
    /// One flight of an itinerary.
    /// </summary>
    [Serializable]
    public class Flight
    {
        public string NumberMerchant { get; set; }
        public string Airline { get; set; }
        public string Number { get; set; }
        public bool CodeShare { get; set; }
        public FlightInformation FlightInformation { get; set; }
    }
}
