namespace Galtarix.Reporting.Integration.DTO
{
    /// <summary>
    /// The XML namespace of the messages. Element names are the column or table names with each
    /// word cut to its first three letters (kc_batch_action becomes kc_bat_act).
    /// </summary>
    internal static class IntegrationXml
    {
        public const string Namespace = "www.galtarix.com/reporting/integration";
    }
}
