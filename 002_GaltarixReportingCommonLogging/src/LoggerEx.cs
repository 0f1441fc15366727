/*
 * Fans each logging call out to a list of ILogger instances, calling them one after another in
 * list order with the same arguments. The list is held by reference, so entries its owner adds or
 * removes later take part in later calls. List.ForEach stops at the first exception, so a logger
 * that throws keeps the loggers after it from seeing that call, and the exception reaches the
 * caller. With an empty list every call does nothing and IsDebugEnabled returns true.
 */
namespace Galtarix.Reporting.Common.Logging
{
    using System;
    using System.Collections.Generic;

    public class LoggerEx : ILogger
    {
        /// <summary>
        /// This is the caller's list object itself, not a copy; a null list makes every method
        /// throw on its first use.
        /// </summary>
        private List<ILogger> _list;

        /// <summary>
        /// The order of entries in the passed list is the order in which loggers are called.
        /// </summary>
        public LoggerEx(List<ILogger> loggerList)
        {
            _list = loggerList;
        }

        /// <summary>
        /// Each logger reads and reports memory on its own, so with two entries the counters are
        /// read and written twice.
        /// </summary>
        public void LogMemory(Type type, string description)
        {
            _list.ForEach
            (
                delegate (ILogger logger)
                {
                    logger.LogMemory(type, description);
                }
            );
        }

        /// <summary>
        /// The same array instance is handed to every logger, so a logger that changes its elements
        /// changes what later loggers receive.
        /// </summary>
        public void DebugEntry(Type type, string method, string[] param)
        {
            _list.ForEach
            (
                delegate (ILogger logger)
                {
                    logger.DebugEntry(type, method, param);
                }
            );
        }

        public void DebugEntry(Type type, string method, string param)
        {
            _list.ForEach
            (
                delegate (ILogger logger)
                {
                    logger.DebugEntry(type, method, param);
                }
            );
        }

        public void DebugEntry(Type type, string method)
        {
            _list.ForEach
            (
                delegate (ILogger logger)
                {
                    logger.DebugEntry(type, method);
                }
            );
        }

        public void DebugExit(Type type, string method, string[] param)
        {
            _list.ForEach
            (
                delegate (ILogger logger)
                {
                    logger.DebugExit(type, method, param);
                }
            );
        }

        /// <summary>
        /// Forwards to the two-argument overload on each logger, never to the array overload with
        /// null.
        /// </summary>
        public void DebugExit(Type type, string method)
        {
            _list.ForEach
            (
                delegate (ILogger logger)
                {
                    logger.DebugExit(type, method);
                }
            );
        }

        /// <summary>
        /// Level filtering is left to each logger; nothing here checks whether info is enabled.
        /// </summary>
        public void LogInfo(Type type, string text)
        {
            _list.ForEach
            (
                delegate (ILogger logger)
                {
                    logger.LogInfo(type, text);
                }
            );
        }

        /// <summary>
        /// Formatting text with param happens inside each logger, so a format string that does not
        /// match its arguments can throw from the first logger and skip the rest.
        /// </summary>
        public void LogInfo(Type type, string text, string[] param)
        {
            _list.ForEach
            (
                delegate (ILogger logger)
                {
                    logger.LogInfo(type, text, param);
                }
            );
        }

        public void LogInfo(Type type, string text, string param)
        {
            _list.ForEach
            (
                delegate (ILogger logger)
                {
                    logger.LogInfo(type, text, param);
                }
            );
        }

        public void LogDebug(Type type, string text)
        {
            _list.ForEach
            (
                delegate (ILogger logger)
                {
                    logger.LogDebug(type, text);
                }
            );
        }

        public void LogDebug(Type type, string text, string[] param)
        {
            _list.ForEach
            (
                delegate (ILogger logger)
                {
                    logger.LogDebug(type, text, param);
                }
            );
        }

        public void LogDebug(Type type, string text, string param)
        {
            _list.ForEach
            (
                delegate (ILogger logger)
                {
                    logger.LogDebug(type, text, param);
                }
            );
        }

        public void LogError(Type type, string text)
        {
            _list.ForEach
            (
                delegate (ILogger logger)
                {
                    logger.LogError(type, text);
                }
            );
        }

        public void LogError(Type type, string text, string[] param)
        {
            _list.ForEach
            (
                delegate (ILogger logger)
                {
                    logger.LogError(type, text, param);
                }
            );
        }

        public void LogError(Type type, string text, string param)
        {
            _list.ForEach
            (
                delegate (ILogger logger)
                {
                    logger.LogError(type, text, param);
                }
            );
        }

        /// <summary>
        /// The same exception object goes to every logger unchanged.
        /// </summary>
        public void LogError(Type type, string text, Exception ex)
        {
            _list.ForEach
            (
                delegate (ILogger logger)
                {
                    logger.LogError(type, text, ex);
                }
            );
        }

        public void LogError(Type type, string text, string[] param, Exception ex)
        {
            _list.ForEach
            (
                delegate (ILogger logger)
                {
                    logger.LogError(type, text, param, ex);
                }
            );
        }

        public void LogError(Type type, string text, string param, Exception ex)
        {
            _list.ForEach
            (
                delegate (ILogger logger)
                {
                    logger.LogError(type, text, param, ex);
                }
            );
        }

        public void LogWarning(Type type, string text)
        {
            _list.ForEach
            (
                delegate (ILogger logger)
                {
                    logger.LogWarning(type, text);
                }
            );
        }

        public void LogWarning(Type type, string text, string param)
        {
            _list.ForEach
            (
                delegate (ILogger logger)
                {
                    logger.LogWarning(type, text, param);
                }
            );
        }

        /// <summary>
        /// The code is forwarded as a plain int, so values outside LogErrorCode pass through as
        /// well; each logger decides how to render it.
        /// </summary>
        public void LogError(Type type, string text, Exception ex, int errorCode)
        {
            _list.ForEach
            (
                delegate (ILogger logger)
                {
                    logger.LogError(type, text, ex, errorCode);
                }
            );
        }

        public void LogError(Type type, string text, string param, int errorCode)
        {
            _list.ForEach
            (
                delegate (ILogger logger)
                {
                    logger.LogError(type, text, param, errorCode);
                }
            );
        }

        public void LogError(Type type, string text, int errorCode)
        {
            _list.ForEach
            (
                delegate (ILogger logger)
                {
                    logger.LogError(type, text, errorCode);
                }
            );
        }

        public void LogError(Type type, string text, string param, Exception ex, int errorCode)
        {
            _list.ForEach
            (
                delegate (ILogger logger)
                {
                    logger.LogError(type, text, param, ex, errorCode);
                }
            );
        }

        public void LogWarning(Type type, string text, int errorCode)
        {
            _list.ForEach
            (
                delegate (ILogger logger)
                {
                    logger.LogWarning(type, text, errorCode);
                }
            );
        }

        public void LogWarning(Type type, string text, string param, int errorCode)
        {
            _list.ForEach
            (
                delegate (ILogger logger)
                {
                    logger.LogWarning(type, text, param, errorCode);
                }
            );
        }

        public void LogInfo(Type type, string text, string param, int errorCode)
        {
            _list.ForEach
            (
                delegate (ILogger logger)
                {
                    logger.LogInfo(type, text, param, errorCode);
                }
            );
        }

        public void LogInfo(Type type, string text, int errorCode)
        {
            _list.ForEach
            (
                delegate (ILogger logger)
                {
                    logger.LogInfo(type, text, errorCode);
                }
            );
        }

        /// <summary>
        /// Debug counts as enabled only if every logger reports it enabled: with loggers answering
        /// true then false, result goes true, then true &amp; false = false.
        /// </summary>
        public bool IsDebugEnabled()
        {
            bool result = true;

            _list.ForEach
            (
                delegate (ILogger logger)
                {
                    // The non-short-circuit &= calls IsDebugEnabled on every logger, even after
                    // one has answered false.
                    result &= logger.IsDebugEnabled();
                }
            );

            return result;
        }

        /// <summary>
        /// No combined IsDebugEnabled check happens here; whether to dump is left to each logger,
        /// so one with debug on can write output while the composite's IsDebugEnabled returns
        /// false.
        /// </summary>
        public void DumpValues(Type type, IDictionary<string, string> list, string message)
        {
            _list.ForEach
            (
                delegate (ILogger logger)
                {
                    logger.DumpValues(type, list, message);
                }
            );
        }

        /// <summary>
        /// instance and instanceType go to every logger as given, so the object may be serialized
        /// once per logger.
        /// </summary>
        public void DumpSerializable(Type callerType, object instance, Type instanceType, string message)
        {
            _list.ForEach
            (
                delegate (ILogger logger)
                {
                    logger.DumpSerializable(callerType, instance, instanceType, message);
                }
            );
        }
    }
}
