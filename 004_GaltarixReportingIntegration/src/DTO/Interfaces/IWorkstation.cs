using System;
using System.Collections.Generic;

namespace Galtarix.Reporting.Integration.DTO.Interfaces
{
    /// <summary>
    /// A workstation that sent a message; the agent builds it from the message, it is never received.
    /// </summary>
    public interface IWorkstation
    {
        int WorkstationKey { get; }
        string MachineName { get; set; }
        string SiteName { get; set; }
        DateTime CallDate { get; set; }
        string CallInfo { get; set; }
    }
}
