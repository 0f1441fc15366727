/*
 * Extends PageDimBase with public SessionType, DocId and BatchId fields.
 */
namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension
{
    internal class PageDim : Base.PageDimBase
    {
        #region Members

        public int SessionType;
        public string DocId;
        public string BatchId;

        #endregion
    }
}
