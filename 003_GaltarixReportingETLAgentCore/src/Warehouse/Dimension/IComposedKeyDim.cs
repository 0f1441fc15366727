/*
 * Dimension that builds its own key object with the help of a database provider.
 */
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension
{
	internal interface IComposedKeyDim
	{
		object ComposeKey(IDBMSProvider provider);
	}
}
