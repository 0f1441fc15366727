using System;
using System.Collections.Generic;

namespace Galtarix.Reporting.Integration.DTO.Interfaces
{
    /// <summary>
    /// An administration action message.
    /// </summary>
    public interface IAdminAction
    {
        int AdminActionKey { get; }
        string AdminActionId { get; set; }
        int EtlJobKey { get; }
        int ActionId { get; }
        int ActionTypeId { get; }
        string ActionModName { get; }
        string ActionModId { get; }
        string ActionUser { get; }
        string ActionUserFullname { get; }
        string ActionStationId { get; }
        string ActionMachineName { get; }
        int ActionProductId { get; }
        int ActionSiteId { get; }
        string ActionSiteName { get; }
        DateTime ActionDatetime { get; }
        int ContextId { get; }
        int SequenceNum { get; }
        int P1Type { get; }
        string P1Value { get; }
        string P1Version { get; }
        int P2Type { get; }
        string P2Value { get; }
        string P2Version { get; }
        int P3Type { get; }
        string P3Value { get; }
        string P3Version { get; }
        int P4Type { get; }
        string P4Value { get; }
        string P4Version { get; }
        int P5Type { get; }
        string P5Value { get; }
        string P5Version { get; }
        int ActionUserType { get; }
    }
}
