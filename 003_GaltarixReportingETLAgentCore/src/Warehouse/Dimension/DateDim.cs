using Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension.Base;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension
{
    // Regular dimension
    internal class DateDim : DateDimBase
    {

    }
}
