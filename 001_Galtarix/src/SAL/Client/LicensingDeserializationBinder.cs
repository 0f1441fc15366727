using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;

using Galtarix.SAL.Inf;
using Galtarix.SAL.Common;

namespace Galtarix.SAL.Client
{
	/// <summary>
	/// Summary description for LicensingDeserializationBinder.
	/// </summary>
	public sealed class LicensingDeserializationBinder : SerializationBinder
	{
		/// <summary>
		/// Matches the KSALicSrvInf assembly name with any version, culture and public key token.
		/// </summary>
		private static Regex reLicSrvInf = new Regex( @"KSALicSrvInf, Version=[^,]*, Culture=[^,]*, PublicKeyToken=[^,]*" );


		// ===================================================================


		/// <summary>
		/// Bind to specified type.
		/// </summary>
		/// <param name="assemblyName"></param>
		/// <param name="typeName"></param>
		/// <returns></returns>
		/// <remarks>LicenseInfo structures are defined in two different assemblies. This method is used to handle
		/// serialization/deserialization with the proper assemblies.</remarks>
		public override Type BindToType( string assemblyName, string typeName )
		{
			// The exact assembly name is tested before the pattern below, which would also match
			// it. For this exact name only the fully qualified Galtarix.SAL.Inf type names are
			// remapped. The short SAL.Inf names fall through to the generic lookup.
			if (   assemblyName == "KSALicSrvInf, Version=1.3.1080.0, Culture=neutral, PublicKeyToken=3f02d2dab92114d3" )
			{
				if ( typeName == "Galtarix.SAL.Inf.SALicenseInfo" )
				{
					return typeof( SALicenseInfo );
				}
				if ( typeName == "Galtarix.SAL.Inf.SAException" )
				{
					return typeof( SAException );
				}
				if ( typeName == "Galtarix.SAL.Inf.SALicSrvException" )
				{
					return typeof( SALicSrvException );
				}
				if ( typeName == "Galtarix.SAL.Inf.SALicExpirableVolume" )
				{
					return typeof( SALicExpirableVolume );
				}
                if (typeName == "Galtarix.SAL.Inf.SALicenseInfoExt")
                {
                    return typeof(SALicenseInfoExt);
                }
            }
            else if (reLicSrvInf.Match(assemblyName).Success)
            {
                if (typeName == "SAL.Inf.SALicenseInfo")
                {
                    return typeof(SALicenseInfo);
                }
                if (typeName == "SAL.Inf.SAException")
                {
                    return typeof(SAException);
                }
                if (typeName == "SAL.Inf.SALicSrvException")
                {
                    return typeof(SALicSrvException);
                }
                if (typeName == "SAL.Inf.SALicExpirableVolume")
                {
                    return typeof(SALicExpirableVolume);
                }
                if (typeName == "SAL.Inf.SALicenseInfoExt")
                {
                    return typeof(SALicenseInfoExt);
                }
            }

            // Every type not remapped above is resolved by name and has to pass IsPermittedType.
            // An unresolvable name also ends in SerializationException, so the formatter never
            // gets to bind it itself.
            Type oType = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));
            if (oType == null || !IsPermittedType(oType))
            {
                throw new SerializationException(String.Format("Type '{0}, {1}' is not expected in licensing data.", typeName, assemblyName));
            }
            return oType;
		}


		/// <summary>
		/// Returns true for the licensing types and the basic framework types that make up licensing data.
		/// </summary>
		private static bool IsPermittedType( Type t )
		{
			// Arrays are judged by their innermost element type. For example, int[][] is checked
			// as int.
			while ( t.IsArray )
			{
				t = t.GetElementType();
			}

			Assembly a = t.Assembly;
			if ( a == typeof( SALicenseInfo ).Assembly || a == typeof( SAException ).Assembly
				|| a == typeof( SALicSrvException ).Assembly || a == typeof( SALicExpirableVolume ).Assembly
				|| a == typeof( SALicenseInfoExt ).Assembly )
			{
				return true;
			}

			// Apart from the licensing assemblies, only types from the core library assembly are
			// considered. Types from any other framework assembly are rejected.
			if ( a != typeof( object ).Assembly )
			{
				return false;
			}

			// The namespace test is exact. ArrayList and Hashtable pass, but
			// System.Collections.Generic types do not.
			return t.IsPrimitive || t.IsEnum || t == typeof( object ) || t == typeof( string )
				|| t == typeof( decimal ) || t == typeof( DateTime ) || t == typeof( TimeSpan ) || t == typeof( Guid )
				|| typeof( Exception ).IsAssignableFrom( t ) || t.Namespace == "System.Collections";
		}


		// ===================================================================


		/// <summary>
		/// Deserializes the byte array that represents an ILicenseInfo structure defined in
		/// KSALicensingCommon and returns the corresponding SALicClientInfo object.
		/// </summary>
		/// <param name="byArr">Soap-serialized ILicenseInfo object</param>
		/// <returns></returns>
		public static SALicClientInfo DeserializeClientInfo( byte[] byArr )
		{
			// Throws InvalidCastException if the payload is a permitted type other than
			// ILicenseInfo.
			ACLicInf.ILicenseInfo oInfDef = (ACLicInf.ILicenseInfo) Deserialize( byArr );
			
			SALicClientInfo oClientInfo = new SALicClientInfo( oInfDef );

			return oClientInfo;
		}

        /// <summary>
        /// Deserializes the byte array that represents an ILicenseInfoExt structure defined in
        /// KSALicensingCommon and returns the corresponding SALicClientInfo object.
        /// </summary>
        /// <param name="byArr">Soap-serialized ILicenseInfoExt object</param>
        /// <returns></returns>
        public static SALicClientInfo DeserializeClientInfoExt(byte[] byArr)
        {
            ACLicInf.ILicenseInfoExt oInfDef = (ACLicInf.ILicenseInfoExt)Deserialize(byArr);

            return new SALicClientInfo(oInfDef);
        }

		/// <summary>
		/// Deserializes the byte array that represents an IExpirableVolume structure defined in
		/// KSALicensingCommon and returns the corresponding SALicExpirableVolume object.
		/// </summary>
		/// <param name="byArr">Soap-serialized IExpirableVolume object</param>
		/// <returns></returns>
		public static SALicClientExpirableVolume DeserializeClientExpirableVolume( byte[] byArr )
		{
			ACLicInf.IExpirableVolume oExpVolDef = (ACLicInf.IExpirableVolume) Deserialize( byArr );

			SALicClientExpirableVolume oClientInfo = new SALicClientExpirableVolume( oExpVolDef );

			return oClientInfo;
		}


		/// <summary>
		/// Deserializes the byte array that represents an SALicSrvExceptionWcf structure defined in
		/// KSALicensingCommon and returns the corresponding SALicSrvException object.
		/// </summary>
		/// <param name="byEx">Soap-serialized SALicSrvExceptionWcf object</param>
		/// <returns></returns>
		public static SALicSrvException DeserializeServerException( byte[] byEx )
		{
			SALicSrvException oEx = (SALicSrvException) Deserialize( byEx );

			return oEx;
		}


		/// <summary>
		/// Deserializes licensing data of any permitted type.
		/// </summary>
		public static object DeserializeObject( byte[] byArr )
		{
			return Deserialize( byArr );
		}

		/// <summary>
		/// Deserializes the connected stations reported by the server.
		/// </summary>
		public static ACLicInf.IConnectedStationLicense[] DeserializeConnectedStations( byte[] byArr )
		{
			// The payload has to be an object[]. A null element stays null after the cast.
			object[] oStations = (object[]) Deserialize( byArr );

			return Array.ConvertAll( oStations, o => (ACLicInf.IConnectedStationLicense) o );
		}

		/// <summary>
		/// Deserializes the specified byte array using LicensingDeserializationBinder
		/// and returns the result
		/// </summary>
		/// <param name="b">byte array</param>
		/// <returns></returns>
		private static object Deserialize( byte[] b )
		{
			object oRtn = null;

			IFormatter formatter = new SoapFormatter();
			formatter.Binder = new LicensingDeserializationBinder();

			// A null array throws here, before the try, so it is not written to the event log.
			MemoryStream s = new MemoryStream( b );
			try
			{
				oRtn = formatter.Deserialize( s );
			}
			catch (Exception ex)
			{
				// The failure is logged and then rethrown unchanged, keeping the original stack
				// trace.
				SAEventLogger.WriteErrorToEventLog( ex.Message + Environment.NewLine + ex.StackTrace );
				throw;
			}
			finally
			{
				s.Close();
			}

			return oRtn;
		}
	}
}
