/*
 * Presents change detail document action rows, received as a mapped DataTable, as an IDataReader
 * for the extract. ExecuteInt must come first: it builds a WSADataReader over the table with
 * action_datetime and returns its RecordsAffected. ExecuteReader then logs and returns the same
 * reader.
 */
using System.Data;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.Common.Logging;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Extract.WSA
{
	internal class ExtractChangeDetailDocActionWSA : IExtractDataTask
	{
		#region Data

                private IDataReader _reader;
                private DataTable _mappedData;
		private ILogger _logger = LogRegistry.LoggerInstance;

		#endregion


		#region Constructors

		public ExtractChangeDetailDocActionWSA(DataTable mappedData)
		{
                    _mappedData = mappedData;
		}

		#endregion

		#region IExtractDataTask implementation

		public IDataReader ExecuteReader()
		{
			_logger.LogDebug(GetType(), "Extracting data ...");
                    return _reader;
		}

		public int ExecuteInt()
		{
                    // A null table returns 0 without creating a reader, which happens either when
                    // the constructor got null or after an earlier call released the table.
                    if (_mappedData == null)
                    {
                        return 0;
                    }

                    _reader = new WSADataReader(_mappedData, "action_datetime");
                    _mappedData = null;

                    return _reader.RecordsAffected;
		}

                public void SetEtlJobKey(int etlJobKey) {}

		#endregion
	}
}
