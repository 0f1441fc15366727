using System;

namespace Galtarix.SAL.Client
{
    public interface ISALClientConn : IDisposable
    {
        /// <summary>
        /// Sets the KSALicSrv server side name and port to connect to.
        /// 
        /// oServer object with all the server names and their ports
        /// strName, used to describe this connection if it appears in logs
        /// nInstanceID, part of the license ID control feature of auto-max/resource licenses.
        /// </summary>
        void Init(SALicServerInfo oServer, string strName, Int32 nInstanceID, string strHostKey);

        /// <summary>
        /// Generall returns ture if the server clock does not equal the current client connections 
        /// server clock.
        /// </summary>
        bool IsInvalid();

        /// <summary>
        /// Not passed around as a Guid in order to keep Client side & server side type libs from getting out of sync.
        /// </summary>
        string ServerBootGuid { get; }    
    
        /// <summary>
        /// Connection settings such as this timeout and the proxy choice apply to calls made
        /// through this connection.
        /// </summary>
        Int32 ConnectionTimeoutMilliSeconds { get; set; }
        Boolean UseDefaultWebProxy { get; set; }
        /// <summary>
        /// Simple ping to the current server.
        /// </summary>
        /// <returns>The server's startup object.</returns>
        Guid Ping();

        /// <summary>
        /// Validates the current Ping and uses it to set the IsValidConnection property.
        /// 
        /// Also validates the current connection type and updates the IsRemoteConnection 
        /// property.
        /// </summary>
        void Connect();
        
        /// <summary>
        /// Gets the name of the server for this connection.
        /// </summary> 
        String ServerName { get; }

        /// <summary>
        /// Executes the specified operation against the specified server without
        /// any parameters or return values.
        /// </summary>
        /// <param name="eOperation">The operation to execute.</param>
        /// <returns>The possible return value of the server function.</returns>
        Object Execute(Constants.SALicOperationEnum eOperation);

        /// <summary>
        /// Executes the specified operation against the specified server without
        /// any reference parameters or return values.
        /// </summary>
        /// <param name="eOperation">The operation to execute.</param>
        /// <param name="oArgArray">An array of arguments to the server function.</param>
        /// <returns>The possible return value of the server function.</returns>
        Object Execute(Constants.SALicOperationEnum eOperation, Object[] oArgArray);

        /// <summary>
        /// Executes the specified operation against the specified server without
        /// return values.
        /// </summary>
        /// <param name="eOperation">The operation to execute.</param>
        /// <param name="oArgArray">An array of arguments to the server function.</param>
        /// <param name="oRefArgArray">An array of arguments to the server function which are returned on completion.</param>
        /// <returns>The possible return value of the server function.</returns>
        Object Execute(Constants.SALicOperationEnum eOperation, Object[] oArgArray, ref Object[] oRefArgArray);

        /// <summary>
        /// You must pass in an exceptions object in order to get an exception object back.
        /// If you don't already have a throw points to place the object from your catch() into
        /// you can use Execute() which will force an exception out to whatever layer has more
        /// available handling info.
        /// </summary>
        Object Execute(Constants.SALicOperationEnum eOperation, Object[] oArgArray, ref Object[] oRefArgArray, ref System.Exception ex);

        /// <summary>
        /// This runs an operation on behalf of the named user; debugName only labels the call.
        /// Reference arguments come back through oRefArgArray as with Execute.
        /// </summary>
        Object executeForUser(String user, String debugName, Constants.SALicOperationEnum eOperation, Object[] oArgArray, ref Object[] oRefArgArray);

        /// <summary>
        /// This is the host key passed to Init.
        /// </summary>
        String HostKey { get; }
    }
}
