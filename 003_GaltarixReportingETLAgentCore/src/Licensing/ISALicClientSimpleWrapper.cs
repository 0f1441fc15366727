/*
 * Disposable wrapper contract over the SAL license client: Init takes SALicClientOptions, and the
 * other members check feature licenses, expiry warnings and background exceptions.
 */
using System;
using Galtarix.SAL.Client;

namespace Galtarix.Reporting.ETLAgent.Core.Licensing
{
	internal interface ISALicClientSimpleWrapper : IDisposable
	{
		void Init(SALicClientOptions opts);
		void CheckForBackgroundException();
		string GetExpireSoonWarning();
		void CheckFeatureLicense(int licenseId);
	}
}
