using System;
using System.Collections.Generic;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace Parsing
{
	/// <summary>
	/// Represents the base class for reflected classes and interfaces.
	/// </summary>
	internal abstract class ReflectedClass2 : ReflectedType, IClassInterface, IClassBase, IDecoration, IComparable, IType, IClassContent, ITypeParameters
	{
		/// <summary>
		/// Represents the collection of inner classes.
		/// </summary>
		private ClassCollection innerClasses;
		
		/// <summary>
		/// Represents the collection of inner structures.
		/// </summary>
		private StructCollection innerStructs;
		
		/// <summary>
		/// Represents the collection of inner delegates.
		/// </summary>
		private DelegateCollection innerDelegates;
		
		/// <summary>
		/// Represents the collection of inner enums.
		/// </summary>
		private EnumCollection innerEnums;
		
		/// <summary>
		/// Represents the collection of constants contained by this instance.
		/// </summary>
		private ConstantCollection constants = null;
		
		/// <summary>
		/// Represents the collection of fields contained by this instance.
		/// </summary>
		private FieldCollection fields = null;
		
		/// <summary>
		/// Represents the collection of properties contained by this instance.
		/// </summary>
		private PropertyCollection properties = null;
		
		/// <summary>
		/// Represents the collection of methods contained by this instance.
		/// </summary>
		private MethodCollection methods = null;
		
		/// <summary>
		/// Represents the collection of operators contained by this instance.
		/// </summary>
		private OperatorCollection operators = null;
		
		/// <summary>
		/// Represents the collection of events contained by this instance.
		/// </summary>
		private EventCollection events = null;
		
		/// <summary>
		/// Represents the collection of all non-class members.
		/// </summary>
		protected MemberCollection innerMembersStore = new MemberCollection();
		
		/// <summary>
		/// Represents the collection of type parameters.
		/// </summary>
		private ClassBaseCollection typeParameters = null;
		
		/// <summary>
		/// Represents the collection of all indexers.
		/// </summary>
		private IndexerCollection indexers = null;
		
		/// <summary>
		/// Represents the collection of all default properties.
		/// </summary>
		private PropertyCollection defaultProperties = null;
		
		/// <summary>
		/// Represents whether the inner members are already mapped.
		/// </summary>
		private bool isMembersMapped = false;
		
		/// <summary>
		/// Represents the list of declared methods contained by this instance.
		/// </summary>
		private MethodCollection partialMethodDeclarations = null;
		
		/// <summary>
		/// Gets the collection of type parameters.
		/// </summary>
		public ClassBaseCollection TypeParameters
		{
			get
			{
				if(this.typeParameters == null) this.typeParameters = new ClassBaseCollection();
				return this.typeParameters;
			}
		}
		
		/// <summary>
		/// Gets a collection containing all inner members.
		/// </summary>
		public virtual MemberCollection InnerMembers
		{
			get { return this.innerMembersStore; }
		}
		
		/// <summary>
		/// Gets a collection containing inner classes.
		/// </summary>
		public virtual ClassCollection InnerClasses
		{
			get
			{
				if(this.innerClasses == null) this.innerClasses = new ClassCollection();
				return this.innerClasses;
			}
		}
		
		/// <summary>
		/// Gets a collection containing inner structures.
		/// </summary>
		public virtual StructCollection InnerStructs
		{
			get
			{
				if(this.innerStructs == null) this.innerStructs = new StructCollection();
				return this.innerStructs;
			}
		}
		
		/// <summary>
		/// Gets a collection containing inner delegates.
		/// </summary>
		public virtual DelegateCollection InnerDelegates
		{
			get
			{
				if(this.innerDelegates == null) this.innerDelegates = new DelegateCollection();
				return this.innerDelegates;
			}
		}
		
		/// <summary>
		/// Gets a collection containing inner enums.
		/// </summary>
		public virtual EnumCollection InnerEnums
		{
			get
			{
				if(this.innerEnums == null) this.innerEnums = new EnumCollection();
				return this.innerEnums;
			}
		}
		
		/// <summary>
		/// Gets a collection containing constants contained by this instance.
		/// </summary>
		public virtual ConstantCollection Constants
		{
			get
			{
				if(this.constants == null) this.constants = new ConstantCollection();
				return this.constants;
			}
		}
		
		/// <summary>
		/// Gets a collection containing fields contained by this instance.
		/// </summary>
		public virtual FieldCollection Fields
		{
			get
			{
				if(this.fields == null) this.fields = new FieldCollection();
				return this.fields;
			}
		}
		
		/// <summary>
		/// Gets a collection containing all properties.
		/// </summary>
		public virtual PropertyCollection Properties
		{
			get
			{
				if(this.properties == null) this.properties = new PropertyCollection();
				return this.properties;
			}
		}
		
		/// <summary>
		/// Determines whether the current class interface contains one or more default properties.
		/// </summary>
		/// <remarks>Checks whether the DefaultProperties collection contains at least one property.</remarks>
		public bool HasDefaultProperties
		{
			get { return this.DefaultProperties.Count > 0; }
		}
		
		/// <summary>
		/// Gets a collection containing all default properties defined in a class.
		/// </summary>
		/// <remarks>This is a special form of the Properties collection. It's meaningful to classes only.</remarks>
		public PropertyCollection DefaultProperties
		{
			get
			{
				if(this.defaultProperties == null) this.defaultProperties = new PropertyCollection();
				return this.defaultProperties;
			}
		}
		
		/// <summary>
		/// Gets a collection containing all indexers defined in a class.
		/// </summary>
		public IndexerCollection Indexers
		{
			get
			{
				if(this.indexers == null) this.indexers = new IndexerCollection();
				return this.indexers;
			}
		}
		
		/// <summary>
		/// Gets a collection of all methods defined in a class.
		/// </summary>
		public virtual MethodCollection Methods
		{
			get
			{
				if(this.methods == null) this.methods = new MethodCollection();
				return this.methods;
			}
		}
		
		/// <summary>
		/// Gets a collection of all operators defined in a class.
		/// </summary>
		public virtual OperatorCollection Operators
		{
			get
			{
				if(this.operators == null) this.operators = new OperatorCollection();
				return this.operators;
			}
		}
		
		/// <summary>
		/// Gets a collection containing all events defined in a class.
		/// </summary>
		public virtual EventCollection Events
		{
			get
			{
				if(this.events == null) this.events = new EventCollection();
				return this.events;
			}
		}
		
		/// <summary>
		/// Determines whether this type's members have been mapped to their parents.
		/// </summary>
		public bool IsMembersMapped
    	{
    		get { return this.isMembersMapped; }
    		set { this.isMembersMapped = value; }
    	}
		
		/// <summary>
		/// Gets a collection containing declared methods contained by this instance.
		/// </summary>
		public MethodCollection PartialMethodDeclarations
		{
			get
			{
				if(this.partialMethodDeclarations == null) this.partialMethodDeclarations = new MethodCollection();
				return this.partialMethodDeclarations;
			}
		}
		
		/// <summary>
		/// Appends the inherited members of the base classes to the member collection.
		/// </summary>
		/// <param name="dictionary">The members already known, by name key.</param>
		/// <param name="members">The collection that receives the inherited members.</param>
		/// <param name="baseClasses">The base classes to walk.</param>
		/// <param name="referencedOnly">Whether members of referenced system classes are included.</param>
		private void AppendBaseInterfaceMembers(Dictionary<string, IMember> dictionary, MemberCollection members, ClassCollection baseClasses, bool referencedOnly)
		{
			if(baseClasses != null)
			{
				for(int i = 0, iMax = baseClasses.Count; i < iMax; i++)
				{
					IClassBase baseInterface = baseClasses[i];
					// Only classes contribute members here; a base interface is skipped with its
					// whole chain, because recursion happens only inside this branch.
					if(!(baseInterface is IInterface))
					{
						if(baseInterface is ISystemClass)
						{
							// A referenced system class that is a delegate never contributes
							// members, whatever referencedOnly says.
							if(baseInterface.ClassType == ClassType.Delegate) continue;
						}

						if(referencedOnly == false)
						{
							// When referencedOnly is false, every system class is skipped together
							// with its own bases, so the walk stops at the first referenced type
							// in each chain.
							if(baseInterface is ISystemClass) continue;
						}

						IClassInterface baseClass = baseInterface as IClassInterface;
						if(baseClass != null)
						{
							MemberCollection innerMembers = baseClass.InnerMembers;
							if(innerMembers != null)
							{
								for(int j = innerMembers.Count, k = 0; k < j; k++)
								{
									IMember member = innerMembers[k];
									// A non-public member is kept only if it is protected and not
									// internal; protected internal and private members of a base
									// are left out.
									if(!member.IsPublic) if(!member.IsProtected || member.IsInternal) continue;
									if(!member.IsStatic)
									{
										if(member is IMethod)
										{
											// Constructors and destructors are never inherited, so
											// they are dropped before the name check.
											if((((IMethod)member).IsConstructor) || (((IMethod)member).IsDestructor)) continue;
										}
										// Fields are never added to the inherited list, though
										// they take part in nothing else here either; only
										// non-static, non-field members reach the dictionary.
										if(!(member is IField))
										{
											string key = GetMemberNameKey(member);
											// The dictionary holds the first member seen per key,
											// so a member declared in this type or in a nearer
											// base hides a same-keyed member further up; the walk
											// order of baseClasses therefore decides which one
											// wins.
											if(!dictionary.ContainsKey(key))
											{
												members.Add(member);
												dictionary.Add(key, member);
											}
										}
									}
								}
							}
							// Recursion goes depth-first through each base's own bases before the
							// next sibling base, reusing the same dictionary so that hiding holds
							// across the whole chain.
							if(baseClass.BaseClasses != null) AppendBaseInterfaceMembers(dictionary, members, baseClass.BaseClasses, referencedOnly);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Gets the name key for a member.
		/// </summary>
		/// <param name="member">The member.</param>
		/// <returns>The member's reflection name without its parent's name.</returns>
		private string GetMemberNameKey(IMember member)
		{
			// The key is the reflection name with everything up to and including the parent's
			// qualified name and the following separator removed, so that the same member
			// signature in different classes yields the same key.
			string key = member.ReflectionName;
			if(member.Parent != null)
			{
				if(((IClassContent)member.Parent).FullyQualifiedName != null)
				{
					string parentName = ((IClassContent)member.Parent).FullyQualifiedName;
					// The parent name must be strictly shorter than the key, otherwise the
					// Substring below would run past the end.
					if(key.Length > parentName.Length)
					{
						int position = key.IndexOf(parentName);
						if(position >= 0)
						{
							// For example, with parent "A.B" and reflection name "A.B.Foo()",
							// position is 0 and the key becomes "Foo()", skipping the three name
							// characters and one separator.
							key = key.Substring(position + parentName.Length + 1);
							return key;
						}
					}
				}
			}
			return key;
		}
		
		/// <summary>
		/// Compares this class interface to another class interface.
		/// </summary>
		/// <param name="obj">The object to compare with.</param>
		/// <returns>A value indicating the relative order of the two types.</returns>
		int IComparable.CompareTo(object obj)
		{
			// Any object that is not an IClassInterface arrives as null, and CompareClasses then
			// returns -1.
			return CompareClasses(obj as IClassInterface);
		}
		
		/// <summary>
		/// Gets a value indicating whether this instance has the specified base type.
		/// </summary>
		/// <param name="type">The base type to look for.</param>
		/// <returns>A <see cref="System.Boolean"/> value.</returns>
		public bool HasBaseType(IClassInterface type)
		{
			if(this.BaseClasses != null)
			{
				if(hasBaseTypeVisiting == null)
				{
					hasBaseTypeVisiting = new HashSet<IClassInterface>();
				}
				if(hasBaseTypeVisiting.Contains(this))
				{
					return false;
				}
				// Without a compilation unit the comparison is case-sensitive.
				bool caseSensitive = (this.compilationUnit == null || this.compilationUnit.Project.CaseSensitive);
				for(int i = this.BaseClasses.Count - 1; i >= 0; i--)
				{
					// Equal length is checked first as a cheap filter before the culture-aware
					// comparison.
					if(this.BaseClasses[i].FullyQualifiedName.Length == type.FullyQualifiedName.Length)
					{
						if(string.Compare(this.BaseClasses[i].FullyQualifiedName, type.FullyQualifiedName, !caseSensitive, System.Globalization.CultureInfo.CurrentCulture) == 0)
						{
							return true;
						}
					}
					// Each base is searched recursively, so a match anywhere in the inheritance
					// chain counts; a type already being searched is not searched again.
					bool isBase;
					hasBaseTypeVisiting.Add(this);
					try
					{
						isBase = this.BaseClasses[i].HasBaseType(type);
					}
					finally
					{
						hasBaseTypeVisiting.Remove(this);
					}
					if(isBase) return true;
				}
			}
			return false;
		}

		[ThreadStatic]
		private static HashSet<IClassInterface> hasBaseTypeVisiting;
		
		/// <summary>
		/// Gets the members inherited by this type that it does not declare itself.
		/// </summary>
		/// <returns>The inherited members.</returns>
		public MemberCollection GetInheritedMembers(bool documentInheritedMembers, bool documentInheritedFromReferencesMembers)
		{
			MemberCollection innerMembers = this.InnerMembers;
			// Only inherited members are returned; this type's own members serve solely to fill
			// the dictionary so that base members they hide are excluded.
			MemberCollection members = new MemberCollection(innerMembers.Count);
			if(documentInheritedMembers)
			{
				// The capacity of 1000 is only an initial size for the dictionary, not a limit.
				Dictionary<string, IMember> dictionary = new Dictionary<string, IMember>(1000);
				if(innerMembers != null)
				{
					for(int i = innerMembers.Count, j = 0; j < i; j++)
					{
						IMember member = innerMembers[j];
						if(!documentInheritedFromReferencesMembers)
						{
							// Members without a project file come from referenced assemblies, and
							// are left out of the hiding set when such members are not documented.
							if(member.ProjectFile == null)
							{
								continue;
							}
						}
						
						string key = GetMemberNameKey(member);
						if(!dictionary.ContainsKey(key))
						{
							dictionary.Add(key, member);
						}
					}
				}
				AppendBaseInterfaceMembers(dictionary, members, this.BaseClasses, documentInheritedFromReferencesMembers);
			}
			return members;
		}
		
		/// <summary>
		/// Disposes all base class memebers...
		/// </summary>
		public void DisposeBaseClasses()
		{
			// Clearing the mapped flag makes the members be mapped again after the base list is
			// rebuilt.
			this.isMembersMapped = false;
			if(this.baseClassList != null)
			{
				if(this.baseClassList.Count > 0) this.baseClassList.Clear();
			}
			// Only collections that were already created are visited, so this never forces the
			// lazy collections into existence.
			int n = 0;
			if(this.methods != null)
			{
				n = this.methods.Count;
				for(int i = 0; i < n; i++) this.methods[i].ImplementInterfaceMembers.Clear();
			}
			if(this.events != null)
			{
				n = this.events.Count;
				for(int i = 0; i < n; i++) this.events[i].ImplementInterfaceMembers.Clear();
			}
			if(this.properties != null)
			{
				n = this.properties.Count;
				for(int i = 0; i < n; i++) this.properties[i].ImplementInterfaceMembers.Clear();
			}
			if(this.indexers != null)
			{
				n = this.indexers.Count;
				for(int i = 0; i < n; i++) this.indexers[i].ImplementInterfaceMembers.Clear();
			}
		}
		
		/// <summary>
		/// Searches for all members with a specific name.
		/// </summary>
		/// <param name="memberName">The member name.</param>
		/// <returns>The members found.</returns>
		public MemberCollection SearchMembers(string memberName)
		{
			// A null memberName throws here before any search begins.
			int memberNameLength = memberName.Length;
			MemberCollection members = new MemberCollection();
			// Without a compilation unit the name comparisons are case-sensitive.
			bool caseSensitive = (this.compilationUnit == null || this.compilationUnit.Project.CaseSensitive);
			// Every match in every member kind is collected, in the order constants, fields,
			// methods, properties, indexers, operators, events.
			int iMax;
			{
				iMax = this.Constants.Count;
				for(int i = 0; i < iMax; i++)
				{
					IConstant lo = this.Constants[i];
					if(lo.Name.Length == memberNameLength)
					{
						if(string.Compare(lo.Name, memberName, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
						{
							members.Add(lo);
						}
					}
				}
			}
			{
				iMax = this.Fields.Count;
				for(int i = 0; i < iMax; i++)
				{
					IField lo = this.Fields[i];
					if(lo.Name.Length == memberNameLength)
					{
						if(string.Compare(lo.Name, memberName, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
						{
							members.Add(lo);
						}
					}
				}
			}
			{
				iMax = this.Methods.Count;
				for(int i = 0; i < iMax; i++)
				{
					IMethod lo = this.Methods[i];
					string loName = lo.Name;
					if(loName.Length == memberNameLength)
					{
						if(string.Compare(loName, memberName, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
						{
							members.Add(lo);
							// A method that matched by its full name is not checked again without
							// its arity suffix, so it is never added twice.
							continue;
						}
					}
					if(loName != null)
					{
						if(loName.Length > 0)
						{
							// A backtick at position 0 is ignored, so a name made only of the
							// suffix never matches; for example "Map`2" is also found by "Map".
							int symbolPosition = loName.LastIndexOf('`');
							if(symbolPosition > 0)
							{
								loName = loName.Substring(0, symbolPosition);
								if(loName.Length == memberNameLength)
								{
									if(string.Compare(loName, memberName, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
									{
										members.Add(lo);
									}
								}
							}
						}
					}
				}
			}
			{
				iMax = this.Properties.Count;
				for(int i = 0; i < iMax; i++)
				{
					IProperty lo = this.Properties[i];
					if(lo.Name.Length == memberNameLength)
					{
						if(string.Compare(lo.Name, memberName, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
						{
							members.Add(lo);
						}
					}
				}
			}
			{
				iMax = this.Indexers.Count;
				for(int i = 0; i < iMax; i++)
				{
					IIndexer lo = this.Indexers[i];
					if(lo.Name.Length == memberNameLength)
					{
						if(string.Compare(lo.Name, memberName, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
						{
							members.Add(lo);
						}
					}
				}
			}
			{ 
				iMax = this.Operators.Count;
				for(int i = 0; i < iMax; i++)
				{
					IOperator lo = this.Operators[i];
					if(lo.Name.Length == memberNameLength)
					{
						if(string.Compare(lo.Name, memberName, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
						{
							members.Add(lo);
						}
					}
				}
			}
			{
				iMax = this.Events.Count;
				for(int i = 0; i < iMax; i++)
				{
					IEvent lo = this.Events[i];
					if(lo.Name.Length == memberNameLength)
					{
						if(string.Compare(lo.Name, memberName, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
						{
							members.Add(lo);
						}
					}
				}
			}
			return members;
		}
		
		/// <summary>
		/// Searches for all methods with a specific name, also without their generic arity suffix.
		/// </summary>
		/// <param name="memberName">The method name.</param>
		/// <returns>The methods found.</returns>
		public MethodCollection SearchExtensionMethods(string memberName)
		{
			int memberNameLength = memberName.Length;
			MethodCollection methods = new MethodCollection();
			bool caseSensitive = (this.compilationUnit == null || this.compilationUnit.Project.CaseSensitive);
			// This is the same name rule used for methods in SearchMembers, applied to this type's
			// methods alone.
			for(int i = this.Methods.Count, j = 0; j < i; j++)
			{
				IMethod lo = this.Methods[j];
				string loName = lo.Name;
				if(loName.Length == memberNameLength)
				{
					if(string.Compare(loName, memberName, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
					{
						methods.Add(lo);
						continue;
					}
				}
				if(loName != null)
				{
					if(loName.Length > 0)
					{
						int symbolPosition = loName.LastIndexOf('`');
						if(symbolPosition > 0)
						{
							loName = loName.Substring(0, symbolPosition);
							if(loName.Length == memberNameLength)
							{
								if(string.Compare(loName, memberName, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
								{
									methods.Add(lo);
								}
							}
						}
					}
				}
			}
			return methods;
		}
		
		/// <summary>
		/// Searches for the first member with a specific name.
		/// </summary>
		/// <param name="memberName">The member name.</param>
		/// <returns>The member found, or null.</returns>
		public IMember SearchMember(string memberName)
		{
			int memberNameLength = memberName.Length;
			bool caseSensitive = (this.compilationUnit == null || this.compilationUnit.Project.CaseSensitive);
			int iMax;
			{
				iMax = this.Constants.Count;
				for(int i = 0; i < iMax; i++)
				{
					IConstant lo = this.Constants[i];
					if(lo.Name.Length == memberNameLength)
					{
						if(string.Compare(lo.Name, memberName, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
						{
							return lo;
						}
					}
				}
			}
			{
				iMax = this.Fields.Count;
				for(int i = 0; i < iMax; i++)
				{
					IField lo = this.Fields[i];
					if(lo.Name.Length == memberNameLength)
					{
						if(string.Compare(lo.Name, memberName, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
						{
							return lo;
						}
					}
				}
			}
			{
				iMax = this.Methods.Count;
				for(int i = 0; i < iMax; i++)
				{
					IMethod lo = this.Methods[i];
					if(lo.Name.Length == memberNameLength)
					{
						if(string.Compare(lo.Name, memberName, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
						{
							return lo;
						}
					}
				}
			}
			{
				iMax = this.Properties.Count;
				for(int i = 0; i < iMax; i++)
				{
					IProperty lo = this.Properties[i];
					if(lo.Name.Length == memberNameLength)
					{
						if(string.Compare(lo.Name, memberName, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
						{
							return lo;
						}
					}
				}
			}
			{
				iMax = this.Indexers.Count;
				for(int i = 0; i < iMax; i++)
				{
					IIndexer lo = this.Indexers[i];
					if(lo.Name.Length == memberNameLength)
					{
						if(string.Compare(lo.Name, memberName, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
						{
							return lo;
						}
					}
				}
			}
			{ 
				iMax = this.Operators.Count;
				for(int i = 0; i < iMax; i++)
				{
					IOperator lo = this.Operators[i];
					if(lo.Name.Length == memberNameLength)
					{
						if(string.Compare(lo.Name, memberName, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
						{
							return lo;
						}
					}
				}
			}
			{
				iMax = this.Events.Count;
				for(int i = 0; i < iMax; i++)
				{
					IEvent lo = this.Events[i];
					if(lo.Name.Length == memberNameLength)
					{
						if(string.Compare(lo.Name, memberName, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
						{
							return lo;
						}
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// Searches for an inner type.
		/// </summary>
		/// <param name="fullName">The type name.</param>
		/// <param name="isCaseSensitive">Whether the name is compared case-sensitively.</param>
		/// <returns>The inner type found, or null.</returns>
		public IClassBase SearchInnerType(string fullName, bool isCaseSensitive)
		{
			// Classes are searched first, then structs, enums and delegates; the first name match
			// is returned. Calling this creates any inner collection that does not exist yet.
			int fullNameLength = fullName.Length;
			ClassCollection classes = this.InnerClasses;
			int iMax;
			{
				iMax = classes.Count;
				for(int i = 0; i < iMax; i++)
				{
					IClassInterface lo = classes[i];
					if(lo.Name.Length == fullNameLength)
					{
						if(string.Compare(lo.Name, fullName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
						{
							return lo;
						}
					}
				}
			}
			StructCollection structs = this.InnerStructs;
			{
				iMax = structs.Count;
				for(int i = 0; i < iMax; i++)
				{
					IClassInterface lo = structs[i];
					if(lo.Name.Length == fullNameLength)
					{
						if(string.Compare(lo.Name, fullName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
						{
							return lo;
						}
					}
				}
			}
			EnumCollection enums = this.InnerEnums;
			{
				iMax = enums.Count;
				for(int i = 0; i < iMax; i++)
				{
					IEnum lo = enums[i];
					if(lo.Name.Length == fullNameLength)
					{
						if(string.Compare(lo.Name, fullName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
						{
							return lo;
						}
					}
				}
			}
			DelegateCollection delegates = this.InnerDelegates;
			{
				iMax = delegates.Count;
				for(int i = 0; i < iMax; i++)
				{
					IDelegate lo = delegates[i];
					if(lo.Name.Length == fullNameLength)
					{
						if(string.Compare(lo.Name, fullName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
						{
							return lo;
						}
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// Searches for a delegate in this type and its parent types.
		/// </summary>
		/// <param name="fullName">The delegate name.</param>
		/// <param name="isCaseSensitive">Whether the name is compared case-sensitively.</param>
		/// <returns>The delegate found, or null.</returns>
		public IDelegate SearchDelegate(string fullName, bool isCaseSensitive)
		{
			int fullNameLength = fullName.Length;
			// The search moves outward through the enclosing types and stops at the first parent
			// that is not an IClassInterface.
			IClassInterface parentType = this as IClassInterface;
			while(parentType != null)
			{
				DelegateCollection delegates = parentType.InnerDelegates;
				for(int i = delegates.Count, j = 0; j < i; j++)
				{
					IDelegate lo = delegates[j];
					if(lo.Name.Length == fullNameLength)
					{
						if(string.Compare(lo.Name, fullName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
						{
							return lo;
						}
					}
				}
				parentType = parentType.Parent as IClassInterface;
			}
			return null;
		}
		
		/// <summary>
		/// Resolves all property accessors found inside this type.
		/// </summary>
		/// <param name="member">The property.</param>
		/// <returns>The number of accessors.</returns>
		public virtual int Accessors(IPropertyBase member)
		{
			return Accessors(member, false);
		}
		
		/// <summary>
		/// Resolves all property accessors found inside this type.
		/// </summary>
		/// <param name="member">The property.</param>
		/// <param name="parseOnly">Whether the accessors are only parsed.</param>
		/// <returns>The number of accessors.</returns>
		public virtual int Accessors(IPropertyBase member, bool parseOnly)
		{
			return 0;
		}
		
		/// <summary>
		/// Compares the <see cref="ReflectedClass2"/> to another <see cref="IClassInterface"/> instance.
		/// </summary>
		/// <param name="e">The type to compare with.</param>
		/// <returns>A value indicating the relative order of the two types.</returns>
		public new virtual int CompareClasses(IClassInterface e)
		{
			if(e != null)
			{
				// Base ordering comes first; the member collections are compared only when the
				// base comparison reports equality.
				int i = base.CompareClasses(e);
				if(i != 0)
				{
					return i;
				}
				else
				{
					// The qualified-name comparison runs only when this type has a declaration;
					// its case rule comes from this type's project, or else from the other type's
					// first declaration.
					if(this.declarations.Count > 0)
					{
						bool caseSensitive = false;
						if(this.declarations[0].ProjectFile != null && this.declarations[0].ProjectFile.Project != null)
						{
							caseSensitive = this.declarations[0].ProjectFile.Project.CaseSensitive;
						}
						else if(e.TypeDeclarations != null && e.TypeDeclarations.Count > 0 && e.TypeDeclarations[0].ProjectFile != null && e.TypeDeclarations[0].ProjectFile.Project != null)
						{
							caseSensitive = e.TypeDeclarations[0].ProjectFile.Project.CaseSensitive;
						}
						
						i = string.Compare(this.FullyQualifiedName, e.FullyQualifiedName, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
						if(i != 0)
						{
							return i;
						}
					}
					// Collections are compared in a fixed order, and the first difference decides;
					// inner structs, enums, delegates and operators are never compared.
					i = CollectionBase.Compare(this.BaseTypes, e.BaseTypes);
					if(i != 0)
					{
						return i;
					}
					i = CollectionBase.Compare(this.InnerClasses, e.InnerClasses);
					if(i != 0)
					{
						return i;
					}
					i = CollectionBase.Compare(this.Constants, e.Constants);
					if(i != 0)
					{
						return i;
					}
					i = CollectionBase.Compare(this.Fields, e.Fields);
					if(i != 0)
					{
						return i;
					}
					i = CollectionBase.Compare(this.Properties, e.Properties);
					if(i != 0)
					{
						return i;
					}
					i = CollectionBase.Compare(this.Indexers, e.Indexers);
					if(i != 0)
					{
						return i;
					}
					i = CollectionBase.Compare(this.Methods, e.Methods);
					if(i != 0)
					{
						return i;
					}
					i = CollectionBase.Compare(this.Events, e.Events);
					if(i != 0)
					{
						return i;
					}
					return 0;
				}
			}
			else
			{
				// A null argument sorts this instance first.
				return -1;
			}
		}
		
		/// <summary>
		/// Calculates the depth of inheritance (DIT).
		/// </summary>
		/// <returns>An <see cref="System.Int32"/> value indicating the depth of inheritance.</returns>
		int IClassInterface.CalculateDepthOfInheritance(bool useProject)
		{
			// Interfaces always report a depth of 0.
			if(this is IInterface) return 0;
			
			IProject project = null;
			bool caseSensitive = true;
			if(this.declarations != null)
			{
				if(this.declarations.Count > 0)
				{
					ITypeDeclaration firstDeclaration = this.declarations.FirstDeclaration;
					if(firstDeclaration != null)
					{
						IProjectFile file = firstDeclaration.ProjectFile;
						if(file != null)
						{
							if(file.Project != null)
							{
								caseSensitive = file.Project.CaseSensitive;
								if(useProject)
								{
									project = file.Project;
								}
							}
						}
					}
				}
			}
			((IParserService)ServiceManager.Services.GetService(typeof(IParserService))).UpdateBaseClasses(
				this,
				caseSensitive
			);
			int depth = 0;
			if(this.baseClassList != null)
			{
				for(int i = this.baseClassList.Count, j = 0; j < i; j++)
				{
					IClassInterface lo = this.baseClassList[j];
					// Only the first non-interface base is followed; the break after the recursive
					// call ends the loop.
					if(!(lo is IInterface))
					{
						// A base that has this type among its own bases forms a cycle, and the
						// depth is then reported as 0 instead of recursing forever.
						if(lo.HasBaseType(this))
						{
							return 0;
						}
						depth += 1;
						// When useProject is set, counting stops at a system class or at a base
						// outside this type's project; that base still adds 1 to the depth.
						if(useProject)
						{
							if(lo is ISystemClass) break;
							
							if(((IClassBase)lo).CurrentTypeDeclaration == null) break;
							if(((IClassBase)lo).CurrentTypeDeclaration.ProjectFile == null) break;
							if(((IClassBase)lo).CurrentTypeDeclaration.ProjectFile.Project != project) break;
						}
						// For example, C : B : A with A having no class base gives 1 for B and 1
						// for A, so the depth is 2.
						depth = depth + lo.CalculateDepthOfInheritance(useProject);
						break;
					}
				}
			}
			return depth;
		}
		
		/// <summary>
		/// Gets, as text, the index of the type parameter named like the specified type, or "0" if none matches.
		/// </summary>
		protected internal string GetTypeParameterName(IClassBase type)
		{
			if(this.TypeParameters != null)
			{
				if(type != null)
				{
					int tpCount = this.TypeParameters.Count;
					if(tpCount > 0)
					{
						bool caseSensitive = true;
						if(this.declarations != null)
						{
							if(this.declarations.Count > 0)
							{
								if(this.declarations[0].Unit != null)
								{
									if(this.declarations[0].Unit.Project != null)
									{
										caseSensitive = this.declarations[0].Unit.Project.CaseSensitive;
									}
								}
							}
						}

						for(int i = 0; i < tpCount; i++)
						{
							IClassBase tp = this.TypeParameters[i];
							if(tp != null)
							{
								// Only names are compared, case-insensitively unless the project
								// says otherwise.
								if(string.Compare(tp.Name, type.Name, !caseSensitive) == 0)
								{
									return i.ToString();
								}
							}
						}
					}
				}
			}
			// "0" is returned both for no match and for a match at index 0, so a caller cannot
			// tell the two apart.
			return "0";
		}
	}
}
