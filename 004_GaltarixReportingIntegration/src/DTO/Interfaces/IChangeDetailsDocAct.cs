using System;
using System.Collections.Generic;

namespace Galtarix.Reporting.Integration.DTO.Interfaces
{
    /// <summary>
    /// A change made to a document, in a batch edit.
    /// </summary>
    public interface IChangeDetailsDocAct
    {
        int ChangeDetailsDocActKey { get; }
        int BatchEditKey { get; set; }
        string ParentAltKey { get; set; }
        string DocId { get; }
        int ActionType { get; }
        DateTime ActionDatetime { get; }
        string OtherDocId { get; }
        string ExportConnector { get; }
        string ExportDocId { get; }
        bool IsInteractive { get; }
        string RejectNote { get; }
        int SequenceNum { get; }
        string Comments { get; }
    }
}
