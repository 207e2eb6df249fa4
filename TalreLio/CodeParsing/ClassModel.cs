/*
 * Models a type that can be declared across several source files, as partial types are, and keeps
 * one merged view of those declarations. AddDeclaration takes each parsed declaration, attaches
 * its attributes, merges its modifiers into the inherited modifier state and makes it the current
 * declaration. RemoveDeclaration undoes one file's share of that state. RebuildBaseTypes and
 * AddBaseTypes recombine the base types of all declarations. The fully qualified name is held
 * either in a local field or behind SqlService; Name, ShortName, Key and ReflectionName are all
 * derived from it. The Write methods emit reflection XML for documentation topics into an
 * XmlWriter that the caller has already positioned.
 */
using System;
using System.IO;
using System.Xml;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
namespace CodeParsing
{
	internal abstract class ClassModel : ClassCore, IClassBase, IDecoration, System.IComparable, IType, IClassContent
	{
		/// <summary>
		/// Row key passed to SqlService when the fully qualified name is stored in the database
		/// rather than in QualifiedNameText.
		/// </summary>
		protected int DatabaseId;
		/// <summary>
		/// The declaration most recently passed to AddDeclaration; RemoveDeclaration resets it to
		/// null, and RebuildBaseTypes uses it to tell the new declaration apart from the others.
		/// </summary>
		protected ITypeDeclaration CurrentDeclaration;
		/// <summary>
		/// One declaration per source file, looked up by the file's FullName and also indexable by
		/// position; Declarations[0] is the one the reflection writers use.
		/// </summary>
		protected TypeDeclarationListDictionary Declarations = new TypeDeclarationListDictionary();
		protected ClassCollection BaseClassList;
		protected ClassType TypeKind;
		protected ReturnTypeCollection BaseTypeList = new ReturnTypeCollection();
		protected IType ParentType;
		protected ICompilationUnit Unit;
		/// <summary>
		/// Created lazily by InnerTypeMembers, so it stays null until first read.
		/// </summary>
		protected ClassBaseCollection InnerMembers2;
		/// <summary>
		/// Local store for the fully qualified name, used when the database is off or for
		/// DatabaseRecord and ReferencedClass instances. WriteOverloadMembersReflectionInfo and
		/// IsInherited read this field directly rather than the property.
		/// </summary>
		protected string QualifiedNameText = string.Empty;
		protected bool UnitTestFlag;
		protected bool GenericDefinitionFlag;
		protected ClassModel()
		{
		}
		public IProject Project
		{
			get
			{
				if (Unit != null)
				{
					return Unit.Project;
				}
				return null;
			}
		}
		/// <summary>
		/// Strips the namespace and its dot only when the full name is longer than the namespace
		/// and starts with it. For example, "A.B.C" in namespace "A.B" gives "C"; with no
		/// namespace, or an empty one, the full name comes back unchanged.
		/// </summary>
		public string ShortName
		{
			get
			{
				string name = FullyQualifiedName;
				INamespace ns = Namespace;
				if (ns != null)
				{
					string namespaceName = ns.FullyQualifiedName;
					if (namespaceName != null)
					{
						if (namespaceName.Length > 0)
						{
							if (name.Length > namespaceName.Length)
							{
								if (name.StartsWith(namespaceName))
								{
									name = name.Substring(namespaceName.Length + ".".Length);
								}
							}
						}
					}
				}
				return name;
			}
		}
		public TypeDeclarationListDictionary TypeDeclarations
		{
			get
			{
				return Declarations;
			}
		}
		public ITypeDeclaration CurrentTypeDeclaration
		{
			get
			{
				return CurrentDeclaration;
			}
		}
		/// <summary>
		/// Created on first read, so callers never get null unless a setter has stored null.
		/// </summary>
		public virtual ClassCollection BaseClasses
		{
			get
			{
				if (BaseClassList == null)
				{
					BaseClassList = new ClassCollection();
				}
				return BaseClassList;
			}
			set
			{
				BaseClassList = value;
			}
		}
		public virtual ReturnTypeCollection BaseTypes
		{
			get
			{
				return BaseTypeList;
			}
			set
			{
				BaseTypeList = value;
			}
		}
		/// <summary>
		/// True only when the enclosing type is a class or interface model; a null parent or any
		/// other parent kind means the type is not nested.
		/// </summary>
		public bool IsNestedType
		{
			get
			{
				return ParentType != null && ParentType is IClassInterface;
			}
		}
		public virtual ClassBaseCollection InnerTypeMembers
		{
			get
			{
				if (InnerMembers2 == null)
				{
					InnerMembers2 = new ClassBaseCollection();
				}
				return InnerMembers2;
			}
		}
		public IType Parent
		{
			get
			{
				return ParentType;
			}
			set
			{
				ParentType = value;
			}
		}
		public virtual ICompilationUnit GetUnit()
		{
			return Unit;
		}
		public virtual void SetUnit(ICompilationUnit unit)
		{
			Unit = unit;
		}
		public virtual ClassType ClassType
		{
			get
			{
				return TypeKind;
			}
		}
		/// <summary>
		/// Prefixes the project name so that equal type names from different projects get distinct
		/// keys. For example, project "Core" and type "A.B.C" give "Core:A.B.C"; without a project
		/// or project name, the key is just the full name.
		/// </summary>
		public virtual string Key
		{
			get
			{
				IProject project = Project;
				if (project != null)
				{
					if (project.Name != null)
					{
						return string.Concat(project.Name, ":", FullyQualifiedName);
					}
				}
				return FullyQualifiedName;
			}
		}
		public virtual string FullyQualifiedName
		{
			get
			{
				// In database mode the value lives in SqlService under DatabaseId; the named
				// operation strings select the column.
				if (!SqlService.UseDB || (this is DatabaseRecord || this is ReferencedClass))
				{
					return QualifiedNameText;
				}
				return SqlService.GetStringValue(DatabaseId, "Type.Get.FullyQualifiedName");
			}
			set
			{
				// The setter follows the same split as the getter, so a value written here is read
				// back from the same store.
				if (!SqlService.UseDB || (this is DatabaseRecord || this is ReferencedClass))
				{
					QualifiedNameText = value;
					return;
				}
				SqlService.SetStringValue(DatabaseId, "Type.Set.FullyQualifiedName", value);
			}
		}
		public virtual string Name
		{
			get
			{
				// Takes the last segment after splitting on '.' and on '+' (the nested-type
				// separator). For example, "A.B+Inner" gives "Inner". An empty name yields an
				// empty string.
				string fullName = FullyQualifiedName;
				if (fullName == null)
				{
					return null;
				}
				string[] parts;
				char[] separators = new char[]
				{
					'.',
					'+'
				};
				parts = fullName.Split(separators);
				return parts[parts.Length - 1];
			}
		}
		public virtual string DisplayName
		{
			get
			{
				string name = Name;
				if (name != null)
				{
					// Drops the generic arity suffix, so "List`1" is shown as "List".
					int tickIndex = name.IndexOf('`');
					if (tickIndex >= 0)
					{
						name = name.Substring(0, tickIndex);
					}
				}
				return name;
			}
		}
		public virtual INamespace Namespace
		{
			get
			{
				// Case sensitivity comes from the current declaration's project and defaults to
				// false when any link in that chain is missing. The namespace itself, however, is
				// resolved from the first declaration.
				bool caseSensitive = false;
				if (CurrentDeclaration != null)
				{
					if (CurrentDeclaration.ProjectFile != null)
					{
						if (CurrentDeclaration.ProjectFile.Project != null)
						{
							caseSensitive = CurrentDeclaration.ProjectFile.Project.CaseSensitive;
						}
					}
				}
				if (Declarations != null)
				{
					if (Declarations.FirstDeclaration != null)
					{
						if (Declarations.FirstDeclaration.NamespaceDeclaration != null)
						{
							return Declarations.FirstDeclaration.NamespaceDeclaration.GetNamespace(caseSensitive);
						}
					}
				}
				return null;
			}
		}
		public bool IsUnitTested
		{
			get
			{
				return UnitTestFlag;
			}
			set
			{
				UnitTestFlag = value;
			}
		}
		public bool IsGenericTypeDefinition
		{
			get
			{
				return GenericDefinitionFlag;
			}
		}
		public virtual string ReflectionName
		{
			get
			{
				// Builds the documentation id of the type, "T:" followed by the escaped full name.
				return string.Concat("T:", DocReflectionUtility.EscapeReflectionTypeName(FullyQualifiedName));
			}
		}
		/// <summary>
		/// Order matters here. NormalizeModifiers looks the file's declaration up in Declarations,
		/// so it must run before Declarations.Remove.
		/// </summary>
		protected void RemoveDeclaration(ITypeDeclaration declaration)
		{
			// The key is the file's FullName, so this also drops an earlier declaration stored for
			// the same file, even when it is a different object.
			IProjectFile projectFile = declaration.ProjectFile;
			Attributes.RemoveByProjectFile(projectFile);
			NormalizeModifiers(projectFile);
			Declarations.Remove(projectFile.FullName);
			CurrentDeclaration = null;
		}
		public void AddDeclaration(ITypeDeclaration declaration, AttributeSectionCollection attributeSections, IType parent, ICompilationUnit unit)
		{
			string currentName;
			string parentName;
			// If the declaration's previous parent has the same full name differing only in letter
			// case, adopt the parent's spelling. For example, "ns.Foo" becomes "NS.Foo". Names of
			// different length, or identical names, are left alone.
			if (declaration.Parent != null)
			{
				currentName = FullyQualifiedName;
				parentName = declaration.Parent.FullyQualifiedName;
				if (currentName != null && parentName != null)
				{
					if (parentName.Length == currentName.Length)
					{
						if (string.Compare(currentName, parentName, StringComparison.Ordinal) != 0)
						{
							if (string.Compare(currentName, parentName, StringComparison.OrdinalIgnoreCase) == 0)
							{
								FullyQualifiedName = parentName;
							}
						}
					}
				}
			}
			IProjectFile projectFile = declaration.ProjectFile;
			// A declaration already held for the same file with an equal Region is taken to be the
			// same source declaration parsed again, so its attributes and modifier contribution
			// are undone first.
			if (Declarations.Contains(projectFile.FullName))
			{
				if (Declarations[projectFile.FullName].Region != null)
				{
					if (Declarations[projectFile.FullName].Region.CompareTo(declaration.Region) == 0)
					{
						RemoveDeclaration(declaration);
					}
				}
			}
			ParentType = parent;
			Unit = unit;
			if (declaration.DeclarationIdentifier != null)
			{
				// Points the identifier and the declaration back at this model, so lookups from
				// the syntax tree resolve to this type.
				declaration.DeclarationIdentifier.Parent = this;
				declaration.DeclarationIdentifier.Definition = this;
			}
			declaration.Parent = this;
			CurrentDeclaration = declaration;
			// Attributes are added before modifiers are merged. Both accumulate across every
			// declaration passed in.
			AddAttributes(attributeSections);
			ApplyModifiers(declaration);
			IClassInterface classInterface = this as IClassInterface;
			if (classInterface != null)
			{
				ClassBaseCollection typeParameters = classInterface.TypeParameters;
				if (typeParameters != null)
				{
					for (int count = typeParameters.Count, index = 0; index < count; index++)
					{
						ITypeParameter typeParameter = typeParameters[index] as ITypeParameter;
						if (typeParameter != null)
						{
							if (typeParameter.TypeDeclarations != null)
							{
								if (typeParameter.TypeDeclarations.Count > 0)
								{
									// Each type parameter's first declaration is placed in this
									// declaration's namespace, so the parameters resolve names in
									// the same scope as the type.
									typeParameter.TypeDeclarations.FirstDeclaration.NamespaceDeclaration = declaration.NamespaceDeclaration;
								}
							}
						}
					}
				}
				// Set to false after every new declaration, because merged declarations can change
				// the member set.
				classInterface.IsMembersMapped = false;
			}
		}
		protected void AddAttributes(AttributeSectionCollection sections)
		{
			if (sections != null)
			{
				if (sections.Count > 0)
				{
					for (int count = sections.Count, index = 0; index < count; index++)
					{
						// Each section is reparented to this type before being stored, so a later
						// RemoveByProjectFile can find it through the type's Attributes.
						sections[index].SetParent(this);
					}
					Attributes.AddRange(sections);
				}
			}
		}
		/// <summary>
		/// Merges one declaration's modifiers into the accumulated set. Access can only widen: a
		/// declared level replaces a narrower held one, and abstract, sealed and partial, once
		/// present in any declaration, stay set. For example, held Internal plus declared Public
		/// clears Internal and sets Public, while held Public plus declared Internal changes
		/// nothing.
		/// </summary>
		protected void ApplyModifiers(ITypeDeclaration declaration)
		{
			MemberModifiers declared = declaration.Modifiers;
			// The first declaration, with nothing accumulated yet, is copied as-is.
			if (modifiers == 0)
			{
				modifiers = declared;
				return;
			}
			if ((declared & MemberModifiers.Public) == MemberModifiers.Public)
			{
				if (!IsPublic)
				{
					// Exactly one held access flag is toggled off, checked in this order, before
					// Public is set, so the result carries a single access level.
					if (IsPrivate)
					{
						modifiers ^= MemberModifiers.Private;
					}
					else
					{
						if (IsProtectedInternal)
						{
							modifiers ^= MemberModifiers.ProtectedInternal;
						}
						else
						{
							if (IsInternal)
							{
								modifiers ^= MemberModifiers.Internal;
							}
							else
							{
								if (IsProtected)
								{
									modifiers ^= MemberModifiers.Protected;
								}
							}
						}
					}
					modifiers |= MemberModifiers.Public;
				}
			}
			else
			{
				if ((declared & MemberModifiers.ProtectedInternal) == MemberModifiers.ProtectedInternal)
				{
					if (!IsProtectedInternal)
					{
						if (!IsPublic)
						{
							if (IsPrivate)
							{
								modifiers ^= MemberModifiers.Private;
							}
							else
							{
								if (IsInternal)
								{
									modifiers ^= MemberModifiers.Internal;
								}
								else
								{
									if (IsProtected)
									{
										modifiers ^= MemberModifiers.Protected;
									}
								}
							}
							modifiers |= MemberModifiers.ProtectedInternal;
						}
					}
				}
				else
				{
					if ((declared & MemberModifiers.Internal) == MemberModifiers.Internal)
					{
						// In this branch and the Protected one below, only a held Private flag is
						// removed before the new level is added.
						if (!IsInternal)
						{
							if (!IsPublic)
							{
								if (IsPrivate)
								{
									modifiers ^= MemberModifiers.Private;
								}
								modifiers |= MemberModifiers.Internal;
							}
						}
					}
					else
					{
						if ((declared & MemberModifiers.Protected) == MemberModifiers.Protected)
						{
							if (!IsProtected)
							{
								if (!IsPublic)
								{
									if (IsPrivate)
									{
										modifiers ^= MemberModifiers.Private;
									}
									modifiers |= MemberModifiers.Protected;
								}
							}
						}
					}
				}
			}
			// Abstract, sealed and partial are only ever added here. Clearing them is left to
			// NormalizeModifiers when a declaration goes away.
			if ((declared & MemberModifiers.Abstract) == MemberModifiers.Abstract)
			{
				if (!IsAbstract)
				{
					modifiers |= MemberModifiers.Abstract;
				}
			}
			if ((declared & MemberModifiers.Sealed) == MemberModifiers.Sealed)
			{
				if (!IsSealed)
				{
					modifiers |= MemberModifiers.Sealed;
				}
			}
			if ((declared & MemberModifiers.Partial) == MemberModifiers.Partial)
			{
				if (!IsPartial)
				{
					modifiers |= MemberModifiers.Partial;
				}
			}
		}
		/// <summary>
		/// Withdraws what the departing file's declaration contributed: abstract, sealed and the
		/// current access level are cleared when no remaining declaration still declares them. For
		/// example, with file A declaring "public abstract partial" and file B only "partial",
		/// removing A clears both Abstract and Public.
		/// </summary>
		protected void NormalizeModifiers(IProjectFile projectFile)
		{
			ITypeDeclaration removed = Declarations[projectFile.FullName];
			if (removed != null)
			{
				// Stays 0 when no access flag is held. Then "other.Modifiers & 0 == 0" holds for
				// the first remaining declaration, so access is kept.
				MemberModifiers access = 0;
				if (IsPublic)
				{
					access = MemberModifiers.Public;
				}
				else
				{
					if (IsInternal)
					{
						access = MemberModifiers.Internal;
					}
					else
					{
						if (IsProtectedInternal)
						{
							access = MemberModifiers.ProtectedInternal;
						}
						else
						{
							if (IsProtected)
							{
								access = MemberModifiers.Protected;
							}
							else
							{
								if (IsPrivate)
								{
									access = MemberModifiers.Private;
								}
							}
						}
					}
				}
				bool clearAbstract = true;
				bool clearSealed = true;
				bool clearAccess = true;
				// The departing declaration is still in Declarations at this point and is skipped
				// with Equals. With no other declarations, all three flags stay true, so
				// everything held is cleared.
				for (int count = Declarations.Count, index = 0; index < count; index++)
				{
					ITypeDeclaration other = Declarations[index];
					if (!other.Equals(removed))
					{
						if (clearAbstract)
						{
							if ((other.Modifiers & MemberModifiers.Abstract) == MemberModifiers.Abstract)
							{
								clearAbstract = false;
							}
						}
						if (clearSealed)
						{
							if ((other.Modifiers & MemberModifiers.Sealed) == MemberModifiers.Sealed)
							{
								clearSealed = false;
							}
						}
						if (clearAccess)
						{
							if ((other.Modifiers & access) == access)
							{
								clearAccess = false;
							}
						}
					}
				}
				if (clearAbstract)
				{
					if (IsAbstract)
					{
						modifiers ^= MemberModifiers.Abstract;
					}
				}
				if (clearSealed)
				{
					if (IsSealed)
					{
						modifiers ^= MemberModifiers.Sealed;
					}
				}
				if (clearAccess && (modifiers & access) == access)
				{
					modifiers ^= access;
				}
			}
		}
		/// <summary>
		/// Requires CurrentDeclaration and its project chain to be set, which AddDeclaration does
		/// first. An empty or null list returns early without touching anything.
		/// </summary>
		public void AddBaseTypes(ReturnTypeCollection baseTypes)
		{
			if (baseTypes == null || baseTypes.Count == 0)
			{
				return;
			}
			bool caseSensitive = CurrentDeclaration.ProjectFile.Project.CaseSensitive;
			// With two or more declarations, this first rebuilds BaseTypeList from the other
			// declarations, so the merge below starts from their combined list.
			RebuildBaseTypes(caseSensitive);
			ReturnTypeCollection copy = new ReturnTypeCollection(baseTypes.Count);
			copy.AddRange(baseTypes);
			// The current declaration keeps its own copy of what it declared, so later rebuilds
			// can reuse it.
			CurrentDeclaration.BaseTypes.AddRange(copy);
			if (BaseTypeList.Count == 0)
			{
				BaseTypeList.AddRange(copy);
				return;
			}
			int newCount = baseTypes.Count;
			// Fixed before the loop, so new entries are checked only against the types present
			// beforehand, not against each other. The comparison uses the project's case
			// sensitivity.
			int existingCount = BaseTypeList.Count;
			for (int newIndex = 0; newIndex < newCount; newIndex++)
			{
				IReturnType candidate = baseTypes[newIndex];
				bool found = false;
				for (int existingIndex = 0; existingIndex < existingCount; existingIndex++)
				{
					IReturnType existing = BaseTypeList[existingIndex];
					if (string.Compare(candidate.FullyQualifiedName, existing.FullyQualifiedName, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					BaseTypeList.Add(candidate);
				}
			}
		}
		/// <summary>
		/// Resets BaseClasses and BaseTypes to the union of base types declared by every
		/// declaration except the current one, each added once and in declaration order. With no
		/// current declaration, or with fewer than two declarations, the lists are left as they
		/// are.
		/// </summary>
		public void RebuildBaseTypes(bool caseSensitive)
		{
			if (CurrentDeclaration == null)
			{
				return;
			}
			if (Declarations.Count < 2)
			{
				return;
			}
			if (BaseClassList != null)
			{
				BaseClassList.Clear();
			}
			BaseTypeList.Clear();
			// Tracks base types already added. The comparer follows the project's case
			// sensitivity.
			System.Collections.Hashtable seen = null;
			if (caseSensitive)
			{
				seen = new System.Collections.Hashtable();
			}
			else
			{
				seen = new System.Collections.Hashtable(StringComparer.OrdinalIgnoreCase);
			}
			try
			{
				for (int count = Declarations.Count, index = 0; index < count; index++)
				{
					ITypeDeclaration declaration = Declarations[index];
					if (!declaration.Equals(CurrentDeclaration))
					{
						ReturnTypeCollection declaredBaseTypes = declaration.BaseTypes;
						for (int baseCount = declaredBaseTypes.Count, baseIndex = 0; baseIndex < baseCount; baseIndex++)
						{
							IReturnType baseType = declaredBaseTypes[baseIndex];
							if (!seen.ContainsKey(baseType))
							{
								seen.Add(baseType, string.Empty);
								BaseTypeList.Add(baseType);
							}
						}
					}
				}
			}
			finally
			{
				seen.Clear();
				seen = null;
			}
		}
		public void Cleanup()
		{
			Cleanup(null);
		}
		/// <summary>
		/// Skipped entirely when the parser service is tuned for parsing. Otherwise it cleans each
		/// distinct compilation unit holding a declaration of this type (except the one from
		/// fileToSkip), trims attribute sections and empties every declaration's return-type cache.
		/// </summary>
		public void Cleanup(IProjectFile fileToSkip)
		{
			IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			if (parserService.Optimization == OptimizeFor.Parsing)
			{
				return;
			}
			CompilationUnitListDictionary units = GetCompilationUnits(fileToSkip);
			int count;
			int index;
			if (units != null)
			{
				for (count = units.Count, index = 0; index < count; index++)
				{
					units[index].Cleanup();
				}
			}
			if (attributeSections != null)
			{
				attributeSections.PartialCleanup();
			}
			IClassInterface classInterface = this as IClassInterface;
			if (classInterface != null)
			{
				TypeDeclarationListDictionary declarations = classInterface.TypeDeclarations;
				if (declarations != null)
				{
					for (int declarationCount = declarations.Count, declarationIndex = 0; declarationIndex < declarationCount; declarationIndex++)
					{
						ITypeDeclaration declaration = declarations[declarationIndex];
						if (declaration != null)
						{
							declaration.ReturnTypesCache.Clear();
						}
					}
				}
			}
		}
		public void Deserialize()
		{
			Deserialize(null);
		}
		/// <summary>
		/// Uses the same early return and the same unit list as Cleanup, calling Deserialize once
		/// per distinct compilation unit.
		/// </summary>
		public void Deserialize(IProjectFile fileToSkip)
		{
			IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			if (parserService.Optimization == OptimizeFor.Parsing)
			{
				return;
			}
			CompilationUnitListDictionary units = GetCompilationUnits(fileToSkip);
			if (units != null)
			{
				for (int count = units.Count, index = 0; index < count; index++)
				{
					units[index].Deserialize();
				}
			}
		}
		public virtual void WriteReflectionInfo(TalreLio.CodeObjectModel.Reflection.HelpFileNamingMethod method, System.Xml.XmlWriter writer, bool documentInheritedMembers)
		{
			WriteTypeReflectionInfo(method, writer, documentInheritedMembers, ReflectionName);
		}
		/// <summary>
		/// Writes the containers element (library, namespace and, for nested types, the enclosing
		/// type), then the attributes info and the file element. The writer must be inside an open
		/// element. Library and namespace come from Declarations[0], and each is skipped when its
		/// source is null.
		/// </summary>
		public virtual void WriteTypeReflectionInfo(TalreLio.CodeObjectModel.Reflection.HelpFileNamingMethod method, System.Xml.XmlWriter writer, bool documentInheritedMembers, string reflectionName)
		{
			writer.WriteStartElement("containers");
			writer.WriteStartElement("library");
			ITypeDeclaration declaration = null;
			ICompilationUnit unit = null;
			if (Declarations != null)
			{
				if (Declarations.Count > 0)
				{
					declaration = Declarations[0];
					if (declaration != null)
					{
						unit = declaration.Unit;
					}
				}
			}
			if (unit != null)
			{
				if (unit.Project != null)
				{
					writer.WriteAttributeString("assembly", unit.Project.Name);
					writer.WriteAttributeString("module", unit.Project.Name);
					// A library project is reported as DynamicallyLinkedLibrary; every other
					// output type is reported as WindowsApplication.
					if (unit.Project.OutputType == TalreLio.CodeObjectModel.Reflection.ProjectOutputType.Library)
					{
						writer.WriteAttributeString("kind", "DynamicallyLinkedLibrary");
					}
					else
					{
						writer.WriteAttributeString("kind", "WindowsApplication");
					}
				}
			}
			writer.WriteEndElement();
			if (declaration != null)
			{
				if (declaration.NamespaceDeclaration != null)
				{
					writer.WriteStartElement("namespace");
					writer.WriteAttributeString("api", string.Concat("N:", DocReflectionUtility.EscapeReflectionTypeName(declaration.NamespaceDeclaration.FullyQualifiedName)));
					writer.WriteEndElement();
				}
			}
			// Only a nested type lists its enclosing type here, as a reference to that type's
			// reflection id.
			if (declaration != null && ParentType != null && ParentType is IClassBase)
			{
				writer.WriteStartElement("type");
				writer.WriteAttributeString("api", ((IClassBase)ParentType).ReflectionName);
				writer.WriteAttributeString("ref", "true");
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
			ReflectionMemberBase.WriteAttributesInfo(writer, this);
			writer.WriteStartElement("file");
			if (method == TalreLio.CodeObjectModel.Reflection.HelpFileNamingMethod.MemberName)
			{
				// With member-name naming, the readable file name is used unless the combined
				// temp-directory path reaches 260 characters or more; in that case, and for every
				// other naming method, the absolute hash code of the reflection name is used
				// instead.
				if (Path.Combine(Path.GetTempPath(), string.Format("TalreLio.GhostDoc`XX\\html\\{0}.htm", ReflectionUtility.GetReflectionFileName(reflectionName))).Length >= 260)
				{
					int hash = Math.Abs(reflectionName.GetHashCode());
					writer.WriteAttributeString("name", hash.ToString());
				}
				else
				{
					writer.WriteAttributeString("name", ReflectionUtility.GetReflectionFileName(reflectionName));
				}
			}
			else
			{
				int hash = Math.Abs(reflectionName.GetHashCode());
				writer.WriteAttributeString("name", hash.ToString());
			}
			writer.WriteEndElement();
		}
		/// <summary>
		/// Same container layout as WriteTypeReflectionInfo. However, the type element names this
		/// type itself, with ref "false" for structs and "true" otherwise, and no attributes info
		/// is written. The inherited-overload path uses it so that the topic is anchored on the
		/// deriving type.
		/// </summary>
		public virtual void WriteTypeReflectionDetails(TalreLio.CodeObjectModel.Reflection.HelpFileNamingMethod method, System.Xml.XmlWriter writer, bool documentInheritedMembers, string reflectionName)
		{
			writer.WriteStartElement("containers");
			writer.WriteStartElement("library");
			ITypeDeclaration declaration = null;
			ICompilationUnit unit = null;
			if (Declarations != null)
			{
				if (Declarations.Count > 0)
				{
					declaration = Declarations[0];
					if (declaration != null)
					{
						unit = declaration.Unit;
					}
				}
			}
			if (unit != null)
			{
				if (unit.Project != null)
				{
					writer.WriteAttributeString("assembly", unit.Project.Name);
					writer.WriteAttributeString("module", unit.Project.Name);
					if (unit.Project.OutputType == ProjectOutputType.Library)
					{
						writer.WriteAttributeString("kind", "DynamicallyLinkedLibrary");
					}
					else
					{
						writer.WriteAttributeString("kind", "WindowsApplication");
					}
				}
			}
			writer.WriteEndElement();
			if (declaration != null)
			{
				if (declaration.NamespaceDeclaration != null)
				{
					writer.WriteStartElement("namespace");
					writer.WriteAttributeString("api", string.Concat("N:", DocReflectionUtility.EscapeReflectionTypeName(declaration.NamespaceDeclaration.FullyQualifiedName)));
					writer.WriteEndElement();
				}
			}
			if (declaration != null)
			{
				writer.WriteStartElement("type");
				writer.WriteAttributeString("api", ReflectionName);
				bool isReference = !(this is IStruct);
				writer.WriteAttributeString("ref", isReference ? "true" : "false");
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
			writer.WriteStartElement("file");
			if (method == TalreLio.CodeObjectModel.Reflection.HelpFileNamingMethod.MemberName)
			{
				if (Path.Combine(Path.GetTempPath(), string.Format("TalreLio.GhostDoc`XX\\html\\{0}.htm", ReflectionUtility.GetReflectionFileName(reflectionName))).Length >= 260)
				{
					int hash = Math.Abs(reflectionName.GetHashCode());
					writer.WriteAttributeString("name", hash.ToString());
				}
				else
				{
					writer.WriteAttributeString("name", ReflectionUtility.GetReflectionFileName(reflectionName));
				}
			}
			else
			{
				int hash = Math.Abs(reflectionName.GetHashCode());
				writer.WriteAttributeString("name", hash.ToString());
			}
			writer.WriteEndElement();
		}
		/// <summary>
		/// Wraps the overloaded members in an elements block only when there is something to list.
		/// It then writes the container and file info under prefix plus ReflectionName, with
		/// inherited members not documented.
		/// </summary>
		public virtual void WriteMembersReflectionInfo(TalreLio.CodeObjectModel.Reflection.HelpFileNamingMethod method, System.Xml.XmlWriter writer, string prefix, string subgroup, TalreLio.CodeObjectModel.Reflection.MemberCollection members, TalreLio.CodeObjectModel.Reflection.MemberCollection inheritedMembers, bool documentInheritedMembers)
		{
			if (members != null && members.Count > 0 || inheritedMembers != null && inheritedMembers.Count > 0)
			{
				writer.WriteStartElement("elements");
				members.WriteOverloadedReflectionInfo(method, writer, this, inheritedMembers);
				writer.WriteEndElement();
			}
			WriteTypeReflectionInfo(method, writer, false, string.Concat(prefix, ReflectionName));
		}
		/// <summary>
		/// Writes an overload-group topic for members that share a name, and takes members[0] as
		/// the representative, so the collection must not be empty. The writer must have an element
		/// open with no content yet, because the id attribute is written first.
		/// </summary>
		public virtual void WriteOverloadMembersReflectionInfo(TalreLio.CodeObjectModel.Reflection.HelpFileNamingMethod method, System.Xml.XmlWriter writer, TalreLio.CodeObjectModel.Reflection.MemberCollection members)
		{
			IMember first = members[0];
			string memberName = first.Name;
			string memberSubgroup = "method";
			// Drops the two-character id prefix and the parameter list. For example,
			// "M:NS.Foo.Bar(System.Int32)" becomes "NS.Foo.Bar".
			string overloadName = first.ReflectionName.Substring(2);
			string operatorName;
			if (overloadName.IndexOf('(') > 0)
			{
				overloadName = overloadName.Substring(0, overloadName.IndexOf('('));
				if (first is IOperator)
				{
					operatorName = ((IOperator)first).OperatorName;
					// Operator groups are named after this type, and the display name drops "op_".
					// For example, "op_Addition" gives "NS.Foo.op_Addition" and "Addition".
					overloadName = string.Concat(FullyQualifiedName, ".", operatorName);
					if (operatorName != null)
					{
						if (operatorName.Length > 2)
						{
							if (operatorName.StartsWith("op_"))
							{
								memberName = operatorName.Substring(3);
								if (memberName.IndexOf('(') > 0)
								{
									memberName = memberName.Substring(0, memberName.IndexOf('('));
								}
							}
						}
					}
				}
			}
			bool inherited = false;
			int position;
			if (QualifiedNameText != null)
			{
				if (overloadName.Length > QualifiedNameText.Length)
				{
					// A name outside this type's own prefix comes from a base type and is rebased
					// onto this type. For example, with this type "NS.Derived", "NS.Base.Run"
					// becomes "NS.Derived.Run".
					if (!overloadName.StartsWith(QualifiedNameText, StringComparison.InvariantCultureIgnoreCase))
					{
						inherited = true;
						position = overloadName.IndexOf('(');
						if (position > 0)
						{
							position = overloadName.LastIndexOf('.', position) + 1;
						}
						else
						{
							position = overloadName.LastIndexOf('.') + 1;
						}
						overloadName = string.Concat(QualifiedNameText, ".", overloadName.Substring(position));
					}
				}
			}
			if (first is IMethod)
			{
				if (((IMethod)first).IsConstructor)
				{
					memberName = ".ctor";
					memberSubgroup = "constructor";
				}
			}
			string topicName = overloadName;
			int tickIndex;
			int dotIndex;
			// Strips generic arity markers found after the last dot and stops at one inside a
			// containing type's name. For example, "NS.Foo.Bar`1" becomes "NS.Foo.Bar", while
			// "NS.Foo`1.Bar" stays unchanged.
			tickIndex = topicName.LastIndexOf('`');
			while (tickIndex > 0)
			{
				dotIndex = topicName.LastIndexOf('.');
				if (dotIndex >= 0 && dotIndex >= tickIndex)
				{
					break;
				}
				topicName = topicName.Substring(0, tickIndex);
				tickIndex = topicName.LastIndexOf('`');
			}
			writer.WriteAttributeString("id", string.Concat("Overload:", topicName));
			writer.WriteStartElement("topicdata");
			string displayName;
			// A backtick at index 0, or none at all, keeps the name whole; "Select`2" is shown as
			// "Select".
			if (memberName.IndexOf('`') <= 0)
			{
				displayName = memberName;
			}
			else
			{
				displayName = memberName.Substring(0, memberName.IndexOf('`'));
			}
			writer.WriteAttributeString("name", displayName);
			writer.WriteAttributeString("group", "list");
			writer.WriteAttributeString("subgroup", "overload");
			writer.WriteAttributeString("memberSubgroup", memberSubgroup);
			writer.WriteAttributeString("pseudo", "true");
			writer.WriteAttributeString("allMembersTopicId", string.Concat("AllMembers.", ReflectionName));
			string parentTopic;
			// An inherited group links back to the overload topic under its original, not rebased,
			// name.
			if (inherited)
			{
				parentTopic = first.ReflectionName.Substring(2);
				if (parentTopic.IndexOf('(') > 0)
				{
					parentTopic = parentTopic.Substring(0, parentTopic.IndexOf('('));
				}
				writer.WriteAttributeString("allInherited", "true");
				writer.WriteAttributeString("parentTopicId", string.Concat("Overload:", parentTopic));
			}
			writer.WriteEndElement();
			writer.WriteStartElement("apidata");
			writer.WriteAttributeString("name", displayName);
			writer.WriteAttributeString("group", "member");
			writer.WriteAttributeString("subgroup", memberSubgroup);
			if (first is IOperator)
			{
				writer.WriteAttributeString("subsubgroup", "operator");
			}
			writer.WriteEndElement();
			int count;
			int index;
			IMember member;
			if (members != null)
			{
				if (members.Count > 0)
				{
					writer.WriteStartElement("elements");
					for (count = members.Count, index = 0; index < count; index++)
					{
						member = members[index];
						writer.WriteStartElement("element");
						// Inherited members write their own reference data; members of this type
						// are listed by their reflection id.
						if (IsInherited(member))
						{
							member.WriteInheritedReflectionInfo(method, writer);
						}
						else
						{
							writer.WriteAttributeString("api", member.ReflectionName);
						}
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
				}
			}
			string fileTopic = overloadName;
			// Unlike topicName, this removes at most one trailing arity marker.
			int lastTick = overloadName.LastIndexOf('`');
			if (lastTick > 0)
			{
				if (lastTick > overloadName.LastIndexOf('.'))
				{
					fileTopic = overloadName.Substring(0, lastTick);
				}
			}
			if (inherited)
			{
				WriteTypeReflectionDetails(method, writer, true, string.Concat("Overload:", fileTopic));
				return;
			}
			((ReflectionMemberBase)first).WriteReflectionFileInfo(null, method, writer, string.Concat("Overload:", fileTopic));
		}
		/// <summary>
		/// Builds a list of compilation units, one per project-file FullName, from all
		/// declarations. It skips fileToSkip (compared by reference) and units whose file is
		/// missing or has an empty name. It returns an empty list, never null.
		/// </summary>
		private CompilationUnitListDictionary GetCompilationUnits(IProjectFile fileToSkip)
		{
			CompilationUnitListDictionary units = new CompilationUnitListDictionary();
			if (Declarations != null)
			{
				for (int count = Declarations.Count, index = 0; index < count; index++)
				{
					ITypeDeclaration declaration = Declarations[index];
					ICompilationUnit unit = declaration.Unit;
					if (unit != null)
					{
						IProjectFile projectFile = unit.ProjectFile;
						if (fileToSkip == null || fileToSkip != projectFile)
						{
							if (projectFile != null)
							{
								if (projectFile.FullName != null)
								{
									if (projectFile.FullName.Length > 0)
									{
										if (!units.Contains(projectFile.FullName))
										{
											units.Add(projectFile.FullName, unit);
										}
									}
								}
							}
						}
					}
				}
			}
			return units;
		}
		/// <summary>
		/// Treats a member as inherited when its id, without the prefix, is no longer than this
		/// type's name or does not start with it, ignoring case. For example, with this type
		/// "NS.Foo", "M:NS.Foo.Bar" is its own and "M:NS.Base.Bar" is inherited. A null name means
		/// nothing is inherited.
		/// </summary>
		private bool IsInherited(IMember member)
		{
			string memberName = member.ReflectionName.Substring(2);
			if (QualifiedNameText != null)
			{
				if (memberName.Length <= QualifiedNameText.Length)
				{
					return true;
				}
				if (memberName.Length > QualifiedNameText.Length)
				{
					if (!memberName.StartsWith(QualifiedNameText, System.StringComparison.InvariantCultureIgnoreCase))
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
