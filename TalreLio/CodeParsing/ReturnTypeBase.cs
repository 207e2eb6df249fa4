/*
 * Base class for parsed type references. It holds the name, array dimensions, pointer depth,
 * nullable and ref flags, declaration identifiers and nested generic arguments, and resolves them
 * to class-model types. The full name is kept in a field, or in a stored record keyed by RecordId
 * when SqlService.UseDB is set, except for TypeReference2 and RankedTypeReference. ResolveFullName
 * is the read path that Name, FindType and SaveRecord share. FindType looks up the name step by
 * step through the enclosing scopes, and UpdateWithGenericArguments returns a clone with concrete
 * arguments in place of type parameters. CompareTo orders two references for matching.
 */
using System;
using System.Collections;

using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	internal abstract partial class ReturnTypeBase : IReturnType, IClassContent, IDeclarationIdentifiers, IGenericArguments, ICloneable
	{
		/// <summary>
		/// Key of the stored record that holds the full name on the database path. It is assigned
		/// by SaveRecord and copied as is by Clone.
		/// </summary>
		protected int RecordId;
		/// <summary>
		/// In-memory full name, used when the database path is off, or always for TypeReference2
		/// and RankedTypeReference.
		/// </summary>
		protected string FullNameText = null;
		/// <summary>
		/// ArrayCount is the length of this array, and null counts as zero, meaning not an array.
		/// CompareTo sorts null before any array.
		/// </summary>
		protected int[] ArrayDimensions = null;
		protected IExpression ArgumentList = null;
		/// <summary>
		/// Enclosing type of a nested reference. FullyQualifiedName and FindType put the parent's
		/// name in front of this one's.
		/// </summary>
		protected IReturnType ParentType = null;
		/// <summary>
		/// Created on first read by the GenericArguments getter. GetAllIdentifiers reads the field
		/// directly, so a reference without arguments gets no empty collection.
		/// </summary>
		private ReturnTypeCollection genericArguments;		
		protected int PointerLevel = 0;
		protected bool NullableFlag = false;
		protected bool RefFlag = false;
		private bool isUnitTested = false;

		/// <summary>
		/// Index of this name in the owner's type parameters. It is -1 until CompareTo first needs
		/// it, and the value is then cached.
		/// </summary>
		protected int GenericPosition = -1;
		
		public int PointerNestingLevel
		{
			get
			{
				return this.PointerLevel;
			}
			set
			{
				this.PointerLevel = value;
			}
		}

		public int GenericParameterPosition
		{
			get
			{
				return this.GenericPosition;
			}
		}

		public bool IsNullable
		{
			get
			{
				return this.NullableFlag;
			}
			set
			{
				this.NullableFlag = value;
			}
		}

		public bool IsRef
		{
			get
			{
				return this.RefFlag;
			}
			set
			{
				this.RefFlag = value;
			}
		}

		public bool IsUnitTested
		{
			get
			{
				return this.isUnitTested;
			}
			set
			{
				this.isUnitTested = value;
			}
		}

		public IReturnType ParentReturnType
		{
			get
			{
				return this.ParentType;
			}
		}

		/// <summary>
		/// Never returns null, because an empty collection is created on first read. Setting null
		/// only makes the next read create a new empty one.
		/// </summary>
		public ReturnTypeCollection GenericArguments
		{
			get
			{
				if (this.genericArguments == null)
				{
					this.genericArguments = new ReturnTypeCollection();
				}

				return this.genericArguments;
			}
			set
			{
				this.genericArguments = value;
			}
		}

		public virtual IdentifierCollection DeclarationIdentifiers
		{
			get
			{
				return this.Identifiers;
			}
			set
			{
				this.Identifiers = value;
			}
		}


		/// <summary>
		/// The same collection is exposed through DeclarationIdentifiers, and Clone gives the clone
		/// its own copy.
		/// </summary>
		protected IdentifierCollection Identifiers = new IdentifierCollection();

		/// <summary>
		/// Ignores ParentType, unlike FullyQualifiedName. It returns the stored text when the
		/// database path is off or the instance is one of the two in-memory subclasses, and
		/// otherwise fetches the value by RecordId.
		/// </summary>
		public string ResolveFullName()
		{
			if (!SqlService.UseDB || (this is TypeReference2 || this is RankedTypeReference))
			{
				return this.FullNameText;
			}
			return SqlService.GetStringValue(this.RecordId, "ReturnType.Get.FullyQualifiedName");
		}

		public string FullyQualifiedName
		{
			get
			{
				// Nested references build their name from the parent chain on every read. For
				// example, a parent named Outer and own text Inner give Outer.Inner.
				if (this.ParentType != null)
				{
					return this.ParentType.FullyQualifiedName + "." + this.Name;
				}
				return this.ResolveFullName();
			}
			set
			{
				// Writes to the same storage that ResolveFullName reads from, so a get returns
				// what was set, unless a parent prefixes it.
				if (!SqlService.UseDB || (this is TypeReference2 || this is RankedTypeReference))
				{
					this.FullNameText = value;
					return;
				}
				SqlService.SetStringValue(this.RecordId, "ReturnType.Set.FullyQualifiedName", value);
			}
		}

		/// <summary>
		/// Last dot-separated segment of the stored text, e.g. System.Collections.IList gives
		/// IList. Text without a dot is returned whole, and null stays null.
		/// </summary>
		public string Name
		{
			get
			{
				string result = this.ResolveFullName();
				if (result == null)
				{
					return null;
				}
				int num = result.LastIndexOf('.');
				if (num >= 0)
				{
					return result.Substring(num + 1);
				}
				return result;
			}
		}

		public int ArrayCount
		{
			get
			{
				if (this.ArrayDimensions == null)
				{
					return 0;
				}
				return this.ArrayDimensions.Length;
			}
		}

		public IExpression ArgumentListExpression
		{
			get
			{
				return this.ArgumentList;
			}
			set
			{
				this.ArgumentList = value;
			}
		}

		public string ReflectionName
		{
			get
			{
				// Every occurrence of the parser's global-namespace text is replaced by the
				// GlobalNamespaceAlias property, which defaults to "global". The result is then
				// prefixed with "T:".
				IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
				IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
				
				string s = this.FullyQualifiedName.Replace(parserService.GlobalNamespace, propertyService.GetProperty("GlobalNamespaceAlias", "global"));

				return "T:" + s;
			}
		}

		/// <summary>
		/// Returns the stored array itself, not a copy, so changes made by the caller show up in
		/// this reference.
		/// </summary>
		public int[] GetArrayDimensions()
		{
			return this.ArrayDimensions;
		}

		public void SetArrayDimensions(int[] dimensions)
		{
			this.ArrayDimensions = dimensions;
		}

		/// <summary>
		/// Returns 0 for a match, and -1 when the other reference is null. First, empty-named
		/// positional parameters and the owner's type parameters are matched. Then full names are
		/// compared when this name has a dot after its first character, otherwise short names are.
		/// After that come pointer depth and array dimensions. For both kinds of name, a shorter
		/// name sorts first, and only names of equal length are compared as text.
		/// </summary>
		public virtual int CompareTo(IReturnTypeContent parent, IReturnType returnType, bool isCaseSensitive)
		{
			if (returnType != null)
			{
				int result;
				if (returnType.FullyQualifiedName != null)
				{
					// An empty name on the other side stands for a generic parameter known only by
					// its position. This side's position is looked up once, cached in
					// GenericPosition and compared with the other's.
					if (returnType.FullyQualifiedName.Length == 0)
					{
						if (this.GenericPosition == -1)
						{
							ITypeParameters dummy;
							this.GenericPosition = this.GetGenericParameterPosition(parent, out dummy);
						}
						if (this.GenericPosition == returnType.GenericParameterPosition)
						{
							return 0;
						}
					}
				}

				// A name that is a type parameter of the owning method or of any enclosing class
				// matches whatever this reference is.
				if (this.CheckGenericParameter(parent, returnType))
				{
					return 0;
				}
				
				if (this.FullyQualifiedName.IndexOf('.') > 0)
				{
					// A dotted suffix counts as a match. For example, Collections.IList against
					// System.Collections.IList returns 0 before the lengths are compared.
					if (returnType.FullyQualifiedName != null && (returnType.FullyQualifiedName.Contains("." + this.FullyQualifiedName) || this.FullyQualifiedName.Contains("." + returnType.FullyQualifiedName)))
					{
						return 0;
					}
					
					if (returnType.FullyQualifiedName != null)
					{
						// Length decides before text. For example, A.B against A.BC gives 3 - 4 =
						// -1, with no string comparison.
						result = this.FullyQualifiedName.Length - returnType.FullyQualifiedName.Length;
						if (result != 0)
						{
							return result;
						}
					}
					result = String.Compare(this.FullyQualifiedName, returnType.FullyQualifiedName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
					if (result != 0)
					{
						return result;
					}
				}
				else
				{
					if (returnType.Name != null)
					{
						result = this.Name.Length - returnType.Name.Length;
						if (result != 0)
						{
							return result;
						}
					}
					result = String.Compare(this.Name, returnType.Name, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
					if (result != 0)
					{
						return result;
					}
				}					
				if ((result = this.PointerNestingLevel - returnType.PointerNestingLevel) != 0)
				{
					return result;
				}
				
				// Two non-arrays are equal, and a non-array sorts before an array. Two arrays are
				// ordered by SequenceComparer over their dimension arrays.
				if (this.ArrayDimensions == null && returnType.GetArrayDimensions() == null)
				{
					return 0;
				}
				if (this.ArrayDimensions == null && returnType.GetArrayDimensions() != null)
				{
					return -1;
				}
				if (this.ArrayDimensions != null && returnType.GetArrayDimensions() == null)
				{
					return 1;
				}
				return SequenceComparer.Compare((IList)this.ArrayDimensions, (IList)returnType.GetArrayDimensions());
			}
			return -1;
		}
		
		/// <summary>
		/// Passes isArray as true, so any reference with array dimensions resolves to System.Array
		/// rather than to its element type.
		/// </summary>
		public virtual IClassBase FindType(ITypeDeclaration typeDeclaration, IMember member, bool isCaseSensitive, bool throwException)
		{
			return this.FindType(typeDeclaration, member, isCaseSensitive, throwException, true);
		}
		
		/// <summary>
		/// Searches the owning method's type parameters first, then each enclosing class from the
		/// inside out, and reports in owningParent where the name was found. Member-child owners
		/// are replaced by their parent member. A null or empty name, a name starting with a
		/// backtick, or no owning member gives -1 and a null owningParent.
		/// </summary>
		private int GetGenericParameterPosition(IReturnTypeContent owner, out ITypeParameters owningParent)
		{			
			owningParent = null;

			if (this.Name != null)
			{
				IMemberChild rtOwnerChild = owner as IMemberChild;				
				IMember parentMember = owner as IMember;
				IMethod methodMember = owner as IMethod;
				
				if (parentMember == null && rtOwnerChild != null)
				{
					parentMember = rtOwnerChild.Parent;
					methodMember = rtOwnerChild.Parent as IMethod;
				}

				string rtName = this.Name;
				if (parentMember != null && rtName != null)
				{
					if (rtName.Length > 0)
					{
						if (!rtName.StartsWith("`", StringComparison.Ordinal))
						{
							int position = -1;

							if (methodMember != null)
							{
								position = GetGenericParameterPosition(rtName, methodMember.TypeParameters);
							}

							if (position < 0)
							{
								IClassInterface classMember = parentMember.Parent as IClassInterface;

								// Stops at the innermost class that declares the name, so a
								// class's own T hides an outer class's T.
								while (classMember != null)
								{
									position = GetGenericParameterPosition(rtName, classMember.TypeParameters);

									if(position >= 0)
									{
										break;
									}

									classMember = classMember.Parent as IClassInterface;
								}

								owningParent = (position >= 0 ? classMember : null);
								return position;
							}
							else
							{
								owningParent = (position >= 0 ? methodMember : null);
								return position;
							}
						}
					}
				}
			}
			return -1;
		}
		
		/// <summary>
		/// Case-sensitive match by name that returns the first index, e.g. [K, V] and V give 1. A
		/// null or empty list gives -1.
		/// </summary>
		private static int GetGenericParameterPosition(string rtName, ClassBaseCollection tps)
		{
			int position = -1;

			if (tps != null)
			{
				int typeParameterCount = tps.Count;
				if (typeParameterCount > 0)
				{
					for (int i = 0; i < typeParameterCount; i++)
					{
						if (tps[i].Name == rtName)
						{
							position = i;
							break;
						}
					}
				}
			}

			return position;
		}

		/// <summary>
		/// Collects identifiers in a fixed order: the parent chain first, then this reference's
		/// own, then each generic argument recursively. For Outer.Inner&lt;T&gt;, that is Outer's,
		/// then Inner's, then T's.
		/// </summary>
		public IdentifierCollection GetAllIdentifiers()
		{
			IdentifierCollection coll = new IdentifierCollection();

			if (this.ParentType != null)
			{
				coll.AddRange(this.ParentType.GetAllIdentifiers());
			}

			coll.AddRange(this.Identifiers);

			if (this.genericArguments != null)
			{
				for (int i = 0, count = this.genericArguments.Count; i < count; i++)
				{
					coll.AddRange(this.genericArguments[i].GetAllIdentifiers());
				}
			}

			return coll;
		}

		/// <summary>
		/// Starts with a memberwise copy, so the array dimensions, parent and argument expression
		/// are shared with the original. The generic argument and identifier collections are
		/// replaced by their own Clone results. On the database path the clone reads the original's
		/// name through the copied RecordId, and SaveRecord then gives it a record of its own, so
		/// later name changes do not reach the original.
		/// </summary>
		public object Clone()
		{
			IReturnType clone = (IReturnType)this.MemberwiseClone();

			clone.GenericArguments = (ReturnTypeCollection)this.GenericArguments.Clone();
			clone.DeclarationIdentifiers = (IdentifierCollection)this.Identifiers.Clone();

			if (SqlService.UseDB)
			{
				if (!(this is TypeReference2) && !(this is RankedTypeReference))
				{
					((ReturnTypeBase)clone).SaveRecord();
				}
			}
			
			return clone;
		}

		/// <summary>
		/// Stores the current full name as a new record and rebinds RecordId to it. Later sets
		/// through FullyQualifiedName then change only this record.
		/// </summary>
		internal void SaveRecord()
		{
			this.RecordId = SqlService.CreateRecord(this.ResolveFullName());
		}

		/// <summary>
		/// The first hit wins. The order is: an explicit lookup for names with a single colon and
		/// no "::", the enclosing method's type parameters, then the parameters of the enclosing
		/// class and its outer classes, System.Array for arrays when isArray is set, the
		/// declaration's ReturnTypesCache, and finally UpdateMappedTypes. It returns null when
		/// typeDeclaration or its namespace declaration is null, or when nothing resolves.
		/// </summary>
		public virtual IClassBase FindType(ITypeDeclaration typeDeclaration, IMember member, bool isCaseSensitive, bool throwException, bool isArray)
		{
			string fullRefTypeName = null;
			string name = this.ResolveFullName();

			if (name != null)
			{
				if (name.Length > 0)
				{
					// Only a single colon selects the prefix:Class lookup, so "::"-qualified names
					// skip it. When the lookup fails, the normal search continues with the same
					// name.
					if (name.IndexOf("::", StringComparison.Ordinal) == -1)
					{
						if (name.IndexOf(':') >= 0)
						{
							IClassBase delegateType = this.FindExplicitType(member, isCaseSensitive);
							if (delegateType != null)
							{
								return delegateType;
							}
						}
					}
				}
			}

			IClassBase baseType = null;
			// if we have a parent return type
			if (this.ParentType != null)
			{
				baseType = this.ParentType.FindType(typeDeclaration, member, isCaseSensitive, throwException, isArray);

				// The parent is resolved first and its full name is put in front. For example, a
				// parent resolving to A.B with own text C gives A.B.C for all later lookups.
				if (baseType != null)
				{
					name = baseType.FullyQualifiedName + "." + name;
				}
			}

			IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

			IClassBase type = null;

			if (typeDeclaration != null)
			{
				if (typeDeclaration.NamespaceDeclaration != null)
				{
					// implicitly declared return type (we expect it to be object)
					if (name == null || name.Length == 0)
					{
						// A missing name means an implicitly typed return, which resolves to
						// System.Object.
						return parserService.GetSystemClass("System.Object", isCaseSensitive);
					}
					IClassInterface parentInterface = typeDeclaration.Parent as IClassInterface;
						
					ITypeParameter typeParameter = null;
					IMethod method = member as IMethod;
					IAnonymousMethod anonMethod = member as IAnonymousMethod;

					// An anonymous method takes its type parameters from the member that contains
					// it.
					if (anonMethod != null)
					{
						member = anonMethod.ParentMember;
						method = member as IMethod;
					}

					if (method != null)
					{
						if (method.TypeParameters != null)
						{
							if (method.TypeParameters.Count > 0)
							{
								// The type-parameter searches use the short Name, while the cache
								// and UpdateMappedTypes use the possibly parent-prefixed name.
								int typeParameterPosition = GetGenericParameterPosition(this.Name, method.TypeParameters);
								if (typeParameterPosition >= 0)
								{
									typeParameter = method.TypeParameters[typeParameterPosition] as ITypeParameter;
								}
							}
						}
					}

					if (typeParameter == null && parentInterface != null)
					{
						if (parentInterface.TypeParameters != null)
						{
							if (parentInterface.TypeParameters.Count > 0)
							{
								int typeParameterPosition = GetGenericParameterPosition(this.Name, parentInterface.TypeParameters);
								if (typeParameterPosition >= 0)
								{
									typeParameter = parentInterface.TypeParameters[typeParameterPosition] as ITypeParameter;
								}
							}
						}
					}
					// loop trough parent types
					if (typeParameter == null && parentInterface != null)
					{
						IClassInterface parentParent = parentInterface.Parent as IClassInterface; 
						
						while (parentParent != null)
						{
							if (parentParent.TypeParameters != null)
							{
								if (parentParent.TypeParameters.Count > 0)
								{
									int typeParameterPosition = GetGenericParameterPosition(this.Name, parentParent.TypeParameters);
									if (typeParameterPosition >= 0)
									{
										typeParameter = parentParent.TypeParameters[typeParameterPosition] as ITypeParameter;
										break;
									}
								}	
							}
							parentParent = parentParent.Parent as IClassInterface;
						}
					}

					if (typeParameter != null)
					{
						return typeParameter;
					}

					if (isArray)
					{
						// Checked before the cache, so Foo[] resolves to System.Array and not to
						// Foo.
						if (this.ArrayCount > 0)
						{
							return parserService.GetSystemClass("System.Array", isCaseSensitive);
						}
					}

					// The cache maps a looked-up name to a full name, which is resolved again
					// within the declaration's project. When there is no unit or project, a null
					// project name is passed.
					typeDeclaration.ReturnTypesCache.TryGetValue(name, out fullRefTypeName);

					if (fullRefTypeName != null)
					{
						if (fullRefTypeName.Length > 0)
						{
							type = parserService.ResolveTypeByName(typeDeclaration.Unit == null || typeDeclaration.Unit.Project == null ? null : typeDeclaration.Unit.Project.Name, fullRefTypeName);
						}
					}

					if (type == null)
					{
						type = UpdateMappedTypes(typeDeclaration, name, isCaseSensitive);

						if (type != null)
						{
							// Adds or overwrites the entry, so the next lookup of the same name in
							// this declaration skips UpdateMappedTypes.
							if (!typeDeclaration.ReturnTypesCache.ContainsKey(name))
							{
								typeDeclaration.ReturnTypesCache.Add(name, type.FullyQualifiedName);
							}
							else
							{
								typeDeclaration.ReturnTypesCache[name] = type.FullyQualifiedName;
							}
						}
					}

					if (type == null)
					{
						if (throwException)
						{
							IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
						}
					}
				}
			}

			return type;
		}

		/// <summary>
		/// Leaves this instance unchanged and works on a clone. A whole-type substitution is tried
		/// against currentType's parameters first, then against parentMethod's. For example, T on
		/// List&lt;T&gt; with typeGenericArguments [int] becomes a clone of int. If neither
		/// applies, each generic argument is substituted or recursed into instead, and the result
		/// is always passed through DeepUpdateWithGenericArguments.
		/// </summary>
		public IReturnType UpdateWithGenericArguments(IClassInterface currentType, IMethod parentMethod, ITypeDeclaration currentTypeDeclaration, ReturnTypeCollection typeGenericArguments, ReturnTypeCollection methodGenericArguments, bool isCaseSensitive)
		{
			IReturnType clonedResult = (IReturnType)this.Clone();
			bool updated = false;
			// Resolves without throwing. Substitution is allowed only when the result is null or a
			// type parameter.
			IType referencedType = clonedResult.FindType(currentTypeDeclaration, parentMethod, isCaseSensitive, false);

			int genParamPosition = GetGenericParameterPosition(currentType, referencedType, clonedResult, isCaseSensitive);
			
			if (genParamPosition >= 0)
			{
				if (typeGenericArguments != null)
				{
					if (genParamPosition < typeGenericArguments.Count)
					{
						if (typeGenericArguments[genParamPosition] != null)
						{
							clonedResult = (IReturnType)typeGenericArguments[genParamPosition].Clone();
							updated = true;
						}
					}
				}
			}

			if (!updated)
			{
				genParamPosition = GetGenericParameterPosition(parentMethod, referencedType, clonedResult, isCaseSensitive);

				if (genParamPosition >= 0)
				{
					if (methodGenericArguments != null)
					{
						if (genParamPosition < methodGenericArguments.Count)
						{
							if (methodGenericArguments[genParamPosition] != null)
							{
								clonedResult = (IReturnType)methodGenericArguments[genParamPosition].Clone();
								updated = true;
							}
						}
						else if (typeGenericArguments != null)
						{
							// When the position is past the end of the method's arguments, the
							// same index in the type arguments is used.
							if (genParamPosition < typeGenericArguments.Count)
							{
								clonedResult = (IReturnType)typeGenericArguments[genParamPosition].Clone();
								updated = true;
							}
						}
					}
					else if (typeGenericArguments != null)
					{
						// With no method arguments at all, the method parameter's position indexes
						// the type arguments.
						if (genParamPosition < typeGenericArguments.Count)
						{
							clonedResult = (IReturnType)typeGenericArguments[genParamPosition].Clone();
							updated = true;
						}
					}
				}
			}

			if (!updated)
			{
				if (clonedResult.GenericArguments != null)
				{
					if (clonedResult.GenericArguments.Count > 0)
					{
						// Each argument is tried against class parameters first, then method
						// parameters. Arguments that match neither but are generic themselves are
						// rebuilt recursively, so the V inside Dictionary<K, List<V>> is also
						// substituted.
						for (int i = clonedResult.GenericArguments.Count, j = 0; j < i; j++)
						{
							IReturnType rt = clonedResult.GenericArguments[j];

							referencedType = rt.FindType(currentTypeDeclaration, parentMethod, isCaseSensitive, false);

							genParamPosition = GetGenericParameterPosition(currentType, referencedType, rt, isCaseSensitive);

							if (genParamPosition >= 0 && typeGenericArguments != null)
							{
								if (genParamPosition < typeGenericArguments.Count)
								{
									if (typeGenericArguments[genParamPosition] != null)
									{
										clonedResult.GenericArguments[j] = (IReturnType)typeGenericArguments[genParamPosition].Clone();
										continue;
									}
								}
							}

							genParamPosition = GetGenericParameterPosition(parentMethod, referencedType, rt, isCaseSensitive);

							if (genParamPosition >= 0 && methodGenericArguments != null)
							{
								if (genParamPosition < methodGenericArguments.Count)
								{
									if (methodGenericArguments[genParamPosition] != null)
									{
										clonedResult.GenericArguments[j] = (IReturnType)methodGenericArguments[genParamPosition].Clone();
										continue;
									}
								}
							}
						
							if (rt.GenericArguments != null)
							{
								if (rt.GenericArguments.Count > 0)
								{
									clonedResult.GenericArguments[j] = rt.UpdateWithGenericArguments(currentType, parentMethod, currentTypeDeclaration, typeGenericArguments, methodGenericArguments, isCaseSensitive);
								}
							}
						}
					}
				}
			}

			// Runs after substitution too, so the returned clone's names are qualified against
			// currentTypeDeclaration.
			DeepUpdateWithGenericArguments(clonedResult, currentTypeDeclaration, parentMethod, isCaseSensitive);

			return clonedResult;
		}
				
		/// <summary>
		/// Uses returnType's name, not this one's. A member-child owner is first mapped to its
		/// parent member, and the search covers the method's type parameters and then those of
		/// every enclosing class.
		/// </summary>
		private bool CheckGenericParameter(IReturnTypeContent parent, IReturnType returnType)
		{
			int genericParameterPosition = -1;

			IMethod method = parent as IMethod;
			if (method == null)
			{
				IMemberChild memberChild = parent as IMemberChild;
				if (memberChild != null)
				{
					method = memberChild.Parent as IMethod;
				}
			}
			if (method != null)
			{
				genericParameterPosition = GetGenericParameterPosition(returnType.Name, method.TypeParameters);
				if (genericParameterPosition >= 0)
				{
					return true;
				}
			}
			
			IMember member = parent as IMember;
			if (member == null)
			{
				IMemberChild memberChild = parent as IMemberChild;
				if (memberChild != null)
				{
					member = memberChild.Parent;
				}
			}
			if (member != null && genericParameterPosition < 0)
			{
				IClassInterface parentInterface = member.Parent as IClassInterface;

				while (parentInterface != null)
				{
					genericParameterPosition = GetGenericParameterPosition(returnType.Name, parentInterface.TypeParameters);
					if (genericParameterPosition >= 0)
					{
						return true;
					}
					parentInterface = parentInterface.Parent as IClassInterface;					
				}
			}

			return false;
		}

		/// <summary>
		/// Resolves prefix:Class through the unit's server tags. It finds the tag whose ControlID
		/// equals the member name (ignoring case unless isCaseSensitive), then scans that tag's
		/// register tags in order. A Namespace attribute tries Namespace.Class among the project's
		/// classes, then among system classes. A Src attribute whose TagName equals Class, ignoring
		/// case, loads that file's compilation unit. It returns null when nothing matches.
		/// </summary>
		private IClassBase FindExplicitType(IMember member, bool isCaseSensitive)
		{
			IClassBase ownerType = null;
			IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			
			if (member != null)
			{
				if (member.Unit != null)
				{
					if (member.Unit.ServerTags != null)
					{
						string projectName = member.Unit.Project != null ? member.Unit.Project.Name : null;

						TagCollection tags = member.Unit.ServerTags;
						int tagsCount = tags.Count;
						if (tagsCount > 0)
						{
							IServerTag serverTag = null;
							bool registerTagFound = false;
							string memberName = member.Name;
							for (int i = 0; i < tagsCount; i++)
							{
								serverTag = tags[i] as IServerTag;

								if (serverTag != null)
								{
									if (serverTag.ControlID != null)
									{
										if (serverTag.ControlID.Length > 0)
										{
											if (String.Compare(serverTag.ControlID, memberName, !isCaseSensitive) == 0)
											{
												registerTagFound = true;
												break;
											}
										}
									}
								}
							}

							if (registerTagFound == true)
							{
								if (serverTag.RegisterTags != null)
								{
									ITag[] registerTags = serverTag.RegisterTags;
									int tagCount = registerTags.Length;
									if (tagCount > 0)
									{
										ITagAttribute nsAttr = null;
										ITagAttribute srcAttr = null;
										ITagAttribute tagnameAttr = null;

										// Only the text after the first colon is used, so
										// uc:Header gives Header.
										int pos = this.FullyQualifiedName.IndexOf(':');
										string refClassName = this.FullyQualifiedName.Substring(pos + 1);

										for (int i = 0; i < tagCount; i++)
										{
											ITag registerTag = registerTags[i];

											tagnameAttr = registerTag.Attributes["Namespace"];
											if (tagnameAttr != null)
											{
												ownerType = parserService.GetClass(member.Unit.Project != null ? member.Unit.Project.Name :  null, tagnameAttr.Value + "." + refClassName, isCaseSensitive);

												if (ownerType != null)
												{
													break;
												}
												ownerType = parserService.GetSystemClass(tagnameAttr.Value + "." + refClassName, isCaseSensitive);
												if (ownerType != null)
												{
													break;
												}
											}

											nsAttr = registerTag.Attributes["Src"];

											if (nsAttr != null)
											{
												if (nsAttr.Value != null)
												{
													if (nsAttr.Value.Length > 0)
													{
														srcAttr = registerTag.Attributes["TagName"];

														if (srcAttr != null)
														{
															if (String.Compare(srcAttr.Value, refClassName, true) == 0)
															{
																string fileName = nsAttr.Value;

																// A leading "~" and the character after it are
																// removed, slashes become backslashes, and the path
																// is made absolute against the project's base
																// directory. For example, ~/Controls/Header.ascx
																// becomes Controls\Header.ascx before that. Without
																// a project the path becomes empty, and the tag is
																// skipped.
																if (fileName[0] == '~')
																{
																	fileName = fileName.Substring(2).Replace('/', '\\');																	

																	if (member.ProjectFile != null && member.ProjectFile.Project != null)
																	{
																		fileName = FileUtilityService.RelativeToAbsolutePath(member.ProjectFile.Project.BaseDirectory, fileName);
																	}
																	else
																	{
																		fileName = "";
																	}
																}

																if (fileName != null)
																{
																	if (fileName.Length > 0)
																	{
																		ICompilationUnit include = parserService.GetCompilationUnitFromProjectFileName(projectName, fileName);

																		if (include != null)
																		{
																			// The first entry in the included unit's TypesTable
																			// is taken as the referenced type.
																			ownerType = include.TypesTable[0];
																			break;
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			
			return ownerType;
		}
		
		/// <summary>
		/// The first hit wins. The order is: the project's classes, system classes, a member of the
		/// enclosing type, a plain namespace search, a member of the first base class, and for
		/// backtick names without generic arguments a type parameter of the generic system class.
		/// </summary>
		private IClassBase UpdateMappedTypes(ITypeDeclaration typeDeclaration, string typeName, bool isCaseSensitive)
		{
			IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			
			IClassBase mappedType = parserService.GetClass(typeDeclaration.Unit == null || typeDeclaration.Unit.Project == null ? null : typeDeclaration.Unit.Project.Name, typeName, isCaseSensitive);
			if (mappedType == null)
			{
				mappedType = parserService.GetSystemClass(typeName, isCaseSensitive);
			}

			string parentContent;
			if (mappedType == null)
			{
				if (typeDeclaration.Parent != null)
				{
					parentContent = typeDeclaration.Parent.FullyQualifiedName;
					if (parentContent != null)
					{
						// When the enclosing type's name already contains ".typeName", that type
						// is searched itself. Otherwise typeName is looked up as a member of it.
						if (parentContent.Contains("." + typeName))
						{
							mappedType = typeDeclaration.NamespaceDeclaration.SearchNamespaceMember(parentContent, isCaseSensitive, false);
						}
						else
						{
							mappedType = typeDeclaration.NamespaceDeclaration.SearchNamespaceMember(parentContent + "." + typeName, isCaseSensitive, false);

							if (mappedType != null)
							{
								string fullNameMappedType = mappedType.FullyQualifiedName;

								if (fullNameMappedType != null && typeName != null)
								{
									// For dotted names a hit is kept when its full name is the
									// same length, or longer and ending with typeName. For
									// example, Outer.A.B is kept for A.B, while a shorter name is
									// dropped.
									if (typeName.IndexOf('.') > 0)
									{
										int mappedTypeLength = fullNameMappedType.Length;

										if (mappedTypeLength < typeName.Length)
										{
											mappedType = null;
										}
										else if (mappedTypeLength > typeName.Length)
										{
											if (!fullNameMappedType.EndsWith(typeName, isCaseSensitive ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase))
											{
												mappedType = null;
											}
										}
									}
								}
							}
						}
					}
				}
			}

			if (mappedType == null)
			{
				mappedType = typeDeclaration.NamespaceDeclaration.SearchNamespaceMember(typeName, isCaseSensitive, false);
			}

			IClassInterface parentInterface;

			if (mappedType == null)
			{
				if (typeDeclaration.BaseTypes != null)
				{
					if (typeDeclaration.BaseTypes.Count > 0)
					{
						parentInterface = typeDeclaration.Parent as IClassInterface;
						// Base classes are updated before BaseClasses[0] is read. Only the first
						// base class is searched for typeName.
						parserService.UpdateBaseClasses(parentInterface, isCaseSensitive);
					
						if (parentInterface != null)
						{
							if (parentInterface.BaseClasses.Count > 0)
							{
								string mappedTypeFQN =	parentInterface.BaseClasses[0].FullyQualifiedName + "." + typeName;

								mappedType = typeDeclaration.NamespaceDeclaration.SearchNamespaceMember(mappedTypeFQN, isCaseSensitive, false);
							}
						}
					}
				}
			}

		
			string typeTypeName = this.ResolveFullName();
			if (mappedType == null && typeTypeName != null)
			{				
				if (typeTypeName.Length > 0)
				{
					// The text before the last dot names a system class, and this reference's full
					// name is searched among that class's type parameters. For example, List`1.T
					// looks up List`1 and then searches it for List`1.T.
					if (typeTypeName.IndexOf('`') > 0)
					{
						if (this.GenericArguments.Count == 0)
						{
							int dotIndex = typeTypeName.LastIndexOf('.');
							if (dotIndex > 0)
							{
								string typeWithoutGenericDef = typeTypeName.Substring(0, dotIndex);
								mappedType = parserService.GetSystemClass(typeWithoutGenericDef, isCaseSensitive);
							
								if (mappedType != null)
								{
									IClassInterface dclass = mappedType as IClassInterface;
									if (dclass != null)
									{
										return (dclass.TypeParameters.SearchByFullName(this.FullyQualifiedName, isCaseSensitive));
									}
								}
							}
						}
					}
				}
			}

			return mappedType;
		}
		
		/// <summary>
		/// Case sensitivity comes from the owner's project and defaults to true. For a member
		/// owner, the declaration is its parent's entry keyed by the member's project file name.
		/// For a class owner, each of its declarations is tried in turn. The lookup passes isArray
		/// as true only when this reference has array dimensions.
		/// </summary>
		public IClassBase FindType(IReturnTypeContent returnTypeOwner, ITypeParameters parentTypeParameters)
		{
			bool isCaseSensitive = true;
			
			IClassBase ownerClass = parentTypeParameters as IClassBase;
			IMember ownerMember = returnTypeOwner as IMember;
			// Parameters resolve in the scope of the member they belong to.
			if (returnTypeOwner is IParameter)
			{
				ownerMember = ((IParameter)returnTypeOwner).Parent;
			}

			TypeDeclarationListDictionary ownerDeclarationCollection = null;
			ITypeDeclaration typeDeclaration = null;
			
			if (ownerClass != null)
			{
				if (ownerClass.TypeDeclarations != null)
				{
					if (ownerClass.TypeDeclarations.Count > 0)
					{
						ownerDeclarationCollection = ownerClass.TypeDeclarations;
					}
				}
				if (ownerDeclarationCollection != null)
				{
					if (ownerDeclarationCollection[0].Unit != null)
					{
						if (ownerDeclarationCollection[0].Unit.Project != null)
						{
							isCaseSensitive = ownerDeclarationCollection[0].Unit.Project.CaseSensitive;
						}
					}
				}
			}
			else if (ownerMember != null)
			{
				if (ownerMember.Unit != null)
				{
					if (ownerMember.Unit.Project != null)
					{
						isCaseSensitive = ownerMember.Unit.Project.CaseSensitive;
					}
				}

				if (ownerMember.ProjectFile != null)
				{
					if (ownerMember.Parent != null)
					{
						if (ownerMember.Parent.TypeDeclarations != null)
						{
							if (ownerMember.Parent.TypeDeclarations.Count > 0)
							{
								if (ownerMember.Parent.TypeDeclarations.Contains(ownerMember.ProjectFile.FullName))
								{
									typeDeclaration = ownerMember.Parent.TypeDeclarations[ownerMember.ProjectFile.FullName];
								}
							}
						}
					}
				}
			}

			if (typeDeclaration != null)
			{
				return this.FindType(typeDeclaration, ownerMember, isCaseSensitive, false, (this.ArrayCount > 0));
			}
			else if (ownerDeclarationCollection != null)
			{
				// Returns the first declaration that resolves, and null if none of them does.
				for (int i = ownerDeclarationCollection.Count, j = 0; j < i; j++)
				{
					ITypeDeclaration td = ownerDeclarationCollection[j];

					IType fbase = FindType(td, ownerMember, isCaseSensitive, false, (this.ArrayCount > 0));

					if (fbase != null)
					{
						return fbase as IClassBase;
					}
				}
			}

			return null;
		}
	}
}
