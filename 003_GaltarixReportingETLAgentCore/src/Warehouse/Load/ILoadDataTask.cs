namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Load
{
	/// <summary>
	/// Load phase: bulk insert first, then updates, then release of data and temp tables.
	/// </summary>
	internal interface ILoadDataTask
	{
		/// <summary>
		/// Bulks the load.
		/// </summary>
		/// <returns></returns>
		int BulkLoad();

		/// <summary>
		/// Performs the updates.
		/// </summary>
		/// <returns></returns>
		int PerformUpdates();

		/// <summary>
		/// Disposes the data.
		/// </summary>
		void DisposeData();

		/// <summary>
		/// Cleanups any temporary data.
		/// </summary>
		void CleanupTempData();
	}
}
