using System;
using System.Collections.Generic;

namespace Galtarix.Reporting.Integration.DTO.Interfaces
{
    /// <summary>
    /// The status of a field of a document.
    /// </summary>
    public interface IStatusKcDocField
    {
        int StatusKcDocFieldKey { get; }
        int StatusKcDocKey { get; set; }
        string ParentAltKey { get; set; }
        string FieldName { get; }
        string FieldColumnName { get; }
        string FieldValue { get; }
        int RowNum { get; }
        int RecogConfPerc { get; }
        int ConfCharNum { get; }
        int TsfCorrConfCharNum { get; }
        int TsfCorrInconfCharNum { get; }
        int TsfIncorrConfCharNum { get; }
        int TsfIncorrInconfCharNum { get; }
        bool TsfIsOrigValid { get; }
        bool TsfIsChanged { get; }
        int KeyStrokesNum { get; }
        bool IsDeleted { get; }
    }
}
