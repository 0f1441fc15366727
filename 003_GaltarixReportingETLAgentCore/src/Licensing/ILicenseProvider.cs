/*
 * Exposes a single yes-or-no check of whether the license is acceptable.
 */
namespace Galtarix.Reporting.ETLAgent.Core.Licensing
{
	public interface ILicenseProvider
	{
		bool IsLicenseOk();
	}
}
