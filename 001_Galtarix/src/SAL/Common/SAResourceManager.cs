using System;
using System.Globalization;
using System.Resources;

namespace Galtarix.SAL.Common
{
	/// <summary>
	/// Resource manager for messages keyed by error number; the resources are named after the
	/// given type.
	/// </summary>
	public class SAResourceManager : ResourceManager
	{
		public SAResourceManager(Type oResourceSource)
			: base(oResourceSource)
		{
		}

		/// <summary>Returns null when there is no message for the number.</summary>
		public string GetString(int nId)
		{
			return GetString(nId.ToString(CultureInfo.InvariantCulture));
		}

		public string GetFormattedString(int nId, object[] oArgs)
		{
			string strFormat = GetString(nId);
			return strFormat == null ? null : string.Format(CultureInfo.CurrentCulture, strFormat, oArgs);
		}
	}
}
