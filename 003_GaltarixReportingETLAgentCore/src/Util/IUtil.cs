/*
 * Declares one helper that turns a DateTime into a date the database can store.
 */
using System;

namespace Galtarix.Reporting.ETLAgent.Core.Util
{
	internal interface IUtil
	{
		DateTime GetDBValidDate(DateTime date);
	}
}
