using System;
using System.Diagnostics;

namespace Galtarix.SAL.Common
{
	/// <summary>
	/// Challenge sent with a license request and the response the server must return for it. The
	/// response binds the challenge to the license id, the units asked for and the units granted.
	/// </summary>
	public class ChallengeResponse
	{
		private static readonly Random s_random = new Random();

		/// <summary>Starts with a fresh random, non-zero challenge.</summary>
		public ChallengeResponse()
		{
			lock (s_random)
			{
				ClientChallenge = s_random.Next(1, int.MaxValue);
			}
		}

		public ChallengeResponse(int nChallenge)
		{
			ClientChallenge = nChallenge;
		}

		public int ClientChallenge { get; private set; }

		/// <summary>Set by UseLicense.</summary>
		public int ServerResponse { get; private set; }

		public void UseLicense(int nLicenseID, long nUnits, long nUsed)
		{
			unchecked
			{
				long value = ClientChallenge;
				value = value * 31 + nLicenseID;
				value = value * 31 + nUnits;
				value = value * 31 + nUsed;
				ServerResponse = (int)(value ^ (value >> 32));
			}
		}

		[Conditional("DEBUG")]
		public static void DebugLog(string strMessage)
		{
			Trace.WriteLine(strMessage, "SAL");
		}
	}
}
