namespace Galtarix.Reporting.Common.Logging
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Text;

    using log4net;

    /// <summary>Implements a logging infrastructure using log4net</summary>
    public class Logger : ILogger
    {
        /// <summary>Get the Log4Net logger</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <returns>Log4Net logger</returns>
        private ILog GetLogger(Type type)
        {
            // LogManager hands back the same log4net logger for the same type on every call, so
            // fetching it per message costs a lookup, not a new logger.
            return LogManager.GetLogger(type);
        }

        /// <summary>Log the current managed memory usage</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="description">"A short description that will be logged"</param>
        public void LogMemory(Type type, string description)
        {
            try
            {
                ILog logger = GetLogger(type);

                // Each later step reads performance counters, which is slow; returning early keeps
                // the cost at zero when debug output is off.
                if (!logger.IsDebugEnabled)
                {
                    return;
                }

                // GetTotalMemory(false) reads the heap without forcing a collection, so the figure
                // can include garbage not yet reclaimed. Integer division truncates: 3,670,016
                // bytes gives 3 MB.
                string sText = string.Format("Managed .NET Memory Usage {0}: {1} MB", description, (GC.GetTotalMemory(false) / 1024 / 1024).ToString());
                logger.Debug(sText);

                // The counter instance is picked by process name, so two running copies of the
                // same executable share a name and the counter may read the other one.
                string processName = Process.GetCurrentProcess().ProcessName;
                PerformanceCounter perfCounter;
                // Each counter is checked first because the "Working Set - Private" counter is not
                // present on every Windows version; a missing one is skipped and the rest still
                // log.
                if (PerformanceCounterCategory.CounterExists("Working Set - Private", "Process"))
                {
                    perfCounter = new PerformanceCounter("Process", "Working Set - Private", processName);
                    sText = string.Format("Working Set - Private Bytes {0}: {1} MB", description, (perfCounter.RawValue / 1024 / 1024).ToString());
                    logger.Debug(sText);
                }

                if (PerformanceCounterCategory.CounterExists("Working Set", "Process"))
                {
                    perfCounter = new PerformanceCounter("Process", "Working Set", processName);
                    sText = string.Format("Working Set {0}: {1} MB", description, (perfCounter.RawValue / 1024 / 1024).ToString());
                    logger.Debug(sText);
                }

                if (PerformanceCounterCategory.CounterExists("Working Set Peak", "Process"))
                {
                    perfCounter = new PerformanceCounter("Process", "Working Set Peak", processName);
                    // This line carries no description, unlike the two lines above it.
                    sText = string.Format("Working Set Peak: {0} MB", (perfCounter.RawValue / 1024 / 1024).ToString());
                    logger.Debug(sText);
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as missing rights to read counters, is logged as a warning and
                // swallowed so that a memory report can never stop the calling job.
                GetLogger(type).Warn(string.Format("Could not read memory performance counters. {0}", ex.Message));
            }
        }

        /// <summary>Logs a method entry at debug level</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="method">Name of the method that was entered</param>
        /// <param name="param">List of parameters</param>
        public void DebugEntry(Type type, string method, string[] param)
        {
            // Entry lines start with "->" and exit lines with "<-" so that calls can be paired
            // when reading a log.
            GetLogger(type).Debug("->" + method + "() Parameters:" + FormatParamString(param));
        }

        /// <summary>Logs a method entry at debug level</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="method">Name of the method that was entered</param>
        /// <param name="param">Parameter value</param>
        public void DebugEntry(Type type, string method, string param)
        {
            GetLogger(type).Debug("->" + method + "() Parameters:" + param);
        }

        /// <summary>Logs a method entry at debug level</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="method">Name of the method that was entered</param>
        public void DebugEntry(Type type, string method)
        {
            GetLogger(type).Debug("->" + method + "()");
        }

        /// <summary>Logs a method exit at debug level</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="method">Name of the method that was entered</param>
        /// <param name="param">List of parameters</param>
        public void DebugExit(Type type, string method, string[] param)
        {
            GetLogger(type).Debug("<-" + method + "() Parameters:" + FormatParamString(param));
        }

        /// <summary>Logs a method exit at debug level</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="method">Name of the method that was entered</param>
        public void DebugExit(Type type, string method)
        {
            GetLogger(type).Debug("<-" + method + "()");
        }

        /// <summary>Logs a plain string as info.</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">String to log</param>
        public void LogInfo(Type type, string text)
        {
            this.GetLogger(type).Info(text);
        }

        /// <summary>Logs the text and parameters as info</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">Text to log</param>
        /// <param name="param">Parameters for the format items</param>
        public void LogInfo(Type type, string text, string[] param)
        {
            // string.Format throws FormatException when the text holds a format item with no
            // matching entry in param, or a stray brace.
            this.GetLogger(type).Info(string.Format(text, param));
        }

        /// <summary>Logs a plain string as info</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">Text to log</param>
        /// <param name="param">Parameter to include</param>
        public void LogInfo(Type type, string text, string param)
        {
            this.GetLogger(type).Info(string.Format(text, param));
        }

        /// <summary>Logs a plain string as debug.</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">String to log</param>
        public void LogDebug(Type type, string text)
        {
            this.GetLogger(type).Debug(text);
        }

        /// <summary>Logs the text and parameters as debug</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">Text to log</param>
        /// <param name="param">Parameters for the format items</param>
        public void LogDebug(Type type, string text, string[] param)
        {
            this.GetLogger(type).Debug(string.Format(text, param));
        }

        /// <summary>Logs a plain string as debug</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">Text to log</param>
        /// <param name="param">Parameter to include</param>
        public void LogDebug(Type type, string text, string param)
        {
            this.GetLogger(type).Debug(string.Format(text, param));
        }

        /// <summary>Logs a plain string as error</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">String to log</param>
        public void LogError(Type type, string text)
        {
            GetLogger(type).Error(text);
        }

        /// <summary>Logs the text and parameters as error</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">Text to log</param>
        /// <param name="param">Parameters for the format items</param>
        public void LogError(Type type, string text, string[] param)
        {
            this.GetLogger(type).Error(string.Format(text, param));
        }

        /// <summary>Logs a plain string as error</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">Text to log</param>
        /// <param name="param">Parameter to include</param>
        public void LogError(Type type, string text, string param)
        {
            this.GetLogger(type).Error(string.Format(text, param));
        }

        /// <summary>Logs a plain string as error with exception</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">String to log</param>
        /// <param name="ex">Exception object</param>
        public void LogError(Type type, string text, Exception ex)
        {
            GetLogger(type).Error(text, ex);
        }

        /// <summary>Logs the text and parameters as error with exception</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">Text to log</param>
        /// <param name="param">Parameters for the format items</param>
        /// <param name="ex">Exception object</param>
        public void LogError(Type type, string text, string[] param, Exception ex)
        {
            this.GetLogger(type).Error(string.Format(text, param), ex);
        }

        /// <summary>Logs a plain string as error</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">Text to log</param>
        /// <param name="param">Parameter to include</param>
        /// <param name="ex">Exception object</param>
        public void LogError(Type type, string text, string param, Exception ex)
        {
            this.GetLogger(type).Error(string.Format(text, param), ex);
        }

        /// <summary>Logs the text and parameter as error with the exception and error code</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">Text to log</param>
        /// <param name="param">Parameter to include</param>
        /// <param name="ex">Exception object</param>
        /// <param name="errorCode">Error code as EventID</param>
        public void LogError(Type type, string text, string param, Exception ex, int errorCode)
        {
            // This overload joins the code with " - EventID:", while the other code-taking
            // overloads use " EventID:"; a log filter matching on the text must allow for both.
            GetLogger(type).Error(string.Format(text, param) + " - EventID:" + errorCode, ex);
        }

        /// <summary>Logs a plain string as warning</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">String to log</param>
        public void LogWarning(Type type, string text)
        {
            GetLogger(type).Warn(text);
        }

        /// <summary>Logs a plain string as warning</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">Text to log</param>
        /// <param name="param">Parameter to include</param>
        public void LogWarning(Type type, string text, string param)
        {
            this.GetLogger(type).Warn(string.Format(text, param));
        }

        /// <summary>Logs a plain string as error</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">Text to log</param>
        /// <param name="ex">Exception object</param>
        /// <param name="errorCode">Error code as EventID</param>
        public void LogError(Type type, string text, Exception ex, int errorCode)
        {
            // The code is appended as plain text, for example "Queue failed EventID:2"; it is not
            // passed to log4net as a separate event property.
            GetLogger(type).Error(text + " EventID:" + errorCode, ex);
        }

        /// <summary>Logs the text and parameter as error</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">Text to log</param>
        /// <param name="param">Parameter to include</param>
        /// <param name="errorCode">Error code as EventID</param>
        public void LogError(Type type, string text, string param, int errorCode)
        {
            this.GetLogger(type).Error(string.Format(text, param) + " EventID:" + errorCode);
        }

        /// <summary>Logs the text as error</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">Text to log</param>
        /// <param name="errorCode">Error code as EventID</param>
        public void LogError(Type type, string text, int errorCode)
        {
            this.GetLogger(type).Error(text + " EventID:" + errorCode);
        }

        /// <summary>Logs a plain string as warning</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">Text to log</param>
        /// <param name="errorCode">Error code as EventID</param>
        public void LogWarning(Type type, string text, int errorCode)
        {
            GetLogger(type).Warn(text + " EventID:" + errorCode);
        }

        /// <summary>Logs a plain string as warning</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">Text to log</param>
        /// <param name="param">Parameter to include</param>
        /// <param name="errorCode">Error code as EventID</param>
        public void LogWarning(Type type, string text, string param, int errorCode)
        {
            this.GetLogger(type).Warn(string.Format(text, param) + " EventID:" + errorCode);
        }

        /// <summary>Logs a plain string as info</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">Text to log</param>
        /// <param name="param">Parameter to include</param>
        /// <param name="errorCode">Error code as EventID</param>
        public void LogInfo(Type type, string text, string param, int errorCode)
        {
            this.GetLogger(type).Info(string.Format(text, param) + " EventID:" + errorCode);
        }

        /// <summary>Logs a plain string as info</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">Text to log</param>
        /// <param name="errorCode">Error code as EventID</param>
        public void LogInfo(Type type, string text, int errorCode)
        {
            GetLogger(type).Info(text + " EventID:" + errorCode);
        }

        /// <summary>Determine whether debugging is enabled</summary>
        /// <returns>True if it is enabled</returns>
        public bool IsDebugEnabled()
        {
            // The check uses the logger for this class, not the caller's type, so a per-class
            // level set in configuration for the caller has no effect here.
            return this.GetLogger(this.GetType()).IsDebugEnabled;
        }

        public void DumpValues(Type type, IDictionary<string, string> list, string message)
        {
            if (IsDebugEnabled())
            {
                // The leading newline starts the dump on its own line below the log line's prefix.
                var builder = new StringBuilder("\n");

                // A null list throws here, but only when debug output is on.
                foreach (var pair in list)
                {
                    // Each pair becomes one line, for example "Region = North\n".
                    builder.Append(string.Format("{0} = {1}\n", pair.Key, pair.Value));
                }

                // The message and the values go out as two separate debug lines, so other threads'
                // lines may fall between them.
                LogDebug(type, message);
                LogDebug(type, builder.ToString());
            }
        }

        public void DumpSerializable(Type callerType, object instance, Type instanceType, string message)
        {
            // Serialization is costly, so it runs only when debug output is on.
            if (IsDebugEnabled())
            {
                LogDebug(callerType, message);

                Serializer serializer = new Serializer();
                // XmlSerializer requires instanceType to be public with a public parameterless
                // constructor; otherwise this throws and the exception reaches the caller.
                string str = serializer.Serialize(instance, instanceType);

                LogDebug(callerType, str);
            }
        }

        /// <summary>Format a string array to a log line</summary>
        /// <param name="param">Array of strings</param>
        /// <returns>Formatted string</returns>
        private static string FormatParamString(string[] param)
        {
            // A null or empty array gives an empty string, so the line ends just after
            // "Parameters:".
            if (param != null && param.Length > 0)
            {
                return string.Join(";", param);
            }

            return string.Empty;
        }
    }
}
