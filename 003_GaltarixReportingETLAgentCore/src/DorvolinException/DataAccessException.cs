/*
 * An exception type that pairs a data access message with the exception that caused it.
 */
using System;

namespace Galtarix.Reporting.ETLAgent.Core.DorvolinException
{
    class DataAccessException : Exception
    {
        public DataAccessException(string message, Exception innerException):base(message,innerException)
        {
        }
    }
}
