namespace Galtarix.SAL.Client.Constants
{
	/// <summary>
	/// Error codes for all SAL errors.
	/// </summary>
	public enum SALicErrorCodes
	{
		#region Start of utility errors, must be consecutive.
		/// <summary>
		/// Lowest value that a license utilities error can have.
		/// </summary>
		MinLicUtilityErr = 5000,

		/// <summary>
		/// Highest value that a license utilities error can have.
		/// </summary>
		MaxLicUtilityErr = 5999,

		/// <summary>
		/// Acquire matching activation failed when using ACActiv.DLL.
		/// </summary>
		UtilActivateAPIFailure = MinLicUtilityErr,

		/// <summary>
		/// Dongle license activation code is wrong.
		/// </summary>
		UtilBadActivationCode = 5001,

		/// <summary>
		/// Misc Web Server error.
		/// </summary>
		UtilWebServerGeneralErr = 5002,

		/// <summary>
		/// Valid activation code but failure activating on local system.
		/// </summary>
		UtilWebOkActivationFailed = 5003,

		/// <summary>
		/// Failed to refresh a remote license.  This is a general type error that capture errors that can't be categorized 
		/// more precisely.
		/// </summary>
		UtilRefreshError = 5004,

		/// <summary>
		/// Failed to flush a remote license.  This is a general type error that capture errors that can't be categorized 
		/// more precisely.
		/// </summary>
		UtilFlushError = 5005,

		/// <summary>
		/// The product to be activated requires dongle enabled licenses, but no dongles were found.
		/// </summary>
		UtilNoDongleError = 5006,
		
		/// <summary>
		/// The product to be activated is a serial number product but no serial number was supplied.
		/// </summary>
		UtilNoSerialNumberError = 5007,

		/// <summary>
		/// There was no product code for the call to activate.
		/// </summary>
		UtilNoProductCodeError = 5008,
		
		/// <summary>
		/// The product to be activated is a machine specific product but no machine ID was supplied.
		/// </summary>
		UtilNoMachineIDError = 5009,
		#endregion

		#region Start of activation errors, must be consecutive.
		/// <summary>
		/// Lowest value that an activation error can have.
		/// </summary>
		MinActivationError = 6000,
        
		/// <summary>
		/// Error in communication with ASCActiv COM component.
		/// </summary>
		ActivationComErr = MinActivationError,

		/// <summary>
		/// The origin of the activation error is not known.
		/// </summary>
		ActivationUnknown = 6001,

		/// <summary>
		/// The ascent product code is not supported on this platform.
		/// </summary>
		ActivationInvalidProductCode = 6002,
		
		/// <summary>
		/// The license has already been activated against the this product code.
		/// </summary>
		ActivationAlreadyActivated = 6003,

		/// <summary>
		/// Software licensing failed during activation.
		/// </summary>
		ActivationSoftwareLicensingFailed = 6004,

		/// <summary>
		/// The activation code version is not valid.
		/// </summary>
		ActivationInvalidACVersion = 6005,

		/// <summary>
		/// A mismatch between the machine ID and the value found in the activation code was 
		/// found.  Applies only to machine specific licenses.
		/// </summary>
		ActivationInvalidMachineID = 6006,

		/// <summary>
		/// The serial number in the activation does not match the one supplied by the SAL caller.
		/// </summary>
		ActivationInvalidSerialNumber = 6007,

		/// <summary>
		/// The serial numbers and product codes of the additive activations do not match.
		/// </summary>
		AdditiveActivationsUnmatchedSerialNumbersAndProductCodes = 6012,

		/// <summary>
		/// The additive activation failed.
		/// </summary>
		AdditiveActivationFailed = 6013,

		/// <summary>
		/// The user cancelled the activation process.
		/// </summary>
		ActivationCanceledByUser = 6014,

		///<summary>
		///Clients connecting through proxy servers are not supported for total agility
		///</summary>
		ActivationNotSupportByProxy = 6015,

		/// <summary>
		/// Highest value that an activation error can have.
		/// </summary>
		MaxActivationError = 6999,
		#endregion

		#region Start of client errors, must be consecutive.
		/// <summary>
		/// Lowest value that a client error can have.
		/// </summary>
		MinClientError = 7000,

		/// <summary>
		/// Highest value that a client error can have.
		/// </summary>
		MaxClientError = 7999,

		/// <summary>
		/// COM Initialization failed.
		/// </summary>
		ClientComErr = MinClientError,

		/// <summary>
		/// Unknown error (catch all error for places where the error can't be discerned).
		/// </summary>
		ClientUnknown = 7001,

		/// <summary>
		/// Misc bad op error dealing with attempt to write licenses.
		/// </summary>
		ClientBadOp = 7002,

		/// <summary>
		/// The call to convert a string into a valid date returned an error.
		/// </summary>
		ClientBadDate = 7003,

		/// <summary>
		/// The local lic.dat has remote info, but either the entry is not found or the security check 
		/// failed.
		/// </summary>
		ClientNoServer = 7004,

		/// <summary>
		/// The asm that the client application requests to be the provider for safe array calls could not be found or loaded.
		/// </summary>
		ClientAsmNotFound = 7005,
		
		/// <summary>
		/// The registry contains more than one entry for the secured remote license.
		/// </summary>
		ClientOneServerAtRemote = 7006,

		/// <summary>
		/// The host/name specified in the repository setup section does not exist.
		/// </summary>
		ClientNoExplicitServer = 7007,

		/// <summary>
		/// The SAL caller indicated that the ACIS J2EE server is running multiple ACIS instances, but the 
		/// license does not allow that.
		/// </summary>
		ClientMultiInstancesNoEnterprise = 7008,

		/// <summary>
		/// The SAL caller indicated that it wanted to backup to a remote server in an analyst ACIS repository 
		/// case, but the license does not allow that.
		/// </summary>
		ClientRemoteBackupNoEnterprise = 7009,

		/// <summary>
		/// The requested protocol is not supported.
		/// </summary>
		ClientProtocolNotSupported = 7010,

		/// <summary>
		/// The client could not find a server.cfg (config entry not found) or the host (TCP address) could not be found.
		/// </summary>
		ClientNoServerConfig = 7011,

		/// <summary>
		/// A key server could not find a database to create/open.
		/// </summary>
		ClientDbUnknown = 7012,
		#endregion

		#region Start of server error codes, must be consecutive.
        /// <summary>
		/// No cached server data is available.
		/// </summary>
		NoServerCacheData = 7013,

		/// <summary>
		/// Lowest value that a server error can have.
		/// </summary>
		MinServerError = 8000,

		/// <summary>
		/// Highest value that a server error can have.
		/// </summary>
		MaxServerError = 9999,

		/// <summary>
		/// 8001 Licence has no features
		/// </summary>
		NoFeatures = MinServerError + 1,

		/// <summary>
		/// 8002 License has no volume
		/// </summary>
		NoVolume = MinServerError + 2,

		/// <summary>
		/// 8003 License has expired
		/// </summary>
		Expired = MinServerError + 3,

		/// <summary>
		/// 8004 License is has a bad period
		/// </summary>
		BadPeriod = MinServerError + 4,

		/// <summary>
		/// Unknown server error
		/// </summary>
		Unknown = MinServerError + 5,

		/// <summary>
		/// A system error has occured
		/// </summary>
		System = MinServerError + 6,

		/// <summary>
		/// A null pointer caused the error
		/// </summary>
		NullPtr = MinServerError + 7,

		/// <summary>
		/// The key server has not yet been initialized.
		/// </summary>
		NotInit = MinServerError + 8,

		/// <summary>
		/// The database object id is not reognized
		/// </summary>
		BadID = MinServerError + 9,

		/// <summary>
		/// The license was not found
		/// </summary>
		NoLicense = MinServerError + 10,

		/// <summary>
		/// Returned when the license index is invalid on a call that uses an index to lookup
		/// license information.
		/// </summary>
		BadIndex = MinServerError + 11,

		/// <summary>
		/// The server is being shutdown
		/// </summary>
		Shutdown = MinServerError + 12,

		/// <summary>
		/// A license is not formatted correctly
		/// </summary>
		BadLicLine = MinServerError + 13,

		/// <summary>
		/// Not enough feature count available to fulfill request
		/// </summary>
		LowFeature = MinServerError + 14,

		/// <summary>
		/// Not enough volume available to fulfill request
		/// </summary>
		LowVolume = MinServerError + 15,

		/// <summary>
		/// Remote volume does not have any more connections available
		/// </summary>
		NoRemoteLic = MinServerError + 16,

		/// <summary>
		/// Duplicate volume in local database
		/// </summary>
		DupLicLine = MinServerError + 17,

		/// <summary>
		/// Challenge response failed
		/// </summary>
		ClientChallenge = MinServerError + 18,

		/// <summary>
		/// Central site license used to create a remote site
		/// </summary>
		RemoteOnCentral = MinServerError + 19,

		/// <summary>
		/// Remote site license used to create a central site
		/// </summary>
		CentralOnRemote = MinServerError + 20,

		/// <summary>
		/// Empty serial number in database activation
		/// </summary>
		BadSerialNumber = MinServerError + 21,

		/// <summary>
		/// Wrong serial number in database activation
		/// </summary>
		WrongSerialNumber = MinServerError + 22,

		/// <summary>
		/// No activation code stored in database
		/// </summary>
		NoHeader = MinServerError + 23,

		/// <summary>
		/// Evaluation usage no longer available
		/// </summary>
		NoEvalUsage = MinServerError + 24,

		/// <summary>
		/// Activation has a mismatched feature volume
		/// </summary>
		FeatureVolume = MinServerError + 25,

		/// <summary>
		/// The activation code does not have a corresponding volume
		/// </summary>
		NoVolumeAct = MinServerError + 26,

		/// <summary>
		/// The activation code contains an invalid evaluationl license count
		/// </summary>
		BadEval = MinServerError + 27,

		/// <summary>
		/// Volume is not a floating volume license
		/// </summary>
		NotVolumeLic = MinServerError + 28,

		/// <summary>
		/// The volume cannot be synchronized
		/// </summary>
		NoVolumeSync = MinServerError + 29,

		/// <summary>
		/// The volume sync period is not valid
		/// </summary>
		VolumeSyncPeriod = MinServerError + 30,

		/// <summary>
		/// volume already has a license
		/// </summary>
		VolumeInLic = MinServerError + 31,

		/// <summary>
		/// The license already has a volume
		/// </summary>
		LicInVolume = MinServerError + 32,

		/// <summary>
		/// Trying to check out a site license with no remote site name
		/// </summary>
		NoCheckOut = MinServerError + 33,

		/// <summary>
		/// The license is not in registry
		/// </summary>
		LicNotFound = MinServerError + 34,

		/// <summary>
		/// Not enough room for another license
		/// </summary>
		NoRoomToAdd = MinServerError + 35,

		/// <summary>
		/// Error reading information from dongle
		/// </summary>
		DongleRead = MinServerError + 36,

		/// <summary>
		/// Error writing to dongle
		/// </summary>
		DongleWrite = MinServerError + 37,

		/// <summary>
		/// Error finding the first dongle unit
		/// </summary>
		DongleFindFirstUnit = MinServerError + 38,

		/// <summary>
		/// Error finding the next dongle unit
		/// </summary>
		FindNextUnit = MinServerError + 39,

		/// <summary>
		/// Dongle initialization error
		/// </summary>
		DongleInit = MinServerError + 40,

		/// <summary>
		/// The name is not valid
		/// </summary>
		BadName = MinServerError + 41,

		/// <summary>
		/// The activation is not available on the remote client
		/// </summary>
		NoLicensesAllowed = MinServerError + 42,

		/// <summary>
		/// The local server is not stand alone
		/// </summary>
		NotStandAlone = MinServerError + 43,

		/// <summary>
		/// The license is not a feature license
		/// </summary>
		NotFeatureLic = MinServerError + 44,

		/// <summary>
		/// Encountered an error opening registry
		/// </summary>
		Registry = MinServerError + 45,

		/// <summary>
		/// Error determining register type
		/// </summary>
		RegistryType = MinServerError + 46,

		/// <summary>
		/// Error acquiring cryptographic context on remote computer
		/// </summary>
		CryptAcquireContext = MinServerError + 47,

		/// <summary>
		/// Cryptographic encryption error on remote computer
		/// </summary>
		CryptEncrypt = MinServerError + 48,

		/// <summary>
		/// Cryptographic decryption error on remote computer
		/// </summary>
		CryptDecrypt = MinServerError + 49,

		/// <summary>
		/// Cryptographic creation of hash error on remote client
		/// </summary>
		CryptCreateHash = MinServerError + 50,

		/// <summary>
		/// Data hashing error on remote client
		/// </summary>
		CryptHashData = MinServerError + 51,

		/// <summary>
		/// Derive key error on remote client
		/// </summary>
		CryptDeriveKey = MinServerError + 52,

		/// <summary>
		/// Cryptographic signature on remote client does not match signature on server
		/// </summary>
		BadSignature = MinServerError + 53,

		/// <summary>
		/// License is not allowed in guid spaces
		/// </summary>
		NoGuidSpaces = MinServerError + 54,

		/// <summary>
		/// Remote to remote transfers are not allowed
		/// </summary>
		BadRemoteSite = MinServerError + 55,

		/// <summary>
		/// Temporary licenses cannot be synchonized
		/// </summary>
		BadTempLic = MinServerError + 56,

		/// <summary>
		/// License does not have expiration date
		/// </summary>
		NoLicExpire = MinServerError + 57,

		/// <summary>
		/// Invalid volume found in activation code or in server
		/// </summary>
		InvalidVolumeLic = MinServerError + 58,

		/// <summary>
		/// Evaluation license cannot be on temporary license
		/// </summary>
		NoEvalTemp = MinServerError + 59,

		/// <summary>
		/// Cannot active a license with an expired activation code
		/// </summary>
		ExpiredCode = MinServerError + 60,

		/// <summary>
		/// Error reading a file on the server
		/// </summary>
		ReadFile = MinServerError + 61,

		/// <summary>
		/// Error writing a file on the server
		/// </summary>
		WriteFile = MinServerError + 62,

		/// <summary>
		/// License expires too far in the future
		/// </summary>
		ExpireToFar = MinServerError + 63,

		/// <summary>
		/// System date, server date or database date has been rolled back
		/// </summary>
		DateRollback = MinServerError + 64,

		/// <summary>
		/// While refreshing a remote license the local volume has been removed from the database
		/// </summary>
		VolumeMissing = MinServerError + 65,

		/// <summary>
		/// Bad license unlock code, all reference volumes are zero
		/// </summary>
		BadUnlockCode = MinServerError + 66,

		/// <summary>
		/// License is about to expire
		/// </summary>
		ExpireSoon = MinServerError + 67,

		/// <summary>
		/// The lastest date is before the latest date in the database
		/// </summary>
		BadDate = MinServerError + 68,

		/// <summary>
		/// A floating volume has reached its limit of volumes to distribute
		/// </summary>
		ExceedTotalVolume = MinServerError + 69,

		/// <summary>
		/// A remote volume that is about to expire is not found
		/// </summary>
		ExpireSoonRemote = MinServerError + 70,

		/// <summary>
		/// A remote volume has expired and is not found
		/// </summary>
		ExpiredRemote = MinServerError + 71,

		/// <summary>
		/// A remote central site does not have a certificate bound to the remote
		/// </summary>
		BadRemoteLic = MinServerError + 72,

		/// <summary>
		/// There are no activations on the remote site
		/// </summary>
		NoActOnRemote = MinServerError + 73,

		/// <summary>
		/// Internal server error, activation stored is not what was received
		/// </summary>
		BadLocalFeatureCount = MinServerError + 74,

		/// <summary>
		/// No feature counts available from ACIS.
		/// </summary>
		NoFeaturesACIS = MinServerError + 75,

		/// <summary>
		/// No volume counts available from ACIS.
		/// </summary>
		NoVolumeACIS = MinServerError + 76,

		/// <summary>
		/// Not enough feature count available from ACIS.
		/// </summary>
		LowFeatureACIS = MinServerError + 77,

		/// <summary>
		/// CLM tried to do site switch, but there were no available license volumes to be reassigned to the desired site ID
		/// </summary>
		SiteSwitchNoLicense = MinServerError + 78,

		/// <summary>
		/// CLM tried to do site switch, but the the volume that was chosen due to the license count constraint was not in fact in the expected state
		/// </summary>
		SiteSwitchNoVolume = MinServerError + 79,

		/// <summary>
		/// The version of the activation and the one that the server requires don't match.
		/// </summary>
		BadVersionActivation = MinServerError + 80,

		/// <summary>
		/// The DB doesn't have a row for the expected version (for example, ACLICVER)
		/// </summary>
		NoVersionLicense = MinServerError + 81,

		/// <summary>
		/// KeyStation license with new site style, a guid without any colons.
		/// </summary>
		NoGuidColons = MinServerError + 83,

		/// <summary>
		/// CryptGetHashParam server home grown security mechanism returns this if CryptGetHashParam fails
		/// </summary>
		CryptGetHashParam = MinServerError + 85,

		/// <summary>
		/// The feature volume that a CLM activation requires to execute is larger than the 
        /// floating volume's most recent sync count.
		/// </summary>
		SyncVolume = MinServerError + 86,

		/// <summary>
		/// The license requires a machine ID, but the server didn't find it.
		/// </summary>
		MissingMachineID = MinServerError + 87,

		/// <summary>
		/// The stored machine ID does not match the one supplied.
		/// </summary>
		MismatchedMachineID = MinServerError + 88,

		/// <summary>
		/// Database already has an activation for this license and product code
		/// </summary>
		AlreadyActivated = MinServerError + 89,

		/// <summary>
		/// CLM tried to sync a floating volume but had reached the maximum number of extentions per period
		/// </summary>
		VolumeSyncLimitExceeded = MinServerError + 90,

		/// <summary>
		/// Floating volume is expired or at least one week away to expire
		/// </summary>
		BadVolumeDate = MinServerError + 91,

		/// <summary>
		/// Remote resets are not supported by the request server version.
		/// </summary>
		RemoteResetNotSupported = MinServerError + 92,

		/// <summary>
		/// Additive activation does not support merging hardware type licenses.
		/// </summary>
		AdditiveActivationDoesNotSupportHardware = MinServerError + 93,

		/// <summary>
		/// When an additive activation call attempts to merge two licenses with identical serial numbers.
		/// </summary>
		AdditiveActivationDupSerialNumber = MinServerError + 94,

        /// <summary>
        /// When an additive activation call attempts to merge two licenses with a duplicate version.
        /// </summary>
        AdditiveActivationDupVersion = MinServerError + 95,

		/// <summary>
		/// When merging licenses, a conflicting volume license name or ID is encounted.
		/// </summary>
		AdditiveActivationDupVolumeLicenses = MinServerError + 96,

		/// <summary>
		/// The server does not support additive activation.
		/// </summary>
		AdditiveActivationNotSupported = MinServerError + 97,

		/// <summary>
		/// The activation ID has changed.
		/// </summary>
		ActivationIdChanged = MinServerError + 98,

		/// <summary>
		/// No reserve is available.
		/// </summary>
		NoReserve = MinServerError + 99,

		/// <summary>
		/// Internal server error.
		/// </summary>
		InternalError = MinServerError + 100,

		/// <summary>
		/// Long serial numbers are not supported.
		/// </summary>
		LongSerialNumberNotSupported = MinServerError + 101,

		/// <summary>
		/// Failed to get the database ID.
		/// </summary>
		GetDatabaseIdFailed = MinServerError + 102,

		/// <summary>
		/// Error getting the activation data.
		/// </summary>
		GetActivationData = MinServerError + 103,

		/// <summary>
		/// Error setting the activation data.
		/// </summary>
		SetActivationData = MinServerError + 104,

		/// <summary>
		/// Error touching the timestamp.
		/// </summary>
		TouchTimestamp = MinServerError + 105,

		/// <summary>
		/// Error clearing the timestamp.
		/// </summary>
		ClearTimestamp = MinServerError + 106,

		/// <summary>
		/// Failed to connect to the database.
		/// </summary>
		DatabaseConnectFailed = MinServerError + 107,

		/// <summary>
		/// The license object is missing.
		/// </summary>
		LicenseObjectMissing = MinServerError + 108,

		/// <summary>
		/// The product object is missing.
		/// </summary>
		ProductObjectMissing = MinServerError + 109,

		/// <summary>
		/// The product was not found.
		/// </summary>
		ProductNotFound = MinServerError + 110,

		/// <summary>
		/// Error deleting the timestamp.
		/// </summary>
		DeleteTimestamp = MinServerError + 111,

		/// <summary>
		/// No named user licenses are available.
		/// </summary>
		NoAvailableNamedUsersLicenses = MinServerError + 112,

		/// <summary>
		/// The named user is not valid.
		/// </summary>
		BadNamedUser = MinServerError + 113,

		/// <summary>
		/// The named user is not in the whitelist.
		/// </summary>
		NamedUserNotInWhitelist = MinServerError + 117,

		/// <summary>
		/// A term license is not formatted correctly.
		/// </summary>
		BadTermLine = MinServerError + 119,

		/// <summary>
		/// The server has started.
		/// </summary>
		ServerStarted = MinServerError + 400,

		/// <summary>
		/// The server has stopped.
		/// </summary>
		ServerStopped = MinServerError + 401,
        #endregion

		#region Start of dongle error codes.
		/// <summary>
		/// Lowest value that a dongle error can have.
		/// </summary>
		FirstDongleErr = MinServerError + 500,

		/// <summary>
		/// Dongle: success.
		/// </summary>
		SP_SUCCESS = FirstDongleErr,

		/// <summary>
		/// Dongle: invalid function code.
		/// </summary>
		SP_INVALID_FUNCTION_CODE = FirstDongleErr + 1,

		/// <summary>
		/// Dongle: invalid packet.
		/// </summary>
		SP_INVALID_PACKET = FirstDongleErr + 2,

		/// <summary>
		/// Dongle: unit not found.
		/// </summary>
		SP_UNIT_NOT_FOUND = FirstDongleErr + 3,

		/// <summary>
		/// Dongle: access denied.
		/// </summary>
		SP_ACCESS_DENIED = FirstDongleErr + 4,

		/// <summary>
		/// Dongle: invalid memory address.
		/// </summary>
		SP_INVALID_MEMORY_ADDRESS = FirstDongleErr + 5,

		/// <summary>
		/// Dongle: invalid access code.
		/// </summary>
		SP_INVALID_ACCESS_CODE = FirstDongleErr + 6,

		/// <summary>
		/// Dongle: port is busy.
		/// </summary>
		SP_PORT_IS_BUSY = FirstDongleErr + 7,

		/// <summary>
		/// Dongle: write not ready.
		/// </summary>
		SP_WRITE_NOT_READY = FirstDongleErr + 8,

		/// <summary>
		/// Dongle: no port found.
		/// </summary>
		SP_NO_PORT_FOUND = FirstDongleErr + 9,

		/// <summary>
		/// Dongle: already zero.
		/// </summary>
		SP_ALREADY_ZERO = FirstDongleErr + 10,

		/// <summary>
		/// Dongle: driver open error.
		/// </summary>
		SP_DRIVER_OPEN_ERROR = FirstDongleErr + 11,

		/// <summary>
		/// Dongle: driver not installed.
		/// </summary>
		SP_DRIVER_NOT_INSTALLED = FirstDongleErr + 12,

		/// <summary>
		/// Dongle: I/O communications error.
		/// </summary>
		SP_IO_COMMUNICATIONS_ERRO = FirstDongleErr + 13,

		/// <summary>
		/// Dongle: packet too small.
		/// </summary>
		SP_PACKET_TOO_SMALL = FirstDongleErr + 15,

		/// <summary>
		/// Dongle: invalid parameter.
		/// </summary>
		SP_INVALID_PARAMETER = FirstDongleErr + 16,

		/// <summary>
		/// Dongle: memory access error.
		/// </summary>
		SP_MEM_ACCESS_ERROR = FirstDongleErr + 17,

		/// <summary>
		/// Dongle: version not supported.
		/// </summary>
		SP_VERSION_NOT_SUPPORTED = FirstDongleErr + 18,

		/// <summary>
		/// Dongle: operating system not supported.
		/// </summary>
		SP_OS_NOT_SUPPORTED = FirstDongleErr + 19,

		/// <summary>
		/// Dongle: query too long.
		/// </summary>
		SP_QUERY_TOO_LONG = FirstDongleErr + 20,

		/// <summary>
		/// Dongle: invalid command.
		/// </summary>
		SP_INVALID_COMMAND = FirstDongleErr + 21,

		/// <summary>
		/// Dongle: memory alignment error.
		/// </summary>
		SP_MEM_ALIGNMENT_ERROR = FirstDongleErr + 29,

		/// <summary>
		/// Dongle: driver is busy.
		/// </summary>
		SP_DRIVER_IS_BUSY = FirstDongleErr + 30,

		/// <summary>
		/// Dongle: port allocation failure.
		/// </summary>
		SP_PORT_ALLOCATION_FAILURE = FirstDongleErr + 31,

		/// <summary>
		/// Dongle: port release failure.
		/// </summary>
		SP_PORT_RELEASE_FAILURE = FirstDongleErr + 32,

		/// <summary>
		/// Dongle: acquire port timeout.
		/// </summary>
		SP_ACQUIRE_PORT_TIMEOUT = FirstDongleErr + 39,

		/// <summary>
		/// Dongle: signal not supported.
		/// </summary>
		SP_SIGNAL_NOT_SUPPORTED = FirstDongleErr + 42,

		/// <summary>
		/// Dongle: unknown machine.
		/// </summary>
		SP_UNKNOWN_MACHINE = FirstDongleErr + 44,

		/// <summary>
		/// Dongle: system API error.
		/// </summary>
		SP_SYS_API_ERROR = FirstDongleErr + 45,

		/// <summary>
		/// Dongle: unit is busy.
		/// </summary>
		SP_UNIT_IS_BUSY = FirstDongleErr + 46,

		/// <summary>
		/// Dongle: invalid port type.
		/// </summary>
		SP_INVALID_PORT_TYPE = FirstDongleErr + 47,

		/// <summary>
		/// Dongle: invalid machine type.
		/// </summary>
		SP_INVALID_MACH_TYPE = FirstDongleErr + 48,

		/// <summary>
		/// Dongle: invalid IRQ mask.
		/// </summary>
		SP_INVALID_IRQ_MASK = FirstDongleErr + 49,

		/// <summary>
		/// Dongle: invalid contention method.
		/// </summary>
		SP_INVALID_CONT_METHOD = FirstDongleErr + 50,

		/// <summary>
		/// Dongle: invalid port flags.
		/// </summary>
		SP_INVALID_PORT_FLAGS = FirstDongleErr + 51,

		/// <summary>
		/// Dongle: invalid logical port configuration.
		/// </summary>
		SP_INVALID_LOG_PORT_CFG = FirstDongleErr + 52,

		/// <summary>
		/// Dongle: invalid operating system type.
		/// </summary>
		SP_INVALID_OS_TYPE = FirstDongleErr + 53,

		/// <summary>
		/// Dongle: invalid logical port number.
		/// </summary>
		SP_INVALID_LOG_PORT_NUM = FirstDongleErr + 54,

		/// <summary>
		/// Dongle: invalid router flags.
		/// </summary>
		SP_INVALID_ROUTER_FLGS = FirstDongleErr + 56,

		/// <summary>
		/// Dongle: initialization not called.
		/// </summary>
		SP_INIT_NOT_CALLED = FirstDongleErr + 57,

		/// <summary>
		/// Dongle: driver type not supported.
		/// </summary>
		SP_DRVR_TYPE_NOT_SUPPORTED = FirstDongleErr + 58,

		/// <summary>
		/// Dongle: failure in driver communication.
		/// </summary>
		SP_FAIL_ON_DRIVER_COMM = FirstDongleErr + 59,

		/// <summary>
		/// Dongle: server probably not up.
		/// </summary>
		SP_SERVER_PROBABLY_NOT_UP = FirstDongleErr + 60,

		/// <summary>
		/// Dongle: unknown host.
		/// </summary>
		SP_UNKNOWN_HOST = FirstDongleErr + 61,

		/// <summary>
		/// Dongle: send failed.
		/// </summary>
		SP_SENDTO_FAILED = FirstDongleErr + 62,

		/// <summary>
		/// Dongle: socket creation failed.
		/// </summary>
		SP_SOCKET_CREATION_FAILED = FirstDongleErr + 63,

		/// <summary>
		/// Dongle: no resources.
		/// </summary>
		SP_NORESOURCES = FirstDongleErr + 64,

		/// <summary>
		/// Dongle: broadcast not supported.
		/// </summary>
		SP_BROADCAST_NOT_SUPPORTED = FirstDongleErr + 65,

		/// <summary>
		/// Dongle: bad server message.
		/// </summary>
		SP_BAD_SERVER_MESSAGE = FirstDongleErr + 66,

		/// <summary>
		/// Dongle: no server running.
		/// </summary>
		SP_NO_SERVER_RUNNING = FirstDongleErr + 67,

		/// <summary>
		/// Dongle: no network.
		/// </summary>
		SP_NO_NETWORK = FirstDongleErr + 68,

		/// <summary>
		/// Dongle: no server response.
		/// </summary>
		SP_NO_SERVER_RESPONSE = FirstDongleErr + 69,

		/// <summary>
		/// Dongle: no license available.
		/// </summary>
		SP_NO_LICENSE_AVAILABLE = FirstDongleErr + 70,

		/// <summary>
		/// Dongle: invalid license.
		/// </summary>
		SP_INVALID_LICENSE = FirstDongleErr + 71,

		/// <summary>
		/// Dongle: invalid operation.
		/// </summary>
		SP_INVALID_OPERATION = FirstDongleErr + 72,

		/// <summary>
		/// Dongle: buffer too small.
		/// </summary>
		SP_BUFFER_TOO_SMALL = FirstDongleErr + 73,

		/// <summary>
		/// Dongle: internal error.
		/// </summary>
		SP_INTERNAL_ERROR = FirstDongleErr + 74,

		/// <summary>
		/// Dongle: packet already initialized.
		/// </summary>
		SP_PACKET_ALREADY_INITIALIZED = FirstDongleErr + 75,

		/// <summary>
		/// Dongle: protocol not installed.
		/// </summary>
		SP_PROTOCOL_NOT_INSTALLED = FirstDongleErr + 76,

		/// <summary>
		/// Dongle: DLL not found.
		/// </summary>
		SP_DLL_NOT_FOUND = FirstDongleErr + 77,

		/// <summary>
		/// Highest value that a dongle error can have.
		/// </summary>
		LastDongleErr = MinServerError + 599,
		#endregion

		/// <summary>
		/// Server COM error.
		/// </summary>
		ServerComErr = MinServerError + 1000,

		/// <summary>
		/// Unknown server error.
		/// </summary>
		ServerUnknown = MinServerError + 1001,

		/// <summary>
		/// Server license implementation error.
		/// </summary>
		ServerACLicImp = MinServerError + 1002,

		/// <summary>
		/// Remote connections are not allowed on a standalone server.
		/// </summary>
		ServerStandaloneRemoteNotAllowed = MinServerError + 1003,

		/// <summary>
		/// The server connection is not valid.
		/// </summary>
		ServerInvalidConnection = MinServerError + 1004,

		/// <summary>
		/// First connection to the server.
		/// </summary>
		ServerFirstConnection = MinServerError + 1005,

		/// <summary>
		/// Citrix use is not allowed without an enterprise license.
		/// </summary>
		ServerCitrixNoEnterprise = MinServerError + 1006,

		/// <summary>
		/// Term licenses are not supported by the server.
		/// </summary>
		ServerTermLicensesNotSupported = MinServerError + 1007,

		/// <summary>
		/// Term transforms are not allowed.
		/// </summary>
		ServerTermTransformsNotAllowed = MinServerError + 1008
	}
}
