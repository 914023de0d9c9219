/*
 * Declares COM interop interfaces, and their factories, for the Objets100cLib objects that the
 * program reads and writes. Each interface is bound to the registered COM interface by its Guid,
 * and `[TypeIdentifier]` makes it type-equivalent with any other declaration that uses the same
 * Guid. Each factory exposes a List collection, and some also have lookups by code, number or
 * intitule or a Create method. A result typed as a base interface must be cast to the specific
 * interface, and that cast queries the COM object and throws InvalidCastException if the object
 * does not support it. Getters and setters share one DispId, so they are the propget and propput
 * halves of the same dispatch member.
 */
namespace Objets100cLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Exposes three read-write members of a grid-model line: an account reference and a
    /// repartition type with its paired numeric value.
    /// </summary>
    [ComImport]
    [Guid("7B17FAE8-DABF-4CFB-9567-B3BEDCED138E")]
    [TypeIdentifier]
    public interface IBOModeleGrilleLigne : IBIPersistObject
    {
        /// <summary>
        /// MarshalAs(Interface) passes a COM interface pointer in both directions, so assigning
        /// null sends a null pointer and leaves the COM object to decide how to handle it.
        /// </summary>
        [DispId(0x67)]
        IBOCompteA3 CompteA
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x67)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
            // The setter keeps DispId 0x67 so late-bound callers see CompteA as one property
            // rather than two members.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x67)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Interface)]
            set;
        }

        /// <summary>
        /// The RepartitionType enum crosses the boundary as its underlying integer, and EG_VRepart
        /// at 0x69 holds the number that goes with it.
        /// </summary>
        [DispId(0x68)]
        RepartitionType EG_TRepart
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x68)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x68)]
            [param: In]
            set;
        }

        [DispId(0x69)]
        double EG_VRepart
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x69)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x69)]
            [param: In]
            set;
        }
    }

    /// <summary>
    /// Only List is declared, and the element type of the returned IBICollection is not fixed by
    /// this declaration.
    /// </summary>
    [ComImport]
    [Guid("4FBB9839-33B4-4C0C-B9ED-04773DFA472B")]
    [TypeIdentifier]
    public interface IBOModeleGrilleLigneFactory : IBITypeObjectFactory
    {
        [DispId(1)]
        IBICollection List
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    /// <summary>
    /// This is a local copy of the library interface, so the Guid must match the registered
    /// interface exactly or casts from the COM object fail.
    /// </summary>
    [ComImport]
    [Guid("99035D0A-F5E5-466E-A919-8174DE96725B")]
    [TypeIdentifier]
    public interface IBOTaxe3 : IBIPersistObject
    {
        /// <summary>
        /// OID is read-only here, since it has a getter and no setter.
        /// </summary>
        [DispId(2)]
        IBIObjectID OID
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(2)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Write takes no arguments and returns nothing, and because PreserveSig is not set, a
        /// failing HRESULT from the COM side surfaces as a COMException.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        void Write();

        /// <summary>
        /// BStr marshalling copies the returned COM string into a managed string and frees it, and
        /// on the way in a null string becomes a null BSTR.
        /// </summary>
        [DispId(0x65)]
        string TA_Intitule
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x65)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x65)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// TA_Taux is a plain double that needs no marshalling attribute.
        /// </summary>
        [DispId(0x67)]
        double TA_Taux
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x67)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x67)]
            [param: In]
            set;
        }

        /// <summary>
        /// CompteG uses the same interface-pointer marshalling as the other account references in
        /// this file.
        /// </summary>
        [DispId(0x69)]
        IBOCompteG3 CompteG
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x69)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x69)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Interface)]
            set;
        }

        [DispId(0x6A)]
        string TA_Code
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x6A)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x6A)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
    }

    [ComImport]
    [Guid("7DFE3CA8-2D3C-4DF1-9B8F-7F28AD2B5439")]
    [TypeIdentifier]
    public interface IBOTaxeFactory3 : IBITypeObjectFactory
    {
        [DispId(1)]
        IBICollection List
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Create returns the base IBIPersistObject, so a caller casts it to IBOTaxe3 to reach
        /// TA_Code, TA_Taux and Write.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IBIPersistObject Create();

        /// <summary>
        /// The bool result is marshalled from a COM VARIANT_BOOL, which lets a caller test a code
        /// without reading the object.
        /// </summary>
        [DispId(10)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool ExistCode([In] [MarshalAs(UnmanagedType.BStr)] string sNum);
    }

    /// <summary>
    /// Declares only FactoryTiersReglement, and the identifying fields live on the derived
    /// IBOTiersPart3.
    /// </summary>
    [ComImport]
    [Guid("CA651533-8F26-41F2-B0D5-855956FDA70F")]
    [TypeIdentifier]
    public interface IBOTiers3 : IBIPersistObject
    {
        [DispId(0x66)]
        IBITypeObjectFactory FactoryTiersReglement
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x66)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    [Guid("87FE686C-A20E-4716-AB17-41691E470227")]
    [TypeIdentifier]
    [ComImport]
    public interface IBOTiersFactory3 : IBITypeObjectFactory
    {
        /// <summary>
        /// ExistNumero answers with a bool, so a caller can check a number before calling
        /// ReadNumero.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(13)]
        bool ExistNumero([In] [MarshalAs(UnmanagedType.BStr)] string sNum);

        /// <summary>
        /// ReadNumero is typed as IBOTiers3, so reading CT_Num or CT_Intitule needs a cast to
        /// IBOTiersPart3. For example, `(IBOTiersPart3)factory.ReadNumero(n)` queries the object
        /// and throws InvalidCastException if that interface is absent.
        /// </summary>
        [DispId(14)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        IBOTiers3 ReadNumero([In] [MarshalAs(UnmanagedType.BStr)] string sNum);
    }

    [ComImport]
    [Guid("F5C77FD4-4820-4AFD-AD17-194C8998EAFB")]
    [TypeIdentifier]
    public interface IBOTiersPart3 : IBOTiers3
    {
        /// <summary>
        /// CT_Num is the same kind of string that ExistNumero and ReadNumero take.
        /// </summary>
        [DispId(0x6A)]
        string CT_Num
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(0x6A)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x6A)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        [DispId(0x6B)]
        string CT_Intitule
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x6B)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x6B)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// CompteGPrinc is typed as IBOCompteG3, the same interface that IBOTaxe3.CompteG uses.
        /// </summary>
        [DispId(0x6D)]
        IBOCompteG3 CompteGPrinc
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x6D)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x6D)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Interface)]
            set;
        }

        /// <summary>
        /// A bool property marshals as VARIANT_BOOL, so the COM value 0 maps to false and -1 maps
        /// to true.
        /// </summary>
        [DispId(0x89)]
        bool CT_Sommeil
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x89)]
            get;
            [DispId(0x89)]
            [param: In]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }

        /// <summary>
        /// TauxEscompte is a read-write double, like TA_Taux on IBOTaxe3.
        /// </summary>
        [DispId(0xf3)]
        double TauxEscompte
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0xf3)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0xf3)]
            [param: In]
            set;
        }
    }

    /// <summary>
    /// Links a payment entry to an IBPReglement3 through Reglement and carries a TRepart and
    /// VRepart pair like the one on grid lines.
    /// </summary>
    [ComImport]
    [Guid("DCE180EC-1F59-47C0-AAE7-56C2A1CEC8DE")]
    [TypeIdentifier]
    public interface IBOTiersReglement3 : IBIReglement
    {
        [DispId(100)]
        IBPReglement3 Reglement
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(100)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [param: In]
            [param: MarshalAs(UnmanagedType.Interface)]
            [DispId(100)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }

        /// <summary>
        /// ReglementRepartitionType is a separate enum from the RepartitionType used by
        /// IBOModeleGrilleLigne, so values from the two cannot be assigned to each other without a
        /// cast.
        /// </summary>
        [DispId(0x68)]
        ReglementRepartitionType TRepart
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x68)]
            get;
            [DispId(0x68)]
            [param: In]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }

        [DispId(0x69)]
        double VRepart
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x69)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x69)]
            [param: In]
            set;
        }

        /// <summary>
        /// Echeance is a method, not a property, and its DateTime argument and result cross as OLE
        /// Automation DATE values.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x6A)]
        DateTime Echeance([In] DateTime dDate);
    }

    /// <summary>
    /// A_Intitule is also the key that IBPAnalytiqueFactory3.ReadIntitule looks up by.
    /// </summary>
    [TypeIdentifier]
    [ComImport]
    [Guid("67899AAF-D6B5-43DE-820C-630E767F30FB")]
    public interface IBPAnalytique3 : IBIPersistObject
    {
        [DispId(0x65)]
        string A_Intitule
        {
            [DispId(0x65)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(0x65)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }

        [DispId(0x67)]
        bool A_Obligatoire
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x67)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x67)]
            [param: In]
            set;
        }
    }

    [ComImport]
    [Guid("E0088168-DC4B-4062-BBE5-4FAFCDF25C0A")]
    [TypeIdentifier]
    public interface IBPAnalytiqueFactory3 : IBITypeObjectFactory
    {
        [DispId(1)]
        IBICollection List
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// ReadIntitule takes the intitule string and returns the matching IBPAnalytique3 directly,
        /// so no cast is needed.
        /// </summary>
        [DispId(11)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IBPAnalytique3 ReadIntitule([In] [MarshalAs(UnmanagedType.BStr)] string sIntitule);
    }

    [ComImport]
    [Guid("02658A6A-195E-4383-A18B-EB162ED46D5F")]
    [TypeIdentifier]
    public interface IBPDevise2 : IBIPersistObject
    {
        [DispId(0x6C)]
        string D_CodeISO
        {
            [DispId(0x6C)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x6C)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Convert takes a second IBPDevise2 and an amount and returns a double, and the other
        /// currency is passed as an interface pointer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x77)]
        double Convert([In] [MarshalAs(UnmanagedType.Interface)] IBPDevise2 pDevise, [In] double dVal);
    }

    [ComImport]
    [Guid("A45F660A-3080-4619-9A6E-A6EB8E29DF97")]
    [TypeIdentifier]
    public interface IBPDeviseFactory2 : IBITypeObjectFactory
    {
        [DispId(1)]
        IBICollection List
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    /// <summary>
    /// Exposes two date properties indexed by a short element number, plus DeviseCompte.
    /// </summary>
    [TypeIdentifier]
    [ComImport]
    [Guid("A5202655-3815-4EC7-BFD1-5D9F6C7DD656")]
    public interface IBPDossier2 : IBIPersistObject
    {
        /// <summary>
        /// C# can declare only one indexer per parameter list, so the indexed COM property
        /// D_DebutExo becomes this indexer. For example, `dossier[1]` reads D_DebutExo for element
        /// 1.
        /// </summary>
        [IndexerName("D_DebutExo")]
        [DispId(0x71)]
        DateTime this[[In] short sElt]
        {
            [DispId(0x71)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(0x71)]
            [param: In]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }

        /// <summary>
        /// D_FinExo has the same short parameter, so it cannot be a second indexer and is declared
        /// as raw accessors. For example, `dossier.get_D_FinExo(1)` reads the end date paired with
        /// `dossier[1]`.
        /// </summary>
        [DispId(0x72)]
        [SpecialName]
        [MethodImpl(MethodImplOptions.InternalCall)]
        DateTime get_D_FinExo([In] short sElt);
        
        /// <summary>
        /// The setter takes the element number first and the new date second, matching the COM
        /// propput argument order.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(0x72)]
        void set_D_FinExo([In] short sElt, [In] DateTime pVal);

        /// <summary>
        /// DeviseCompte returns an IBPDevise2, the same type that IBPDevise2.Convert accepts as its
        /// first argument.
        /// </summary>
        [DispId(0x76)]
        IBPDevise2 DeviseCompte
        {
            [DispId(0x76)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x76)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Interface)]
            set;
        }
    }

    /// <summary>
    /// IBPReglement3 is the type returned by IBOTiersReglement3.Reglement.
    /// </summary>
    [TypeIdentifier]
    [Guid("89BD76D6-0C06-4933-8010-9E694D32E23A")]
    [ComImport]
    public interface IBPReglement3 : IBIPersistObject
    {
        [DispId(0x65)]
        string R_Intitule
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(0x65)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: MarshalAs(UnmanagedType.BStr)]
            [param: In]
            [DispId(0x65)]
            set;
        }

        [DispId(0x66)]
        string R_Code
        {
            [DispId(0x66)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x66)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
    }

    /// <summary>
    /// Like the other factories here, it declares only List, with no lookup by R_Code.
    /// </summary>
    [ComImport]
    [Guid("56E45C6A-A97E-48CA-8EE7-2B6D75D380DC")]
    [TypeIdentifier]
    public interface IBPReglementFactory3 : IBITypeObjectFactory
    {
        [DispId(1)]
        IBICollection List
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}
