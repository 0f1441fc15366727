using System;
using System.Collections.Generic;

namespace Galtarix.Reporting.Integration.DTO.Interfaces
{
    /// <summary>
    /// A change made to a page, in a batch edit.
    /// </summary>
    public interface IChangeDetailsPageAct
    {
        int ChangeDetailsPageActKey { get; }
        int BatchEditKey { get; set; }
        string ParentAltKey { get; set; }
        string PageId { get; }
        string OtherPageId { get; }
        string DocId { get; }
        int ActionType { get; }
        DateTime ActionDatetime { get; }
        bool IsInteractive { get; }
        string RejectNote { get; }
        int SequenceNum { get; }
        string Comments { get; }
    }
}
