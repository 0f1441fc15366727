using System;
using System.Collections.Generic;

namespace Galtarix.Reporting.Integration.DTO.Interfaces
{
    /// <summary>
    /// A change made to a field, in a batch edit.
    /// </summary>
    public interface IChangeDetailsFieldAct
    {
        int ChangeDetailsFieldActKey { get; }
        int BatchEditKey { get; set; }
        string ParentAltKey { get; set; }
        string DocId { get; }
        int ActionType { get; }
        DateTime ActionDatetime { get; }
        string FieldName { get; }
        string FieldColumnName { get; }
        int RowId { get; }
        bool IsInteractive { get; }
        int SequenceNum { get; }
        string Comments { get; }
    }
}
