// Stands in for the accounting host: the application object BSCPTAApplication100c and the business
// objects it hands out, over a JSON company file <CompanyServer>/<CompanyDatabaseName>.json
// (users, company currency and fiscal years, accounts, third parties, taxes, journals, analytic
// plans, grid models, currencies, payment modes, free fields and written entries).
// Open reads the file, Write/WriteDefault/Remove change the company in memory, Close saves it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Objets100cLib
{
    public class BSCPTAApplication100c : IBSCPTAApplication3, IBILoggable
    {
        private Company co;
        private string path;

        public string CompanyServer { get; set; }
        public string CompanyDatabaseName { get; set; }
        public string CompanyName { get; set; }
        public string UserName { get; set; }
        public string UserPwd { get; set; }
        public IBILoggable Loggable => this;
        public bool IsOpen => co != null;

        private static JsonSerializerSettings Settings(Company c) => new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Ignore,
            Converters = { new StringEnumConverter() },
            Context = new StreamingContext(StreamingContextStates.All, c)
        };

        public void Open()
        {
            // The company is read from a JSON file named after the database under the server path,
            // while the library opens the company database on that SQL server.
            path = Path.Combine(CompanyServer ?? "", CompanyDatabaseName + ".json");
            if (!File.Exists(path))
                throw new FileNotFoundException($"Database '{CompanyDatabaseName}' not found on server '{CompanyServer}'");
            var c = new Company();
            JsonConvert.PopulateObject(File.ReadAllText(path), c, Settings(c));
            if (!c.Users.Any(u => u.Name == UserName && (u.Password ?? "") == (UserPwd ?? "")))
                throw new UnauthorizedAccessException($"Wrong user name or password for database '{CompanyDatabaseName}'");
            co = c;
        }

        public void Close()
        {
            // All changes made by Write, WriteDefault and Remove reach the file only here. The
            // library stores each Write in the database at once, so its changes do not wait for
            // Close.
            File.WriteAllText(path, JsonConvert.SerializeObject(co, Settings(co)));
            co = null;
        }

        private Factory F(IEnumerable list, Func<IBIPersistObject> create = null) => new Factory(co, list, create);
        public IBOCompteGFactory3 FactoryCompteG => F(co.Accounts, () => new Account { Co = co });
        /// <summary>
        /// FactoryCompteA and FactoryTiers wrap no list in this stub, so reading their List throws
        /// when the snapshot is built. The library's factories list the analytic accounts and the
        /// third parties.
        /// </summary>
        public IBOCompteAFactory3 FactoryCompteA => F(null);
        public IBOTiersFactory3 FactoryTiers => F(null);
        public IBOClientFactory3 FactoryClient => F(co.Clients, () => new ThirdParty { Co = co, Owner = co.Clients });
        public IBOFournisseurFactory3 FactoryFournisseur => F(co.Suppliers, () => new ThirdParty { Co = co, Owner = co.Suppliers });
        public IBOTaxeFactory3 FactoryTaxe => F(co.Taxes, () => new Tax { Co = co });
        public IBOJournalFactory3 FactoryJournal => F(co.Journals);
        public IBOModeleGrilleFactory FactoryModeleGrille => F(co.Grids);
        public IBOEcritureFactory3 FactoryEcriture => F(co.Entries);
        public IBPAnalytiqueFactory3 FactoryAnalytique => F(co.Plans);
        public IBPDeviseFactory2 FactoryDevise => F(co.Currencies);
        public IBPDossierFactory2 FactoryDossier => F(new[] { co.Dossier });
        public IBPReglementFactory3 FactoryReglement => F(co.PayModes);
        public IPMEncoder CreateProcess_Encoder() => new Encoder(co);
    }

    internal class Company
    {
        public List<User> Users { get; } = new List<User>();
        public CompanyFile Dossier { get; set; }
        public List<Account> Accounts { get; } = new List<Account>();
        public List<ThirdParty> Clients { get; } = new List<ThirdParty>();
        public List<ThirdParty> Suppliers { get; } = new List<ThirdParty>();
        public List<Tax> Taxes { get; } = new List<Tax>();
        public List<Ledger> Journals { get; } = new List<Ledger>();
        public List<AnalyticPlan> Plans { get; } = new List<AnalyticPlan>();
        public List<Grid> Grids { get; } = new List<Grid>();
        public List<Currency> Currencies { get; } = new List<Currency>();
        public List<PayMode> PayModes { get; } = new List<PayMode>();
        public List<Field> FreeFields { get; } = new List<Field>();
        public List<Entry> Entries { get; } = new List<Entry>();

        internal Account Account(string num) => Accounts.Find(a => a.CG_Num == num);
        internal ThirdParty ThirdParty(string num) => Clients.Concat(Suppliers).FirstOrDefault(t => t.CT_Num == num);
        internal Section Section(string plan, string num) => Plans.Find(p => p.A_Intitule == plan)?.Sections.Find(s => s.CA_Num == num);
        internal void Add<T>(List<T> list, T item) { if (!list.Contains(item)) list.Add(item); }
    }

    internal class User
    {
        public string Name { get; set; }
        public string Password { get; set; }
    }

    /// <summary>
    /// Business objects are their own object id, and know the company they belong to.
    /// </summary>
    internal abstract class Obj : IBIPersistObject, IBIObjectID
    {
        internal Company Co;
        [JsonIgnore] public IBIObjectID OID => this;
        [OnDeserialized] private void Bind(StreamingContext c) => Co = (Company)c.Context;
    }

    /// <summary>
    /// Snapshot of a list, indexed from 1 like the host's collections.
    /// </summary>
    internal class Coll : IBICollection, IBIFields, IFailInfoCol
    {
        private readonly List<object> items;
        public Coll(IEnumerable items) { this.items = items.Cast<object>().ToList(); }
        public IBIPersistObject this[int lIndex] => (IBIPersistObject)items[lIndex - 1];
        public int Count => items.Count;
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    internal class Factory : IBOCompteGFactory3, IBOCompteAFactory3, IBOTiersFactory3, IBOClientFactory3, IBOFournisseurFactory3, IBOTaxeFactory3,
        IBOJournalFactory3, IBOModeleGrilleFactory, IBOModeleGrilleLigneFactory, IBOEcritureFactory3, IBOEcritureAFactory2, IBPAnalytiqueFactory3,
        IBPDeviseFactory2, IBPDossierFactory2, IBPReglementFactory3
    {
        private readonly Company co;
        private readonly IEnumerable list;
        private readonly Func<IBIPersistObject> create;
        public Factory(Company co, IEnumerable list, Func<IBIPersistObject> create) { this.co = co; this.list = list; this.create = create; }

        public IBICollection List => new Coll(list);
        public IBIPersistObject Create() => create();
        public IBIFields InfoLibreFields => new Coll(co.FreeFields);
        public bool ExistCode(string sNum) => co.Taxes.Any(t => t.TA_Code == sNum);
        bool IBOCompteGFactory3.ExistNumero(string sNum) => co.Account(sNum) != null;
        IBOCompteG3 IBOCompteGFactory3.ReadNumero(string sNum) => Found(co.Account(sNum), "Account", sNum);
        bool IBOTiersFactory3.ExistNumero(string sNum) => co.ThirdParty(sNum) != null;
        IBOTiers3 IBOTiersFactory3.ReadNumero(string sNum) => Found(co.ThirdParty(sNum), "Third party", sNum);
        public IBOJournal3 ReadNumero(string sNum) => Found(co.Journals.Find(j => j.JO_Num == sNum), "Journal", sNum);
        public IBPAnalytique3 ReadIntitule(string sIntitule) => Found(co.Plans.Find(p => p.A_Intitule == sIntitule), "Analytic plan", sIntitule);
        public IBOCompteA3 ReadNumero(IBPAnalytique3 pAnalytique, string sNum) => Found(co.Section(pAnalytique.A_Intitule, sNum), "Analytic section", sNum);
        public IBICollection QueryPlanA(IBPAnalytique3 pAnalytique) => new Coll(((AnalyticPlan)pAnalytique).Sections);
        private static T Found<T>(T o, string what, string key) where T : class => o ?? throw new KeyNotFoundException($"{what} '{key}' not found");
    }

    internal class Account : Obj, IBOCompteG3
    {
        public string CG_Num { get; set; }
        public string CG_Intitule { get; set; }
        public CompteGType CG_Type { get; set; }
        public bool CG_Analytique { get; set; }
        public bool CG_Tiers { get; set; }
        public bool CG_Sommeil { get; set; }
        public void Write() => Co.Add(Co.Accounts, this);
    }

    internal class ThirdParty : Obj, IBOClient3, IBOFournisseur3
    {
        internal List<ThirdParty> Owner;
        public string CT_Num { get; set; }
        public string CT_Intitule { get; set; }
        public string CompteG { get; set; }
        public bool CT_Sommeil { get; set; }
        public double TauxEscompte { get; set; }
        public List<Term> Reglements { get; } = new List<Term>();
        [JsonIgnore] public IBOCompteG3 CompteGPrinc { get => Co.Account(CompteG); set => CompteG = value?.CG_Num; }
        [JsonIgnore] public IBITypeObjectFactory FactoryTiersReglement => new Factory(Co, Reglements, null);
        /// <summary>
        /// SetDefault does nothing in this stub, while the library fills the object's unset fields
        /// with defaults taken from its linked records.
        /// </summary>
        public void SetDefault() { }
        public void WriteDefault() => Co.Add(Owner, this);
    }

    /// <summary>
    /// One payment term of a third party: its due date is Jours days after the given date.
    /// </summary>
    internal class Term : Obj, IBOTiersReglement3
    {
        public string Mode { get; set; }
        public ReglementRepartitionType TRepart { get; set; }
        public double VRepart { get; set; }
        public int Jours { get; set; }
        [JsonIgnore] public IBPReglement3 Reglement { get => Co.PayModes.Find(r => r.R_Code == Mode); set => Mode = value?.R_Code; }
        public DateTime Echeance(DateTime dDate) => dDate.AddDays(Jours);
    }

    internal class Tax : Obj, IBOTaxe3
    {
        public string TA_Code { get; set; }
        public string TA_Intitule { get; set; }
        public double TA_Taux { get; set; }
        public string Compte { get; set; }
        [JsonIgnore] public IBOCompteG3 CompteG { get => Co.Account(Compte); set => Compte = value?.CG_Num; }
        public void Write() => Co.Add(Co.Taxes, this);
    }

    internal class Ledger : Obj, IBOJournal3
    {
        public string JO_Num { get; set; }
        public string JO_Intitule { get; set; }
        public JournalType JO_Type { get; set; }
        public JournalNumPieceType JO_NumPiece { get; set; }
        public bool JO_Sommeil { get; set; }

        /// <summary>
        /// The last piece number written in this journal, its trailing number plus one.
        /// </summary>
        public string this[DateTime DatePeriode]
        {
            get
            {
                // DatePeriode is ignored here: the number follows the last piece of the journal in
                // any period, while the library gives the journal's next number for that period.
                // For example, a last piece "FA0099" matches "0099", and 99 + 1 padded to 4 digits
                // gives "FA0100".
                var last = Co.Entries.LastOrDefault(e => e.Journal == JO_Num)?.EC_Piece ?? "0";
                var digits = Regex.Match(last, @"\d*$");
                return last.Substring(0, digits.Index) + (long.Parse("0" + digits.Value) + 1).ToString().PadLeft(digits.Length, '0');
            }
        }
    }

    internal class Grid : Obj, IBOModeleGrille
    {
        public string Intitule { get; set; }
        public ModeleGrilleType type { get; set; }
        public List<GridLine> Lignes { get; } = new List<GridLine>();
        [JsonIgnore] public IBOModeleGrilleLigneFactory FactoryModeleGrilleLigne => new Factory(Co, Lignes, null);
    }

    internal class GridLine : Obj, IBOModeleGrilleLigne
    {
        public string Plan { get; set; }
        public string Section { get; set; }
        public RepartitionType EG_TRepart { get; set; }
        public double EG_VRepart { get; set; }
        [JsonIgnore] public IBOCompteA3 CompteA { get => Co.Section(Plan, Section); set { Plan = value.Analytique.A_Intitule; Section = value.CA_Num; } }
    }

    internal class AnalyticPlan : Obj, IBPAnalytique3
    {
        public string A_Intitule { get; set; }
        public bool A_Obligatoire { get; set; }
        public List<Section> Sections { get; } = new List<Section>();
        [OnDeserialized] private void Own(StreamingContext c) => Sections.ForEach(s => s.Analytique = this);
    }

    internal class Section : Obj, IBOCompteA3
    {
        [JsonIgnore] public IBPAnalytique3 Analytique { get; set; }
        public string CA_Num { get; set; }
        public string CA_Intitule { get; set; }
        public CompteAType CA_Type { get; set; }
        public bool CA_Sommeil { get; set; }
    }

    /// <summary>
    /// Cours is the value of one unit in the company currency.
    /// </summary>
    internal class Currency : Obj, IBPDevise2
    {
        public string D_CodeISO { get; set; }
        public double Cours { get; set; } = 1;
        public double Convert(IBPDevise2 pDevise, double dVal) => Math.Round(dVal * ((Currency)pDevise).Cours / Cours, 2);
    }

    /// <summary>
    /// Exercices holds the fiscal years, each as [start, end]; D_DebutExo and D_FinExo count them from 1.
    /// </summary>
    internal class CompanyFile : Obj, IBPDossier2
    {
        public string Devise { get; set; }
        public List<DateTime[]> Exercices { get; } = new List<DateTime[]>();
        public DateTime this[short sElt] { get => sElt <= Exercices.Count ? Exercices[sElt - 1][0] : default(DateTime); set => Exercices[sElt - 1][0] = value; }
        public DateTime get_D_FinExo(short sElt) => sElt <= Exercices.Count ? Exercices[sElt - 1][1] : default(DateTime);
        public void set_D_FinExo(short sElt, DateTime pVal) => Exercices[sElt - 1][1] = pVal;
        [JsonIgnore] public IBPDevise2 DeviseCompte { get => Co.Currencies.Find(d => d.D_CodeISO == Devise); set => Devise = value?.D_CodeISO; }
    }

    internal class PayMode : Obj, IBPReglement3
    {
        public string R_Code { get; set; }
        public string R_Intitule { get; set; }
    }

    internal class Field : IBIField
    {
        public string Name { get; set; }
        public FieldType type { get; set; }
    }

    internal class Values : Dictionary<string, object>, IBIValues
    {
        public object this[object vIndex] { get => base[(string)vIndex]; set => base[(string)vIndex] = value; }
    }

    /// <summary>
    /// A line of an encoder until Process, then a written entry of the company.
    /// </summary>
    internal class Entry : Obj, IBOEcriture3, IRegistreRevision
    {
        internal Encoder Enc;
        public string Journal { get; set; }
        public string EC_Piece { get; set; }
        public DateTime EC_Date { get; set; }
        public string EC_RefPiece { get; set; }
        public string EC_Reference { get; set; }
        public string Devise { get; set; }
        public string CG_Num { get; set; }
        public string CT_Num { get; set; }
        public string CG_NumCont { get; set; }
        public string CT_NumCont { get; set; }
        public string R_Code { get; set; }
        public string TA_Code { get; set; }
        public DateTime DateSaisie { get; set; }
        public string EC_Intitule { get; set; }
        public DateTime EC_Echeance { get; set; }
        public EcritureSensType EC_Sens { get; set; }
        public double EC_Montant { get; set; }
        public double EC_Devise { get; set; }
        public DateTime DateDebut { get; set; }
        public DateTime DateFin { get; set; }
        public Values InfoLibre { get; } = new Values();
        public List<AnalyticLine> Analytiques { get; } = new List<AnalyticLine>();
        public List<Attachment> Medias { get; } = new List<Attachment>();
        IBIValues IBOEcriture3.InfoLibre => InfoLibre;
        [JsonIgnore] public IRegistreRevision RegistreRevision => this;
        [JsonIgnore] public IBOEcritureAFactory2 FactoryEcritureA => new Factory(Co, Analytiques, () => new AnalyticLine { Co = Co, Owner = this });
        [JsonIgnore] public IBITypeObjectFactory FactoryEcritureMedia => new Factory(Co, Medias, () => new Attachment { Co = Co, Owner = this });
        [JsonIgnore] public IBOCompteG3 CompteG { get => Co.Account(CG_Num); set => CG_Num = value?.CG_Num; }
        [JsonIgnore] public IBOCompteG3 CompteGContrepartie { get => Co.Account(CG_NumCont); set => CG_NumCont = value?.CG_Num; }
        [JsonIgnore] public IBOTiers3 Tiers { get => Co.ThirdParty(CT_Num); set => CT_Num = (value as IBOTiersPart3)?.CT_Num; }
        [JsonIgnore] public IBOTiers3 TiersContrepartie { get => Co.ThirdParty(CT_NumCont); set => CT_NumCont = (value as IBOTiersPart3)?.CT_Num; }
        [JsonIgnore] public IBPReglement3 Reglement { get => Co.PayModes.Find(r => r.R_Code == R_Code); set => R_Code = value?.R_Code; }
        [JsonIgnore] public IBOTaxe3 Taxe { get => Co.Taxes.Find(t => t.TA_Code == TA_Code); set => TA_Code = value?.TA_Code; }
        /// <summary>
        /// SetDefault does nothing in this stub, so an entry gets no defaults from its account or
        /// third party as it would in the library.
        /// </summary>
        public void SetDefault() { }
        public void Write() { if (Enc != null && !Co.Entries.Contains(this)) Co.Add(Enc.Lines, this); }
    }

    internal class AnalyticLine : Obj, IBOEcritureA3
    {
        internal Entry Owner;
        public string Plan { get; set; }
        public string CA_Num { get; set; }
        public double EA_Montant { get; set; }
        [JsonIgnore] public IBOCompteA3 CompteA { get => Co.Section(Plan, CA_Num); set { Plan = value.Analytique.A_Intitule; CA_Num = value.CA_Num; } }
        public void Write() => Co.Add(Owner.Analytiques, this);
        public void Remove() => Owner.Analytiques.Remove(this);
    }

    internal class Attachment : Obj, IBOEcritureMedia
    {
        internal Entry Owner;
        public string ME_Fichier { get; set; }
        public string ME_Origine { get; set; }
        public void Write() => Co.Add(Owner.Medias, this);
    }

    internal class FailInfo : IFailInfo
    {
        public int ErrorCode { get; set; }
        public int Indice { get; set; }
        public string Text { get; set; }
    }

    /// <summary>
    /// Keeps the written lines of one piece; Process adds them to the company's entries, only
    /// when their debit and credit balance in the company currency.
    /// </summary>
    internal class Encoder : IPMEncoder
    {
        private readonly Company co;
        internal readonly List<Entry> Lines = new List<Entry>();
        private List<Entry> written = new List<Entry>();
        public Encoder(Company co) { this.co = co; }

        public DateTime Date { get; set; }
        public IBOJournal3 Journal { get; set; }
        public string EC_Piece { get; set; }
        public string EC_RefPiece { get; set; }
        public string EC_Reference { get; set; }
        public IBPDevise2 Devise { get; set; }
        public bool bAnalytiqueAuto { get; set; }
        public bool bMultiEcheanceAuto { get; set; }
        public IBOEcritureFactory3 FactoryEcritureIn => new Factory(co, Lines, () => new Entry { Co = co, Enc = this });
        public double Solde => Math.Round(Lines.Sum(l => l.EC_Sens == EcritureSensType.EcritureSensTypeDebit ? l.EC_Montant : -l.EC_Montant), 2);
        public IBICollection ListEcrituresOut => new Coll(written);
        public IFailInfoCol Errors => new Coll(Fails());
        public bool CanProcess => !Fails().Any();

        private IEnumerable<FailInfo> Fails()
        {
            // Balance is the only check here, so a piece with a missing account or date still
            // passes. The library's encoder reports further causes through Errors.
            if (Solde != 0)
                yield return new FailInfo { ErrorCode = 1, Text = "Piece not balanced: debit - credit = " + Solde.ToString("0.00", CultureInfo.InvariantCulture) };
        }

        public void Process()
        {
            if (!CanProcess)
                throw new InvalidOperationException(Fails().First().Text);
            foreach (var line in Lines)
            {
                line.Journal = Journal.JO_Num;
                line.EC_Piece = EC_Piece;
                line.EC_Date = Date;
                line.EC_RefPiece = EC_RefPiece;
                line.EC_Reference = line.EC_Reference ?? EC_Reference;
                line.Devise = (Devise as Currency)?.D_CodeISO;
                co.Entries.Add(line);
            }
            written = Lines.ToList();
            Lines.Clear();
        }
    }
}
