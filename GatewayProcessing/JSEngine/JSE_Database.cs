/*
 * Runs one SQL text against a database through either OLE DB or ODBC and returns every row as a
 * name-to-value dictionary. executeRequest picks the provider from the connection type stored at
 * construction, then hands off to one of two static methods that share the same flow: open the
 * connection, run a reader, and convert each row through buildRowResult and getCellValue. All rows
 * are read into memory before the connection is closed, so the caller gets a complete result with
 * no open reader.
 */
using GatewayCommon.Helper;
using GatewayCommon.Utility;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.OleDb;


namespace GatewayProcessing.JSEngine
{
    /// <summary>
    /// Database interface
    /// </summary>
    internal class JSE_Database
    {
        private readonly string _connectionString;
        /// <summary>
        /// Set only by the two-argument constructor; executeRequest treats any value other than
        /// Oledb as ODBC.
        /// </summary>
        private readonly GatewayEnum.DBConnectionType _ConnectionType;

        public JSE_Database(string connectionString, GatewayEnum.DBConnectionType ConnectionType)
        {
            _connectionString = connectionString;
            _ConnectionType = ConnectionType;
        }
        /// <summary>
        /// Leaves the connection type at its enum default, so which provider executeRequest uses
        /// depends on what that default value is compared with Oledb.
        /// </summary>
        public JSE_Database(string connectionString)
        {
            _connectionString = connectionString;
        }

        /// <summary>
        /// Executes the request.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>Array.</returns>
        public Array executeRequest(string request)
        {
            // The stored connection string is passed on as-is; both paths return the same shape of
            // result.
            if (_ConnectionType == GatewayEnum.DBConnectionType.Oledb)
            {
                return ExecuteOledbRequest(_connectionString, request);
            }
            else
            {
                return ExecuteOdbcRequest(_connectionString, request);
            }
        }

        /// <summary>
        /// Executes the ODBC request.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="request">The request.</param>
        /// <returns>Array.</returns>
        public static Array ExecuteOdbcRequest(string connectionString, string request)
        {
            // Rows are buffered into a list so the reader and connection can be closed before
            // returning; an empty result set gives a zero-length array.
            var rows = new List<Dictionary<string, object>>();
            // The using block disposes the connection even when Open or the query throws, in
            // addition to the explicit Close calls inside.
            using (var odbcConnection = new OdbcConnection(connectionString))
            {
                odbcConnection.Open();
                try
                {
                    var odbcCommand = odbcConnection.CreateCommand();
                    odbcCommand.CommandText = request;
                    var dataReader = odbcCommand.ExecuteReader();

                    while (dataReader.Read())
                    {
                        rows.Add(buildRowResult(dataReader));
                    }
                    dataReader.Close();
                    odbcCommand.Dispose();
                    odbcConnection.Close();
                }
                catch (Exception ex)
                {
                    odbcConnection.Close();
                    throw ex;
                }
            }
            // The returned Array is typed Dictionary<string, object>[] underneath, one entry per
            // row in reader order.
            return rows.ToArray();
        }

        /// <summary>
        /// Executes the oledb request.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="request">The request.</param>
        /// <returns>Array.</returns>
        public static Array ExecuteOledbRequest(string connectionString, string request)
        {
            // Same sequence as the ODBC path, using the OLE DB provider types instead.
            var rows = new List<Dictionary<string, object>>();
            using (var oledbConnection = new OleDbConnection(connectionString))
            {
                oledbConnection.Open();
                try
                {
                    var oleDbCommand = oledbConnection.CreateCommand();
                    oleDbCommand.CommandText = request;
                    var dataReader = oleDbCommand.ExecuteReader();

                    while (dataReader.Read())
                    {
                        rows.Add(buildRowResult(dataReader));
                    }
                    dataReader.Close();
                    oleDbCommand.Dispose();
                    oledbConnection.Close();
                }
                catch (Exception ex)
                {
                    oledbConnection.Close();
                    throw ex;
                }
            }
            return rows.ToArray();
        }

        /// <summary>
        /// Builds the row result.
        /// </summary>
        /// <param name="DbReader">The database reader.</param>
        /// <returns>Dictionary&lt;System.String, System.Object&gt;.</returns>
        private static Dictionary<string, object> buildRowResult(DbDataReader DbReader)
        {
            // Column order from the reader is kept as insertion order, and duplicate column names
            // are made unique so that no value is lost.
            var result = new Dictionary<string, object>();
            for (var i = 0; i < DbReader.FieldCount; i++)
            {
                string keyName = DbReader.GetName(i);
                var value = getCellValue(DbReader, i);
                var checkkeyName = keyName;
                int cpt = 1;
                // The suffix counter restarts for each column: for columns Id, Name, Id, Id the
                // keys become Id, Name, Id_1 and then Id_2, because the fourth column tries Id and
                // Id_1 first and finds both taken.
                while (result.ContainsKey(checkkeyName))
                {
                    checkkeyName = keyName + "_" + cpt;
                    cpt++;
                }
                result.Add(checkkeyName, value);
            }
            return result;
        }

        /// <summary>
        /// Gets the cell value.
        /// </summary>
        /// <param name="pReader">The p reader.</param>
        /// <param name="cell">The cell.</param>
        /// <returns>System.Object.</returns>
        private static object getCellValue(DbDataReader pReader, int cell)
        {
            // Database NULL becomes a plain null rather than DBNull.Value, so script code sees a
            // normal null.
            if (pReader == null || pReader.IsDBNull(cell)) return null;
            return pReader.GetValue(cell);
        }
    }
}
