/*
 * An exception with a fixed message that wraps the cause of a failed confirm, delay or reject
 * call.
 */
using System;

namespace Galtarix.Reporting.ETLAgent.Core.DorvolinException
{
    class WSAConfirmException : Exception
    {
        public WSAConfirmException(Exception innerException)
            : base("Could not confirm messages because an error occured.", innerException)
        { }
    }
}
