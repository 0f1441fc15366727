/*
 * Instantiable form of AdminTextDimBase, adding only a parameterless constructor.
 */
namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension
{
    using Base;

    class AdminTextDim : AdminTextDimBase
    {
        public AdminTextDim() : base()
        {}
    }
}
