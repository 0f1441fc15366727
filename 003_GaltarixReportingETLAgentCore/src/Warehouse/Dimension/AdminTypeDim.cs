/*
 * Instantiable form of AdminTypeDimBase, adding only a parameterless constructor.
 */
namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension
{
    using Base;

    class AdminTypeDim : AdminTypeDimBase
    {
        public AdminTypeDim() : base()
        {}
    }
}
