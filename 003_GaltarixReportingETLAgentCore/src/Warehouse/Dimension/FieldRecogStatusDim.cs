namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension
{
    /// <summary>
    /// Impelmentation of field_recog_status dimension from datawarehouse.
    /// </summary>
    internal class FieldRecogStatusDim : Base.FieldRecogStatusDimBase
    {
    }
}
