namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension
{
    /// <summary>
    /// Impelmentation of form_type_dim dimension from datawarehouse.
    /// </summary>
    internal class FormTypeDim : Base.FormTypeDimBase
    {
    }
}
