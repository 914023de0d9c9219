/*
 * Declares managed views of interfaces from an accounting COM library. Factories list, create and
 * look up general and analytic accounts. The account and client objects expose properties read and
 * written through dispatch IDs. Collections offer an index, a count and an enumerator, and a
 * loggable interface holds user credentials. A caller gets a factory, obtains objects through
 * List, Create, ReadNumero or QueryPlanA, sets their properties and calls Write or WriteDefault.
 * Members are called by vtable slot in declared order, so reordering them calls the wrong native
 * method.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Collections;
using System.Reflection;
using System.Security;

namespace Objets100cLib
{
	/// <summary>
	/// The library's type is matched to this declaration by its Guid rather than by assembly, so
	/// the Guid and the member signatures must stay exactly as declared.
	/// </summary>
	[Guid("2817DCCC-42F2-4206-835D-F46D0AD2AA0F")]
	[DefaultMember("Item")]
	[TypeIdentifier]
	[ComImport]
	public interface IBIFields : IEnumerable
	{
		/// <summary>
		/// Dispatch ID -4 is the standard enumerator ID, and `new` makes foreach use this slot. The
		/// custom marshaler turns the returned IEnumVARIANT into a .NET IEnumerator, so its
		/// assembly string must resolve at runtime.
		/// </summary>
		[DispId(-4)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		new IEnumerator GetEnumerator();
	}

	/// <summary>
	/// Describes one field as a name plus a FieldType. There is no dispatch ID 2 here, so adding a
	/// member between these two would change which native slot each one reaches.
	/// </summary>
	[Guid("EDC1CB4E-E678-438B-B722-5BEDCCED8EF8")]
	[TypeIdentifier]
	[ComImport]
	public interface IBIField
	{
		[DispId(1)]
		string Name { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(1)] [return: MarshalAs(UnmanagedType.BStr)] get; }

		[DispId(3)]
		FieldType type { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(3)] get; }
	}

	[Guid("F4042937-945B-499A-81A1-B1B772D52032")]
	[TypeIdentifier]
	[ComImport]
	public interface IBICollection : IEnumerable
	{
		/// <summary>
		/// Dispatch ID 0 makes this indexer the default member. The index is marshaled as a 32-bit
		/// int, and whether it starts at 0 or 1 is decided by the library.
		/// </summary>
		[DispId(0)]
		IBIPersistObject this[[MarshalAs(UnmanagedType.I4), In] int lIndex] { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0)] [return: MarshalAs(UnmanagedType.Interface)] get; }

		[DispId(1)]
		int Count { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(1)] get; }

		[DispId(-4)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		new IEnumerator GetEnumerator();
	}

	[Guid("492D8954-BF34-4EB1-A8C8-85C45454B8BF")]
	[TypeIdentifier]
	[ComImport]
	public interface IBIValues : IEnumerable
	{
		/// <summary>
		/// Both the index and the value marshal as VARIANT, so any type that maps to a VARIANT can
		/// be passed. The library decides which keys it accepts.
		/// </summary>
		[DispId(0)]
		object this[[MarshalAs(UnmanagedType.Struct), In] object vIndex]
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(0)]
			[return: MarshalAs(UnmanagedType.Struct)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(0)]
			[param: MarshalAs(UnmanagedType.Struct), In]
			set;
		}
	}

	/// <summary>
	/// Client object with its own OID, number, title and main general account. Its position after
	/// IBOTiersPart3 determines the slots of the members declared here.
	/// </summary>
	[Guid("00BD75EA-A70E-4D59-AA1F-4B7ED4CD130B")]
	[TypeIdentifier]
	[ComImport]
	public interface IBOClient3 : IBOTiersPart3
	{
		[DispId(2)]
		IBIObjectID OID { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(2)] [return: MarshalAs(UnmanagedType.Interface)] get; }

		/// <summary>
		/// WriteDefault has dispatch ID 12 and SetDefault has 11, yet they sit in this order. The
		/// vtable follows declaration order rather than the IDs, so the order must not be sorted.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(12)]
		void WriteDefault();

		[DispId(11)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetDefault();

		[DispId(106)]
		string CT_Num
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(106)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(106)]
			[param: MarshalAs(UnmanagedType.BStr), In]
			set;
		}

		[DispId(107)]
		string CT_Intitule
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(107)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(107)]
			[param: MarshalAs(UnmanagedType.BStr), In]
			set;
		}

		/// <summary>
		/// The setter passes an IBOCompteG3 interface pointer straight to the library. Assigning an
		/// object from another source hands over that COM reference.
		/// </summary>
		[DispId(109)]
		IBOCompteG3 CompteGPrinc
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(109)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(109)]
			[param: MarshalAs(UnmanagedType.Interface), In]
			set;
		}
	}

	/// <summary>
	/// List and Create are redeclared with `new` because a COM import interface does not place base
	/// members in its own vtable. Without them, calls through this interface would go to
	/// IBITypeObjectFactory by a separate QueryInterface.
	/// </summary>
	[Guid("6BB5E17E-287A-4B68-A365-EF1FAA811446")]
	[TypeIdentifier]
	[ComImport]
	public interface IBOClientFactory3 : IBITypeObjectFactory
	{
		[DispId(1)]
		new IBICollection List { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(1)] [return: MarshalAs(UnmanagedType.Interface)] get; }

		[DispId(2)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new IBIPersistObject Create();
	}

	/// <summary>
	/// Base factory: List yields a collection of IBIPersistObject items and Create returns an
	/// IBIPersistObject. Callers cast that result to the concrete account or client interface.
	/// </summary>
	[Guid("9D26AC49-A0D6-4719-A19B-835168D0AAF2")]
	[TypeIdentifier]
	[ComImport]
	public interface IBITypeObjectFactory
	{
		[DispId(1)]
		IBICollection List { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(1)] [return: MarshalAs(UnmanagedType.Interface)] get; }

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(2)]
		[return: MarshalAs(UnmanagedType.Interface)]
		IBIPersistObject Create();
	}

	[Guid("F4A12389-C6F0-4A1A-8F6F-17D1816C7E26")]
	[TypeIdentifier]
	[ComImport]
	public interface IBOCompteA3 : IBIPersistObject
	{
		/// <summary>
		/// The analytic account's setters take interface pointers, BSTR strings, a CompteAType
		/// value and a bool.
		/// </summary>
		[DispId(101)]
		IBPAnalytique3 Analytique
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(101)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(101)]
			[param: MarshalAs(UnmanagedType.Interface), In]
			set;
		}

		[DispId(102)]
		string CA_Num
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(102)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(102)]
			[param: MarshalAs(UnmanagedType.BStr), In]
			set;
		}

		/// <summary>
		/// The enum is marshaled as its underlying int, so 0 reads as CompteATypeDetail and 1 as
		/// CompteATypeTotal.
		/// </summary>
		[DispId(103)]
		CompteAType CA_Type
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(103)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(103)]
			[param: In]
			set;
		}

		[DispId(104)]
		string CA_Intitule
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(104)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(104)]
			[param: MarshalAs(UnmanagedType.BStr), In]
			set;
		}

		[DispId(111)]
		bool CA_Sommeil
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(111)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(111)]
			[param: In]
			set;
		}
	}

	/// <summary>
	/// List and Create are not redeclared here, so calls to them through this interface are reached
	/// via IBITypeObjectFactory.
	/// </summary>
	[Guid("2CE84C92-B46A-4AEB-9D9B-BFA7D0C6D2C5")]
	[TypeIdentifier]
	[ComImport]
	public interface IBOCompteAFactory3 : IBITypeObjectFactory
	{
		/// <summary>
		/// The lookup needs both the analytic plan object and the number string. The number is sent
		/// as a BSTR.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(11)]
		[return: MarshalAs(UnmanagedType.Interface)]
		IBOCompteA3 ReadNumero([MarshalAs(UnmanagedType.Interface), In] IBPAnalytique3 pAnalytique, [MarshalAs(UnmanagedType.BStr), In] string sNum);

		/// <summary>
		/// Returns a collection limited to the plan passed in, iterated through IBICollection.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(13)]
		[return: MarshalAs(UnmanagedType.Interface)]
		IBICollection QueryPlanA([MarshalAs(UnmanagedType.Interface), In] IBPAnalytique3 pAnalytique);
	}

	[Guid("BD1D89D6-795E-4FCC-BA51-85EFC0BC9B7A")]
	[TypeIdentifier]
	[ComImport]
	public interface IBOCompteG3 : IBIPersistObject
	{
		/// <summary>
		/// OID and Write use dispatch IDs 2 and 8, which are below the 100 range used for the
		/// account's own fields.
		/// </summary>
		[DispId(2)]
		IBIObjectID OID { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(2)] [return: MarshalAs(UnmanagedType.Interface)] get; }

		[DispId(8)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Write();

		[DispId(102)]
		string CG_Num
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(102)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(102)]
			[param: MarshalAs(UnmanagedType.BStr), In]
			set;
		}

		[DispId(103)]
		string CG_Intitule
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(103)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(103)]
			[param: MarshalAs(UnmanagedType.BStr), In]
			set;
		}

		[DispId(104)]
		CompteGType CG_Type
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(104)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(104)]
			[param: In]
			set;
		}

		/// <summary>
		/// Three bool flags with dispatch IDs 111, 115 and 121, each marshaled as a COM boolean in
		/// both directions.
		/// </summary>
		[DispId(111)]
		bool CG_Analytique
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(111)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(111)]
			[param: In]
			set;
		}

		[DispId(115)]
		bool CG_Tiers
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(115)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(115)]
			[param: In]
			set;
		}

		[DispId(121)]
		bool CG_Sommeil
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(121)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(121)]
			[param: In]
			set;
		}
	}

	/// <summary>
	/// Redeclares List and Create with `new` for the same slot reason as IBOClientFactory3, then
	/// adds lookup by number.
	/// </summary>
	[Guid("766FC622-F25F-45E3-8D10-8EAF2154174B")]
	[TypeIdentifier]
	[ComImport]
	public interface IBOCompteGFactory3 : IBITypeObjectFactory
	{
		[DispId(1)]
		new IBICollection List { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(1)] [return: MarshalAs(UnmanagedType.Interface)] get; }

		[DispId(2)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		new IBIPersistObject Create();

		/// <summary>
		/// The bool result comes back as a COM boolean, so a caller can test a number before
		/// calling ReadNumero.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(12)]
		bool ExistNumero([MarshalAs(UnmanagedType.BStr), In] string sNum);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(13)]
		[return: MarshalAs(UnmanagedType.Interface)]
		IBOCompteG3 ReadNumero([MarshalAs(UnmanagedType.BStr), In] string sNum);
	}

	/// <summary>
	/// Carries the credentials used by the object that implements it.
	/// </summary>
	[Guid("08B40F4E-D3D6-4546-AF3E-F386929F1F39")]
	[TypeIdentifier]
	[ComImport]
	public interface IBILoggable
	{
		[DispId(1)]
		string UserName
		{
			[DispId(1)]
			[return: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[DispId(1)]
			[param: MarshalAs(UnmanagedType.BStr), In]
			[MethodImpl(MethodImplOptions.InternalCall)]
			set;
		}

		/// <summary>
		/// UserPwd has only a setter, so the password cannot be read back through this interface.
		/// </summary>
		[DispId(2)]
		string UserPwd
		{
			[DispId(2)]
			[param: MarshalAs(UnmanagedType.BStr), In]
			[MethodImpl(MethodImplOptions.InternalCall)]
			set;
		}
	}

	/// <summary>
	/// Each enum is matched to the library's type by the scope Guid and full name in
	/// TypeIdentifier. Its members are ordinals starting at 0, so here Detail is 0 and Total is 1.
	/// </summary>
	[TypeIdentifier("8b42efd1-11de-4af5-8f95-2901702d7a46", "Objets100cLib.CompteAType")]
	public enum CompteAType
	{
		CompteATypeDetail,
		CompteATypeTotal
	}

	[TypeIdentifier("8b42efd1-11de-4af5-8f95-2901702d7a46", "Objets100cLib.CompteGType")]
	public enum CompteGType
	{
		CompteGTypeDetail,
		CompteGTypeTotal
	}

	/// <summary>
	/// Debit is 0 and Credit is 1, the integers the library exchanges for the entry direction.
	/// </summary>
	[TypeIdentifier("8b42efd1-11de-4af5-8f95-2901702d7a46", "Objets100cLib.EcritureSensType")]
	public enum EcritureSensType
	{
		EcritureSensTypeDebit,
		EcritureSensTypeCredit
	}

	/// <summary>
	/// Twenty-two members numbered 0 to 21, in order: FieldTypeShort is 0, FieldTypePStr is 7 and
	/// FieldTypeMontant is 19.
	/// </summary>
	[TypeIdentifier("8b42efd1-11de-4af5-8f95-2901702d7a46", "Objets100cLib.FieldType")]
	public enum FieldType
	{
		FieldTypeShort,
		FieldTypeLong,
		FieldTypeDate,
		FieldTypeChar,
		FieldTypeByte,
		FieldTypeFloat,
		FieldTypeDouble,
		FieldTypePStr,
		FieldTypeCStr,
		FieldTypeChaine,
		FieldTypeStruct,
		FieldTypeNumStr,
		FieldTypeCptStr,
		FieldTypeLDate,
		FieldTypeTime,
		FieldTypeConstante,
		FieldTypePwdStr,
		FieldTypeUShort,
		FieldTypeULong,
		FieldTypeMontant,
		FieldTypePath,
		/// <summary>
		/// FieldTypeTable is 21. Adding a member anywhere but the end would shift every later value
		/// and misread the type that IBIField reports.
		/// </summary>
		FieldTypeTable
	}
}
