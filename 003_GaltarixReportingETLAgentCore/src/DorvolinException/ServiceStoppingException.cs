/*
 * An exception with a fixed stop message, which PrepareStagingDataPackage rethrows instead of
 * swallowing.
 */
using System;

namespace Galtarix.Reporting.ETLAgent.Core.DorvolinException
{
    class ServiceStoppingException : Exception
    {
        public ServiceStoppingException()
            : base("Manual service stop requested ... Interupting execution ...")
        {
        }
    }
}
