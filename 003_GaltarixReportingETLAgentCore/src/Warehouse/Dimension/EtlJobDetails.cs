namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension
{
    /// <summary>
    /// Impelmentation of etl_job_details dimension from datawarehouse.
    /// </summary>
    internal class EtlJobDetails : Base.EtlJobDetailsBase
    {
    }
}
