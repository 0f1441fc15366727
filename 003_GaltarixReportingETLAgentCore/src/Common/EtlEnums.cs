namespace Galtarix.Reporting.Common
{
    /// <summary>
    /// Indices into Staging2WhPackage's table pool where a transform leaves its output for the
    /// loader that reads it.
    /// </summary>
    internal enum CORE_ETL_OUTPUT
    {
        BATCH_EDIT_FACT = 0,
        ADMIN_AUDIT_FACT = 2
    }

    /// <summary>
    /// Flags OR-ed into the action_type of a staged page row.
    /// </summary>
    internal enum EventActions
    {
        /// <summary>
        /// The page was created, as TransformChangeDetailPageAction.PageAction.Create marks it.
        /// </summary>
        DOCUMENTPAGED = 4
    }
}
