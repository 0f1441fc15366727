using System;

namespace Galtarix.Reporting.ETLAgent.Core.DorvolinException
{
    /// <summary>
    /// The message argument is not used. The base message is always empty and only the inner
    /// exception is kept.
    /// </summary>
    class MQ2StagingException : Exception
    {
        public MQ2StagingException(string message, Exception ex)
            : base("", ex)
        { }
    }
}
