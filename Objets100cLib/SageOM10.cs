/*
 * Declares managed views of interfaces from the Objets100cLib COM type library, so .NET code can
 * call its objects directly: each interface is tied to the library by its Guid, and each member
 * carries the DispId that late-bound calls use. Objects such as IBOEcriture3 expose factory
 * properties, and the factories hand back new objects from Create typed only as IBIPersistObject,
 * which callers cast to the interface they need before setting properties. Strings cross as BSTR
 * and object references as COM interfaces, and InternalCall leaves every call to the runtime's COM
 * bridge. Because calls through a ComImport interface bind by slot, the order members are declared
 * in must follow the library and should not be rearranged.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Objets100cLib
{
    /// <summary>
    /// The Guid lets the runtime match this interface to the one in the Objets100cLib type
    /// library. Changing the Guid breaks casts on objects handed
    /// back by the library.
    /// </summary>
    [ComImport, TypeIdentifier, Guid("B7CB9E3C-FD42-4F46-9893-9E27B34C8B17")]
    public interface IBOEcriture3 : IBIPersistObject
    {
        /// <summary>
        /// OID has only a getter here, so managed code can read the object's identity but never
        /// assign it.
        /// </summary>
        [DispId(2)]
        IBIObjectID OID { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Write uses dispatch id 8 here, as on IBOEcritureA3 and IBOEcritureMedia; a late-bound
        /// call looks members up by this id, not by name, so it must match the type library.
        /// </summary>
        [DispId(8)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Write();

        /// <summary>
        /// SetDefault shares dispatch id 11 with SetDefault on IBOFournisseur3.
        /// </summary>
        [DispId(11)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetDefault();

        /// <summary>
        /// The factory's Create returns IBIPersistObject, so the caller must cast the result to the
        /// concrete interface before setting any of its properties.
        /// </summary>
        [DispId(101)]
        IBOEcritureAFactory2 FactoryEcritureA { [MethodImpl(MethodImplOptions.InternalCall), DispId(101)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// DateTime values cross the COM boundary as an OLE automation DATE, which is the runtime's
        /// default marshalling for DateTime.
        /// </summary>
        [DispId(104)]
        DateTime DateSaisie { [MethodImpl(MethodImplOptions.InternalCall), DispId(104)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(104)] [param: In] set; }

        /// <summary>
        /// CompteG and CompteGContrepartie share the type IBOCompteG3 but have separate dispatch
        /// ids (108 and 109), so each is read and set on its own.
        /// </summary>
        [DispId(108)]
        IBOCompteG3 CompteG { [MethodImpl(MethodImplOptions.InternalCall), DispId(108)] [return: MarshalAs(UnmanagedType.Interface)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(108)] [param: In] [param: MarshalAs(UnmanagedType.Interface)] set; }

        [DispId(109)]
        IBOCompteG3 CompteGContrepartie { [MethodImpl(MethodImplOptions.InternalCall), DispId(109)] [return: MarshalAs(UnmanagedType.Interface)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(109)] [param: In] [param: MarshalAs(UnmanagedType.Interface)] set; }

        [DispId(110)]
        IBOTiers3 Tiers { [MethodImpl(MethodImplOptions.InternalCall), DispId(110)] [return: MarshalAs(UnmanagedType.Interface)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(110)] [param: In] [param: MarshalAs(UnmanagedType.Interface)] set; }

        /// <summary>
        /// String properties are marshalled as BSTR; a null string reaches the library as a null
        /// BSTR, not an empty one.
        /// </summary>
        [DispId(111)]
        string EC_Intitule { [MethodImpl(MethodImplOptions.InternalCall), DispId(111)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(111)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(112)]
        IBPReglement3 Reglement { [MethodImpl(MethodImplOptions.InternalCall), DispId(112)] [return: MarshalAs(UnmanagedType.Interface)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(112)] [param: In] [param: MarshalAs(UnmanagedType.Interface)] set; }

        [DispId(113)]
        DateTime EC_Echeance { [MethodImpl(MethodImplOptions.InternalCall), DispId(113)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(113)] [param: In] set; }

        /// <summary>
        /// EC_Sens is an enum and crosses the boundary as its underlying integer value.
        /// </summary>
        [DispId(117)]
        EcritureSensType EC_Sens { [MethodImpl(MethodImplOptions.InternalCall), DispId(117)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(117)] [param: In] set; }

        /// <summary>
        /// The amount is a plain double, so it carries no currency of its own.
        /// </summary>
        [DispId(118)]
        double EC_Montant { [MethodImpl(MethodImplOptions.InternalCall), DispId(118)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(118)] [param: In] set; }

        [DispId(127)]
        IBOTiers3 TiersContrepartie { [MethodImpl(MethodImplOptions.InternalCall), DispId(127)] [return: MarshalAs(UnmanagedType.Interface)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(127)] [param: In] [param: MarshalAs(UnmanagedType.Interface)] set; }

        /// <summary>
        /// EC_Devise is a double with its own dispatch id, separate from EC_Montant.
        /// </summary>
        [DispId(132)]
        double EC_Devise { [MethodImpl(MethodImplOptions.InternalCall), DispId(132)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(132)] [param: In] set; }

        [DispId(136)]
        IBOTaxe3 Taxe { [MethodImpl(MethodImplOptions.InternalCall), DispId(136)] [return: MarshalAs(UnmanagedType.Interface)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(136)] [param: In] [param: MarshalAs(UnmanagedType.Interface)] set; }

        /// <summary>
        /// InfoLibre has only a getter, so the IBIValues object cannot be replaced through this
        /// property.
        /// </summary>
        [DispId(137)]
        IBIValues InfoLibre { [MethodImpl(MethodImplOptions.InternalCall), DispId(137)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(141)]
        string EC_Reference { [MethodImpl(MethodImplOptions.InternalCall), DispId(141)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(141)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }

        /// <summary>
        /// Typed as the general IBITypeObjectFactory, unlike FactoryEcritureA, so any more specific
        /// factory members need a cast first.
        /// </summary>
        [DispId(144)]
        IBITypeObjectFactory FactoryEcritureMedia { [MethodImpl(MethodImplOptions.InternalCall), DispId(144)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// RegistreRevision is read-only, like OID and InfoLibre.
        /// </summary>
        [DispId(146)]
        IRegistreRevision RegistreRevision { [MethodImpl(MethodImplOptions.InternalCall), DispId(146)] [return: MarshalAs(UnmanagedType.Interface)] get; }

    }

    /// <summary>
    /// TypeIdentifier makes the runtime treat this interface as equivalent to the library's
    /// interface with the same Guid, so objects handed back by the library cast to it.
    /// </summary>
    [ComImport, TypeIdentifier, Guid("070D4C75-2DD3-4D5D-A286-86093425C9CF")]
    public interface IBOEcritureA3 : IBIPersistObject
    {
        [DispId(2)]
        IBIObjectID OID { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Remove (id 7) and Write (id 8) are the only methods this interface declares.
        /// </summary>
        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Remove();

        [DispId(8)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Write();

        /// <summary>
        /// The setter takes an IBOCompteA3 reference, marshalled as a COM interface.
        /// </summary>
        [DispId(102)]
        IBOCompteA3 CompteA { [MethodImpl(MethodImplOptions.InternalCall), DispId(102)] [return: MarshalAs(UnmanagedType.Interface)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(102)] [param: In] [param: MarshalAs(UnmanagedType.Interface)] set; }

        [DispId(103)]
        double EA_Montant { [MethodImpl(MethodImplOptions.InternalCall), DispId(103)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(103)] [param: In] set; }

    }

    /// <summary>
    /// This factory offers both a read-only List collection and Create.
    /// </summary>
    [ComImport, TypeIdentifier, Guid("4DB1212D-1E51-4E42-A13D-3EA526FF4907")]
    public interface IBOEcritureAFactory2 : IBITypeObjectFactory
    {
        [DispId(1)]
        IBICollection List { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IBIPersistObject Create();
    }

    /// <summary>
    /// This factory declares Create but no List property.
    /// </summary>
    [ComImport, Guid("80BB0BCE-D3A5-465E-A88B-3D4B97CCC836"), TypeIdentifier]
    public interface IBOEcritureFactory3 : IBITypeObjectFactory
    {
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IBIPersistObject Create();

        /// <summary>
        /// InfoLibreFields is reached through the factory rather than through a single IBOEcriture3
        /// object.
        /// </summary>
        [DispId(12)]
        IBIFields InfoLibreFields { [MethodImpl(MethodImplOptions.InternalCall), DispId(12)] [return: MarshalAs(UnmanagedType.Interface)] get; }

    }

    /// <summary>
    /// IBOEcritureMedia extends IBIMedia and adds Write plus two BSTR properties.
    /// </summary>
    [ComImport, Guid("45D795D8-23CD-4530-BECB-BEB548FD788F"), TypeIdentifier]
    public interface IBOEcritureMedia : IBIMedia
    {
        [DispId(8)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Write();

        [DispId(101)]
        string ME_Fichier { [MethodImpl(MethodImplOptions.InternalCall), DispId(101)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(101)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(103)]
        string ME_Origine { [MethodImpl(MethodImplOptions.InternalCall), DispId(103)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(103)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }

    }

    /// <summary>
    /// The supplier interface derives from IBOTiersPart3 rather than straight from
    /// IBIPersistObject.
    /// </summary>
    [ComImport, Guid("3429256D-78D7-477B-9E0F-1DEC316C490D"), TypeIdentifier]
    public interface IBOFournisseur3 : IBOTiersPart3
    {
        [DispId(2)]
        IBIObjectID OID { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// WriteDefault (id 12) is declared before SetDefault (id 11); the order of declarations,
        /// not the id values, sets the slots used in early-bound calls, so swapping them would send
        /// calls to the wrong method.
        /// </summary>
        [DispId(12)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void WriteDefault();

        [DispId(11)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetDefault();

        /// <summary>
        /// CT_Num and CT_Intitule are both BSTR string properties with getters and setters.
        /// </summary>
        [DispId(106)]
        string CT_Num { [MethodImpl(MethodImplOptions.InternalCall), DispId(106)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(106)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(107)]
        string CT_Intitule { [MethodImpl(MethodImplOptions.InternalCall), DispId(107)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(107)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }

        /// <summary>
        /// The setter takes an IBOCompteG3 reference, the same account type used by
        /// IBOEcriture3.CompteG.
        /// </summary>
        [DispId(109)]
        IBOCompteG3 CompteGPrinc { [MethodImpl(MethodImplOptions.InternalCall), DispId(109)] [return: MarshalAs(UnmanagedType.Interface)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(109)] [param: In] [param: MarshalAs(UnmanagedType.Interface)] set; }

    }

    [ComImport, TypeIdentifier, Guid("DCA2B175-C276-4507-B8C8-957D9C926ECA")]
    public interface IBOFournisseurFactory3 : IBITypeObjectFactory
    {
        [DispId(1)]
        IBICollection List { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IBIPersistObject Create();
    }

    /// <summary>
    /// IBOJournal3 declares no OID, Write or factory members of its own.
    /// </summary>
    [ComImport, Guid("1837F306-0725-455A-8C15-1EC716483DDC"), TypeIdentifier]
    public interface IBOJournal3 : IBIPersistObject
    {
        [DispId(101)]
        string JO_Num { [MethodImpl(MethodImplOptions.InternalCall), DispId(101)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(101)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(102)]
        string JO_Intitule { [MethodImpl(MethodImplOptions.InternalCall), DispId(102)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(102)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }

        /// <summary>
        /// JO_Type and JO_NumPiece are enums passed as their underlying integers.
        /// </summary>
        [DispId(104)]
        JournalType JO_Type { [MethodImpl(MethodImplOptions.InternalCall), DispId(104)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(104)] [param: In] set; }

        [DispId(105)]
        JournalNumPieceType JO_NumPiece { [MethodImpl(MethodImplOptions.InternalCall), DispId(105)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(105)] [param: In] set; }

        /// <summary>
        /// A bool in a COM interface marshals by default as a VARIANT_BOOL.
        /// </summary>
        [DispId(110)]
        bool JO_Sommeil { [MethodImpl(MethodImplOptions.InternalCall), DispId(110)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(110)] [param: In] set; }

        /// <summary>
        /// IndexerName makes this indexer the member NextEC_Piece, so C# reads it as journal[date]
        /// while the call goes to dispatch id 113 with the DateTime as its argument.
        /// </summary>
        [DispId(113)]
        [IndexerName("NextEC_Piece")]
        string this[[In] DateTime DatePeriode]
        {
            // The indexer is get-only; a string comes back as a BSTR for the given date.
            [MethodImpl(MethodImplOptions.InternalCall), DispId(113)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }

    [ComImport, TypeIdentifier, Guid("D117B205-3ECD-47C6-BDEB-FBA2CA55B484")]
    public interface IBOJournalFactory3 : IBITypeObjectFactory
    {
        [DispId(1)]
        IBICollection List { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// ReadNumero looks a journal up by its number string and returns it already typed as
        /// IBOJournal3, so no cast is needed, unlike Create on the other factories.
        /// </summary>
        [DispId(11)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IBOJournal3 ReadNumero([In, MarshalAs(UnmanagedType.BStr)] string sNum);
    }

    [ComImport, Guid("E2155282-6020-4C72-B7D0-9EEBAFAB602C"), TypeIdentifier]
    public interface IBOModeleGrille : IBIPersistObject
    {
        /// <summary>
        /// The line factory has only a getter, so it cannot be replaced through this property.
        /// </summary>
        [DispId(101)]
        IBOModeleGrilleLigneFactory FactoryModeleGrilleLigne { [MethodImpl(MethodImplOptions.InternalCall), DispId(101)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// The property named type holds a ModeleGrilleType enum that crosses as its integer value.
        /// </summary>
        [DispId(102)]
        ModeleGrilleType type { [MethodImpl(MethodImplOptions.InternalCall), DispId(102)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(102)] [param: In] set; }

        [DispId(103)]
        string Intitule { [MethodImpl(MethodImplOptions.InternalCall), DispId(103)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(103)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }

    }

    [ComImport, TypeIdentifier, Guid("458C0B28-25F9-4C8B-B073-36F2E5376558")]
    public interface IBOModeleGrilleFactory : IBITypeObjectFactory
    {
        /// <summary>
        /// This factory declares only the List collection.
        /// </summary>
        [DispId(1)]
        IBICollection List { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
