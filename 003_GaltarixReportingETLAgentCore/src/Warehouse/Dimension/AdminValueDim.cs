/*
 * Instantiable form of AdminValueDimBase, adding only a parameterless constructor.
 */
namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension
{
    using Base;

    class AdminValueDim : AdminValueDimBase
    {
        public AdminValueDim() : base()
        {}
    }
}
