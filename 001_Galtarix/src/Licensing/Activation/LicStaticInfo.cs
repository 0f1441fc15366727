using System.Collections.Generic;
using System.Linq;

namespace Galtarix.Licensing.Activation
{
	/// <summary>
	/// License equivalency groups: licenses of one group can stand in for each other when shared
	/// units are counted. A license in no group is standalone.
	/// </summary>
	internal static class LicStaticInfo
	{
		/// <summary>License id to the id of its equivalency group. No group is defined yet.</summary>
		private static readonly Dictionary<int, int> s_equivalencyIds = new Dictionary<int, int>();

		/// <summary>Returns the group id, or -1 for a standalone license.</summary>
		internal static int GetLicenseEquivalencyId(int nLicenseID)
		{
			int nGroupID;
			return s_equivalencyIds.TryGetValue(nLicenseID, out nGroupID) ? nGroupID : -1;
		}

		internal static IEnumerable<int> GetLicenseEquivalencyLicenseIds(int nGroupID)
		{
			return s_equivalencyIds.Where(e => e.Value == nGroupID).Select(e => e.Key).ToList();
		}
	}
}
