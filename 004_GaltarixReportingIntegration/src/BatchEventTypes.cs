namespace Galtarix.Reporting.Integration
{
    /// <summary>
    /// The session event of a KC batch action (session_event_type); 0 means none was sent.
    /// </summary>
    public enum BatchEventTypes
    {
        /// <summary>A batch was opened.</summary>
        Open = 1,

        /// <summary>A batch was closed.</summary>
        Close = 2
    }
}
