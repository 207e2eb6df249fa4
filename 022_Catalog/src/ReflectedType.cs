/*
 * Models one type read from a metadata archive, or a type built from names, with one constructor
 * for each way a type is produced: a record with a token, a plain or dotted name, a nested name
 * with a known parent, an array, a generic parameter-like form, or a definition plus type
 * arguments. Most predicates mask the stored AccessFlags4 value, and a few compare names by
 * walking DeclaringType() links. Names, parent, interfaces and member lists are computed on first
 * request and cached in fields. Methods and fields are loaded together by EnsureMembersLoaded,
 * which also fills the membersByToken table used by the member lookups.
 */
using System;
using System.Collections;
using System.Text;

namespace Catalog {
	internal sealed class ReflectedType : ReflectedTypeBase, IMetaType, IRecord {
		/// <summary>
		/// Backing row: Checksum is read as the name's string offset, Width as the declaring type's
		/// reference, Height and Depth as the first method and first field references.
		/// </summary>
		private ExtendedRecord definition;
		private String name;
		private String qualifiedName;
		private AccessFlags4 attributes;
		/// <summary>
		/// parent may legitimately stay null, so parentResolved rather than a null check records
		/// that the NestedClassTable scan has run.
		/// </summary>
		private IMetaType parent;
		private bool parentResolved;
		private IMetaType[] interfaces;
		private IMetaType declaringType;
		private IMetaGenericType[] constructors;
		private IMetaGenericType[] methods;
		private IMetaType[] nestedTypes;
		private IDescriptor2[] fields;
		private IRecordSet[] allAttributes;
		private IMetaField[] declaredFields;
		/// <summary>
		/// Non-null root makes IsConstructor() true; it is set to this when the archive reports
		/// child references or after SetGenericArguments, and to the definition in the instance
		/// constructor.
		/// </summary>
		private IMetaType root;
		private IMetaType[] children;
		/// <summary>
		/// Set only by the seven-argument constructor, together with fieldFlags and
		/// genericInstance.
		/// </summary>
		private bool isFlagsEnum;
		/// <summary>
		/// Holds the array rank for the array constructor and the position argument for the
		/// seven-argument constructor.
		/// </summary>
		private int rank;
		private FieldFlags fieldFlags;
		private IMetaGenericType genericInstance;
		/// <summary>
		/// Keyed by each loaded method's or field's Length(); an empty table is what
		/// EnsureMembersLoaded reads as not yet loaded.
		/// </summary>
		private Hashtable membersByToken = new Hashtable();

		/// <summary>
		/// definition must be assigned before Name() runs here, because Name() reads
		/// definition.Checksum; name is cleared so that call does the archive read.
		/// </summary>
		internal ReflectedType(TreeNode node, ExtendedRecord record, int token) : base((IMetaType)null, token, record.Length, node) {
			definition = record;
			attributes = record.Kind;
			name = null;
			children = node.GetArchive().ReadTypeReferences(token, Name(), this);
			if (children.Length != 0) {
				root = this;
			}
		}

		/// <summary>
		/// With a non-negative ShortMarker position, typeName is split around it into label and
		/// name and kept whole as the qualified name; otherwise typeNamespace is prefixed with "."
		/// unless ImportMarker returns 0 for it.
		/// </summary>
		internal ReflectedType(string typeNamespace, string typeName) : base(typeName) {
			int separator = ShortMarker.Call(typeName, '.');
			if (separator >= 0) {
				SetLabel(UmberHolder.Call(typeName, separator + 1));
				name = InstanceHolder05.Call(typeName, 0, separator);
				qualifiedName = typeName;
			} else {
				name = typeNamespace;
				qualifiedName = ValueHolder38.Invoke(ImportMarker.Call(typeNamespace) == 0 ? "" : ValueHolder38.Invoke(typeNamespace, "."), typeName);
			}
			attributes = AccessFlags4.None;
		}

		/// <summary>
		/// Marking the parent resolved keeps Parent() from scanning NestedClassTable and replacing
		/// the given parent.
		/// </summary>
		internal ReflectedType(string typeNamespace, string typeName, IMetaType parentType) : base(typeName) {
			name = typeNamespace;
			parent = parentType;
			parentResolved = true;
			qualifiedName = SingletonHolder03.Invoke(parentType.Namespace(), ValueHolder91.Invoke(ref StringTable.Entries[3]), typeName);
			attributes = AccessFlags4.None;
		}

		/// <summary>
		/// Name and qualified name are set to empty rather than null, so Name() and Namespace()
		/// return them without rebuilding.
		/// </summary>
		internal ReflectedType(string typeName, int arrayRank) : base(typeName, arrayRank) {
			name = string.Empty;
			qualifiedName = string.Empty;
			attributes = AccessFlags4.None;
			rank = arrayRank;
		}

		/// <summary>
		/// The chained constructor sets a qualified name first; it is replaced only when a
		/// declaring type is given, or when the method has a parent and genericCount is above zero,
		/// in which case the prefix joins the parent's namespace, ".", the method label, "`" and
		/// the count.
		/// </summary>
		internal ReflectedType(string typeNamespace, string typeName, uint flags, int position, ReflectedType declaring, IMetaGenericType method, int genericCount) : this(typeNamespace, typeName) {
			if (declaring != null) {
				qualifiedName = SingletonHolder03.Invoke(declaring.Namespace(), ".", typeName);
			} else if (method != null) {
				if (method.Parent() != null && genericCount > 0) {
					string prefix = VirtualMarker.Invoke(new string[] { method.Parent().Namespace(), ".", method.Label(), "`", SingletonHolder28.Invoke(ref genericCount) });
					qualifiedName = SingletonHolder03.Invoke(prefix, ".", typeName);
				}
			}
			isFlagsEnum = true;
			fieldFlags = (FieldFlags)flags;
			rank = position;
			genericInstance = method;
		}

		/// <summary>
		/// The instance shares label, module, name, qualified name and record with its definition;
		/// root points back at the definition and children hold the arguments.
		/// </summary>
		internal ReflectedType(ReflectedType definitionType, IMetaType[] arguments) : base(definitionType.Label(), (TreeNode)definitionType.Module()) {
			root = definitionType;
			children = arguments;
			name = definitionType.Name();
			qualifiedName = definitionType.Namespace();
			definition = definitionType.TypeDefinition();
		}

		public AccessFlags4 Attributes() { return attributes; }

		/// <summary>
		/// Each predicate from here to IsGeneric compares the same AllAccess field with a different
		/// value, so at most one of them is true for a given attributes value.
		/// </summary>
		public bool IsAbstract() {
			return (attributes & AccessFlags4.AllAccess) == 0;
		}

		public bool IsSealed() {
			return (attributes & AccessFlags4.AllAccess) == AccessFlags4.Read;
		}

		public bool IsInterface() {
			return (attributes & AccessFlags4.AllAccess) == AccessFlags4.Write;
		}

		public bool IsClass() {
			return (attributes & AccessFlags4.AllAccess) == AccessFlags4.ReadWrite;
		}

		public bool IsValueType() {
			return (attributes & AccessFlags4.AllAccess) == AccessFlags4.Execute;
		}

		public bool IsEnum() {
			return (attributes & AccessFlags4.AllAccess) == AccessFlags4.Modify;
		}

		public bool IsPrimitive() {
			return (attributes & AccessFlags4.AllAccess) == AccessFlags4.Control;
		}

		public bool IsGeneric() {
			return (attributes & AccessFlags4.AllAccess) == AccessFlags4.AllAccess;
		}

		/// <summary>
		/// IsNested, IsArray and IsPointer likewise test separate values of the Extended field.
		/// </summary>
		public bool IsNested() {
			return (attributes & AccessFlags4.Extended) == 0;
		}

		public bool IsArray() {
			return (attributes & AccessFlags4.Extended) == AccessFlags4.Archive;
		}

		public bool IsPointer() {
			return (attributes & AccessFlags4.Extended) == AccessFlags4.Hidden;
		}

		public bool IsByRef() {
			// A type with no Compressed bits set is reported by-ref unless IsAssignableFromType
			// finds the marker type among its declaring types; any Compressed bit gives false.
			if ((attributes & AccessFlags4.Compressed) == 0) {
				return !IsAssignableFromType(MemberFlags.GetMarkerType());
			}
			return false;
		}

		public bool IsRequired() {
			return (attributes & AccessFlags4.Pinned) != 0;
		}

		public bool IsLiteral() {
			return (attributes & AccessFlags4.Device) != 0;
		}

		public bool IsPublic() {
			return (attributes & AccessFlags4.Compressed) == AccessFlags4.Compressed;
		}

		public bool IsPrivate() {
			// A type whose own namespace matches ValueType or Enum returns false here; otherwise
			// only its DeclaringType() chain is checked against ValueType.
			if (ValueHolder04.Invoke(Namespace(), InstanceHolder43.Call(ErrorValue.Invoke(typeof(ValueType).TypeHandle)))
			|| ValueHolder04.Invoke(Namespace(), InstanceHolder43.Call(ErrorValue.Invoke(typeof(Enum).TypeHandle))))
				return false;

			return IsAssignableFromType(ErrorValue.Invoke(typeof(ValueType).TypeHandle));
		}

		public bool IsProtected() {
			return (attributes & AccessFlags4.Temporary) != 0;
		}

		public bool IsStatic() {
			return (attributes & AccessFlags4.Sparse) != 0;
		}

		public bool IsFinal() {
			// A type whose own namespace matches Enum counts as final, unlike IsPrivate, which
			// rejects that case.
			if (ValueHolder04.Invoke(Namespace(), InstanceHolder43.Call(ErrorValue.Invoke(typeof(Enum).TypeHandle))))
				return true;

			return IsAssignableFromType(ErrorValue.Invoke(typeof(Enum).TypeHandle));
		}

		public bool IsVirtual() {
			return (attributes & AccessFlags4.Reparse) != 0;
		}

		public bool IsSpecial() {
			// A set Offline bit decides the answer at once; HasSpecialBase is consulted only when
			// that bit is clear.
			if ((attributes & AccessFlags4.Offline) == 0)
				return HasSpecialBase();

			return true;
		}

		/// <summary>
		/// The walk starts at BaseType(), which is this type itself unless IsFinal() holds and a
		/// matching field is found, and then follows DeclaringType() links until one matches Enum
		/// or Delegate or the chain ends.
		/// </summary>
		private bool HasSpecialBase() {
			IMetaType current = BaseType();
			while (current != null) {
				if (ValueHolder04.Invoke(current.Namespace(), InstanceHolder43.Call(ErrorValue.Invoke(typeof(Enum).TypeHandle)))
						|| ValueHolder04.Invoke(current.Namespace(), InstanceHolder43.Call(ErrorValue.Invoke(typeof(Delegate).TypeHandle))))
					return true;

				current = current.DeclaringType();
			}

			return false;
		}

		public bool IsHidden() {
			return (attributes & AccessFlags4.NotIndexed) != 0;
		}

		public bool IsSynchronized() {
			return (attributes & AccessFlags4.Combined) == 0;
		}

		public bool IsExtern() {
			return (attributes & AccessFlags4.Combined) == AccessFlags4.Virtual;
		}

		public bool IsVisible() {
			return (attributes & AccessFlags4.Combined) == AccessFlags4.Recall;
		}

		public bool IsSerializable() {
			// Same pattern as IsFinal: a direct namespace match returns true, otherwise declaring
			// types are searched.
			if (ValueHolder04.Invoke(Namespace(), InstanceHolder43.Call(ErrorValue.Invoke(typeof(Array).TypeHandle))))
				return true;

			return IsAssignableFromType(ErrorValue.Invoke(typeof(Array).TypeHandle));
		}

		public bool IsDefined() {
			return false;
		}

		public IMetaType Root()
		{
			return root;

		}

		public bool IsConstructor() {
			return root != null;
		}

		public bool IsBoxed() {
			return false;
		}

		public IMetaType[] Children() {
			// A fresh empty array is returned instead of null, so callers can iterate without a
			// check; it is not cached.
			if (children == null)
				return new IMetaType[0];

			return children;

		}

		public bool IsReadOnly() {
			return false;
		}

		public bool IsOptional() {
			return TypeTraits.IsOptional(this);
		}

		public bool IsInitOnly() {
			return false;
		}

		public bool IsCompilerGenerated() {
			return false;
		}

		public bool IsEventHandler() {
			return false;
		}

		public bool IsMarshalled() {
			return false;
		}

		public bool IsComObject() {
			if (ValueHolder04.Invoke(Namespace(), InstanceHolder43.Call(ErrorValue.Invoke(typeof(MarshalByRefObject).TypeHandle))))
				return true;

			return IsAssignableFromType(ErrorValue.Invoke(typeof(MarshalByRefObject).TypeHandle));
		}

		public bool IsFlagsEnum() {
			return isFlagsEnum;
		}

		public int Rank() {
			return rank;
		}

		public IResource Module() {
			return OwnerNode();
		}

		public IRecordProvider Assembly() {
			return OwnerNode().Location();
		}

		public String Namespace() {
			// Built on first call and then cached; a type with a parent uses the parent's
			// qualified name, StringTable entry 3 and the label, otherwise the name and "." prefix
			// rule from the two-string constructor.
			if (qualifiedName == null)
			{
				if (Parent() != null)
				{
					qualifiedName = SingletonHolder03.Invoke(Parent().Namespace(), ValueHolder91.Invoke(ref StringTable.Entries[3]), Label());
				}
				else
				{
					var typeNamespace = Name();
					qualifiedName = ValueHolder38.Invoke(ImportMarker.Call(typeNamespace) == 0 ? "" : ValueHolder38.Invoke(typeNamespace, "."), Label());
				}
			}

			return qualifiedName;

		}

		public String Name() {
			if (name == null) {
				// Read once from the archive at definition.Checksum; when ImportMarker gives 0 for
				// the result and a parent exists, the parent's name is used instead.
				name = OwnerNode().GetArchive().ReadStringAt(definition.Checksum);
				if (ImportMarker.Call(name) == 0 && Parent() != null)
					name = Parent().Name();
			}
			return name;
		}

		public IMetaType[] NestedTypes()
		{
			return new IMetaType[0];
		}

		public GenericArgumentProvider GenericDefinition() {
			return new GenericArgumentProvider();
		}

		public IMetaType DeclaringType() {
			// Only a non-null result is cached, so a zero Width or a failed Find leaves the field
			// null and the lookup runs again on the next call.
			if (declaringType == null) {
				if (definition.Width != 0)
					declaringType = OwnerNode().Find(definition.Width);
			}

			return declaringType;
		}

		public IMetaType BaseType() {
			// Only for types where IsFinal() holds: the first field for which IsDeleted() is true
			// and whose label matches "value__" supplies its Owner(); every other case returns
			// this.
			if (IsFinal()) {
				foreach (IDescriptor2 field in GetFields2())
					if (field.IsDeleted())
						if (ValueHolder04.Invoke(field.Label(), "value__" ))
							return field.Owner() ;
			}

			return this;
		}

		public IMetaType ElementType() {
			return this;
		}

		public IMetaType ContainingType() {
			return null;
		}

		public IMetaGenericType GenericInstance() {
			return genericInstance;
		}

		public override IMetaType Parent()
		{
			// Scans NestedClassTable for the first row whose First equals this type's Length() and
			// resolves Second; parentResolved is set even when no row or no owner node is found,
			// so a null parent is cached too.
			if (!parentResolved) {
				if (OwnerNode() != null) {
					var rows = OwnerNode().GetArchive().TildeStream().NestedClassTable() ;
					for (int i = 0, length = rows.Length; i < length; i++) {
						if (rows[i].First == Length()) {
							parent = OwnerNode().Find(rows[i].Second) ;
							break;
						}
					}
				}

				parentResolved = true;
			}

			return parent ;
		}

		public ExtendedRecord TypeDefinition() {
			return definition ;
		}

		public IMetaGenericType ResolveMethod(IMetaType[] parameterTypes, BitFlags[] modifiers) {
			// Returns the first method from GetMethods() whose parameter count equals the argument
			// count and whose parameter types are the same instances, in order; for arguments (A,
			// B), only a two-parameter candidate whose types are A then B matches.
			int count = parameterTypes.Length;
			IMetaGenericType[] candidates = GetMethods();
			for (int i = 0; i < candidates.Length; i++) {
				IMetaProperty[] parameters = candidates[i].GetItems();
				if (count == parameters.Length) {
					bool mismatch = false;
					for (int j = 0; j < count; j++) {
						// Casting both sides to object forces a reference comparison, so no
						// overloaded == on the type classes is used.
						if ((object)parameters[j].PropertyType() != (object)parameterTypes[j]) {
							mismatch = true;
							break;
						}
					}
					if (!mismatch)
						return candidates[i];
				}
			}
			return null;
		}

		public IMetaGenericType[] GetMethods() {
			if (methods == null)
				EnsureMembersLoaded();

			return methods;
		}

		public IMetaGenericType FindMethod(string methodName, IMetaType[] parameterTypes, BitFlags[] modifiers) {
			int count = parameterTypes.Length;
			// Searches GetConstructors(), considering only candidates for which DefaultHolder08 on
			// the label and methodName returns false, then applies the same count and identity
			// match as ResolveMethod.
			IMetaGenericType[] candidates = GetConstructors();
			for (int i = 0; i < candidates.Length; i++) {
				if (!DefaultHolder08.Invoke(candidates[i].Label(), methodName)) {
					IMetaProperty[] parameters = candidates[i].GetItems();
					if (count == parameters.Length) {
						bool mismatch = false;
						for (int j = 0; j < count; j++) {
							if ((object)parameters[j].PropertyType() != (object)parameterTypes[j]) {
								mismatch = true;
								break;
							}
						}
						if (!mismatch)
							return candidates[i];
					}
				}
			}
			return null;
		}

		public IMetaGenericType FindMethod(string methodName) {
			// Returns the first entry of GetConstructors() whose label ValueHolder04 matches, or
			// null.
			IMetaGenericType[] candidates = GetConstructors();
			for (int i = 0; i < candidates.Length; i++) {
				if (ValueHolder04.Invoke(candidates[i].Label(), methodName))
					return candidates[i];
			}
			return null;
		}

		public IMetaGenericType[] GetConstructors() {
			// constructors and methods are filled together by LoadMethods, so either getter loads
			// both lists.
			if (constructors == null)
				EnsureMembersLoaded();

			return constructors;
		}

		public IDescriptor2 FindField(string fieldName) {
			IDescriptor2[] candidates = GetFields2();
			for (int i = 0; i < candidates.Length; i++) {
				if (ValueHolder04.Invoke(candidates[i].Label(), fieldName))
					return candidates[i];
			}
			return null;
		}

		public IDescriptor2[] GetFields2() {
			if (fields == null)
				EnsureMembersLoaded();

			return fields;
		}

		public IMetaType GetNestedType(string typeName) {
			IMetaType[] candidates = GetNestedTypes();
			// GetNestedTypes returns null when there is no owner node, hence this guard.
			if (candidates != null) {
				for (int i = 0; i < candidates.Length; i++) {
					if (ValueHolder04.Invoke(candidates[i].Namespace(), typeName))
						return candidates[i];
				}
			}
			return null;
		}

		public IMetaType[] GetNestedTypes() {
			// Collects the type found for every InterfaceImplTable row whose Base equals this
			// type's Length(); without an owner node nothing is cached and null is returned.
			if (nestedTypes == null) {
				ArrayList list = SingletonHolder22.Invoke();
				if (OwnerNode() != null) {
					WeightRecord[] rows = OwnerNode().GetArchive().TildeStream().InterfaceImplTable();
					for (int i = 0; i < rows.Length; i++) {
						if (rows[i].Base == Length())
							SharedHolder18.Call(list, OwnerNode().Find(rows[i].Extent));
					}
					nestedTypes = new IMetaType[SharedHolder33.Call(list)];
					ValueHolder71.Call(list, nestedTypes, 0);
				}
			}
			return nestedTypes;
		}

		public IMetaType FindNestedType(string typeName) {
			// Matches against GetInterfaces() by Label().
			IMetaType[] candidates = GetInterfaces();
			for (int i = 0; i < candidates.Length; i++) {
				if (ValueHolder04.Invoke(candidates[i].Label(), typeName))
					return candidates[i];
			}
			return null;
		}

		public IRecord GetGenericArgument(int token) {
			// Members are loaded first so the token lookup in membersByToken can succeed.
			EnsureMembersLoaded();
			return (IRecord)InstanceHolder39.Call(membersByToken, token);
		}

		public IMetaField GetField(string fieldName) {
			IMetaField[] candidates = GetDeclaredFields();
			for (int i = 0; i < candidates.Length; i++) {
				if (ValueHolder04.Invoke(candidates[i].Label(), fieldName))
					return candidates[i];
			}
			return null;
		}

		public IMetaField[] GetDeclaredFields() {
			// The EventMapTable row for this type gives the first token; the next map row gives
			// the end, or for the last map row a token built from table kind 20 and the EventTable
			// length. With bounds of rows 3 and 7, entries for rows 3 to 6 are built. When no row
			// matches, an empty array is cached.
			if (declaredFields == null) {
				MetadataReader reader = OwnerNode().GetArchive();
				BaseSize[] map = reader.TildeStream().EventMapTable();
				for (int i = 0; i < map.Length; i++) {
					if (map[i].Base == Length()) {
						int first = map[i].Span;
						int last = reader.MakeToken(20, reader.TildeStream().EventTable().Length);
						if (i != map.Length - 1)
							last = map[i + 1].Span;
						first = reader.GetRowIndex(first);
						last = reader.GetRowIndex(last);
						SlotRecord[] rows = reader.TildeStream().EventTable();
						declaredFields = new IMetaField[last - first];
						for (int row = first; row < last; row++)
							declaredFields[row - first] = new ElementNode(this, rows[row], reader.MakeToken(20, row));
						return declaredFields;
					}
				}
				declaredFields = new IMetaField[0];
			}
			return declaredFields;
		}

		public IRecordSet[] FindAttributes(string attributeName) {
			ArrayList list = SingletonHolder22.Invoke();
			IRecordSet[] all = GetAllAttributes();
			for (int i = 0; i < all.Length; i++) {
				// Every attribute for which InstanceHolder37 accepts its label and attributeName
				// is kept; the result is a new array on each call.
				if (InstanceHolder37.Call(all[i].Label(), attributeName))
					SharedHolder18.Call(list, all[i]);
			}
			return (IRecordSet[])ValueHolder13.Call(list, ErrorValue.Invoke(typeof(IRecordSet).TypeHandle));
		}

		public IRecordSet[] GetAllAttributes() {
			// Same range rule as GetDeclaredFields, applied to PropertyMapTable offsets and
			// PropertyTable rows with table kind 23.
			if (allAttributes == null) {
				MetadataReader reader = OwnerNode().GetArchive();
				BaseSpan[] map = reader.TildeStream().PropertyMapTable();
				for (int i = 0; i < map.Length; i++) {
					if (map[i].Base == Length()) {
						int first = map[i].Offset;
						int last = reader.MakeToken(23, reader.TildeStream().PropertyTable().Length);
						if (i != map.Length - 1)
							last = map[i + 1].Offset;
						first = reader.GetRowIndex(first);
						last = reader.GetRowIndex(last);
						FormatRecord[] rows = reader.TildeStream().PropertyTable();
						allAttributes = new IRecordSet[last - first];
						for (int row = first; row < last; row++)
							allAttributes[row - first] = new IItemSource(this, rows[row], reader.MakeToken(23, row));
						return allAttributes;
					}
				}
				allAttributes = new IRecordSet[0];
			}
			return allAttributes;
		}

		public IMetaType[] GetInterfaces() {
			if (interfaces == null) {
				// Reads NestedClassTable in the opposite direction from Parent(): rows whose
				// Second equals this type's Length() contribute the type found for First.
				PairRecord2[] rows = OwnerNode().GetArchive().TildeStream().NestedClassTable();
				int count = rows.Length;
				ArrayList list = SingletonHolder22.Invoke();
				for (int i = 0; i < count; i++) {
					if (rows[i].Second == Length())
						SharedHolder18.Call(list, OwnerNode().Find(rows[i].First));
				}
				interfaces = new IMetaType[SharedHolder33.Call(list)];
				// The copy is skipped for an empty list, leaving a zero-length cached array.
				if (SharedHolder33.Call(list) != 0)
					ValueHolder71.Call(list, interfaces, 0);
			}
			return interfaces;
		}

		IRecord[] IMetaType.FindMembers(string memberName) {
			EnsureMembersLoaded();
			ArrayList list = SingletonHolder22.Invoke();
			// Every loaded member is checked by label; the finally block disposes the enumerator
			// when it implements IDisposable, even if the scan throws.
			IEnumerator enumerator = SharedHolder09.Call(SecondaryMarker.Call(membersByToken));
			try {
				while (InstanceHolder19.Call(enumerator)) {
					IRecord member = (IRecord)ValueHolder70.Call(enumerator);
					if (ValueHolder04.Invoke(member.Label(), memberName))
						SharedHolder18.Call(list, member);
				}
			} finally {
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
					SharedHolder34.Call(disposable);
			}
			return (IRecord[])ValueHolder13.Call(list, ErrorValue.Invoke(typeof(IRecord).TypeHandle));
		}

		public IRecord[] GetAllMembers() {
			EnsureMembersLoaded();
			// The array is sized from the table's count before copying, so it holds every loaded
			// method and field.
			IRecord[] members = new IRecord[ValueHolder86.Call(membersByToken)];
			PrimaryMarker.Call(SecondaryMarker.Call(membersByToken), members, 0);
			return members;
		}

		public IRecord[] GetBaseTypes() {
			return new IRecord[0];
		}

		public bool IsAssignableFrom(IMetaType type) {
			IMetaType current = this;
			// A match on this type itself returns false; the loop then starts at this again, which
			// fails again, so only declaring types can produce true.
			if (EmptyMarker.Call(current, type))
				return false;

			while (current != null) {
				if (EmptyMarker.Call(current, type))
					return true;
				current = current.DeclaringType();
			}
			return false;
		}

		public bool IsAssignableFromType(Type type) {
			IMetaType current = this;
			string typeName = InstanceHolder43.Call(type);
			// This type's own namespace matching the name gives false; then DeclaringType() links
			// are walked and the first match gives true. At each step ValueHolder04 is consulted
			// only when ImportMarker gives equal results for both strings.
			if (ImportMarker.Call(current.Namespace()) == ImportMarker.Call(typeName)) {
				if (ValueHolder04.Invoke(current.Namespace(), typeName))
					return false;
			}
			current = current.DeclaringType();
			while (current != null) {
				if (ImportMarker.Call(current.Namespace()) == ImportMarker.Call(typeName)) {
					if (ValueHolder04.Invoke(current.Namespace(), typeName))
						return true;
				}
				current = current.DeclaringType();
			}
			return false;
		}

		private void LoadMethods() {
			MetadataReader reader = OwnerNode().GetArchive();
			// The method range runs from this type's Height row to the next TypeDef row's Height
			// row. Clamping next to the last table index makes next equal index only for the last
			// type, which then runs to the end of MethodDefTable; with 5 types, index 4 takes the
			// rest of the table, while index 2 stops at row 3's Height.
			int index = reader.GetRowIndex(Length());
			int next = index + 1;
			next = reader.TildeStream().TypeDefTable().Length - 1 > next ? next : reader.TildeStream().TypeDefTable().Length - 1;
			ExtendedRecord nextType = reader.TildeStream().TypeDefTable()[next];
			int end = next == index ? reader.TildeStream().MethodDefTable().Length : reader.GetRowIndex(nextType.Height);
			int start = reader.GetRowIndex(definition.Height);
			DetailRecord[] rows = reader.TildeStream().MethodDefTable();
			ArrayList constructorList = SingletonHolder22.Invoke();
			ArrayList methodList = SingletonHolder22.Invoke();
			for (int row = start; row < end; row++) {
				IMetaGenericType method = new ReflectedMethod(this, rows[row], reader.MakeToken(6, row));
				// Methods for which IsDeleted() is true go to methods and the rest to
				// constructors, and both are added to membersByToken.
				if (method.IsDeleted())
					SharedHolder18.Call(methodList, method);
				else
					SharedHolder18.Call(constructorList, method);
				InstanceHolder31.Call(membersByToken, method.Length(), method);
			}
			constructors = new IMetaGenericType[SharedHolder33.Call(constructorList)];
			ValueHolder71.Call(constructorList, constructors, 0);
			methods = new IMetaGenericType[SharedHolder33.Call(methodList)];
			ValueHolder71.Call(methodList, methods, 0);
		}

		private void LoadFields() {
			MetadataReader reader = OwnerNode().GetArchive();
			// Same range rule as LoadMethods, using Depth against FieldTable with table kind 4.
			int index = reader.GetRowIndex(Length());
			int next = index + 1;
			next = reader.TildeStream().TypeDefTable().Length - 1 > next ? next : reader.TildeStream().TypeDefTable().Length - 1;
			ExtendedRecord nextType = reader.TildeStream().TypeDefTable()[next];
			int end = next == index ? reader.TildeStream().FieldTable().Length : reader.GetRowIndex(nextType.Depth);
			int start = reader.GetRowIndex(definition.Depth);
			ItemRecord[] rows = reader.TildeStream().FieldTable();
			ArrayList fieldList = SingletonHolder22.Invoke();
			for (int row = start; row < end; row++) {
				IDescriptor2 field = new RawElement(this, rows[row], reader.MakeToken(4, row));
				SharedHolder18.Call(fieldList, field);
				InstanceHolder31.Call(membersByToken, field.Length(), field);
			}
			fields = new IDescriptor2[SharedHolder33.Call(fieldList)];
			ValueHolder71.Call(fieldList, fields, 0);
		}

		public void EnsureMembersLoaded() {
			// A non-empty table means members are loaded; a type with no methods and no fields
			// keeps it empty, so loading repeats on every call.
			if (ValueHolder86.Call(membersByToken) != 0)
				return;

			LoadMethods();
			LoadFields();
		}

		public override bool Equals(object obj) {
			if (obj == this)
				return true;
			if (obj == null)
				return false;

			// An IMetaType is unequal when DefaultHolder08 returns true on the two namespaces, or
			// on the assembly ProviderKeys when the other side has a module and an assembly; a
			// System.Type goes through the SealedMarker checks instead; any other object is
			// unequal.
			IMetaType other = obj as IMetaType;
			if (other == null) {
				Type type = obj as Type;
				if (type == null)
					return false;
				if (SealedMarker.Invoke(type, null)) {
					if (DefaultHolder08.Invoke(InstanceHolder43.Call(type), Namespace()))
						return false;
				}
				if (Module() != null) {
					if (Assembly() != null) {
						if (SealedMarker.Invoke(type, null)) {
							if (DefaultHolder08.Invoke(SByteMarker.Call(TimberHolder.Call(InstanceHolder15.Call(type))), Assembly().ProviderKey()))
								return false;
						}
					}
				}
			} else {
				if (DefaultHolder08.Invoke(other.Namespace(), Namespace()))
					return false;
				if (other.Module() != null) {
					if (other.Assembly() != null) {
						if (DefaultHolder08.Invoke(other.Assembly().ProviderKey(), Assembly().ProviderKey()))
							return false;
					}
				}
			}
			return true;
		}

		public override int GetHashCode() {
			// Assembly() is dereferenced, so hashing needs an owner node with a non-null
			// Location().
			return SharedHolder13.Call(Namespace()) ^ SharedHolder13.Call(Assembly().ProviderVersion());
		}

		public void SetGenericArguments(ReflectedType genericType) {
			// The other type's arguments are placed before any existing children, so existing [X]
			// plus incoming [A, B] becomes [A, B, X].
			root = this;
			IMetaType[] arguments = genericType.Children();
			if (arguments != null) {
				int count;
				if ((count = arguments.Length) > 0) {
					StringBuilder builder;
					if (children == null) {
						children = new IMetaType[count];
						SharedHolder01.Call(arguments, children, 0);
					} else {
						IMetaType[] merged = new IMetaType[count + children.Length];
						SharedHolder01.Call(arguments, merged, 0);
						SharedHolder01.Call(children, merged, count);
						children = merged;
					}
					count = children.Length;
					// The list is bracketed by "<" and ">", with "," before every entry after
					// index 0; null entries are skipped, and an entry without a namespace
					// contributes its label.
					builder = CedarHolder.Invoke("<");
					for (int i = 0; i < count; i++) {
						IMetaType argument = children[i];
						if (argument != null) {
							if (i > 0)
								ValueHolder83.Call(builder, ",");
							if (argument.Namespace() == null)
								ValueHolder83.Call(builder, argument.Label());
							else
								ValueHolder83.Call(builder, argument.Namespace());
						}
					}
					ValueHolder83.Call(builder, ">");
					// Parent() is dereferenced here, so this path needs a resolved parent.
					qualifiedName = DecimalMarker.Invoke(Parent().Namespace(), ValueHolder91.Invoke(ref StringTable.Entries[3]), Label(), InstanceHolder13.Call(builder));
				}
			}
		}
	}
}
