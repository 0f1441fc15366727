using System;
using System.Collections.Generic;

namespace Galtarix.Reporting.Integration.DTO.Interfaces
{
    /// <summary>
    /// A change made to a batch, in a batch edit.
    /// </summary>
    public interface IChangeDetailsBatchAct
    {
        int ChangeDetailsBatchActKey { get; }
        int BatchEditKey { get; set; }
        string ParentAltKey { get; set; }
        int ActionType { get; }
        bool IsInteractive { get; }
        DateTime ActionDatetime { get; }
        int SequenceNum { get; }
        string Comments { get; }
    }
}
