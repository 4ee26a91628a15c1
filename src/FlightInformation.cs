using System;

namespace FenriTor.Indexus.ObjectModel.Basic.Flight
{
    /// <summary>
    /// Where a flight leaves from and arrives at, and who shares its code.
    /// </summary>
    [Serializable]
    public class FlightInformation
    {
        public string CodeSharedBy { get; set; }
        public string AirplaneType { get; set; }
        public string ArrivalAt { get; set; }
        public string ArrivalTerminal { get; set; }
        public string DepartureFrom { get; set; }
        public string DepartureTerminal { get; set; }
    }
}
