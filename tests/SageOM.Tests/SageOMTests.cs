/*
 * Runs imports and exports through SageOM, then reads the company file back to check what was
 * written. Request bodies are built as lenient JSON strings by Config, Info, Entry and Line and
 * then deserialized into the request types. Import and Export wrap the two entry points, each with
 * a blank GatewayDetails. Company and Piece reread the updated file so assertions can pick written
 * lines by piece number. The constructor and Dispose give every test a fresh folder, because xUnit
 * builds a new instance for each test.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using GatewayCommon.Details;
using GatewayCommon.Models;
using GatewayCommon.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using static GatewayCommon.Utility.GatewayEnum.ImportType;

// Each test works on its own copy of the sample company (stubs/Objets100c/DEMO.json), opened by
// SageOM through the host it creates.
public class SageOMTests : IDisposable
{
    /// <summary>
    /// The GUID suffix keeps repeated runs from sharing a folder. Config passes this folder as
    /// serverName, and Company reads the written result back from it.
    /// </summary>
    private readonly string dir = Path.Combine(Path.GetTempPath(), "sageom-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Invoice and due dates in the key|value form Info expects, for entries whose dates the test
    /// does not check.
    /// </summary>
    private const string Dates = "OMFIELD_INVOICEDATE|15/03/2024|OMFIELD_DUEDATE|15/04/2024";

    public SageOMTests()
    {
        Directory.CreateDirectory(dir);
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DEMO.json"), Path.Combine(dir, "DEMO.json"));
    }

    public void Dispose() => Directory.Delete(dir, true);

    /// <summary>
    /// JsonConvert.ToString quotes the folder path and escapes its backslashes, while db and pwd go
    /// inside single quotes unescaped. The doubled braces are literal braces in the interpolated
    /// string.
    /// </summary>
    private string Config(string db, string pwd) => $"sageConfiguration:{{serverName:{JsonConvert.ToString(dir)},databaseName:'{db}',login:'Admin',password:'{pwd}'}}";

    /// <summary>
    /// The import type is written as its enum name, and db lets a test aim at a company name that
    /// is not in the folder.
    /// </summary>
    private SageImportResponseBody Import(GatewayEnum.ImportType type, string db = "DEMO") =>
        SageOM.SageOM.ProcessingSageImport(JsonConvert.DeserializeObject<SageImportBody>($"{{{Config(db, "demo")},importType:'{type}'}}"), "r1", "", new GatewayDetails());

    private SageExportResponseBody Export(string pwd, params string[] entries) =>
        SageOM.SageOM.ProcessingSageExport(JsonConvert.DeserializeObject<SageExportBody>($"{{{Config("DEMO", pwd)},accountEntries:[{string.Join(",", entries)}]}}"), "r2", "", new GatewayDetails());

    /// <summary>
    /// Turns alternating keys and values into an information array, so "A|1|B|2" gives
    /// [{key:'A',value:'1'},{key:'B',value:'2'}]. A trailing key with no value is dropped by the
    /// integer halving of kv.Length.
    /// </summary>
    private static string Info(string pairs)
    {
        var kv = pairs.Split('|');
        return "information:[" + string.Join(",", Enumerable.Range(0, kv.Length / 2).Select(i => $"{{key:'{kv[2 * i]}',value:'{kv[2 * i + 1]}'}}")) + "]";
    }

    private static string Entry(string id, string ledger, string info, params string[] lines) =>
        $"{{id:'{id}',creationDate:1710000000000,ledgerCode:'{ledger}',{Info(info)},lineAccountEntries:[{string.Join(",", lines)}]}}";

    /// <summary>
    /// Amounts use the invariant culture, so 150.50 is written 150.5 whatever the machine's locale.
    /// The more text is appended after information and must begin with a comma. An empty info gives
    /// an empty information array.
    /// </summary>
    private static string Line(string account, double amount, string meaning, string more = "", string info = "") =>
        $"{{accountNumber:'{account}',labelLine:'L {account}',amount:{amount.ToString(CultureInfo.InvariantCulture)},meaning:'{meaning}',{(info == "" ? "information:[]" : Info(info))}{more}}}";

    private const string Supplier = ",genericAccountNumber:'401000',accountType:'SupplierAccount'";

    private JObject Company() => JObject.Parse(File.ReadAllText(Path.Combine(dir, "DEMO.json")));

    /// <summary>
    /// Keeps the file's order, so the indexes in the assertions follow the lines in the order each
    /// entry listed them.
    /// </summary>
    private static List<JToken> Piece(JObject company, string piece) => company["Entries"].Where(e => (string)e["EC_Piece"] == piece).ToList();

    /// <summary>
    /// Each row gives an import type, the number of items expected back, one text that must appear
    /// in the serialized result and one that must stay out of it.
    /// </summary>
    [Theory]
    [InlineData(ClientAccount, 1, "CLI001", "CLI002")]
    [InlineData(ChargeAccount, 6, "607000", "606100")]
    [InlineData(SupplierAccount, 2, "FOU002", "FOU003")]
    [InlineData(VATAccount, 2, "445660", "445669")]
    [InlineData(Journal, 3, "ACHM", "ACH2")]
    [InlineData(AnalyticalPlan, 4, "PROD", "OLD")]
    [InlineData(AnalyticVentilateGrid, 4, "Repartition region", "Grille generale")]
    [InlineData(FinancialPeriod, 2, "StartDate", "\"EndDate\":0")]
    [InlineData(FreeInformation, 1, "Projet", "Quantite")]
    public void ImportReturnsTheCompanyItemsLeavingSleepingOnesOut(GatewayEnum.ImportType type, int count, string present, string absent)
    {
        var body = Import(type);

        Assert.Null(body.Error);
        Assert.Equal(count, body.Result.Count);
        var json = JsonConvert.SerializeObject(body.Result);
        Assert.Contains(present, json);
        Assert.DoesNotContain(absent, json);
    }

    [Fact]
    public void ExportWritesPurchaseForeignSaleAndNewAccounts()
    {
        var purchase = Entry("P1", "ACH", "OMFIELD_INVOICEDATE|15/03/2024|OMFIELD_INVOICENUMBER|F-2024-001|OMFIELD_MEDIA|scan.pdf",
            Line("FOU001", 1200, "CREDIT", Supplier),
            Line("607000", 1000, "DEBIT", ",analyticalBreakdown:{type:'VentilatedByPlan',ventilatedPlanList:[{plan:{name:'Activite'},lines:[{section:{code:'COM'},allocatedAmount:600},{section:{code:'PROD'},allocatedAmount:400}]}]}", "Projet|P42"),
            Line("445660", 200, "DEBIT", "", "OMFIELD_TAXE|DIRECT_LINK_ACCOUNT_TAXE"));
        var sale = Entry("S1", "VTE", "OMFIELD_INVOICEDATE|20/03/2024|OMFIELD_DUEDATE|20/04/2024|OMFIELD_CURRENCY|USD",
            Line("CLI001", 150.50, "DEBIT", ",genericAccountNumber:'411000',accountType:'ClientAccount'", "OMFIELD_PAYMODE|cheque"),
            Line("706000", 125.42, "CREDIT"),
            Line("445710", 25.08, "CREDIT", "", "OMFIELD_TAXE|45710"));
        var newAccounts = Entry("N1", "ACH", Dates,
            Line("FOU099", 120, "CREDIT", Supplier),
            Line("607000", 100, "DEBIT"),
            Line("445670", 20, "DEBIT", ",accountType:'VATAccount',accountVATRate:20", "OMFIELD_TAXE|DIRECT_LINK_ACCOUNT_TAXE"));

        // Entries are written in this order, so the two ACH entries take ACH00042 and ACH00043 and
        // the VTE sale takes piece 1.
        var body = Export("demo", purchase, sale, newAccounts);

        Assert.Null(body.Error);
        Assert.Equal(new[] { "Exported", "Exported", "Exported" }, body.Result.Select(r => r.ExportStatus));
        var company = Company();
        // The supplier's terms split its line: 30% by transfer now, the rest by cheque 30 days later.
        var p = Piece(company, "ACH00042");
        // Splitting 1200 as 30% and 70% gives 360 and 840. The second part falls due 30 days after
        // 15 March, which is 14 April.
        Assert.Equal(new[] { 360.0, 840, 1000, 200 }, p.Select(e => (double)e["EC_Montant"]));
        Assert.Equal(new[] { "VIR", "CHQ" }, p.Take(2).Select(e => (string)e["R_Code"]));
        Assert.Equal(new DateTime(2024, 4, 14), (DateTime)p[1]["EC_Echeance"]);
        Assert.Equal(new[] { "COM 600", "PROD 400" }, p[2]["Analytiques"].Select(a => a["CA_Num"] + " " + a["EA_Montant"]));
        Assert.Equal("P42", (string)p[2]["InfoLibre"]["Projet"]);
        // The 445660 line carries DIRECT_LINK_ACCOUNT_TAXE and gets its tax through the account,
        // here code 45660. The sale's 445710 line names code 45710 directly.
        Assert.Equal("45660", (string)p[3]["TA_Code"]);
        // The general lines after the supplier's line take it as their counterpart.
        Assert.All(p.Skip(2), e => Assert.Equal("FOU001 401000", e["CT_NumCont"] + " " + e["CG_NumCont"]));
        Assert.All(p, e => Assert.Equal("scan.pdf", (string)e["Medias"][0]["ME_Fichier"]));
        // Converted to euros, the last line takes what balances the piece (22.92 on its own).
        var s = Piece(company, "1");
        // 137.51 minus 114.60 leaves 22.91 for the tax line, one cent under its own conversion.
        // EC_Devise keeps the amounts as they were sent.
        Assert.Equal(new[] { 137.51, 114.60, 22.91 }, s.Select(e => (double)e["EC_Montant"]));
        Assert.Equal(new[] { 150.50, 125.42, 25.08 }, s.Select(e => (double)e["EC_Devise"]));
        Assert.Equal("CHQ", (string)s[0]["R_Code"]);
        // The third entry's supplier comes with its generic account and its VAT account with a
        // rate. Both are expected afterwards among Suppliers and Taxes, and the new tax is the one
        // that entry's own line then uses.
        Assert.Contains(company["Suppliers"], t => (string)t["CT_Num"] == "FOU099" && (string)t["CompteG"] == "401000");
        Assert.Contains(company["Taxes"], t => (string)t["TA_Code"] == "45670" && (string)t["Compte"] == "445670" && (double)t["TA_Taux"] == 20);
        Assert.Equal("45670", (string)Piece(company, "ACH00043")[2]["TA_Code"]);
    }

    [Fact]
    public void ExportFailsUnbalancedEntryAndUnknownJournalWritesTheOthers()
    {
        var body = Export("demo",
            Entry("U1", "ACH", Dates, Line("FOU002", 100, "CREDIT", Supplier), Line("607000", 90, "DEBIT")),
            Entry("J1", "XXX", Dates, Line("607000", 10, "DEBIT"), Line("706000", 10, "CREDIT")),
            Entry("OK", "ACH", Dates, Line("FOU002", 100, "CREDIT", Supplier), Line("607000", 100, "DEBIT")));

        // Failures are reported per entry, in request order, while the remaining entries still go
        // through. U1 has 100 credit against 90 debit, and J1 names journal XXX.
        Assert.Equal(new[] { "ExportFailed", "ExportFailed", "Exported" }, body.Result.Select(r => r.ExportStatus));
        Assert.Contains("not balanced", body.Result[0].ErrorMessage);
        Assert.Contains("XXX", body.Result[1].ErrorMessage);
        // Only OK's two lines carry ACH00042, so neither failed entry wrote lines under that
        // number.
        Assert.Equal(2, Piece(Company(), "ACH00042").Count);
    }

    [Fact]
    public void WrongDatabaseOrPasswordAnswersTheReason()
    {
        // Both failures come back in the body's Error rather than as per-entry results.
        Assert.Contains("'NODB' not found", Import(Journal, "NODB").Error);
        Assert.Contains("Wrong user name or password", Export("bad", Entry("E", "ACH", Dates)).Error);
    }

    [Fact]
    public void PieceNumberFromTheDocumentOrNoneForAManualJournal()
    {
        Export("demo",
            Entry("G", "ACH", Dates + "|OMFIELD_PIECENUMBER|F123", Line("FOU002", 10, "CREDIT", Supplier), Line("607000", 10, "DEBIT")),
            Entry("M", "ACHM", Dates, Line("FOU002", 10, "CREDIT", Supplier), Line("607000", 10, "DEBIT")));

        var company = Company();
        Assert.Equal(2, Piece(company, "F123").Count);
        // An OMFIELD_PIECENUMBER value becomes the piece number in place of the journal's counter.
        // Both lines of the ACHM entry are written with no EC_Piece at all.
        Assert.Equal(2, company["Entries"].Count(e => (string)e["Journal"] == "ACHM" && e["EC_Piece"] == null));
    }

    [Fact]
    public void NewVatAccountTakesASuffixedCodeWhenItsCodeIsUsed()
    {
        Export("demo", Entry("V", "ACH", Dates, Line("FOU002", 12, "CREDIT", Supplier),
            Line("4445660", 12, "DEBIT", ",accountType:'VATAccount',accountVATRate:20")));

        // The tax created for the new VAT account 4445660 is expected under the suffixed code
        // 660_1, still bound to that account.
        Assert.Contains(Company()["Taxes"], t => (string)t["TA_Code"] == "660_1" && (string)t["Compte"] == "4445660");
    }
}
