/*
 * Instantiable form of AdminContextDimBase, adding only a parameterless constructor.
 */
namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension
{
    using Base;

    class AdminContextDim : AdminContextDimBase
    {
        public AdminContextDim() : base()
        {}
    }
}
