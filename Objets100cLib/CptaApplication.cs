using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Objets100cLib
{
    /// <summary>
    /// The declarations of this namespace are compiled into their own assembly, which SageOM and
    /// the application it creates reference. The framework attribute of this name would make each
    /// of them an embedded local type, and the compiler hides such types from every referencing
    /// assembly, so this marker takes its place; objects handed back by the library are still
    /// matched to each interface by its Guid.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Enum)]
    internal sealed class TypeIdentifierAttribute : Attribute
    {
        public TypeIdentifierAttribute() { }

        public TypeIdentifierAttribute(string scope, string identifier) { }
    }

    /// <summary>
    /// Base of the business objects. The derived interfaces redeclare the members they need.
    /// </summary>
    [ComImport, TypeIdentifier, Guid("A489A17B-1D4A-4126-B6C0-E74F62852B73")]
    public interface IBIPersistObject
    {
    }

    /// <summary>
    /// Identifies a written object; it is only logged here.
    /// </summary>
    [ComImport, TypeIdentifier, Guid("000C8E85-C16E-4025-9889-774BB23703C7")]
    public interface IBIObjectID
    {
    }

    [ComImport, TypeIdentifier, Guid("D46318E7-C462-400F-B056-13FBC4088587")]
    public interface IBIMedia
    {
    }

    [ComImport, TypeIdentifier, Guid("22DE4773-C101-4473-978F-992D1036AA78")]
    public interface IBIReglement
    {
    }

    /// <summary>
    /// The regularization period of an entry, set after the entry was processed.
    /// </summary>
    [ComImport, TypeIdentifier, Guid("367EDC0B-CB80-4DE1-823F-532E2258CD19")]
    public interface IRegistreRevision
    {
        [DispId(101)]
        DateTime DateDebut { [MethodImpl(MethodImplOptions.InternalCall), DispId(101)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(101)] [param: In] set; }

        [DispId(102)]
        DateTime DateFin { [MethodImpl(MethodImplOptions.InternalCall), DispId(102)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(102)] [param: In] set; }
    }

    /// <summary>
    /// One reason why a process cannot run. Indice is the position of the line concerned.
    /// </summary>
    [ComImport, TypeIdentifier, Guid("CFACB193-F265-4114-9D6A-2D3B152ECA4B")]
    public interface IFailInfo
    {
        [DispId(1)]
        int ErrorCode { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] get; }

        [DispId(2)]
        int Indice { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] get; }

        [DispId(3)]
        string Text { [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    }

    /// <summary>
    /// Same enumerator bridge as on IBICollection; foreach yields IFailInfo items.
    /// </summary>
    [ComImport, TypeIdentifier, Guid("FD6F6A79-B52D-4C60-9549-2488777B4A9D")]
    public interface IFailInfoCol : IEnumerable
    {
        [DispId(-4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }

    /// <summary>
    /// Items of List are IBPDossier2; the first one describes the open company.
    /// </summary>
    [ComImport, TypeIdentifier, Guid("1F41BBF3-B8CF-4A73-A26D-90CA2340092F")]
    public interface IBPDossierFactory2 : IBITypeObjectFactory
    {
        [DispId(1)]
        new IBICollection List { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    /// <summary>
    /// The accounting company. Server, database, user and password are set before Open; every
    /// factory reads or writes the open company.
    /// </summary>
    [ComImport, TypeIdentifier, Guid("41A4B0ED-89E9-45AE-B488-9915E889A4E5")]
    public interface IBSCPTAApplication3
    {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Open();

        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Close();

        [DispId(3)]
        bool IsOpen { [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] get; }

        [DispId(4)]
        IBILoggable Loggable { [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(5)]
        string CompanyServer { [MethodImpl(MethodImplOptions.InternalCall), DispId(5)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(6)]
        string CompanyDatabaseName { [MethodImpl(MethodImplOptions.InternalCall), DispId(6)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(7)]
        string CompanyName { [MethodImpl(MethodImplOptions.InternalCall), DispId(7)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(101)]
        IBOCompteGFactory3 FactoryCompteG { [MethodImpl(MethodImplOptions.InternalCall), DispId(101)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(102)]
        IBOCompteAFactory3 FactoryCompteA { [MethodImpl(MethodImplOptions.InternalCall), DispId(102)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(103)]
        IBOTiersFactory3 FactoryTiers { [MethodImpl(MethodImplOptions.InternalCall), DispId(103)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(104)]
        IBOClientFactory3 FactoryClient { [MethodImpl(MethodImplOptions.InternalCall), DispId(104)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(105)]
        IBOFournisseurFactory3 FactoryFournisseur { [MethodImpl(MethodImplOptions.InternalCall), DispId(105)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(106)]
        IBOTaxeFactory3 FactoryTaxe { [MethodImpl(MethodImplOptions.InternalCall), DispId(106)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(107)]
        IBOJournalFactory3 FactoryJournal { [MethodImpl(MethodImplOptions.InternalCall), DispId(107)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(108)]
        IBOModeleGrilleFactory FactoryModeleGrille { [MethodImpl(MethodImplOptions.InternalCall), DispId(108)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(109)]
        IBOEcritureFactory3 FactoryEcriture { [MethodImpl(MethodImplOptions.InternalCall), DispId(109)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(110)]
        IBPAnalytiqueFactory3 FactoryAnalytique { [MethodImpl(MethodImplOptions.InternalCall), DispId(110)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(111)]
        IBPDeviseFactory2 FactoryDevise { [MethodImpl(MethodImplOptions.InternalCall), DispId(111)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(112)]
        IBPDossierFactory2 FactoryDossier { [MethodImpl(MethodImplOptions.InternalCall), DispId(112)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(113)]
        IBPReglementFactory3 FactoryReglement { [MethodImpl(MethodImplOptions.InternalCall), DispId(113)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Each call returns a new encoder, which holds one accounting piece until Process.
        /// </summary>
        [DispId(201)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IPMEncoder CreateProcess_Encoder();
    }

    /// <summary>
    /// Builds one accounting piece: lines created from FactoryEcritureIn and written are kept in
    /// the encoder, and Process writes them all to the company, only when CanProcess is true;
    /// otherwise Errors says why.
    /// </summary>
    [ComImport, TypeIdentifier, Guid("9C5B7E3A-6D1F-4E2B-8A47-3F0D2C91B6E8")]
    public interface IPMEncoder
    {
        [DispId(1)]
        bool CanProcess { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] get; }

        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Process();

        [DispId(3)]
        IFailInfoCol Errors { [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(101)]
        DateTime Date { [MethodImpl(MethodImplOptions.InternalCall), DispId(101)] [param: In] set; }

        [DispId(102)]
        IBOJournal3 Journal { [MethodImpl(MethodImplOptions.InternalCall), DispId(102)] [param: In] [param: MarshalAs(UnmanagedType.Interface)] set; }

        [DispId(103)]
        string EC_Piece { [MethodImpl(MethodImplOptions.InternalCall), DispId(103)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(104)]
        string EC_RefPiece { [MethodImpl(MethodImplOptions.InternalCall), DispId(104)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(105)]
        string EC_Reference { [MethodImpl(MethodImplOptions.InternalCall), DispId(105)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }

        /// <summary>
        /// Null means the company currency.
        /// </summary>
        [DispId(106)]
        IBPDevise2 Devise { [MethodImpl(MethodImplOptions.InternalCall), DispId(106)] [return: MarshalAs(UnmanagedType.Interface)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(106)] [param: In] [param: MarshalAs(UnmanagedType.Interface)] set; }

        [DispId(107)]
        bool bAnalytiqueAuto { [MethodImpl(MethodImplOptions.InternalCall), DispId(107)] [param: In] set; }

        [DispId(108)]
        bool bMultiEcheanceAuto { [MethodImpl(MethodImplOptions.InternalCall), DispId(108)] [param: In] set; }

        /// <summary>
        /// Create returns the base persist interface, so callers cast the result to IBOEcriture3.
        /// </summary>
        [DispId(109)]
        IBOEcritureFactory3 FactoryEcritureIn { [MethodImpl(MethodImplOptions.InternalCall), DispId(109)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Debit minus credit of the lines written so far, in the company currency.
        /// </summary>
        [DispId(110)]
        double Solde { [MethodImpl(MethodImplOptions.InternalCall), DispId(110)] get; }

        /// <summary>
        /// The entries Process wrote, in the order their lines were written.
        /// </summary>
        [DispId(111)]
        IBICollection ListEcrituresOut { [MethodImpl(MethodImplOptions.InternalCall), DispId(111)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    [TypeIdentifier("8b42efd1-11de-4af5-8f95-2901702d7a46", "Objets100cLib.JournalType")]
    public enum JournalType
    {
        JournalTypeAchat,
        JournalTypeVente
    }

    /// <summary>
    /// Manual numbering leaves the piece number to the caller.
    /// </summary>
    [TypeIdentifier("8b42efd1-11de-4af5-8f95-2901702d7a46", "Objets100cLib.JournalNumPieceType")]
    public enum JournalNumPieceType
    {
        JournalNumPieceTypeManuelle
    }

    [TypeIdentifier("8b42efd1-11de-4af5-8f95-2901702d7a46", "Objets100cLib.ModeleGrilleType")]
    public enum ModeleGrilleType
    {
        ModeleGrilleTypeGeneral,
        ModeleGrilleTypeAnalytique
    }

    [TypeIdentifier("8b42efd1-11de-4af5-8f95-2901702d7a46", "Objets100cLib.RepartitionType")]
    public enum RepartitionType
    {
        RepartitionTypePourcent,
        RepartitionTypeEquilib,
        RepartitionTypeMontant
    }

    [TypeIdentifier("8b42efd1-11de-4af5-8f95-2901702d7a46", "Objets100cLib.ReglementRepartitionType")]
    public enum ReglementRepartitionType
    {
        ReglementRepartitionTypePourcent,
        ReglementRepartitionTypeEquilib,
        ReglementRepartitionTypeMontant
    }
}
