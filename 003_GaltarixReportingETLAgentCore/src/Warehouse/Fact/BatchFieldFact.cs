/*
 * Concrete subclass of BatchFieldFactBase that adds no members, only a public constructor.
 */
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Fact.Base;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Fact
{
    class BatchFieldFact : BatchFieldFactBase
    {
        public BatchFieldFact()
            : base()
        {
        }
    }
}
