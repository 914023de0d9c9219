/*
 * Stores and queries a processing history in a SQLite file under GatewayConst.DatabaseFolder. Each
 * document gets one Historic row holding its status, path, date, error text and checksum, plus
 * DocumentBuyer rows linked by HistoricId. CreateDataBase creates both tables and must run before
 * the other methods. Each method opens its own connection and closes it before returning. Reads
 * inner-join the two tables, so a history row without any buyer row never appears; that is why
 * insertion always writes at least one buyer row. Create, insert, update and delete log failures
 * and return, while the read methods log and rethrow.
 */
using GatewayCommon.Helper;
using GatewayCommon.Models.Gateway;
using GatewayCommon.Resources;
using OpenBeeApi.Common;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace GatewayCommon.Data
{
    public class DbAccess
    {
        /// <summary>
        /// CreateDataBase appends extra settings after the trailing semicolon. The other methods
        /// use this string unchanged.
        /// </summary>
        string connectionString = "Data Source=" + GatewayConst.DatabaseFolder + "\\GatewayDb.db" + ";Version=3;";
        /// <summary>
        /// Reassigned and disposed by the insert, update and delete methods, so it holds no open
        /// connection between calls.
        /// </summary>
        private SQLiteConnection myConnection;

        public void CreateDataBase()
        {
            try
            {
                LogManager.Debug($"Begin CreateDataBase", typeof(DbAccess));

                // The tables are created without IF NOT EXISTS, so running this on an existing
                // database fails on the first statement. That error is logged and swallowed, and
                // DocumentBuyer is then not attempted.
                using (SQLiteConnection myConnection = new SQLiteConnection(connectionString + "New=True;Compress=True;"))
                {
                    myConnection.Open();

                    using (SQLiteCommand cmd = myConnection.CreateCommand())
                    {
                        // An INTEGER PRIMARY KEY column is SQLite's rowid, so last_insert_rowid()
                        // in HistoricItemInsertion returns HistoricId. Date is stored as text.
                        cmd.CommandText = "CREATE TABLE Historic (HistoricId INTEGER PRIMARY KEY, ConfigurationId TEXT, Status INTEGER, DocumentPath TEXT, Date TEXT, Error TEXT, Checksum TEXT);";
                        cmd.ExecuteNonQuery();

                        // DocumentBuyer.HistoricId has TEXT affinity, so ids are stored as text.
                        // The joins still match because SQLite applies numeric affinity to the
                        // text side when compared with the INTEGER column. Foreign keys are off in
                        // SQLite unless enabled per connection, so DeleteHistoricItem removes
                        // buyer rows itself.
                        cmd.CommandText = "CREATE TABLE DocumentBuyer (DocumentBuyerId INTEGER PRIMARY KEY,BuyerName TEXT,HistoricId TEXT, FOREIGN KEY (HistoricId) REFERENCES Historic(HistoricId));";
                        cmd.ExecuteNonQuery();
                    }
                    myConnection.Close();
                    LogManager.Info("DataBase created successfully.", typeof(DbAccess));
                }
            }
            catch(Exception ex)
            {
                LogManager.Error($"Database creation error: " , typeof(DbAccess), ex);
            }
        }

        /// <summary>
        /// Runs without a transaction, so a failure after the Historic insert leaves that row with
        /// fewer buyer rows than requested. All errors are logged and swallowed.
        /// </summary>
        public void HistoricItemInsertion(string configurationId, int status, string docPath, List<string> buyersNames, string date, string error , string checksum)
        {
            try
            {
                LogManager.Debug($"Begin Historic Item Insertion", typeof(DbAccess));

                //Query to insert new historic item.
                const string HISTORIC_INSERT_ITEM = "INSERT INTO Historic (ConfigurationId, Status, DocumentPath, Date, Error, Checksum) VALUES (@config, @status, @docPath, @date, @error, @checksum);";

                //Query to insert buyer's Name of the Historic
                long lastInsertedId;
                const string BUYERS_INSERT_ITEM = "INSERT INTO DocumentBuyer (BuyerName, HistoricId) VALUES (@buyerName, @historicId);";
                using (myConnection = new SQLiteConnection(connectionString))
                {
                    myConnection.Open();
                    using (SQLiteCommand cmd = myConnection.CreateCommand())
                    {
                        cmd.CommandText = HISTORIC_INSERT_ITEM;
                        cmd.Parameters.AddWithValue("@config", configurationId);
                        cmd.Parameters.AddWithValue("@status", status);
                        cmd.Parameters.AddWithValue("@docPath", docPath);
                        cmd.Parameters.AddWithValue("@date", date);
                        cmd.Parameters.AddWithValue("@error", error);
                        cmd.Parameters.AddWithValue("@checksum", checksum);
                        cmd.ExecuteNonQuery();

                        LogManager.Info($"Inserted document : {docPath} - status = {status}", typeof(DbAccess));
                    }

                    // Get the last inserted historic id from the Historic table
                    using (SQLiteCommand lastRowIdCommand = new SQLiteCommand("SELECT last_insert_rowid();", myConnection))
                    {
                        // last_insert_rowid() is per connection, so it must run on this connection
                        // right after the insert. SQLite returns integers as long.
                        lastInsertedId = (long)lastRowIdCommand.ExecuteScalar();
                    }
                    LogManager.Debug($"last inserted line nb: {lastInsertedId}", typeof(DbAccess));

                    // A null or empty list becomes a single "Error" buyer. Without a buyer row,
                    // the inner joins used by every read would hide the history row. A non-null
                    // empty list passed by the caller gains that entry too.
                    if (buyersNames == null)
                    {
                        buyersNames = new List<string>();
                    }

                    if (!buyersNames.Any())
                    {
                        buyersNames.Add("Error");
                    }

                    // Insert data into the DocumentBuyer table with the relation established
                    foreach (var buyerName in buyersNames)
                    {
                        using (var buyerCmd = myConnection.CreateCommand())
                        {
                            buyerCmd.CommandText = BUYERS_INSERT_ITEM;
                            buyerCmd.Parameters.AddWithValue("@buyerName", buyerName);
                            buyerCmd.Parameters.AddWithValue("@historicId", lastInsertedId);
                            buyerCmd.ExecuteNonQuery();
                            LogManager.Info($"DocumentBuyers inserted successfully for historicId {lastInsertedId}", typeof(DbAccess));
                        }
                    }
                    myConnection.Close();
                }
            }
            catch (Exception ex)
            {
                LogManager.Error($"Error when inserting item in historic table - DocumentPath: {docPath} ", typeof(DbAccess), ex);
            }
        }

        public List<Historic> GetHistoryItems(int nbItemsForPage, int numCurrPage, FilterObject filter)
        {
            // For example, page 3 with 20 items per page gives offset 40, and page 1 gives 0.
            int offset = (numCurrPage - 1) * nbItemsForPage;
            string condition = string.Empty;
            List<Historic> historicItems = new List<Historic>();
            try
            {
                LogManager.Debug($"Begin GetHistoryItems.", typeof(DbAccess));
                // H.* can be selected next to group_concat because the grouping is on the primary
                // key, so each H column has a single value per group.
                StringBuilder sqlQuery = new StringBuilder("SELECT H.*,group_concat(DB.BuyerName, ', ') AS BuyerNames " +
                                                           " , datetime(H.Date) AS DateConverted FROM Historic H " +
                                                               "INNER JOIN DocumentBuyer DB ON H.HistoricId = DB.HistoricId");

                // The buyer-name condition is left out of WHERE (includeBuyerName = false) so that
                // group_concat still lists every buyer of a matching document; it is applied below
                // in HAVING instead.
                if (filter != null && !filter.IsNullFilterObject())
                {
                    condition = BuildConditionString(filter, false);
                    sqlQuery.Append(condition);
                }

                sqlQuery.Append(" GROUP BY H.HistoricId");

                if (filter != null && !string.IsNullOrEmpty(filter.CaptureBuyerName))
                {
                    // Each LIKE yields 1 or 0, so the SUM counts matching buyers, and a document
                    // is kept when at least one matches. Only quotes are escaped, so % and _ in
                    // the filter act as wildcards. SQLite's LIKE ignores case for ASCII letters.
                    sqlQuery.Append($" HAVING SUM(DB.BuyerName LIKE '%{EscapeSqlValue(filter.CaptureBuyerName)}%') > 0");
                }

                // Sorts on datetime(H.Date), which is NULL for date text SQLite cannot parse: rows
                // are written with GatewayConst.DateFormat.
                sqlQuery.Append(" ORDER BY DateConverted DESC");
                sqlQuery.Append($" LIMIT {nbItemsForPage} OFFSET {offset}");

                string request = sqlQuery.ToString();

                try
                {
                    using (SQLiteConnection connection = new SQLiteConnection(connectionString))
                    {
                        connection.Open();
                        using (SQLiteCommand command = new SQLiteCommand(request, connection))
                        {
                            using (SQLiteDataReader reader = command.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    // Status is parsed from its text form, so a NULL status
                                    // becomes an empty string and int.Parse throws, which ends the
                                    // read.
                                    Historic historic = new Historic
                                    {
                                        HistoricId = long.Parse(reader["HistoricId"].ToString()),
                                        ConfigurationId = reader["ConfigurationId"].ToString(),
                                        Status = int.Parse(reader["Status"].ToString()),
                                        DocumentPath = reader["DocumentPath"].ToString(),
                                        Date = reader["Date"].ToString(),
                                        Error = reader["Error"].ToString(),
                                        Checksum = reader["Checksum"].ToString(),
                                        CaptureBuyers = reader["BuyerNames"].ToString()
                                    };
                                    historicItems.Add(historic);
                                }
                            }

                            LogManager.Debug($"Total Nb Items: {historicItems.Count}", typeof(DbAccess));
                            connection.Close();
                        }
                    }
                }

                catch (Exception ex)
                {
                    // The outer catch logs again before rethrowing, so one failure produces two
                    // error entries.
                    LogManager.Error("Database connection error: ", typeof(DbAccess), ex);
                    throw;
                }

            }

            catch (Exception ex)
            {
                LogManager.Error($"An error occurred while retrieving data from the database: ", typeof(DbAccess), ex);
                throw;
            }

            return historicItems;
        }

        /// <summary>
        /// Updates every row with this checksum whose Error equals the read-only error text, the
        /// same rows GetHistoricItemsWithErrorAndChecksum returns. If nothing matches, nothing
        /// changes and no error is raised.
        /// </summary>
        public void UpdateHistoricItem(string checksum , string resultError , int status , string destinationPath)
        {
            try
            {
                LogManager.Debug($"Begin Updating historic items datas.", typeof(DbAccess));

                //Query to update  historic item 
                const string HISTORIC_UPDATE_ITEM = "UPDATE Historic " +
                        "SET Status = @status, Error = @resultError, Date = @date, DocumentPath = @destinationPath " +
                        "WHERE Checksum = @checksum AND Error = @error";

                using (myConnection = new SQLiteConnection(connectionString))
                {
                    myConnection.Open();
                    using (SQLiteCommand cmd = myConnection.CreateCommand())
                    {
                        cmd.CommandText = HISTORIC_UPDATE_ITEM;
                        cmd.Parameters.AddWithValue("@checksum", checksum);
                        cmd.Parameters.AddWithValue("@error", Resource.HistoricUI_ReadOnlyError);
                        // The date is set to now in GatewayConst.DateFormat, replacing the
                        // original processing date.
                        cmd.Parameters.AddWithValue("@date", DateTime.Now.ToString(GatewayConst.DateFormat));
                        cmd.Parameters.AddWithValue("@resultError", resultError);
                        cmd.Parameters.AddWithValue("@status", status);
                        cmd.Parameters.AddWithValue("@destinationPath", destinationPath);
                        cmd.ExecuteNonQuery();

                        LogManager.Info($"Update request for document: {destinationPath} with status: {status}", typeof(DbAccess));
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.Error($"Error when updating historic item - DocumentPath: {destinationPath}", typeof(DbAccess), ex);
            }
        }

        /// <summary>
        /// The status term is always added, so the result always begins with " WHERE ". For
        /// example, Status 1 with ConfigurationIds A and B and DocumentPath "inv" gives " WHERE
        /// H.Status = 1 AND H.ConfigurationId IN ('A', 'B') AND H.DocumentPath LIKE '%inv%'".
        /// </summary>
        public string BuildConditionString(FilterObject filter, bool includeBuyerName)
        {
            List<string> conditionList = new List<string>();

            if (filter.Status == GatewayConst.StatusAllValue)
            {
                // The "all" choice covers only statuses 0 and 1; rows with any other status are
                // left out.
                conditionList.Add($"(H.Status = 0 OR H.Status = 1)");
            }
            else
            {
                conditionList.Add($"H.Status = {filter.Status}");
            }

            if (filter.ConfigurationIds != null && filter.ConfigurationIds.Any())
            {
                string idList = string.Join(", ", filter.ConfigurationIds.Select(id => $"'{EscapeSqlValue(id)}'"));
                conditionList.Add($"H.ConfigurationId IN ({idList})");
            }

            if (!string.IsNullOrEmpty(filter.DocumentPath))
            {
                conditionList.Add($"H.DocumentPath LIKE '%{EscapeSqlValue(filter.DocumentPath)}%'");
            }

                if (includeBuyerName && !string.IsNullOrEmpty(filter.CaptureBuyerName))
            {
                conditionList.Add($"DB.BuyerName LIKE '%{EscapeSqlValue(filter.CaptureBuyerName)}%'");
            }

            // The value's text is matched as a substring of the stored Date text, so it must be
            // written the same way dates are stored.
            if (filter.AbsorptiontDate != null)
            {
                conditionList.Add($"H.Date LIKE '%{EscapeSqlValue(filter.AbsorptiontDate)}%'");
            }

            if (conditionList.Count > 0)
            {
                return " WHERE " + string.Join(" AND ", conditionList);
            }

            return "";
        }

        /// <summary>
        /// Doubling quotes turns O'Brien into O''Brien inside a quoted literal. A null value
        /// returns null, which interpolates as nothing, so LIKE '%%' matches every row.
        /// </summary>
        private static string EscapeSqlValue(object value)
        {
            return value?.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Returns an empty list when nothing matches. Errors are logged and rethrown.
        /// </summary>
        public List<Historic> GetHistoricItemsWithErrorAndChecksum(string checksum)
        {
            List<Historic> historicItems = new List<Historic>();
            Historic historic = new Historic();
            
            try
            {
                LogManager.Debug("Begin GetHistoricItemsWithChecksum()", typeof(DbAccess));
                using (SQLiteConnection myConnection = new SQLiteConnection(connectionString))
                {
                    myConnection.Open();
                    using (SQLiteCommand cmd = myConnection.CreateCommand())
                    {
                        // One row per matching history item, its buyers joined by group_concat.
                        cmd.CommandText = "SELECT H.* ,group_concat(DB.BuyerName, ', ') AS BuyerNames" +
                                            " FROM Historic H " +
                                             "INNER JOIN DocumentBuyer DB ON H.HistoricId = DB.HistoricId" +
                                             " WHERE H.Checksum = @checksum and H.Error = @error" +
                                             " GROUP BY H.HistoricId";

                        cmd.Parameters.AddWithValue("@checksum", checksum);
                        cmd.Parameters.AddWithValue("@error", Resource.HistoricUI_ReadOnlyError);
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Rows whose HistoricId is NULL are skipped.
                                if (!reader.IsDBNull(reader.GetOrdinal("HistoricId")))
                                {
                                    historic = new Historic
                                    {
                                        HistoricId = Convert.ToInt64(reader["HistoricId"]),
                                        ConfigurationId = reader["ConfigurationId"].ToString(),
                                        Status = int.Parse(reader["Status"].ToString()),
                                        DocumentPath = reader["DocumentPath"].ToString(),
                                        Date = reader["Date"].ToString(),
                                        Error = reader["Error"].ToString(),
                                        Checksum = reader["Checksum"].ToString(),
                                        CaptureBuyers  = reader["BuyerNames"].ToString(),
                                    };

                                    historicItems.Add(historic);
                                    
                                }
                            }
                        }
                        myConnection.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.Error($"Error when Getting Historic Items With checksum: {checksum}", typeof(DbAccess), ex);
                throw;
            }
            return historicItems;
        }

        /// <summary>
        /// Uses ceiling division: 45 items at 20 per page gives 2 with remainder 5, so 3 pages, and
        /// 0 items gives 0 pages. A page size of 0 throws DivideByZeroException, which is logged
        /// and rethrown.
        /// </summary>
        public int GetNumberOfPages(int nbItemsPerPage, FilterObject filterObject)
        {
            string condition = string.Empty;
            int nbItems = 0;
            int nbOfPages = 0;
            try
            {
                LogManager.Debug("Begin GetNumberOfPages()", typeof(DbAccess));

                // The count has no GROUP BY, so the buyer-name condition goes straight into WHERE
                // (includeBuyerName = true); this keeps the page count in line with the HAVING used by
                // GetHistoryItems.
                StringBuilder sqlQuery = new StringBuilder("SELECT count(distinct h.historicid) FROM Historic H INNER JOIN " +
                                                           "DocumentBuyer DB ON H.HistoricId = DB.HistoricId");

                if (filterObject != null && !filterObject.IsNullFilterObject())
                {
                    condition = BuildConditionString(filterObject, true);
                    sqlQuery.Append(condition);
                }

                string request = sqlQuery.ToString();
                

                using (SQLiteConnection connection = new SQLiteConnection(connectionString))
                {
                    connection.Open();
                    using (SQLiteCommand command = new SQLiteCommand(request, connection))
                    {
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            // An aggregate query always returns exactly one row, so the result of
                            // Read is not checked.
                            reader.Read();

                            // SQLite names the column after the expression's text, so this key
                            // must match the SELECT text character for character.
                            nbItems = Int32.Parse(reader["count(distinct h.historicid)"].ToString());

                            LogManager.Debug($"Executed request: {request}", typeof(DbAccess));
                            LogManager.Debug($"Total Nb Items: {nbItems}", typeof(DbAccess));
                        }
                    }

                    connection.Close();
                }

                nbOfPages = nbItems / nbItemsPerPage;
                if (nbItems % nbItemsPerPage != 0)
                {
                    nbOfPages++;
                }

                LogManager.Debug($"Total NB pages = {nbOfPages}", typeof(DbAccess));
            }
            catch (Exception ex)
            {
                LogManager.Error("Error when getting NB Pages: ", typeof(DbAccess), ex);
                throw ex;
            }
            return nbOfPages;
        }

        /// <summary>
        /// A historic id that does not exist deletes nothing and is still logged as a success.
        /// Errors are logged and swallowed.
        /// </summary>
        public void DeleteHistoricItem(long historicId)
        {
            try
            {
                LogManager.Debug($"Begin Delete historic item with historicId = {historicId}", typeof(DbAccess));
                using (myConnection = new SQLiteConnection(connectionString))
                {
                    myConnection.Open();
                    using (var transaction = myConnection.BeginTransaction())
                    {
                        using (var cmd = myConnection.CreateCommand())
                        {
                            cmd.Transaction = transaction;

                            // Buyer rows are deleted before their Historic row. Running both
                            // statements in one transaction means they apply together; an
                            // exception before Commit disposes the transaction and rolls both
                            // back.
                            cmd.CommandText = "DELETE FROM DocumentBuyer WHERE HistoricId = @historicId;" +
                                    "DELETE FROM Historic WHERE HistoricId = @historicId;";
                            
                            cmd.Parameters.AddWithValue("@historicId", historicId);
                            cmd.ExecuteNonQuery();
                        }
                        transaction.Commit();
                    }
                    myConnection.Close();
                    LogManager.Info($"Successfully deleted historic item with Id = {historicId} to be resend to capture.", typeof(DbAccess));
                }
            }
            catch (Exception ex)
            {
                LogManager.Error($"Error when deleting historic item with Id = {historicId}: {ex.Message}", typeof(DbAccess), ex);
            }
        }
    }
}
