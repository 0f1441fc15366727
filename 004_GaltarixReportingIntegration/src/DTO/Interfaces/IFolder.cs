using System;
using System.Collections.Generic;

namespace Galtarix.Reporting.Integration.DTO.Interfaces
{
    /// <summary>
    /// A folder of a KC batch action.
    /// </summary>
    public interface IFolder
    {
        int FolderKey { get; }
        int KcBatchActionKey { get; set; }
        string ParentAltKey { get; set; }
        string FolderId { get; }
        string FolderName { get; }
    }
}
