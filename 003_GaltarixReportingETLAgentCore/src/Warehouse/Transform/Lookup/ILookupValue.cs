/*
 * SetValue returns an ILookupValue, so calls chain straight into LookupInt for the int key.
 */
namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Transform.Lookup
{
	internal interface ILookupValue
	{
		int LookupInt();
		ILookupValue SetValue(object o);
	}
}
