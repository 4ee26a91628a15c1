/*
 * Signature under which Search posts GetItems to the thread pool, in the order of its parameter
 * array.
 */
using System.Globalization;
using FenriTor.Indexus.Common.IndexusInterface;
using FenriTor.Indexus.ObjectModel.SearchBase;

namespace FenriTor.Indexus.BusinessObject.Loader
{
    internal delegate void UrlFetcher(
        TemplateBase template,IQuery query, 
        int maxItems, CultureInfo  cultureInfo, string sessionID);
}
