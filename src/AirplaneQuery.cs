using System;
using FenriTor.Indexus.Common.IndexusInterface;

namespace FenriTor.Indexus.ObjectModel.Branches.Query
{
    /// <summary>
    /// A flight search query; each new query gets its own Id.
    /// </summary>
    public class AirplaneQuery : IQuery
    {
        public Guid Id { get; } = Guid.NewGuid();
    }
}
