using System.Collections.ObjectModel;

namespace FenriTor.Indexus.ObjectModel.SearchBase
{
    /// <summary>
    /// The merchant templates of one search.
    /// </summary>
    public class TemplateCollection : Collection<TemplateBase>
    {
    }
}
