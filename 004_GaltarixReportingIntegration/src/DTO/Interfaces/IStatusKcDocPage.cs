using System;
using System.Collections.Generic;

namespace Galtarix.Reporting.Integration.DTO.Interfaces
{
    /// <summary>
    /// A page of a document.
    /// </summary>
    public interface IStatusKcDocPage
    {
        int StatusKcDocPageKey { get; }
        int StatusKcDocKey { get; set; }
        string ParentAltKey { get; set; }
        string PageId { get; }
        string OriginalPageId { get; }
    }
}
