/*
 * Wraps a single SALicClientConnection behind simpler calls. The connection is created lazily by
 * Init, LoadServerInfoList or SaveServerInfoList, and it is discarded by Dispose. Most other
 * members first call throwIfNotInit, which throws NotInit while the connection is null. The
 * license check, request and volume calls wrap the connection call in a challenge exchange. A
 * LicenseChallenge is built from the license id and zero, its client challenge is passed by
 * reference, and the value the connection writes back is handed to the challenge object.
 */
using System;
using Galtarix.SAL.Common;
using Galtarix.SAL.Inf;
using Galtarix.SAL.Client.Constants;
using Galtarix.Licensing;


namespace Galtarix.SAL.Client
{
    public class SALicClientSimple : IDisposable
    {
        /// <summary>
        /// Null until Init or a server-list call creates it, and null again after Dispose;
        /// throwIfNotInit tests exactly this.
        /// </summary>
        SALicClientConnection m_conn = null;
        /// <summary>
        /// Stays null when the parameterless constructor is used, and is passed to the connection
        /// as it is.
        /// </summary>
        SALicServerInfoArray _serverInfos = null;
        bool m_disposed = false;

        /// <param name="serverInfos"></param>
        public SALicClientSimple( SALicServerInfoArray serverInfos)
        {
            _serverInfos = serverInfos;
        }

        public SALicClientSimple( )
        {
           
        }

        /// <param name="opts"></param>
        public void Init( SALicClientOptions opts )
        {
            // An existing connection is reused, so a second Init, or an Init after
            // LoadServerInfoList, re-initializes the same connection instead of replacing it.
            if( m_conn == null )
            {
                m_conn = new SALicClientConnection(_serverInfos);
            }

            m_conn.Init( opts );

            //
            // When we init do a check, so we know we were unsuccessful.
            // If we are unsuccessful we will throw an exception
            //
            m_conn.CheckForBackgroundException();
        }

        public void Dispose()
        {
            if( !m_disposed )
            {
                // The flag is set before the connection is disposed, so a repeat call does nothing
                // even if the first one threw, and any exception from disposing is swallowed.
                m_disposed = true;

                try
                {
                    if( null != m_conn )
                    {
                        m_conn.Dispose();
                        // Clearing the field makes later guarded calls throw NotInit instead of
                        // using a disposed connection.
                        m_conn = null;
                    }
                }
                catch
                {
                }
            }
        }

        void throwIfNotInit()
        {
            if( m_conn == null )
            {
                throw new SALicClientException( this, SALicErrorCodes.NotInit );
            }
        }

        public void CheckForBackgroundException()
        {
            throwIfNotInit();
            m_conn.CheckForBackgroundException();
        }

        public SALicServerInfo Server
        {
            get
            {
                throwIfNotInit();

                if( null == m_conn.Server )
                {
                    return null;
                }
                else
                {
                    // Builds a new object from the server's name, port and enterprise values
                    // instead of handing out the connection's own instance.
                    return new SALicServerInfo( m_conn.Server.Name, m_conn.Server.PortNumber , m_conn.Server.Enterprise);
                }
            }
        }

        public string GetExpireSoonWarning()
        {
            throwIfNotInit();
            return m_conn.GetExpireSoonWarning();
        }

        /// <summary>
        /// Not guarded, so it reports false before Init or after Dispose instead of throwing.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                if( m_conn == null )
                {
                    return false;
                }

                return m_conn.IsConnected;
            }
        }

        public bool IsEvaluationMode()
        {
            throwIfNotInit();
            return m_conn.IsEvaluationMode();
        }

        public void SetLicenseName( int licenseId, string newName )
        {
            throwIfNotInit();
            m_conn.SetLicenseName( licenseId, newName );
        }

        public string GetLicenseName( int licenseId )
        {
            throwIfNotInit();
            return m_conn.GetSystemLicenseName( licenseId );
        }

        public bool IsFeatureLicenseAvailable( int nLicenseID, ref Exception ex )
        {
            throwIfNotInit();

            // The license id and a seed of zero define the challenge. The connection replaces the
            // challenge value in place, and that reply is passed back to the same object.
            LicenseChallenge mgr = new LicenseChallenge(nLicenseID, 0);
            int challenge = mgr.GetClientChallenge();
            ex = null;
            bool found = m_conn.IsFeatureLicenseAvailable( nLicenseID, ref challenge, ref ex);
            // The reply is only resolved when the connection reported no exception. Otherwise
            // found is returned as it is, and the exception is left in ex for the caller.
            if (ex == null)
            {
                mgr.ResolveChallenge(challenge);
            }
            return found;
        }

        public void CheckFeatureLicense( int nLicenseID )
        {
            throwIfNotInit();

            LicenseChallenge mgr = new LicenseChallenge(nLicenseID, 0);
            int challenge = mgr.GetClientChallenge();

            m_conn.CheckFeatureLicense( nLicenseID, ref challenge );

            // Whatever ResolveChallenge returns is ignored here.
            mgr.ResolveChallenge(challenge);
        }

        public void RequestFeatureLicense( int nLicenseID )
        {
            throwIfNotInit();

            LicenseChallenge mgr = new LicenseChallenge(nLicenseID, 0);
            int challenge = mgr.GetClientChallenge();

            m_conn.RequestFeatureLicense( nLicenseID, ref challenge  );

            mgr.ResolveChallenge(challenge);
        }

        public bool IsNamedUserLicense( int nLicenseID )
        {
            throwIfNotInit();

            return m_conn.IsNamedUserLicense( nLicenseID );
        }

        public void ReleaseFeatureLicense( int nLicenseID )
        {
            throwIfNotInit();

            m_conn.ReleaseFeatureLicense( nLicenseID );
        }

        public long UseVolumeLicense( int nLicenseID, long nUnits )
        {
            throwIfNotInit();

            LicenseChallenge mgr = new LicenseChallenge(nLicenseID, 0);
            int challenge = mgr.GetClientChallenge();

            long value = m_conn.UseVolumeLicense( nLicenseID, nUnits , ref challenge );

            // The check also receives the units asked for and the units returned, and it runs
            // before the value goes back to the caller.
            mgr.VerifyResponse(challenge, nUnits, value);

            return value;
        }

        public string[] GetSerialNumbers()
        {
            throwIfNotInit();
            // Splits on commas without trimming, so "A,B" gives two entries "A" and "B", while "A,
            // B" gives "A" and " B".
            return m_conn.GetDisplayProductSerialNumber().Split( new char[] { ',' } );
        }

        public string ServerBootGuid
        {
            get
            {
                throwIfNotInit();
                return m_conn.ServerBootGuid;
            }
        }

        public int GetLicenseVersion()
        {
            throwIfNotInit();
            return m_conn.GetVersion();
        }

        public int GetActivationChecksum()
        {
            throwIfNotInit();
            return m_conn.GetActivationChecksum();
        }


        public int GetLicenseCount()
        {
            throwIfNotInit();
            return m_conn.GetLicenseCount();
        }

        public SALicClientInfo GetLicenseInfoFromID( int nLicenseID )
        {
            throwIfNotInit();
            return m_conn.GetLicenseInfoFromID( nLicenseID );
        }

        public SALicClientInfo GetLicenseInfoFromIndex( int nIndex )
        {
            throwIfNotInit();
            return m_conn.GetLicenseInfoFromIndex( nIndex );
        }

        /// <summary>
        /// Works without Init: it creates a connection from _serverInfos if there is none but does
        /// not initialize it.
        /// </summary>
        public SALicServerInfoArray LoadServerInfoList()
        {
            if (m_conn == null)
            {
                m_conn = new SALicClientConnection(_serverInfos);
            }
            return m_conn.LoadServerInfoList();
        }

        /// <summary>
        /// Like LoadServerInfoList, this creates an uninitialized connection when none exists.
        /// </summary>
        public void SaveServerInfoList( SALicServerInfoArray arr )
        {
            if (m_conn == null)
            {
                m_conn = new SALicClientConnection(_serverInfos);
            }
            m_conn.SaveServerInfoList( arr );
        }

        public int GetLastUnlockCode()
        {
            throwIfNotInit();
            return m_conn.GetLastUnlockCode();
        }        
    }
}
