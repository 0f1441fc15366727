/*
 * Concrete subclass of DocAccumFactBase that adds no members, only a public constructor.
 */
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Fact.Base;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Fact
{
    class DocAccumFact : DocAccumFactBase
    {
        public DocAccumFact()
            : base()
        {
        }
    }
}
