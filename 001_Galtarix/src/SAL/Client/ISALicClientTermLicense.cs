using System;
using System.Collections.Generic;

namespace Galtarix.SAL.Client
{
	/// <summary>
	/// An interface that gives client access to the serial number information in a request license.
	/// </summary>
	public interface ISALicClientTermLicense
	{
		/// <summary>
		/// The start date of this term license instance.
		/// </summary>
		System.DateTime StartDate { get; }

		/// <summary>
		/// The end date of this term license instance. 
		/// This represents the expiration date unless the license has been deactivated (in which case this will be the 
		/// deactivation date) or the GMT offset is negative, in which case this will be the expiration date + the abs val of the GMT offset.
		/// </summary>
		System.DateTime EndDate { get; }

		/// <summary>
		/// The number of units for this term license instance.
		/// </summary>
		Int64 Units { get; }

		/// <summary>
		/// The number of usages for this term license instance.
		/// </summary>
		Int64 Usages { get; }

		/// <summary>
		/// The warning date for this term license instance.
		/// </summary>
		int WarningDays { get; }

		/// <summary>
		/// Whether this term license instance is an active feature.  For a term license, this shows if the feature is active relative to the 
		/// the local system date and not relative to the server's current date.
		/// </summary>
		bool IsActive { get; }

		/// <summary>
		/// Whether this term license instance is expired.  For a term license, this shows if the feature is expired relative to the 
		/// the local system date and not relative to the server's current date.
		/// </summary>
		bool IsExpired { get; }

		/// <summary>
		/// The license's elective reserve features.
		/// </summary>
		List<SALicClientReserveFeature> ReserveFeatures { get; }
	}
}
