using System;
using System.Collections.Generic;

namespace Galtarix.Reporting.Integration.DTO.Interfaces
{
    /// <summary>
    /// A general change, in a batch edit.
    /// </summary>
    public interface IChangeDetailsGeneralAct
    {
        int ChangeDetailsGeneralActKey { get; }
        int BatchEditKey { get; set; }
        string ParentAltKey { get; set; }
        int ActionType { get; }
        bool IsInteractive { get; }
        DateTime ActionDatetime { get; }
        int SequenceNum { get; }
        string Comments { get; }
    }
}
