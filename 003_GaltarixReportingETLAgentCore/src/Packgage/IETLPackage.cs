namespace Galtarix.Reporting.ETLAgent.Core.Packgage
{
	/// <summary>
	/// Packaged ETL unit; after Execute, GetLastError and GetResult report the outcome.
	/// </summary>
	internal interface IETLPackage
	{
		/// <summary>
		/// Executes this instance.
		/// </summary>
		/// <returns></returns>
		int Execute();

		/// <summary>
		/// Gets the last error.
		/// </summary>
		/// <returns></returns>
		string GetLastError();

		/// <summary>
		/// Gets the result.
		/// </summary>
		/// <returns></returns>
		object GetResult();
	}
}
