/*
 * Instantiable form of AdminParamDimBase, adding only a parameterless constructor.
 */
namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension
{
    using Base;

    class AdminParamDim : AdminParamDimBase
    {
        public AdminParamDim() : base()
        {}
    }
}
