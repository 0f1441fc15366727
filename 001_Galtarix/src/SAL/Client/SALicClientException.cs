using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ACLicInf;
using Galtarix.Licensing;
using Galtarix.SAL.Client.Constants;
using Galtarix.SAL.Common;
using Galtarix.SAL.Inf;

namespace Galtarix.SAL.Client
{
	/// <summary>LicenseServer+Client specific exceptions derived from the SAException.
	///
	/// This exception is returned from the SAL license client for errors that happen either
	/// in the client itself or in the interaction between the Client and the License server.
	/// Seealso the SALicErrorCodes enum for potential error codes.</summary>
	[Serializable]
	[ComVisible(false)]
	public partial class SALicClientException : SAException
	{
		const string cm_strPrefix = "SALicClnt";

        /// <summary>
        /// Always throws. Because it is a void method, the compiler does not know it never returns.
        /// </summary>
        public static void ThrowLicClientException(object oSource, Exception oException)
        {
            throw CreateLicClientException(oSource, oException);
        }

        protected static string GetErrorString(SALicErrorCodes nError, string strInfo)
		{
            return GetErrorString(new SALicClntRes().GetString((int)nError), strInfo);
		}

        protected static string GetErrorString(string strMessage, string strInfo)
        {
            string strRet = strMessage;
            // A non-empty info string is appended after "; " together with a trailing ")" and no
            // opening one, e.g. "Msg; 3/1/2020/3/4/2020)". strInfo must not be null.
            if (strInfo.Length != 0)
                strRet = (strRet + ("; " + strInfo + (")")));
            return strRet;
        }

        internal SALicClientException(SAException oException) : base(oException)
        {
			
		}

		/// <summary>Creates a new exception of type SALicClientException</summary>
		/// <param name="oSource">Object that is throwing exception(generally "this")</param>
		/// <param name="nError">Identifier of error from SALicErrorCodes enum</param>
		public SALicClientException(object oSource, SALicErrorCodes nError) 
			: base(cm_strPrefix, oSource, (int)nError, GetErrorString( nError, "" ) )
		{
		}

		/// <summary>Creates a new exception of type SALicClientException</summary>
		/// <param name="oSource">Object that is throwing exception(generally "this")</param>
		/// <param name="nError">Identifier of error from SALicErrorCodes enum</param>
		/// <param name="strInfo">String passed to error string for formatting of strings</param>
		internal SALicClientException(object oSource, SALicErrorCodes nError, string strInfo)
			: base(cm_strPrefix, oSource, (int)nError, GetErrorString( nError, strInfo ) )
		{
		}

        /// <summary>Creates a new exception of type SALicClientException</summary>
        /// <param name="nError">Identifier of error from SALicErrorCodes enum</param>
        /// <param name="ex">Innerexception</param>
        internal SALicClientException(SALicErrorCodes nError, Exception ex) 
            : base(cm_strPrefix, (int)nError, ex == null ? GetErrorString(nError, string.Empty) : String.Format("{0}{1}{2}", ex.Message, Environment.NewLine,  (ex.InnerException != null ? ex.InnerException.Message : string.Empty) ), (object[])null, ex )
        {
        }

        /// <summary>Creates a new exception of type SALicClientException</summary>
        /// <param name="oSource">Object that is throwing exception(generally "this")</param>
        /// <param name="nError">Identifier of error from SALicErrorCodes enum</param>
        /// <param name="strMessage">String that is directly used as message, bypassing message lookups</param>
        /// <param name="strInfo">String that is appended to message</param>
        internal SALicClientException(object oSource, SALicErrorCodes nError, string strMessage, string strInfo )
            : base("", oSource, (int)nError, GetErrorString(strMessage, strInfo))
        {
        }
       
		/// <summary>Constructor used when deserializing across boundary(AppDomain, machine)</summary>
		protected SALicClientException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// Nothing to do
		}
		
		public override string Message
		{
			get 
			{
				string strRet = base.Message;
				// The error code is put in front of every message, e.g. "(12)Server unavailable".
				strRet = "(" + base.Error.ToString() + ")" + strRet;
				return strRet;
			}
		}
	}

    /// <summary>
    /// Resource manager bound to this type, used to look up error message strings by error code.
    /// </summary>
    class SALicClntRes : SAResourceManager
    {
        public SALicClntRes() : base(typeof(SALicClntRes))
        {
		}
    }
}
