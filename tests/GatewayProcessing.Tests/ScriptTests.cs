/*
 * Runs scripts through OBJSEngine and checks what comes back: ExecuteScript returns a body with an
 * Error text and a Result carrying the last expression's value, the exception and the log lines,
 * and ExecuteScriptV2 turns the returned object into the class named by Type. Scripts reach files,
 * ODBC databases and HTTP through the JSE_File, JSE_Database and JSE_WebService objects, and their
 * log lines are kept with their own run even when two scripts run at once. Each test gets its own
 * temporary folder, removed in Dispose.
 */
using GatewayCommon.Models;
using GatewayCommon.Models.Jscript;
using GatewayProcessing.JSEngine;
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

public class ScriptTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own GUID-named folder.
    /// </summary>
    private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

    /// <summary>
    /// The recursive delete also removes what the scripts wrote into sub folders.
    /// </summary>
    public void Dispose() => Directory.Delete(dir, true);

    private static JscriptResponseBody Run(string script, long timeOut = 0) =>
        OBJSEngine.ExecuteScript(new JscriptBody { Script = script, TimeOut = timeOut }, "r1", "[test] ");

    /// <summary>
    /// Asserting on Error here makes a failed conversion show its error text instead of a null
    /// result later.
    /// </summary>
    private static AJSE_Result RunV2(string type, string script)
    {
        var body = OBJSEngine.ExecuteScriptV2(new JScriptV2Body { Script = script, Type = type }, "r2", "[test] ");
        Assert.Null(body.Error);
        return body.Result;
    }

    [Fact]
    public void ScriptUsesFilesLogsAndOdbcAndReturnsTable()
    {
        // The SQLite file is created and filled through ODBC before the script opens its own
        // connection to it by the same connection string.
        var db = Path.Combine(dir, "x.db");
        using (var connection = new OdbcConnection("Driver=SQLite3;Database=" + db))
        {
            connection.Open();
            new OdbcCommand("CREATE TABLE t(ID INTEGER, NAME TEXT)", connection).ExecuteNonQuery();
            new OdbcCommand("INSERT INTO t VALUES(1,'a'),(2,'b')", connection).ExecuteNonQuery();
        }
        // The folder and database paths are pasted into the script as string literals; the
        // script's last expression, t, becomes the result. The log line reads back "hello", then 1
        // file in sub and 1 directory in the folder, since getDirectories leaves out the x.db
        // file.
        var body = Run($@"var d = '{dir}';
            JSE_File.createDirectory(d + '/sub');
            JSE_File.writeFile(d + '/sub/a.txt', 'hello');
            JSE_File.addLogMessage(JSE_File.readFile(d + '/sub/a.txt') + ' ' + JSE_File.getFiles(d + '/sub').length + ' ' + JSE_File.getDirectories(d).length);
            var h = new JSE_DatatableHeader(); h.id = 'NAME'; h.title = 'Name';
            var t = new JSE_Datatable(); t.headers = [h];
            t.values = new JSE_Database('Driver=SQLite3;Database={db}').executeRequest('SELECT ID, NAME FROM t ORDER BY ID');
            t");
        Assert.Null(body.Error);
        var table = Assert.IsType<JSE_Datatable>(body.Result);
        Assert.Equal("Name", ((JSE_DatatableHeader)table.Headers.GetValue(0)).Title);
        // Query rows come back as dictionaries keyed by column name; row 1 is the ID 2 row because
        // of the ORDER BY.
        Assert.Equal("b", ((Dictionary<string, object>)table.Values.GetValue(1))["NAME"]);
        Assert.Equal(new[] { "hello 1 1" }, table.logs);
    }

    [Fact]
    public void V2ReadsTheReturnedObjectIntoBodyType()
    {
        // The object literal is wrapped in parentheses so it is read as an expression rather than
        // as a block.
        var bar = Assert.IsType<JSEP_WidgetBarChart>(RunV2("JSEP_WidgetBarChart", "({names: ['a', 'b'], values: [1, 2.5]})"));
        Assert.Equal(new[] { "a", "b" }, bar.Names);
        // Nested arrays map to Values[row][column], so [1][1] is "d".
        var table = Assert.IsType<JSEP_WidgetTable>(RunV2("JSEP_WidgetTable", "({values: [['a', 'b'], ['c', 'd']]})"));
        Assert.Equal("d", table.Values[1][1]);
        // Log lines written before the object is returned are copied into the typed result's logs.
        var check = Assert.IsType<JSE_Consistency_Result>(RunV2("JSE_Consistency_Result", "JSE_File.addLogMessage('checked'); ({message: 'ok', state: 'OK', success: true})"));
        Assert.True(check.Success);
        Assert.Equal(new[] { "checked" }, check.logs);
        // An unknown type name is answered with an Error in the body rather than an exception out
        // of ExecuteScriptV2.
        Assert.NotNull(OBJSEngine.ExecuteScriptV2(new JScriptV2Body { Script = "({})", Type = "NoSuchResult" }, "r3", "").Error);
    }

    [Fact]
    public void ErrorsAndTimeoutAreAnsweredAndConcurrentScriptsKeepTheirLogs()
    {
        // The thrown message appears in both the body's Error and the result's exception, and the
        // log line written before the throw is kept.
        var thrown = Run("JSE_File.addLogMessage('before'); throw new Error('boom')");
        Assert.Contains("boom", thrown.Error);
        Assert.Contains("boom", thrown.Result.exception);
        Assert.Equal(new[] { "before" }, thrown.Result.logs);
        // With a TimeOut set, the endless loop is stopped and the result's exception names
        // TimeoutException.
        var looped = Run("while (true) {}", 300);
        Assert.Contains("TimeoutException", looped.Result.exception);
        Assert.NotNull(looped.Error);
        // Unbounded recursion ends as an error in the body instead of taking down the test
        // process.
        Assert.NotNull(Run("function f() { return f() + 1; } f()").Error);

        // Two scripts run at the same time on pool threads, each logging its own name 500 times.
        // Each result must hold only its own 500 lines, and the engine's shared log list must be
        // empty afterwards.
        var both = Task.WhenAll(new[] { "a", "b" }.Select(name =>
            Task.Run(() => Run($"for (var i = 0; i < 500; i++) JSE_File.addLogMessage('{name}'); 0")))).Result;
        Assert.Equal(Enumerable.Repeat("a", 500), both[0].Result.logs);
        Assert.Equal(Enumerable.Repeat("b", 500), both[1].Result.logs);
        Assert.Empty(OBJSEngine.logs);
    }

    [Fact]
    public void ScriptFetchesUrlAndSavesIt()
    {
        // Port 0 lets the system pick a free port; it is read and released so HttpListener can
        // take it. The prefix ends with "/", as HttpListener requires.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        var listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        // Serves one request only: three bytes, including 250 to show bytes above 127 are written
        // unchanged.
        Task.Run(() =>
        {
            var context = listener.GetContext();
            context.Response.OutputStream.Write(new byte[] { 1, 2, 250 }, 0, 3);
            context.Response.Close();
        });
        var file = Path.Combine(dir, "doc.bin");
        // The requested ".../doc" address falls under the listener's prefix; statusCode is the
        // last expression, so it is returned as the text "200".
        var body = Run($"var resp = JSE_WebService.get('{url}doc'); JSE_File.downloadFile(resp, '{file}'); resp.statusCode");
        listener.Stop();
        Assert.Equal("200", Assert.IsType<JSE_Result>(body.Result).CalculatedValue);
        Assert.Equal(new byte[] { 1, 2, 250 }, File.ReadAllBytes(file));
    }

    [Fact]
    public void UnknownEncodingFallsBackToDefault()
    {
        var file = Path.Combine(dir, "e.txt");
        // Both calls use the same unknown name, so both fall back to the same default and the
        // accented text reads back as written.
        var body = Run($"JSE_File.writeFile('{file}', 'été', 'no-such-encoding'); JSE_File.readFile('{file}', 'no-such-encoding')");
        Assert.Null(body.Error);
        Assert.Equal("été", ((JSE_Result)body.Result).CalculatedValue);
    }
}
