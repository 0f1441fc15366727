using System;
using System.Collections.Generic;

namespace Galtarix.Reporting.Integration.DTO.Interfaces
{
    /// <summary>
    /// A change made to a folder, in a batch edit.
    /// </summary>
    public interface IChangeDetailsFolderAct
    {
        int ChangeDetailsFolderActKey { get; }
        int BatchEditKey { get; set; }
        string ParentAltKey { get; set; }
        string FolderId { get; }
        int ActionType { get; }
        bool IsInteractive { get; }
        DateTime ActionDatetime { get; }
        int SequenceNum { get; }
        string Comments { get; }
    }
}
