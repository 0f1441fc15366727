/*
 * An exception that carries a message and an inner exception, adding nothing to the base class.
 */
using System;

namespace Galtarix.Reporting.ETLAgent.Core.DorvolinException
{
    class MQ2StagingException : Exception
    {
        public MQ2StagingException(string message, Exception ex)
            : base(message, ex)
        { }
    }
}
