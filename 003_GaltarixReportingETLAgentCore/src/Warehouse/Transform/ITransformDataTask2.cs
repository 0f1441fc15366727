/*
 * Transforms rows read from a data reader into an array of DataTableEx outputs.
 */
using System.Data;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Transform
{
	internal interface ITransformDataTask2
	{
		void Transform(IDataReader sourceData, DataTableEx[] result);
	}
}
