/*
 * Dimension kept in a string-keyed registry that is loaded and updated through a provider; each
 * instance loads itself by key, reports a last-change date and compares itself with another
 * instance.
 */
using System;
using System.Collections.Generic;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension
{
	internal interface ISCDim
	{
		IDictionary<string, ISCDim> GetSCDRegistry();
		void LoadSCDRegistry(IDBMSProvider provider);
		void UpdateSCD(IDBMSProvider provider);
		void LoadMe(IDBMSProvider provider, string key);
		bool IsNewerThan(ISCDim scDim);
		DateTime GetLastChangeDt();
	}
}
