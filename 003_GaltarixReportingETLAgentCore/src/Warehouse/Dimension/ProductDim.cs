namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension
{
    /// <summary>
    /// Impelmentation of product_dim dimension from datawarehouse.
    /// </summary>
    internal class ProductDim : Base.ProductDimBase
    {
    }
}
