namespace Galtarix.Reporting.Common.Logging
{
    using System;
    using System.Collections.Generic;

    /// <summary>Interface to external logging infrastructures</summary>
    public interface ILogger
    {
        /// <summary>Log the current managed memory usage</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="description">"A short description that will be logged"</param>
        void LogMemory(Type type, string description);

        /// <summary>Logs a method entry at debug level</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="method">Name of the method that was entered</param>
        /// <param name="param">List of parameters</param>
        void DebugEntry(Type type, string method, string[] param);

        /// <summary>Logs a method entry at debug level</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="method">Name of the method that was entered</param>
        /// <param name="param">Parameter value</param>
        void DebugEntry(Type type, string method, string param);

        /// <summary>Logs a method entry at debug level</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="method">Name of the method that was entered</param>
        void DebugEntry(Type type, string method);

        /// <summary>Logs a method exit at debug level</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="method">Name of the method that was entered</param>
        /// <param name="param">List of parameters</param>
        void DebugExit(Type type, string method, string[] param);

        /// <summary>Logs a method exit at debug level</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="method">Name of the method that was entered</param>
        void DebugExit(Type type, string method);

        /// <summary>Logs a plain string as info.</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">String to log</param>
        void LogInfo(Type type, string text);

        /// <summary>Logs the text and parameters as info</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">Text to log</param>
        /// <param name="param">Parameters for the format items</param>
        void LogInfo(Type type, string text, string[] param);

        /// <summary>Logs a plain string as info</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">Text to log</param>
        /// <param name="param">Parameter to include</param>
        void LogInfo(Type type, string text, string param);

        /// <summary>Logs a plain string as debug.</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">String to log</param>
        void LogDebug(Type type, string text);

        /// <summary>Logs the text and parameters as debug</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">Text to log</param>
        /// <param name="param">Parameters for the format items</param>
        void LogDebug(Type type, string text, string[] param);

        /// <summary>Logs a plain string as debug</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">Text to log</param>
        /// <param name="param">Parameter to include</param>
        void LogDebug(Type type, string text, string param);

        /// <summary>Logs a plain string as error</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">String to log</param>
        void LogError(Type type, string text);

        /// <summary>Logs the text and parameters as error</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">Text to log</param>
        /// <param name="param">Parameters for the format items</param>
        void LogError(Type type, string text, string[] param);

        /// <summary>Logs a plain string as error</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">Text to log</param>
        /// <param name="param">Parameter to include</param>
        void LogError(Type type, string text, string param);

        /// <summary>Logs a plain string as error with exception</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">String to log</param>
        /// <param name="ex">Exception object</param>
        void LogError(Type type, string text, Exception ex);

        /// <summary>Logs the text and parameters as error with exception</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">Text to log</param>
        /// <param name="param">Parameters for the format items</param>
        /// <param name="ex">Exception object</param>
        void LogError(Type type, string text, string[] param, Exception ex);

        /// <summary>Logs a plain string as error</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">Text to log</param>
        /// <param name="param">Parameter to include</param>
        /// <param name="ex">Exception object</param>
        void LogError(Type type, string text, string param, Exception ex);

        /// <summary>Logs a plain string as warning</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">String to log</param>
        void LogWarning(Type type, string text);

        /// <summary>Logs a plain string as warning</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">Text to log</param>
        /// <param name="param">Parameter to include</param>
        void LogWarning(Type type, string text, string param);

        /// <summary>Logs a plain string as info</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">Text to log</param>
        /// <param name="errorCode">Error code as EventID</param>
        void LogInfo(Type type, string text, int errorCode);

        /// <summary>Logs a plain string as info</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">Text to log</param>
        /// <param name="param">Parameter to include</param>
        /// <param name="errorCode">Error code as EventID</param>
        void LogInfo(Type type, string text, string param, int errorCode);

        /// <summary>Logs the text and parameter as error with the exception and error code</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">Text to log</param>
        /// <param name="param">Parameter to include</param>
        /// <param name="ex">Exception object</param>
        /// <param name="errorCode">Error code as EventID</param>
        void LogError(Type type, string text, string param, Exception ex, int errorCode);

        /// <summary>Logs a plain string as error</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">Text to log</param>
        /// <param name="ex">Exception object</param>
        /// <param name="errorCode">Error code as EventID</param>
        void LogError(Type type, string text, Exception ex, int errorCode);

        /// <summary>Logs the text as error</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">Text to log</param>
        /// <param name="errorCode">Error code as EventID</param>
        void LogError(Type type, string text, int errorCode);

        /// <summary>Logs the text and parameter as error</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">Text to log</param>
        /// <param name="param">Parameter to include</param>
        /// <param name="errorCode">Error code as EventID</param>
        void LogError(Type type, string text, string param, int errorCode);

        /// <summary>Logs a plain string as warning</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">Text to log</param>
        /// <param name="param">Parameter to include</param>
        /// <param name="errorCode">Error code as EventID</param>
        void LogWarning(Type type, string text, string param, int errorCode);

        /// <summary>Logs a plain string as warning</summary>
        /// <param name="type">Type of the class that is logging</param>
        /// <param name="text">Text to log</param>
        /// <param name="errorCode">Error code as EventID</param>
        void LogWarning(Type type, string text, int errorCode);

        /// <summary>Determine whether debugging is enabled</summary>
        /// <returns>True if it is enabled</returns>
        bool IsDebugEnabled();

        /// <summary>
        /// Writes message and then one "key = value" line per entry at debug level; implementations
        /// do nothing when debug is off.
        /// </summary>
        void DumpValues(Type type, IDictionary<string, string> list, string message);

        /// <summary>
        /// Writes message and then instance as indented XML, serialized as instanceType, at debug
        /// level only.
        /// </summary>
        void DumpSerializable(Type callerType, object instance, Type instanceType, string message);
    }
}
