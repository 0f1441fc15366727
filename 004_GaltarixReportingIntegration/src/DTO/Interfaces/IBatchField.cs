using System;
using System.Collections.Generic;

namespace Galtarix.Reporting.Integration.DTO.Interfaces
{
    /// <summary>
    /// A batch field of a KC batch action.
    /// </summary>
    public interface IBatchField
    {
        int BatchFieldKey { get; }
        int KcBatchActionKey { get; set; }
        string ParentAltKey { get; set; }
        string FieldName { get; }
        string FieldValue { get; }
    }
}
