/*
 * Fixed-layout record structs are filled field by field from an IPositionSource. TableIndex names
 * integer codes and maps a subset of them to static Int32 arrays. ReflectionHelpers walks
 * IMetaType graphs through declaring and nested types. It builds type lists, composes dotted names
 * and searches enclosing types for a method whose parameter types match.
 */
namespace Catalog {
	using System;

	internal struct HeaderRecord {

		public UInt32 Flags;

		public UInt32 Offset;

		public Int32 Count;

		public Int32 Size;

		public Int32 Limit;

		/// <summary>
		/// Fields are filled by successive calls on the same source, so keep this call order when
		/// fields are added or moved. The argument 80 equals TableIndex.Code80, one of the codes
		/// GetTable accepts.
		/// </summary>
		public HeaderRecord(IPositionSource source) {
			this.Flags = source.GetHash();
			this.Offset = source.GetHash();
			this.Count = source.GetSize();
			this.Size = source.GetSize();
			this.Limit = source.Remap(80);
		}
	}

	internal struct SectionRecord {

		public UInt32 Token;

		public UInt32 Flags;

		public Int32 Index;

		public Int32 Length;

		/// <summary>
		/// Reads two hashes, a size and a remapped value in that order; the 80 passed to Remap is
		/// TableIndex.Code80.
		/// </summary>
		public SectionRecord(IPositionSource source) {
			this.Token = source.GetHash();
			this.Flags = source.GetHash();
			this.Index = source.GetSize();
			this.Length = source.Remap(80);
		}
	}

	internal struct CompactRecord {

		public UInt16 Kind;

		public UInt16 Flags;

		public Int32 Extent;

		public Int32 Index;

		/// <summary>
		/// Unlike the other records, this one reads 16-bit values first, then Remap with code 82
		/// (Code82), then a size.
		/// </summary>
		public CompactRecord(IPositionSource source) {
			this.Kind = source.GetShortCode();
			this.Flags = source.GetShortCode();
			this.Extent = source.Remap(82);
			this.Index = source.GetSize();
		}
	}

	internal struct PairRecord {

		public Int32 Base;

		public Int32 Mask;

		public PairRecord(IPositionSource source) {
			// Base comes from Remap with code 72 (Code72) before Mask is read, so the two calls
			// must not swap.
			this.Base = source.Remap(72);
			this.Mask = source.GetLength();
		}
	}

	internal struct SizedRecord {

		public Int32 Start;

		public Int32 Span;

		public SizedRecord(IPositionSource source) {
			// Lookup takes 42, which is Code42 and not one of the codes GetTable maps; Remap then
			// takes 64 (Code64).
			this.Start = source.Lookup(42);
			this.Span = source.Remap(64);
		}
	}

	internal struct TableIndex {

		public const Int32 Code0 = 0;

		public const Int32 Code1 = 1;

		public const Int32 Code2 = 2;

		public const Int32 Code3 = 3;

		public const Int32 Code4 = 4;

		public const Int32 Code5 = 5;

		public const Int32 Code6 = 6;

		public const Int32 Code7 = 7;

		public const Int32 Code8 = 8;

		public const Int32 Code9 = 9;

		public const Int32 Code10 = 10;

		public const Int32 Code11 = 11;

		public const Int32 Code12 = 12;

		public const Int32 Code13 = 13;

		public const Int32 Code14 = 14;

		public const Int32 Code15 = 15;

		public const Int32 Code16 = 16;

		public const Int32 Code17 = 17;

		public const Int32 Code18 = 18;

		public const Int32 Code19 = 19;

		public const Int32 Code20 = 20;

		public const Int32 Code21 = 21;

		public const Int32 Code22 = 22;

		public const Int32 Code23 = 23;

		public const Int32 Code24 = 24;

		public const Int32 Code25 = 25;

		public const Int32 Code26 = 26;

		public const Int32 Code27 = 27;

		public const Int32 Code28 = 28;

		public const Int32 Code29 = 29;

		public const Int32 Code30 = 30;

		public const Int32 Code31 = 31;

		public const Int32 Code32 = 32;

		public const Int32 Code33 = 33;

		public const Int32 Code34 = 34;

		public const Int32 Code35 = 35;

		public const Int32 Code36 = 36;

		public const Int32 Code37 = 37;

		public const Int32 Code38 = 38;

		public const Int32 Code39 = 39;

		public const Int32 Code40 = 40;

		public const Int32 Code41 = 41;

		public const Int32 Code42 = 42;

		public const Int32 Code43 = 43;

		public const Int32 Code44 = 44;

		public const Int32 Code64 = 64;

		public const Int32 Code65 = 65;

		public const Int32 Code66 = 66;

		public const Int32 Code67 = 67;

		public const Int32 Code68 = 68;

		public const Int32 Code69 = 69;

		public const Int32 Code70 = 70;

		public const Int32 Code71 = 71;

		public const Int32 Code72 = 72;

		public const Int32 Code73 = 73;

		public const Int32 Code80 = 80;

		public const Int32 Code81 = 81;

		public const Int32 Code82 = 82;

		public const Int32 Code97 = 97;

		public const Int32 Code99 = 99;

		public const Int32 Code101 = 101;

		public const Int32 Code102 = 102;

		public const Int32 Code103 = 103;

		public const Int32 Code112 = 112;

		private static Int32[] Table64;

		private static Int32[] Table65;

		private static Int32[] Table66;

		private static Int32[] Table67;

		private static Int32[] Table68;

		private static Int32[] Table69;

		private static Int32[] Table70;

		private static Int32[] Table71;

		private static Int32[] Table72;

		private static Int32[] Table73;

		private static Int32[] Table80;

		private static Int32[] Table81;

		private static Int32[] Table82;

		/// <summary>
		/// Only codes 64 to 73 and 80 to 82 have tables. For example, GetTable(70) returns Table70,
		/// while GetTable(74) or GetTable(0) reaches the default branch and throws the exception
		/// built by TagMarkerA.Create with "ERROR0039".
		/// </summary>
		public static Int32[] GetTable(Int32 code) {
			switch (code) {
				case 64: {
					return TableIndex.Table64;
				}
				case 65: {
					return TableIndex.Table65;
				}
				case 66: {
					return TableIndex.Table66;
				}
				case 67: {
					return TableIndex.Table67;
				}
				case 68: {
					return TableIndex.Table68;
				}
				case 69: {
					return TableIndex.Table69;
				}
				case 70: {
					return TableIndex.Table70;
				}
				case 71: {
					return TableIndex.Table71;
				}
				case 72: {
					return TableIndex.Table72;
				}
				case 73: {
					return TableIndex.Table73;
				}
				case 80: {
					return TableIndex.Table80;
				}
				case 81: {
					return TableIndex.Table81;
				}
				case 82: {
					return TableIndex.Table82;
				}
				default: {
					throw TagMarkerA.Create("ERROR0039");
				}
			}
		}
	}

	internal sealed class ReflectionHelpers {

		private ReflectionHelpers() {
		}

		/// <summary>
		/// True only when the type is assignable from MemberFlags' required type and EmptyMarker
		/// reports false for the excluded type; otherwise false without consulting EmptyMarker.
		/// </summary>
		public static Boolean IsRelevantMember(IMetaType type) {
			if (type.IsAssignableFromType(MemberFlags.GetRequiredType())) {
				return !EmptyMarker.Invoke(type, MemberFlags.GetExcludedType());
			}
			return false;
		}

		/// <summary>
		/// A null type yields the empty array allocated up front rather than null. The list starts
		/// with the type's own nested types. Nested types of its declaring type come next, then
		/// nested types of each nested type. Each of these candidates is appended through
		/// InstanceHolder27 only when ValueHolder88 returns true for it.
		/// </summary>
		public static IMetaType[] GetAllInterfaces(IMetaType type) {
			IMetaType[] array = new IMetaType[0];
			IMetaType[] result;
			if (type != null) {
				System.Collections.ArrayList arrayList = DefaultHolder19.Create(type.GetNestedTypes());
				if (type.DeclaringType() != null) {
					IMetaType[] outerTypes = type.DeclaringType().GetNestedTypes();
					for (Int32 index = 0; index < outerTypes.Length; index++) {
						IMetaType item = outerTypes[index];
						if (ValueHolder88.Invoke(arrayList, item)) {
							InstanceHolder27.Invoke(arrayList, item);
						}
					}
				}
				IMetaType[] nestedTypes = type.GetNestedTypes();
				for (Int32 index2 = 0; index2 < nestedTypes.Length; index2++) {
					IMetaType nestedType = nestedTypes[index2];
					IMetaType[] innerTypes = nestedType.GetNestedTypes();
					for (Int32 index3 = 0; index3 < innerTypes.Length; index3++) {
						IMetaType innerType = innerTypes[index3];
						if (ValueHolder88.Invoke(arrayList, innerType)) {
							InstanceHolder27.Invoke(arrayList, innerType);
						}
					}
				}
				// The result array is sized from SharedHolder33 on the list and filled by
				// ValueHolder71 starting at index 0.
				array = new IMetaType[SharedHolder33.Invoke(arrayList)];
				ValueHolder71.Invoke(arrayList, array, 0);
				result = array;
			} else {
				result = array;
			}
			return result;
		}

		/// <summary>
		/// The type must be non-null, because DeclaringType is called on it directly. The declaring
		/// type, when present, goes first, followed by everything GetAllInterfaces returns.
		/// </summary>
		public static IMetaType[] GetInterfaceHierarchy(IMetaType type) {
			System.Collections.ArrayList arrayList = SingletonHolder22.Create();
			if (type.DeclaringType() != null) {
				SharedHolder18.Invoke(arrayList, type.DeclaringType());
			}
			BeaconHolder.Invoke(arrayList, GetAllInterfaces(type));
			IMetaType[] array = new IMetaType[SharedHolder33.Invoke(arrayList)];
			ValueHolder71.Invoke(arrayList, array, 0);
			return array;
		}

		/// <summary>
		/// Recurses up the Parent chain, so a type with no parent contributes its Namespace. Each
		/// deeper level passes the parent's result, Type.Delimiter ('.') and its own Label to
		/// SingletonHolder03.Create. A null type gives an empty string.
		/// </summary>
		public static String GetQualifiedName(IMetaType type) {
			String result;
			if (type != null && type.Parent() != null) {
				String text = ReflectionHelpers.GetQualifiedName(type.Parent());
				Char delimiter = Type.Delimiter;
				result = SingletonHolder03.Create(text, ValueHolder91.Create(ref delimiter), type.Label());
			} else if (type != null) {
				result = type.Namespace();
			} else {
				result = string.Empty;
			}
			return result;
		}

		public static String GetNameWithArguments(IMetaType type) {
			String result;
			if (type != null) {
				// Passes the type's namespace, a comma and its assembly's namespace to
				// SingletonHolder03.Create.
				result = SingletonHolder03.Create(type.Namespace(), ",", type.Assembly().Namespace());
			} else {
				result = string.Empty;
			}
			return result;
		}

		public static IMetaGenericType FindMatchingMethod(IMetaGenericType method) {
			IMetaType declaringType = method.Parent().DeclaringType();
			IMetaProperty[] items = method.GetItems();
			// Parameter types are collected in the order GetItems returns them, since FindMethod
			// matches against this array.
			IMetaType[] array = new IMetaType[items.Length];
			Int32 index = 0;
			foreach (IMetaProperty property in items) {
				array[index++] = property.PropertyType();
			}
			System.Collections.ArrayList arrayList = SingletonHolder22.Create();
			// Walks outward from the declaring type of the method's parent, adding each enclosing
			// type until DeclaringType returns null. ResolveMarker then runs on the list before it
			// is enumerated.
			while (declaringType != null) {
				SharedHolder18.Invoke(arrayList, declaringType);
				declaringType = declaringType.DeclaringType();
			}
			ResolveMarker.Invoke(arrayList);
			System.Collections.IEnumerator enumerator = UShortMarker.Invoke(arrayList);
			// The first type whose FindMethod succeeds wins. The finally block disposes the
			// enumerator even when the loop returns early.
			try {
				while (InstanceHolder19.Invoke(enumerator)) {
					IMetaType candidateType = (IMetaType)ValueHolder70.Invoke(enumerator);
					IMetaGenericType match = candidateType.FindMethod(method.Label(), array, null);
					if (match != null) {
						return match;
					}
				}
			} finally {
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null) {
					SharedHolder34.Invoke(disposable);
				}
			}
			// Falls back to the nested types of the method's parent. Null means neither search
			// found a match.
			foreach (IMetaType nestedType in method.Parent().GetNestedTypes()) {
				IMetaGenericType nestedMatch = nestedType.FindMethod(method.Label(), array, null);
				if (nestedMatch != null) {
					return nestedMatch;
				}
			}
			return null;
		}
	}
}
