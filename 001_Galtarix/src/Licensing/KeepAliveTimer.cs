/*
 * Runs a background worker that asks a server checker to check the server, retrying when a check
 * throws; the worker starts from the constructor.
 */
using System;
using Galtarix.SAL.Common;
using System.Threading;


namespace Galtarix.Licensing
{
    class KeepAliveTimer: SABackgroundWorker
    {
        private readonly IServerChecker m_LicenserLoader;
        private string parentName;

        internal KeepAliveTimer(IServerChecker oServerCheck, TimeSpan oDelayTime, string strParentName)
            : base(oDelayTime, ThreadPriority.Normal)
        {
            m_LicenserLoader = oServerCheck;
            parentName = strParentName;
            // Fields are assigned before this call because the started worker may already use
            // them.
            OnStart();
        }

        /// <summary>
        /// Exceptions passed to this handler are discarded.
        /// </summary>
        protected override void HandleException(Exception oException)
        {
        }
        protected override String GetBackgroundThreadName()
        {
            // The thread name is a decoded fixed prefix followed by the parent name.
            return StringDecoder.Decode("ᒵᓒᓌᓎᓗᓜᓎᒉᒼᓎᓛᓟᓎᓛᒉᒹᓒᓗᓐᓎᓛᒉ") + parentName;
        }

        protected override bool DoWork()
        {
            int tries = 5;
            // The post-decrement runs the body for tries 5 down to 1, so there are at most five
            // checks; a throw moves to the next try and a success breaks out.
            while (tries-- > 0)
            {
                try
                {
                    m_LicenserLoader.CheckServer();
                }
                catch (Exception)
                {
                    continue;
                }
                break;
            }
            // The result is false whether or not any check succeeded.
            return false;
        }
    }
}
