/*
 * Models a parsed type and everything declared inside it, answering name lookups and inheritance
 * questions about it. Nested types and members sit in per-kind collections that are created on
 * first read, while a separate member list feeds the inherited-member walk. Name searches scan the
 * collections in a fixed kind order, matching ordinally and ignoring case when the owning project
 * is not case sensitive. GetInheritedMembers seeds a key dictionary from this type's own members,
 * then walks base classes depth-first, adding only members whose key is still unseen. HasBaseType
 * and CalculateDepthOfInheritance recurse through base classes, and CompareTo orders types by
 * decorations, name and then member sequences.
 */
using System;
using System.Collections.Generic;

using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	#region Base Classes

	/// <summary>
	/// Represents the base type reflection.
	/// </summary>
	internal abstract class ClassModelBase : ClassModel, IClassInterface, IClassBase, IDecoration, IComparable, IType, IClassContent, ITypeParameters
	{
		/// <summary>
		/// The nested-type collections start null and are created by their property getters on
		/// first read, so code here that reads these fields directly must test for null first.
		/// </summary>
		private ClassCollection classes;
		private StructCollection structs;
		private DelegateCollection delegates;
		private EnumCollection enums;

		/// <summary>
		/// Member collections follow the same lazy pattern; SearchMembers and SearchMember scan
		/// them in this order: constants, fields, methods, properties, indexers, operators, events.
		/// </summary>
		private ConstantCollection constantCollection;
		private FieldCollection fields;
		private PropertyCollection properties;
		private MethodCollection methods;
		private OperatorCollection operators;
		private EventCollection events;

		private IndexerCollection indexers;
		/// <summary>
		/// Default properties live apart from Properties, and HasDefaultProperties reads them
		/// through the getter.
		/// </summary>
		private PropertyCollection defaultProperties;
		/// <summary>
		/// Backs PartialMethodDeclarations, a list kept apart from Methods and not scanned by any
		/// search method here.
		/// </summary>
		private MethodCollection partialMethodDecllarations;

		/// <summary>
		/// Read by GetTypeParameterIndex, which matches its entries by Name and reports their
		/// position.
		/// </summary>
		private ClassBaseCollection typeParameters;

		/// <summary>
		/// Unlike the other collections this one is created with the instance; it is the list
		/// GetInheritedMembers scans for this type, and the walk reads the same InnerMembers list
		/// from each base class.
		/// </summary>
		protected MemberCollection innerMemberCollection = new MemberCollection();

		#region Properties
		/// <summary>
		/// Gets the type's type paramters.
		/// </summary>
		public ClassBaseCollection TypeParameters
		{
			get
			{
				// Creating the collection on first read means callers of this getter get an empty
				// collection rather than null.
				if (this.typeParameters == null)
				{
					this.typeParameters = new ClassBaseCollection();
				}
				return this.typeParameters;
			}
		}

		/// <summary>
		/// Gets the collection containing all members of the class.
		/// </summary>
		public virtual MemberCollection InnerMembers
		{
			get
			{
				return this.innerMemberCollection;
			}
		}

		/// <summary>
		/// Gets the collection containing all classes contained in the class.
		/// </summary>
		public virtual ClassCollection InnerClasses
		{
			get
			{
				if (this.classes == null)
				{
					this.classes = new ClassCollection();
				}
				return this.classes;
			}
		
		}

		/// <summary>
		/// Gets the collection containing all structs contained in the class.
		/// </summary>
		public virtual StructCollection InnerStructs
		{
			get
			{
				if (this.structs == null)
				{
					this.structs = new StructCollection();
				}
				return this.structs;
			}
		
		}

		/// <summary>
		/// Gets the collection containing all delegates contained in the class.
		/// </summary>
		public virtual DelegateCollection InnerDelegates
		{
			get
			{
				if (this.delegates == null)
				{
					this.delegates = new DelegateCollection();
				}
				return this.delegates;
			}
		}

		/// <summary>
		/// Gets the collection containing all enums contained in the class.
		/// </summary>
		public virtual EnumCollection InnerEnums
		{
			get
			{
				if (this.enums == null)
				{
					this.enums = new EnumCollection();
				}
				return this.enums;
			}
		}

		/// <summary>
		/// Gets the collection containing all constants contained in the class.
		/// </summary>
		public virtual ConstantCollection Constants
		{
			get
			{
				if (this.constantCollection == null)
				{
					this.constantCollection = new ConstantCollection();
				}
				return this.constantCollection;
			}
		}

		/// <summary>
		/// Gets the collection containing all fields contained in the class.
		/// </summary>
		public virtual FieldCollection Fields
		{
			get
			{
				if (this.fields == null)
				{
					this.fields = new FieldCollection();
				}
				return this.fields;
			}
		}

		/// <summary>
		/// Gets the collection containing all properties contained in the class.
		/// </summary>
		public virtual PropertyCollection Properties
		{
			get
			{
				if (this.properties == null)
				{
					this.properties = new PropertyCollection();
				}
				return this.properties;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance has default properties.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance has default properties; otherwise, <c>false</c>.
		/// </value>
		public bool HasDefaultProperties
		{
			get
			{
				// Going through the getter creates an empty collection when none exists yet, so
				// the answer is false rather than an exception.
				return this.DefaultProperties.Count > 0;
			}
		}


		/// <summary>
		/// Gets the collection containing all default properties contained in the class.
		/// </summary>
		public PropertyCollection DefaultProperties
		{
			get
			{
				if (this.defaultProperties == null)
				{
					this.defaultProperties = new PropertyCollection();
				}
				return this.defaultProperties;
			}
		}

		/// <summary>
		/// Gets the collection containing all indexers contained in the class.
		/// </summary>
		public IndexerCollection Indexers
		{
			get
			{
				if (this.indexers == null)
				{
					this.indexers = new IndexerCollection();
				}
				return this.indexers;
			}
		}

		/// <summary>
		/// Gets the collection containing all methods contained in the class.
		/// </summary>
		public virtual MethodCollection Methods
		{
			get
			{
				if (this.methods == null)
				{
					this.methods = new MethodCollection();
				}
				return this.methods;
			}
		}

		/// <summary>
		/// Gets the collection containing all operators contained in the class.
		/// </summary>
		public virtual OperatorCollection Operators
		{
			get
			{
				if (this.operators == null)
				{
					this.operators = new OperatorCollection();
				}
				return this.operators;
			}
		}

		/// <summary>
		/// Gets the collection containing all events contained in the class.
		/// </summary>
		public virtual EventCollection Events
		{
			get
			{
				if (this.events == null)
				{
					this.events = new EventCollection();
				}
				return this.events;
			}
		}


		/// <summary>
		/// Nothing here sets this flag to true; DisposeBaseClasses resets it to false.
		/// </summary>
		public bool IsMembersMapped
		{
			get
			{
				return this.isMembersMapped;
			}
			set
			{
				this.isMembersMapped = value;
			}
		}
		private bool isMembersMapped;

		public MethodCollection PartialMethodDeclarations
		{
			get
			{
				if (this.partialMethodDecllarations == null)
				{
					this.partialMethodDecllarations = new MethodCollection();
				}
				return this.partialMethodDecllarations;
			}
		}

		#endregion



		/// <summary>
		/// Initializes a new instance of the <see cref="ClassModelBase"/> class.
		/// </summary>
		protected ClassModelBase()
		{
		}

		#region IClassInterface methods
	
		/// <summary>
		/// Gets the inherited members.
		/// </summary>
		/// <param name="documentInheritedMembers">if set to <c>true</c> documents the inherited members.</param>
		/// <param name="documentInheritedFromReferencesMembers">if set to <c>true</c> documents the inherited from references members.</param>
		/// <returns></returns>
		public MemberCollection GetInheritedMembers(bool documentInheritedMembers, bool documentInheritedFromReferencesMembers)
		{
			// With documentInheritedMembers false the result is this empty collection; its
			// capacity is only sized from this type's own member count.
			MemberCollection members = this.InnerMembers;
			MemberCollection inheritedMembers = new MemberCollection(members.Count);

			if (documentInheritedMembers)
			{
				// Keys already in this dictionary block a base member from being listed, so
				// seeding it with this type's own members hides base members that this type
				// overrides or redeclares under the same key.
				Dictionary<string, IMember> memberDictionary = new Dictionary<string, IMember>(1000);
				if (members != null)
				{
					for (int i = 0, count = members.Count; i < count; i++)
					{
						IMember member = members[i];
						// When members from referenced code are not wanted, own members without a
						// project file are left out of the seed, so a base member sharing their
						// key can still be listed.
						if (documentInheritedFromReferencesMembers == false)
						{
							if (member.ProjectFile == null)
							{
								continue;
							}
						}
						string dicKey = GetMemberInheritedDictionaryKey(member);
						// On duplicate keys the first member seen keeps the slot.
						if (memberDictionary.ContainsKey(dicKey) == false)
						{
							memberDictionary[dicKey] = member;
						}
					}
				}

				// The same dictionary is passed down the whole walk, so each key is reported at
				// most once.
				GetInheritedMembersCore(memberDictionary, inheritedMembers, this.BaseClasses, documentInheritedFromReferencesMembers);

			}
			return inheritedMembers;
		}

		/// <summary>
		/// Walks the base list in order and, for each base, adds its qualifying members before
		/// recursing into that base's own bases, so a nearer ancestor claims a key before a farther
		/// one. Example: for C : B : A where B and A both declare Run() and C does not, only B's
		/// Run() is added.
		/// </summary>
		private void GetInheritedMembersCore(Dictionary<string, IMember> memberDictionary,
			MemberCollection inheritedMembers, ClassCollection baseClasses, bool documentInheritedFromReferencesMembers)
		{
			if (baseClasses != null)
			{
				for (int baseClassIndex = baseClasses.Count, baseClassCounter = 0; baseClassCounter < baseClassIndex; baseClassCounter++)
				{
					IClassBase baseType = baseClasses[baseClassCounter];

					// Interfaces and system delegate types contribute no members; when members
					// from references are not wanted, every ISystemClass base is skipped as well,
					// along with everything above it.
					if (baseType is IInterface)
					{
						continue;
					}
					else if (baseType is ISystemClass)
					{
						if (((ISystemClass)baseType).ClassType == ClassType.Delegate)
						{
							continue;
						}
					}

					if (documentInheritedFromReferencesMembers == false)
					{
						if (baseType is ISystemClass)
						{
							continue;
						}
					}

					IClassInterface baseTypeInstance = baseType as IClassInterface;
					if (baseTypeInstance != null)
					{
						MemberCollection tmpMembers = baseTypeInstance.InnerMembers;
						if (tmpMembers != null)
						{
							for (int tmpMemberIndex = tmpMembers.Count, tmpMemberCounter = 0; tmpMemberCounter < tmpMemberIndex; tmpMemberCounter++)
							{
								IMember member = tmpMembers[tmpMemberCounter];

								// A public member always passes; a non-public one passes only when
								// it is protected and not internal, so private, internal and
								// protected internal members are dropped.
								if (member.IsPublic == false)
								{
									if (member.IsProtected == false)
									{
										continue;
									}
									if (member.IsInternal)
									{
										continue;
									}
								}

								// Only instance members are considered, because the add sits
								// inside this block and static members never reach it;
								// constructors, destructors and fields are then excluded from the
								// instance members.
								if (member.IsStatic == false)
								{
									if (member is IMethod)
									{
										if (((IMethod)member).IsConstructor)
										{
											continue;
										}
										else if (((IMethod)member).IsDestructor)
										{
											continue;
										}
									}
									else if (member is IField)
									{
										continue;
									}
						
									// A key already present, from this type or a nearer base,
									// means the member is hidden or overridden and is skipped.
									string memberKey = GetMemberInheritedDictionaryKey(member);
									if (memberDictionary.ContainsKey(memberKey) == false)
									{
										inheritedMembers.Add(member);
										memberDictionary[memberKey] = member;
									}
								}
							}
						}
						// Recursion happens after this base's own members are added, which gives
						// the nearer-first order the dictionary relies on.
						if (baseTypeInstance.BaseClasses != null)
						{
							GetInheritedMembersCore(memberDictionary, inheritedMembers, baseTypeInstance.BaseClasses, documentInheritedFromReferencesMembers); 
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets the member inherited dictionary key.
		/// </summary>
		/// <param name="member">The member.</param>
		/// <returns></returns>
		private string GetMemberInheritedDictionaryKey(IMember member)
		{
			// Builds the matching key by removing the declaring type's fully qualified name and
			// one following separator character from ReflectionName. Example: "N.Base.Run()" with
			// parent "N.Base" gives IndexOf 0 and Substring(0 + 6 + 1) = "Run()";
			// "N.Derived.Run()" with parent "N.Derived" also gives "Run()", so the two collide as
			// intended.
			string key = member.ReflectionName;
			if (member.Parent != null)
			{
				if (member.Parent.FullyQualifiedName != null)
				{
					string typeFullName = member.Parent.FullyQualifiedName;
					// When the name is not longer than the prefix or the prefix is not found, the
					// full ReflectionName is returned, and such a member only matches an identical
					// name.
					if (key.Length > typeFullName.Length)
					{
						int indexOf = key.IndexOf(typeFullName);
						if (indexOf >= 0)
						{
							key = key.Substring(indexOf + typeFullName.Length + 1);
							return key;
						}
					}
				}
			}

			return key;
		}

		/// <summary>
		/// Gets a value indicating whether this instance has the given base type.
		/// </summary>
		/// <param name="type">The type to check.</param>
		/// <returns>
		/// 	<c>true</c> if the baseType is found; otherwise, <c>false</c>.
		/// </returns>
		public bool HasBaseType(IClassInterface type)
		{
			// Returns true when the given type is a direct or indirect base, comparing fully
			// qualified names; a type with no base list answers false.
			if (this.BaseClasses != null)
			{
				// The visiting set is thread-static and starts null on each thread, hence the lazy
				// creation here.
				if (hasBaseTypeVisiting == null)
				{
					hasBaseTypeVisiting = new HashSet<IClassInterface>();
				}
				// Reaching a type that is already on the current recursion path means the base
				// chain loops, and this branch answers false instead of recursing forever.
				if (hasBaseTypeVisiting.Contains(this))
				{
					return false;
				}
				bool isProjectFileExistst = true;
				if (this.Unit != null)
				{
					// Sensitivity defaults to true when there is no Unit, giving an ordinal match
					// that respects case.
					isProjectFileExistst = this.Unit.Project.CaseSensitive;
				}

				// Each base is first tested directly, then searched recursively before the next
				// one is tried; bases are tried from the last entry to the first.
				for (int i = this.BaseClasses.Count - 1; i >= 0; i--)
				{
					IClassInterface test = this.BaseClasses[i];
					// Equal lengths are a cheap prefilter before the full string comparison; names
					// of different lengths can never compare equal here.
					if (test.FullyQualifiedName.Length == type.FullyQualifiedName.Length)
					{
						if (string.Compare(test.FullyQualifiedName, type.FullyQualifiedName, isProjectFileExistst == false, System.Globalization.CultureInfo.InvariantCulture) == 0)
						{
							return true;
						}
					}

					bool isBase;
					// This type is marked as visiting only while its bases are searched, and the
					// finally block removes it even if the recursive call throws, so the set never
					// keeps stale entries.
					hasBaseTypeVisiting.Add(this);
					try
					{
						isBase = test.HasBaseType(type);
					}
					finally
					{
						hasBaseTypeVisiting.Remove(this);
					}
					if (isBase)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// ThreadStatic gives each thread its own set, so concurrent checks on different threads do
		/// not see each other's recursion paths.
		/// </summary>
		[ThreadStatic]
		private static HashSet<IClassInterface> hasBaseTypeVisiting;

		#endregion

		/// <summary>
		/// Compares the current instance with another object of the same type.
		/// </summary>
		/// <param name="obj">An object to compare with this instance.</param>
		/// <returns>
		///     A 32-bit signed integer that indicates the relative order of the objects being compared. The return value has these meanings: Value Meaning Less than zero This instance is less than <paramref name="obj"/>. Zero This instance is equal to <paramref name="obj"/>. Greater than zero This instance is greater than <paramref name="obj"/>.
		/// </returns>
		int IComparable.CompareTo(object obj)
		{
			// An object that is not an IClassInterface becomes null here, which CompareTo ranks as
			// less with -1.
			return this.CompareTo(obj as IClassInterface);
		}

		/// <summary>
		/// Called before all references has been cleared.
		/// </summary>
		public void DisposeBaseClasses()
		{
			// Clears base-class links and interface-implementation links so they can be rebuilt;
			// it also resets the mapped flag, so IsMembersMapped reads false afterwards.
			this.isMembersMapped = false;
			if (this.BaseClassList != null)
			{
				if (this.BaseClassList.Count > 0)
				{
					this.BaseClassList.Clear();
				}
			}
			int xml = 0;
			// The backing fields are read instead of the properties so that collections never
			// created stay null instead of being created empty just to be cleared. The methods,
			// events, properties and indexers lists have their ImplementInterfaceMembers cleared.
			if (this.methods != null)
			{
				xml = this.methods.Count;
				for (int i = 0; i < xml; i++)
				{
					IMethod method = this.methods[i];
					method.ImplementInterfaceMembers.Clear();
				}
			}
			if (this.events != null)
			{
				xml = this.events.Count;
				for (int i = 0; i < xml; i++)
				{
					IEvent _event = this.events[i];
					_event.ImplementInterfaceMembers.Clear();
				}
			}
			if (this.properties != null)
			{
				xml = this.properties.Count;
				for (int i = 0; i < xml; i++)
				{
					IProperty property = this.properties[i];
					property.ImplementInterfaceMembers.Clear();
				}
			}
			if (this.indexers != null)
			{
				xml = this.indexers.Count;
				for (int i = 0; i < xml; i++)
				{
					IIndexer indexer = this.indexers[i];
					indexer.ImplementInterfaceMembers.Clear();
				}
			}
		}

	/// <summary>
	/// Searches the member.
	/// </summary>
	/// <param name="memberName">Name of the member.</param>
	/// <returns></returns>
	public MemberCollection SearchMembers(string memberName)
	{
		// Collects every member, of any kind, whose name matches exactly; a null memberName throws
		// here on Length.
		int len = memberName.Length;
		MemberCollection collection = new MemberCollection();
		// Case sensitivity comes from the unit's project; with no Unit the match is ordinal and
		// case sensitive.
		bool projectFileIsExist = true;
		if (this.Unit != null)
		{
			projectFileIsExist = this.Unit.Project.CaseSensitive;
		}

		for (int i = this.Constants.Count, xml = 0; xml < i; xml++)
		{
			IConstant constant = this.Constants[xml];
			if (constant.Name.Length == len)
			{
				if (string.Compare(constant.Name, memberName, projectFileIsExist ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
				{
					collection.Add(constant);
				}
			}
		}
		for (int i = this.Fields.Count, xml = 0; xml < i; xml++)
		{
			IField field = this.Fields[xml];
			if (field.Name.Length == len)
			{
				if (string.Compare(field.Name, memberName, projectFileIsExist ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
				{
					collection.Add(field);
				}
			}
		}
		// Methods also match by their name without a generic arity suffix. Example: "Convert`1"
		// has the backtick at index 7, is cut to "Convert" and matches a search for "Convert".
		for (int i = this.Methods.Count, xml = 0; xml < i; xml++)
		{
			IMethod method = this.Methods[xml];
			string methodName = method.Name;
			if (methodName.Length == len)
			{
				if (string.Compare(methodName, memberName, projectFileIsExist ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
				{
					collection.Add(method);
					// The continue stops a method that already matched exactly from being added a
					// second time by the suffix check.
					continue;
				}
			}
			if (methodName != null)
			{
				if (methodName.Length > 0)
				{
					int index = methodName.IndexOf('`');
					// Requiring index > 0 means a name starting with a backtick is never cut to an
					// empty string.
					if (index > 0)
					{
						methodName = methodName.Substring(0, index);
						if (methodName.Length == len)
						{
							if (string.Compare(methodName, memberName, projectFileIsExist ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
							{
								collection.Add(method);
							}
						}
					}
				}
			}
		}
		for (int i = this.Properties.Count, xml = 0; xml < i; xml++)
		{
			IProperty property = this.Properties[xml];
			if (property.Name.Length == len)
			{
				if (string.Compare(property.Name, memberName, projectFileIsExist ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
				{
					collection.Add(property);
				}
			}
		}
		for (int i = this.Indexers.Count, xml = 0; xml < i; xml++)
		{
			IIndexer indexer = this.Indexers[xml];
			if (indexer.Name.Length == len)
			{
				if (string.Compare(indexer.Name, memberName, projectFileIsExist ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
				{
					collection.Add(indexer);
				}
			}
		}
		for (int i = this.Operators.Count, xml = 0; xml < i; xml++)
		{
			IOperator _operator = this.Operators[xml];
			if (_operator.Name.Length == len)
			{
				if (string.Compare(_operator.Name, memberName, projectFileIsExist ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
				{
					collection.Add(_operator);
				}
			}
		}
		for (int i = this.Events.Count, xml = 0; xml < i; xml++)
		{
			IEvent _event = this.Events[xml];
			if (_event.Name.Length == len)
			{
				if (string.Compare(_event.Name, memberName, projectFileIsExist ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
				{
					collection.Add(_event);
				}
			}
		}
		return collection;
	}

	/// <summary>
	/// Searches for an extension method with the specified MemberName.
	/// </summary>
	/// <param name="memberName">Name of the member.</param>
	/// <returns></returns>
	public MethodCollection SearchExtensionMethods(string memberName)
	{
		// Uses the same method-name matching as SearchMembers, exact or with the backtick arity
		// removed, but scans Methods only; matching is by name alone.
		int len = memberName.Length;
		MethodCollection collection = new MethodCollection();
		bool projectFileIsExist = true;
		if (this.Unit != null)
		{
			projectFileIsExist = this.Unit.Project.CaseSensitive;
		}
		
		for (int i = this.Methods.Count, xml = 0; xml < i; xml++)
		{
			IMethod method = this.Methods[xml];
			string methodName = method.Name;
			if (methodName.Length == len)
			{
				if (string.Compare(methodName, memberName, projectFileIsExist ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
				{
					collection.Add(method);
					continue;
				}
			}
			if (methodName != null)
			{
				if (methodName.Length > 0)
				{
					int index = methodName.IndexOf('`');
					if (index > 0)
					{
						methodName = methodName.Substring(0, index);
						if (methodName.Length == len)
						{
							if (string.Compare(methodName, memberName, projectFileIsExist ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
							{
								collection.Add(method);
							}
						}
					}
				}
			}
		}
	
		return collection;
	}

	/// <summary>
	/// Searches the member.
	/// </summary>
	/// <param name="memberName">Name of the member.</param>
	/// <returns></returns>
	public IMember SearchMember(string memberName)
	{
		// Returns the first match in kind order, so a constant named like a method wins. Unlike
		// SearchMembers, methods must match exactly, so "Convert`1" is not found by "Convert";
		// with no match the result is null.
		int len = memberName.Length;
		bool projectFileIsExist = true;
		if (this.Unit != null)
		{
			projectFileIsExist = this.Unit.Project.CaseSensitive;
		}
		for (int i = this.Constants.Count, xml = 0; xml < i; xml++)
		{
			IConstant constant = this.Constants[xml];
			if (constant.Name.Length == len)
			{
				if (string.Compare(constant.Name, memberName, projectFileIsExist ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
				{
					return constant;
				}
			}
		}
		for (int i = this.Fields.Count, xml = 0; xml < i; xml++)
		{
			IField field = this.Fields[xml];
			if (field.Name.Length == len)
			{
				if (string.Compare(field.Name, memberName, projectFileIsExist ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
				{
					return field;
				}
			}
		}
		for (int i = this.Methods.Count, xml = 0; xml < i; xml++)
		{
			IMethod method = this.Methods[xml];
			if (method.Name.Length == len)
			{
				if (string.Compare(method.Name, memberName, projectFileIsExist ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
				{
					return method;
				}
			}
		}
		for (int i = this.Properties.Count, xml = 0; xml < i; xml++)
		{
			IProperty property = this.Properties[xml];
			if (property.Name.Length == len)
			{
				if (string.Compare(property.Name, memberName, projectFileIsExist ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
				{
					return property;
				}
			}
		}
		for (int i = this.Indexers.Count, xml = 0; xml < i; xml++)
		{
			IIndexer indexer = this.Indexers[xml];
			if (indexer.Name.Length == len)
			{
				if (string.Compare(indexer.Name, memberName, projectFileIsExist ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
				{
					return indexer;
				}
			}
		}
		for (int i = this.Operators.Count, xml = 0; xml < i; xml++)
		{
			IOperator _operator = this.Operators[xml];
			if (_operator.Name.Length == len)
			{
				if (string.Compare(_operator.Name, memberName, projectFileIsExist ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
				{
					return _operator;
				}
			}
		}
		for (int i = this.Events.Count, xml = 0; xml < i; xml++)
		{
			IEvent _event = this.Events[xml];
			if (_event.Name.Length == len)
			{
				if (string.Compare(_event.Name, memberName, projectFileIsExist ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
				{
					return _event;
				}
			}
		}

		return null;
	}

		/// <summary>
		/// Searches the inner type.
		/// </summary>
		/// <param name="fullName">The full name.</param>
		/// <param name="isCaseSensitive">if set to <c>true</c> [is case sensitive].</param>
		/// <returns></returns>
		public IClassBase SearchInnerType(string fullName, bool isCaseSensitive)
		{
			// Compares the argument with each nested type's Name, not a qualified name, trying
			// classes, structs, enums and delegates in that order; the caller decides case
			// sensitivity.
			int len = fullName.Length;

			// Reading these through the properties creates empty collections on a type that had
			// none.
			ClassCollection classes = this.InnerClasses;
			for (int i = classes.Count, xml = 0; xml < i; xml++)
			{
				IClassInterface _class = classes[xml];
				if (_class.Name.Length == len)
				{
					if (string.Compare(_class.Name, fullName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
					{
						return _class;
					}
				}
			}
			StructCollection structs = this.InnerStructs;
			for (int i = structs.Count, xml = 0; xml < i; xml++)
			{
				IClassInterface _struct = structs[xml];
				if (_struct.Name.Length == len)
				{
					if (string.Compare(_struct.Name, fullName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
					{
						return _struct;
					}
				}
			}
			EnumCollection enums = this.InnerEnums;
			for (int i = enums.Count, xml = 0; xml < i; xml++)
			{
				IEnum _enum = enums[xml];
				if (_enum.Name.Length == len)
				{
					if (string.Compare(_enum.Name, fullName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
					{
						return _enum;
					}
				}
			}
			DelegateCollection delegates = this.InnerDelegates;
			for (int i = delegates.Count, xml = 0; xml < i; xml++)
			{
				IDelegate _delegate = delegates[xml];
				if (_delegate.Name.Length == len)
				{
					if (string.Compare(_delegate.Name, fullName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
					{
						return _delegate;
					}
				}
			}

			return null;
		}


		/// <summary>
		/// Gets the specified inner delegate.
		/// </summary>
		/// <param name="fullName">Name of the delegate.</param>
		/// <param name="isCaseSensitive">Do a case sensitive lookup or not.</param>
		/// <returns></returns>
		public IDelegate SearchDelegate(string fullName, bool isCaseSensitive)
		{
			// Looks for a delegate declared in this type, then in each enclosing type, moving
			// outward through Parent until a parent is not an IClassInterface.
			int len = fullName.Length;
			IClassInterface member = this;
			while(member != null)
			{
				DelegateCollection delegates = member.InnerDelegates;
				for (int i = delegates.Count, xml = 0; xml < i; xml++)
				{
					IDelegate _delegate = delegates[xml];
					if (_delegate.Name.Length == len)
					{
						if (string.Compare(_delegate.Name, fullName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
						{
							return _delegate;
						}
					}
				}
				member = member.Parent as IClassInterface;
			}
			return null;
		}

		#region Property Accessors

		/// <summary>
		/// Gets a value indicating whether the property accessors are defined.
		/// </summary>
		/// <param name="member">The property member to check.</param>
		/// <returns>
		/// 	<c>true</c> if property accessor is defined, otherwise <c>false</c>.
		/// </returns>
		public virtual int Accessors(IPropertyBase member)
		{
			// Forwards with parseOnly false; this base implementation returns 0, and subclasses
			// override it with their own count.
			return this.Accessors(member, false);
		}

		/// <summary>
		/// Gets a value indicating whether the property accessors are defined.
		/// </summary>
		/// <param name="member">The member.</param>
		/// <param name="parseOnly">if set to <c>true</c> [parse only].</param>
		/// <returns>
		/// 	<c>true</c> if Accessors the specified parse only; otherwise, <c>false</c>.
		/// </returns>
		public virtual int Accessors(IPropertyBase member, bool parseOnly)
		{
			return 0;
		}


		#endregion


		/// <summary>
		/// Compares to.
		/// </summary>
		/// <param name="other">The other.</param>
		/// <returns></returns>
		public virtual int CompareTo(IClassInterface other)
		{
			// Orders types by a fixed list of keys and returns the first nonzero result; a null
			// other always ranks this type as smaller with -1.
			if (other != null)
			{
				int index = base.CompareDecorations(other);
				if (index != 0)
				{
					return index;
				}
				// The name comparison runs only when this type has declarations; case sensitivity
				// comes from this type's first declaration's project, else from the other's, else
				// the compare ignores case.
				if (this.Declarations.Count > 0)
				{
					bool isCaseSensitive = false;
					if (this.Declarations[0].ProjectFile != null && this.Declarations[0].ProjectFile.Project != null)
					{
						isCaseSensitive = this.Declarations[0].ProjectFile.Project.CaseSensitive;
					}
					else if(other.TypeDeclarations != null && other.TypeDeclarations.Count > 0 && other.TypeDeclarations[0].ProjectFile != null && other.TypeDeclarations[0].ProjectFile.Project != null)
					{
						isCaseSensitive = other.TypeDeclarations[0].ProjectFile.Project.CaseSensitive;
					}
					index = string.Compare(this.FullyQualifiedName, other.FullyQualifiedName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
					if (index != 0)
					{
						return index;
					}
				}

				// After the name come base types, nested classes, constants, fields, properties,
				// indexers, methods and events; structs, enums, delegates and operators take no
				// part, and reading these properties can create empty collections on both types.
				index = SequenceComparer.Compare(this.BaseTypes, other.BaseTypes);
				if (index != 0)
				{
					return index;
				}
				index = SequenceComparer.Compare(this.InnerClasses, other.InnerClasses);
				if (index != 0)
				{
					return index;
				}
				index = SequenceComparer.Compare(this.Constants, other.Constants);
				if (index != 0)
				{
					return index;
				}
				index = SequenceComparer.Compare(this.Fields, other.Fields);
				if (index != 0)
				{
					return index;
				}
				index = SequenceComparer.Compare(this.Properties, other.Properties);
				if (index != 0)
				{
					return index;
				}
				index = SequenceComparer.Compare(this.Indexers, other.Indexers);
				if (index != 0)
				{
					return index;
				}
				index = SequenceComparer.Compare(this.Methods, other.Methods);
				if (index != 0)
				{
					return index;
				}
				return SequenceComparer.Compare(this.Events, other.Events);
			}
			return -1;
		}

		/// <summary>
		/// Gets the depth of inheritance.
		/// </summary>
		/// <param name="includeOnlyParsedTypes">if set to <c>true</c> [include only parsed types].</param>
		/// <returns></returns>
		int IClassInterface.CalculateDepthOfInheritance(bool includeOnlyParsedTypes)
		{
			// Counts the class ancestors above this type along the first non-interface base at
			// each level; interfaces always answer 0.
			bool isProjectFileExistst = true;
			IProject project = null;
			if (this is IInterface)
			{
				return 0;
			}

			if (this.Declarations != null)
			{
				if (this.Declarations.Count > 0)
				{
					// The first declaration supplies case sensitivity and, only when parsed types
					// are requested, the project every counted ancestor must belong to.
					ITypeDeclaration declaration = this.Declarations.FirstDeclaration;
					if (declaration != null)
					{
						IProjectFile projectFile = declaration.ProjectFile;
						if (projectFile != null)
						{
							if (projectFile.Project != null)
							{
								isProjectFileExistst = projectFile.Project.CaseSensitive;
								if (includeOnlyParsedTypes)
								{
									project = projectFile.Project;
								}
							}
						}
					}
				}
			}

			IParserService parserService = (IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IParserService));
			// The parser service is asked to refresh this type's base classes before BaseClassList
			// is read, so the count reflects the current base list.
			parserService.UpdateBaseClasses(this, isProjectFileExistst);

			int depthOfInheritance = 0;
			if (this.BaseClassList != null)
			{
				for (int i = this.BaseClassList.Count, xml = 0; xml < i; xml++)
				{
					IClassInterface baseClass = this.BaseClassList[xml];
					if ((baseClass is IInterface) == false)
					{
						// A base that in turn derives from this type means the chain loops; the
						// whole result becomes 0 instead of recursing without end.
						if (baseClass.HasBaseType(this))
						{
							return 0;
						}
						depthOfInheritance++;

						// With includeOnlyParsedTypes the base is still counted, but the walk
						// stops there when it is a system class, lacks a current declaration or
						// project file, or belongs to another project; with no own project, any
						// base that has a project also stops the walk.
						if (includeOnlyParsedTypes)
						{
							if (baseClass is ISystemClass)
							{
								break;
							}
							if (baseClass.CurrentTypeDeclaration == null)
							{
								break;
							}
							if (baseClass.CurrentTypeDeclaration.ProjectFile == null)
							{
								break;
							}
							if (baseClass.CurrentTypeDeclaration.ProjectFile.Project != project)
							{
								break;
							}
						}
						// Example: if C derives from B and B from A, and after the update A lists
						// no class, A gives 0, B gives 1 + 0 = 1 and C gives 1 + 1 = 2.
						depthOfInheritance = depthOfInheritance + baseClass.CalculateDepthOfInheritance(includeOnlyParsedTypes);
						// Only the first non-interface base is followed; the break ends the scan
						// of the list.
						break;
					}
				}
			}
			return depthOfInheritance;
		}

		/// <summary>
		/// Returns, as a string, the position of the type parameter whose Name equals the
		/// argument's Name. Example: with parameters T and U, an argument named U gives "1". A null
		/// argument, no parameters or no match also give "0", the same text as a match at position
		/// 0.
		/// </summary>
		protected internal string GetTypeParameterIndex(IClassBase typeArgument)
		{
			if (this.TypeParameters != null)
			{
				if (typeArgument != null)
				{
					int len = this.TypeParameters.Count;
					if (len > 0)
					{
						// Sensitivity comes from the first declaration's unit project and defaults
						// to case sensitive when any link in that chain is missing.
						bool projectFileIsExist = true;
						if (this.Declarations != null)
						{
							if (this.Declarations.Count > 0)
							{
								if (this.Declarations[0].Unit != null)
								{
									if (this.Declarations[0].Unit.Project != null)
									{
										projectFileIsExist = this.Declarations[0].Unit.Project.CaseSensitive;
									}
								}
							}
						}
						for (int i = 0; i < len; i++)
						{
							IClassBase item = this.TypeParameters[i];
							if (item != null)
							{
								// This overload of string.Compare uses the current culture, unlike
								// the ordinal comparisons in the search methods.
								if (string.Compare(item.Name, typeArgument.Name, projectFileIsExist == false) == 0)
								{
									return i.ToString();
								}
							}
						}
					}
				}
			}
			return "0";
		}
	}
	#endregion
}
