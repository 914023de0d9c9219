/*
 * Checks the history rows kept by DbAccess: inserting, paging, filtering, lookup by checksum,
 * update and delete, and that the database survives being created a second time. Each test starts
 * from an empty database file built by NewDatabase and reads rows back through the same DbAccess
 * calls the gateway uses. Rows are compared as flattened "path:buyers" strings, so one assertion
 * checks both the order of rows and their buyer column.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GatewayCommon.Data;
using GatewayCommon.Models.Gateway;
using GatewayCommon.Resources;
using Xunit;

namespace GatewayCommon.Tests
{
    public class HistoryTests
    {
        /// <summary>
        /// The directory is created before the delete because File.Delete throws when the directory
        /// is missing but does nothing when only the file is missing. Deleting the file first means
        /// CreateDataBase starts empty and the test sees only its own rows.
        /// </summary>
        private static DbAccess NewDatabase()
        {
            Directory.CreateDirectory(GatewayConst.DatabaseFolder);
            File.Delete(Path.Combine(GatewayConst.DatabaseFolder, "GatewayDb.db"));
            var db = new DbAccess();
            db.CreateDataBase();
            return db;
        }

        /// <summary>
        /// For example, two rows give "/in/b.pdf:Bob, Carol|/in/a.pdf:Alice": the order of the rows
        /// is part of the string.
        /// </summary>
        private static string Names(IEnumerable<Historic> items) => string.Join("|", items.Select(h => h.DocumentPath + ":" + h.CaptureBuyers));

        [Fact]
        public void HistoryRowsArePagedFilteredUpdatedAndDeleted()
        {
            DbAccess db = NewDatabase();
            // The arguments are configuration id, status (1 for sent, 0 for error in these tests),
            // path, buyers, date, error text and checksum.
            db.HistoricItemInsertion("c1", 1, "/in/a.pdf", new List<string> { "Alice" }, "2024-01-02 10:00:00", null, "sum-a");
            db.HistoricItemInsertion("c1", 0, "/in/b.pdf", new List<string> { "Bob", "Carol" }, "2024-01-03 10:00:00", Resource.HistoricUI_ReadOnlyError, "sum-b");
            // This row has no buyer list and no error, yet it reads back with "Error" in
            // CaptureBuyers, as the second page shows.
            db.HistoricItemInsertion("c2", 1, "/other/c.pdf", null, "2024-01-01 10:00:00", null, "sum-c");

            // The rows come back newest date first, so with two rows per page, b and a fill page 1
            // and c is alone on page 2. Three rows at page size 2 give 2 pages.
            Assert.Equal("/in/b.pdf:Bob, Carol|/in/a.pdf:Alice", Names(db.GetHistoryItems(2, 1, null)));
            Assert.Equal("/other/c.pdf:Error", Names(db.GetHistoryItems(2, 2, null)));
            Assert.Equal(2, db.GetNumberOfPages(2, null));

            // Status 2 matches rows of either status, and the buyer filter matches part of a name:
            // "Car" finds the "Bob, Carol" row. The page count follows the same filter.
            Assert.Equal("/in/b.pdf:Bob, Carol", Names(db.GetHistoryItems(10, 1, new FilterObject { Status = 2, CaptureBuyerName = "Car" })));
            Assert.Equal(1, db.GetNumberOfPages(10, new FilterObject { Status = 2, CaptureBuyerName = "Car" }));
            Assert.Equal("/in/a.pdf:Alice", Names(db.GetHistoryItems(10, 1, new FilterObject { Status = 1, ConfigurationIds = new List<string> { "c1" } })));
            Assert.Equal("/other/c.pdf:Error", Names(db.GetHistoryItems(10, 1, new FilterObject { Status = 2, DocumentPath = "other" })));
            // A day given without a time matches a row whose timestamp falls on that day.
            Assert.Equal("/in/b.pdf:Bob, Carol", Names(db.GetHistoryItems(10, 1, new FilterObject { Status = 2, AbsorptiontDate = "2024-01-03" })));

            // The row is kept so that its id can still be deleted after the update below has
            // changed the row.
            Historic readOnly = db.GetHistoricItemsWithErrorAndChecksum("sum-b").Single();
            // Clearing the error and setting status 1 takes the row out of the error-and-checksum
            // lookup and shows it under the new path.
            db.UpdateHistoricItem("sum-b", null, 1, "/in/Success/b.pdf");
            Assert.Empty(db.GetHistoricItemsWithErrorAndChecksum("sum-b"));
            Assert.Contains("/in/Success/b.pdf", db.GetHistoryItems(10, 1, new FilterObject { Status = 1 }).Select(h => h.DocumentPath));

            db.DeleteHistoricItem(readOnly.HistoricId);
            // Two rows remain, so a page size of 1 gives 2 pages.
            Assert.Equal(2, db.GetNumberOfPages(1, null));

            db.HistoricItemInsertion("c1", 0, "/in/d.pdf", new List<string> { "Dan" }, "2024-01-04 10:00:00", Resource.HistoricUI_ReadOnlyError, "sum-d");
            db.HistoricItemInsertion("c2", 0, "/other/d.pdf", new List<string> { "Eve" }, "2024-01-04 11:00:00", Resource.HistoricUI_ReadOnlyError, "sum-d");
            // The checksum lookup is not limited to one configuration: both error rows sharing the
            // checksum come back.
            Assert.Equal("/in/d.pdf:Dan|/other/d.pdf:Eve", Names(db.GetHistoricItemsWithErrorAndChecksum("sum-d")));
        }

        [Fact]
        public void CreatingTheDatabaseAgainKeepsItsRows()
        {
            DbAccess db = NewDatabase();
            db.HistoricItemInsertion("c1", 1, "/in/a.pdf", null, "2024-01-02 10:00:00", null, "sum-a");

            // A second CreateDataBase on an existing file must keep the inserted row: one row at
            // page size 10 still gives 1 page.
            db.CreateDataBase();

            Assert.Equal(1, db.GetNumberOfPages(10, null));
            Assert.True(File.Exists(Path.Combine(GatewayConst.DatabaseFolder, "GatewayDb.db")));
        }
    }
}
