namespace Galtarix.Reporting.Integration
{
    /// <summary>
    /// What the message service does with received messages. The values are stored in the staging
    /// table wsa_confirm_retry, so they never change.
    /// </summary>
    public enum ConfirmActions
    {
        /// <summary>The message is processed: remove it.</summary>
        Confirm = 0,

        /// <summary>The message goes back to the queue for a later receive.</summary>
        Delay = 1,

        /// <summary>The message is set aside and never handed out again.</summary>
        Quarantine = 2
    }
}
