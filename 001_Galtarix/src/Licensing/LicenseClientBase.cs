/*
 * Supplies a default IRemoteLicenseOperations in which the remote-site, volume-activation,
 * feature-license, host and connected-station members refuse the call by throwing
 * NotSupportedException, most with a decoded message. CheckServerAvailability returns without
 * doing anything, and ReleaseFeatureLicense accepts -1 without throwing. SetExplicitServerName is
 * the only virtual member, so a derived client such as CompositeLicenseClient can forward it
 * instead of throwing; the other members are not virtual, so calling them through a subclass still
 * reaches these throws.
 */
namespace Galtarix.Licensing {
    using System;

    using Galtarix.SAL.Client;

    /// <summary>
    /// Many members share one of a few identical encoded messages, so the message text alone does
    /// not identify which operation was called; the stack trace does.
    /// </summary>
    internal class LicenseClientBase : IRemoteLicenseOperations
    {
        /// <summary>
        /// Has no body, so calling it never fails, unlike nearly every other member here.
        /// </summary>
        public void CheckServerAvailability()
        {
        }

        /// <summary>
        /// Virtual so a subclass can route the server name somewhere else; this base version always
        /// refuses it.
        /// </summary>
        public virtual void SetExplicitServerName(string strServerName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not virtual, so a subclass cannot swap this throw out, and unlike the others it throws
        /// with no message text.
        /// </summary>
        public void SetExplicitServerInfo(SALicServerInfo serverInfo)
        {
            throw new NotSupportedException();
        }

        public void RequestFeatureLicense(int nLicenseID, ref int nChallenge)
        {
            throw new NotSupportedException(StringDecoder.Decode("ᒼᓝᓊᓝᓒᓘᓗᒉᓕᓒᓌᓎᓗᓜᓎᒉᓌᓑᓎᓌᓔᓘᓞᓝᓜᒉᓊᓛᓎᒉᓗᓘᓝᒉᓜᓞᓙᓙᓘᓛᓝᓎᓍᒉᓒᓗᒉᓝᓑᓎᒉᒴᓘᓏᓊᓡᒖᓑᓘᓜᓝᓎᓍᒉᓒᓖᓙᓕᓎᓖᓎᓗᓝᓊᓝᓒᓘᓗᒗᒉᒾᓜᓎᒉᒻᓎᓚᓞᓎᓜᓝᒼᓑᓊᓛᓎᓍᒯᓎᓊᓝᓞᓛᓎᒵᓒᓌᓎᓗᓜᓎᓜᒉᓏᓛᓘᓖᒉᓊᒉᒼᒪᒵᓒᓌᒬᓕᓒᓎᓗᓝᒼᓑᓊᓛᓎᓍᒬᓘᓗᓗᓎᓌᓝᓒᓘᓗᒗ"));
        }

        /// <summary>
        /// Only -1 returns normally; any other license id throws.
        /// </summary>
        public void ReleaseFeatureLicense(int nLicenseID)
        {
            if (nLicenseID != -1)
                throw new NotSupportedException(StringDecoder.Decode("ᒼᓝᓊᓝᓒᓘᓗᒉᓕᓒᓌᓎᓗᓜᓎᒉᓌᓑᓎᓌᓔᓘᓞᓝᓜᒉᓊᓛᓎᒉᓗᓘᓝᒉᓜᓞᓙᓙᓘᓛᓝᓎᓍᒉᓒᓗᒉᓝᓑᓎᒉᒴᓘᓏᓊᓡᒖᓑᓘᓜᓝᓎᓍᒉᓒᓖᓙᓕᓎᓖᓎᓗᓝᓊᓝᓒᓘᓗᒗᒉᒾᓜᓎᒉᒻᓎᓚᓞᓎᓜᓝᒼᓑᓊᓛᓎᓍᒯᓎᓊᓝᓞᓛᓎᒵᓒᓌᓎᓗᓜᓎᓜᒉᓏᓛᓘᓖᒉᓊᒉᒼᒪᒵᓒᓌᒬᓕᓒᓎᓗᓝᒼᓑᓊᓛᓎᓍᒬᓘᓗᓗᓎᓌᓝᓒᓘᓗᒗ"));
        }

        /// <summary>
        /// IsNamedUserLicense and HasFeatureLicense throw with the same message as
        /// RequestFeatureLicense, so no answer is ever returned from either.
        /// </summary>
        public bool IsNamedUserLicense(int nLicenseID)
        {
           throw new NotSupportedException(StringDecoder.Decode("ᒼᓝᓊᓝᓒᓘᓗᒉᓕᓒᓌᓎᓗᓜᓎᒉᓌᓑᓎᓌᓔᓘᓞᓝᓜᒉᓊᓛᓎᒉᓗᓘᓝᒉᓜᓞᓙᓙᓘᓛᓝᓎᓍᒉᓒᓗᒉᓝᓑᓎᒉᒴᓘᓏᓊᓡᒖᓑᓘᓜᓝᓎᓍᒉᓒᓖᓙᓕᓎᓖᓎᓗᓝᓊᓝᓒᓘᓗᒗᒉᒾᓜᓎᒉᒻᓎᓚᓞᓎᓜᓝᒼᓑᓊᓛᓎᓍᒯᓎᓊᓝᓞᓛᓎᒵᓒᓌᓎᓗᓜᓎᓜᒉᓏᓛᓘᓖᒉᓊᒉᒼᒪᒵᓒᓌᒬᓕᓒᓎᓗᓝᒼᓑᓊᓛᓎᓍᒬᓘᓗᓗᓎᓌᓝᓒᓘᓗᒗ"));
        }

        public bool HasFeatureLicense(int nLicenseID)
        {
           throw new NotSupportedException(StringDecoder.Decode("ᒼᓝᓊᓝᓒᓘᓗᒉᓕᓒᓌᓎᓗᓜᓎᒉᓌᓑᓎᓌᓔᓘᓞᓝᓜᒉᓊᓛᓎᒉᓗᓘᓝᒉᓜᓞᓙᓙᓘᓛᓝᓎᓍᒉᓒᓗᒉᓝᓑᓎᒉᒴᓘᓏᓊᓡᒖᓑᓘᓜᓝᓎᓍᒉᓒᓖᓙᓕᓎᓖᓎᓗᓝᓊᓝᓒᓘᓗᒗᒉᒾᓜᓎᒉᒻᓎᓚᓞᓎᓜᓝᒼᓑᓊᓛᓎᓍᒯᓎᓊᓝᓞᓛᓎᒵᓒᓌᓎᓗᓜᓎᓜᒉᓏᓛᓘᓖᒉᓊᒉᒼᒪᒵᓒᓌᒬᓕᓒᓎᓗᓝᒼᓑᓊᓛᓎᓍᒬᓘᓗᓗᓎᓌᓝᓒᓘᓗᒗ"));
        }

        /// <summary>
        /// From here the remote-site members, covering check-out, check-in, activation codes and
        /// client lookups, all throw with one shared message that differs from the feature-license
        /// one.
        /// </summary>
        public void RemoteCheckOutFeature(string strClientSiteGuid, string strCentralSiteGuid, int nLicenseID, long nUnits, ref int nChallenge)
        {
            throw new NotSupportedException(StringDecoder.Decode("ᒴᒬᒷᒼᒉᓗᓘᓝᒉᓜᓞᓙᓙᓘᓛᓝᓎᓍᒉᓒᓗᒉᓝᓑᓎᒉᒴᓘᓏᓊᓡᒖᓑᓘᓜᓝᓎᓍᒉᓒᓖᓙᓕᓎᓖᓎᓗᓝᓊᓝᓒᓘᓗᒗ"));
        }

        public void RemoteCheckInFeatures(string strClientSiteGuid, string strCentralSiteGuid)
        {
            throw new NotSupportedException(StringDecoder.Decode("ᒴᒬᒷᒼᒉᓗᓘᓝᒉᓜᓞᓙᓙᓘᓛᓝᓎᓍᒉᓒᓗᒉᓝᓑᓎᒉᒴᓘᓏᓊᓡᒖᓑᓘᓜᓝᓎᓍᒉᓒᓖᓙᓕᓎᓖᓎᓗᓝᓊᓝᓒᓘᓗᒗ"));
        }

        public string GetRemoteActivationCode(string strClientSiteGuid, string strCentralSiteGuid, ref int nChallenge)
        {
            throw new NotSupportedException(StringDecoder.Decode("ᒴᒬᒷᒼᒉᓗᓘᓝᒉᓜᓞᓙᓙᓘᓛᓝᓎᓍᒉᓒᓗᒉᓝᓑᓎᒉᒴᓘᓏᓊᓡᒖᓑᓘᓜᓝᓎᓍᒉᓒᓖᓙᓕᓎᓖᓎᓗᓝᓊᓝᓒᓘᓗᒗ"));
        }

        public void SetRemoteActivationCode(string strCode, int nClientChallenge, int nClientResponse)
        {
            throw new NotSupportedException(StringDecoder.Decode("ᒴᒬᒷᒼᒉᓗᓘᓝᒉᓜᓞᓙᓙᓘᓛᓝᓎᓍᒉᓒᓗᒉᓝᓑᓎᒉᒴᓘᓏᓊᓡᒖᓑᓘᓜᓝᓎᓍᒉᓒᓖᓙᓕᓎᓖᓎᓗᓝᓊᓝᓒᓘᓗᒗ"));
        }

        public void SetRemoteClientInfo(string strClientSiteGuid, string strClientSiteName, string strCentralSiteGuid)
        {
            throw new NotSupportedException(StringDecoder.Decode("ᒴᒬᒷᒼᒉᓗᓘᓝᒉᓜᓞᓙᓙᓘᓛᓝᓎᓍᒉᓒᓗᒉᓝᓑᓎᒉᒴᓘᓏᓊᓡᒖᓑᓘᓜᓝᓎᓍᒉᓒᓖᓙᓕᓎᓖᓎᓗᓝᓊᓝᓒᓘᓗᒗ"));
        }

        public long GetRemoteClientCount()
        {
            throw new NotSupportedException(StringDecoder.Decode("ᒴᒬᒷᒼᒉᓗᓘᓝᒉᓜᓞᓙᓙᓘᓛᓝᓎᓍᒉᓒᓗᒉᓝᓑᓎᒉᒴᓘᓏᓊᓡᒖᓑᓘᓜᓝᓎᓍᒉᓒᓖᓙᓕᓎᓖᓎᓗᓝᓊᓝᓒᓘᓗᒗ"));
        }

        public void GetRemoteClientInfo(long nClientIndex, ref string strClientSiteGuid, ref string strClientSiteName, ref string strCentralSiteGuid)
        {
            throw new NotSupportedException(StringDecoder.Decode("ᒴᒬᒷᒼᒉᓗᓘᓝᒉᓜᓞᓙᓙᓘᓛᓝᓎᓍᒉᓒᓗᒉᓝᓑᓎᒉᒴᓘᓏᓊᓡᒖᓑᓘᓜᓝᓎᓍᒉᓒᓖᓙᓕᓎᓖᓎᓗᓝᓊᓝᓒᓘᓗᒗ"));
        }

        public int GetRemoteClientVersion(string strClientSiteGuid, string strCentralSiteGuid)
        {
            throw new NotSupportedException(StringDecoder.Decode("ᒴᒬᒷᒼᒉᓗᓘᓝᒉᓜᓞᓙᓙᓘᓛᓝᓎᓍᒉᓒᓗᒉᓝᓑᓎᒉᒴᓘᓏᓊᓡᒖᓑᓘᓜᓝᓎᓍᒉᓒᓖᓙᓕᓎᓖᓎᓗᓝᓊᓝᓒᓘᓗᒗ"));
        }

        public long GetRemoteClientFeatureCount(string strClientSiteGuid, string strCentralSiteGuid)
        {
            throw new NotSupportedException(StringDecoder.Decode("ᒴᒬᒷᒼᒉᓗᓘᓝᒉᓜᓞᓙᓙᓘᓛᓝᓎᓍᒉᓒᓗᒉᓝᓑᓎᒉᒴᓘᓏᓊᓡᒖᓑᓘᓜᓝᓎᓍᒉᓒᓖᓙᓕᓎᓖᓎᓗᓝᓊᓝᓒᓘᓗᒗ"));
        }

        public void GetRemoteClientFeature(string strClientSiteGuid, string strCentralSiteGuid, long nFeatureIndex, ref int nLicenseID, ref long nUnits)
        {
            throw new NotSupportedException(StringDecoder.Decode("ᒴᒬᒷᒼᒉᓗᓘᓝᒉᓜᓞᓙᓙᓘᓛᓝᓎᓍᒉᓒᓗᒉᓝᓑᓎᒉᒴᓘᓏᓊᓡᒖᓑᓘᓜᓝᓎᓍᒉᓒᓖᓙᓕᓎᓖᓎᓗᓝᓊᓝᓒᓘᓗᒗ"));
        }

        /// <summary>
        /// The four volume-activation members share a third message, different from both the
        /// remote-site and the feature-license groups.
        /// </summary>
        public string GetCurrentVolumeActivation(ref int nChallenge)
        {
            throw new NotSupportedException(StringDecoder.Decode("ᒿᓘᓕᓞᓖᓎᒉᓊᓌᓝᓒᓟᓊᓝᓒᓘᓗᓜᒉᓊᓛᓎᒉᓗᓘᓝᒉᓜᓞᓙᓙᓘᓛᓝᓎᓍᒉᓒᓗᒉᓝᓑᓎᒉᒴᓘᓏᓊᓡᒖᓑᓘᓜᓝᓎᓍᒉᓒᓖᓙᓕᓎᓖᓎᓗᓝᓊᓝᓒᓘᓗ"));
        }

        public void SetVolumeActivation(string strCode, int nClientChallenge, int nClientResponse)
        {
            throw new NotSupportedException(StringDecoder.Decode("ᒿᓘᓕᓞᓖᓎᒉᓊᓌᓝᓒᓟᓊᓝᓒᓘᓗᓜᒉᓊᓛᓎᒉᓗᓘᓝᒉᓜᓞᓙᓙᓘᓛᓝᓎᓍᒉᓒᓗᒉᓝᓑᓎᒉᒴᓘᓏᓊᓡᒖᓑᓘᓜᓝᓎᓍᒉᓒᓖᓙᓕᓎᓖᓎᓗᓝᓊᓝᓒᓘᓗ"));
        }

        public string GetLastVolumeActivation()
        {
            throw new NotSupportedException(StringDecoder.Decode("ᒿᓘᓕᓞᓖᓎᒉᓊᓌᓝᓒᓟᓊᓝᓒᓘᓗᓜᒉᓊᓛᓎᒉᓗᓘᓝᒉᓜᓞᓙᓙᓘᓛᓝᓎᓍᒉᓒᓗᒉᓝᓑᓎᒉᒴᓘᓏᓊᓡᒖᓑᓘᓜᓝᓎᓍᒉᓒᓖᓙᓕᓎᓖᓎᓗᓝᓊᓝᓒᓘᓗ"));
        }

        public string UseVolumeActivations(string strOldCode, string strNewCode, ref int nChallenge)
        {
            throw new NotSupportedException(StringDecoder.Decode("ᒿᓘᓕᓞᓖᓎᒉᓊᓌᓝᓒᓟᓊᓝᓒᓘᓗᓜᒉᓊᓛᓎᒉᓗᓘᓝᒉᓜᓞᓙᓙᓘᓛᓝᓎᓍᒉᓒᓗᒉᓝᓑᓎᒉᒴᓘᓏᓊᓡᒖᓑᓘᓜᓝᓎᓍᒉᓒᓖᓙᓕᓎᓖᓎᓗᓝᓊᓝᓒᓘᓗ"));
        }

        /// <summary>
        /// Grouped with the remote-site members by message, so the ref arguments are never written
        /// before the throw.
        /// </summary>
        public void SetAllRemoteSitesFeatures(string strCentralSiteGuid, string strFeatures, ref string strFirstFailedRemoteSiteGuid, ref int lChallenge)
        {
            throw new NotSupportedException(StringDecoder.Decode("ᒴᒬᒷᒼᒉᓗᓘᓝᒉᓜᓞᓙᓙᓘᓛᓝᓎᓍᒉᓒᓗᒉᓝᓑᓎᒉᒴᓘᓏᓊᓡᒖᓑᓘᓜᓝᓎᓍᒉᓒᓖᓙᓕᓎᓖᓎᓗᓝᓊᓝᓒᓘᓗᒗ"));
        }

        /// <summary>
        /// Uses the same message as RequestFeatureLicense, not the remote-site one.
        /// </summary>
        public string[] GetHosts()
        {
            throw new NotSupportedException(StringDecoder.Decode("ᒼᓝᓊᓝᓒᓘᓗᒉᓕᓒᓌᓎᓗᓜᓎᒉᓌᓑᓎᓌᓔᓘᓞᓝᓜᒉᓊᓛᓎᒉᓗᓘᓝᒉᓜᓞᓙᓙᓘᓛᓝᓎᓍᒉᓒᓗᒉᓝᓑᓎᒉᒴᓘᓏᓊᓡᒖᓑᓘᓜᓝᓎᓍᒉᓒᓖᓙᓕᓎᓖᓎᓗᓝᓊᓝᓒᓘᓗᒗᒉᒾᓜᓎᒉᒻᓎᓚᓞᓎᓜᓝᒼᓑᓊᓛᓎᓍᒯᓎᓊᓝᓞᓛᓎᒵᓒᓌᓎᓗᓜᓎᓜᒉᓏᓛᓘᓖᒉᓊᒉᒼᒪᒵᓒᓌᒬᓕᓒᓎᓗᓝᒼᓑᓊᓛᓎᓍᒬᓘᓗᓗᓎᓌᓝᓒᓘᓗᒗ"));
        }

        /// <summary>
        /// GetCurrentRemoteSiteGuid and GetCurrentCentralSiteGuid throw before touching the
        /// challenge, so the caller's value stays as it was passed in.
        /// </summary>
        public string GetCurrentRemoteSiteGuid(ref int nChallenge)
        {
            throw new NotSupportedException(StringDecoder.Decode("ᒴᒬᒷᒼᒉᓗᓘᓝᒉᓜᓞᓙᓙᓘᓛᓝᓎᓍᒉᓒᓗᒉᓝᓑᓎᒉᒴᓘᓏᓊᓡᒖᓑᓘᓜᓝᓎᓍᒉᓒᓖᓙᓕᓎᓖᓎᓗᓝᓊᓝᓒᓘᓗᒗ"));
        }

        public string GetCurrentCentralSiteGuid(ref int nChallenge)
        {
            throw new NotSupportedException(StringDecoder.Decode("ᒴᒬᒷᒼᒉᓗᓘᓝᒉᓜᓞᓙᓙᓘᓛᓝᓎᓍᒉᓒᓗᒉᓝᓑᓎᒉᒴᓘᓏᓊᓡᒖᓑᓘᓜᓝᓎᓍᒉᓒᓖᓙᓕᓎᓖᓎᓗᓝᓊᓝᓒᓘᓗᒗ"));
        }

        public void SetVolumeLimits(string strCentralSiteGuid, string strRemoteSiteGuid, string strLimits)
        {
            throw new NotSupportedException(StringDecoder.Decode("ᒴᒬᒷᒼᒉᓗᓘᓝᒉᓜᓞᓙᓙᓘᓛᓝᓎᓍᒉᓒᓗᒉᓝᓑᓎᒉᒴᓘᓏᓊᓡᒖᓑᓘᓜᓝᓎᓍᒉᓒᓖᓙᓕᓎᓖᓎᓗᓝᓊᓝᓒᓘᓗᒗ"));
        }

        /// <summary>
        /// Also refused with the RequestFeatureLicense message; no station array is ever returned.
        /// </summary>
        public ACLicInf.IConnectedStationLicense[] GetConnectedStations()
        {
            throw new NotSupportedException(StringDecoder.Decode("ᒼᓝᓊᓝᓒᓘᓗᒉᓕᓒᓌᓎᓗᓜᓎᒉᓌᓑᓎᓌᓔᓘᓞᓝᓜᒉᓊᓛᓎᒉᓗᓘᓝᒉᓜᓞᓙᓙᓘᓛᓝᓎᓍᒉᓒᓗᒉᓝᓑᓎᒉᒴᓘᓏᓊᓡᒖᓑᓘᓜᓝᓎᓍᒉᓒᓖᓙᓕᓎᓖᓎᓗᓝᓊᓝᓒᓘᓗᒗᒉᒾᓜᓎᒉᒻᓎᓚᓞᓎᓜᓝᒼᓑᓊᓛᓎᓍᒯᓎᓊᓝᓞᓛᓎᒵᓒᓌᓎᓗᓜᓎᓜᒉᓏᓛᓘᓖᒉᓊᒉᒼᒪᒵᓒᓌᒬᓕᓒᓎᓗᓝᒼᓑᓊᓛᓎᓍᒬᓘᓗᓗᓎᓌᓝᓒᓘᓗᒗ"));
        }
    }
}
