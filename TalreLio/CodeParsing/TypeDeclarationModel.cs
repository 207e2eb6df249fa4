/*
 * Models one parsed type declaration: its source regions, modifiers, namespace, identifier and
 * parent type, plus collections of base identifiers, base interfaces, base types and class bases.
 * The project file is taken once from the compilation unit. Instances sort by project file path,
 * then by the parent's fully qualified name, then by region. Writing reflection info is handed on
 * to the parent type.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	internal sealed class TypeDeclarationModel : ITypeDeclaration, IScope, IDeclarationIdentifier, IComparable
	{
		protected IProjectFile HostProjectFile;
		private ReturnTypeCollection baseInterfaces;
		private IdentifierCollectionList baseIdentifiers;
		protected IRegion RegionSpan;
		protected IRegion TypeBodyStart;
		protected INamespaceDeclaration NamespaceDecl;
		protected IIdentifier DeclIdentifier;
		protected IType ParentType;
		protected MemberModifiers ModifierFlags;
		protected ICompilationUnit CompilationUnit;
		protected IRegion ModifiersSpan;
		protected IRegion BaseTypesSpan;
		protected bool PartialFlag;
		private ClassBaseCollection attributes;
		private ReturnTypeCollection returnTypes = new ReturnTypeCollection();
		private Dictionary<string, string> returnTypesCache = new Dictionary<string, string>();

		#region Constructors

		public TypeDeclarationModel(ICompilationUnit unit, IType parent)
		{
			this.CompilationUnit = unit;
			// A null unit leaves the project file null, which makes the comparison skip its path
			// step.
			this.HostProjectFile = (unit == null) ? null : unit.ProjectFile;;			
			this.ParentType = parent;
		}

		#endregion

		#region Public Properties

		public IRegion BaseTypesDeclarationRegion
		{
			get
			{
				return BaseTypesSpan;
			}
			set
			{
				BaseTypesSpan = value;
			}
		}

		public IRegion ModifiersRegion
		{
			get
			{
				return ModifiersSpan;
			}
			set
			{
				ModifiersSpan = value;
			}
		}

		public ICompilationUnit Unit
		{
			get
			{
				return CompilationUnit;
			}
		}


		public IRegion TypeBodyStartRegion
		{
			get
			{
				return TypeBodyStart;
			}
			set
			{
				TypeBodyStart = value;
			}
		}

		public IProjectFile ProjectFile
		{
			get
			{
				return HostProjectFile;
			}
		}

		public IdentifierCollectionList BaseIdentifiers
		{
			get
			{
				// Created on first read, so the getter does not return null even after null is
				// assigned through the setter.
				return (baseIdentifiers == null) ? baseIdentifiers = new IdentifierCollectionList() : baseIdentifiers;
			}
			set
			{
				baseIdentifiers = value;
			}
		}

		public ReturnTypeCollection BaseInterfaces
		{
			get
			{
				return (baseInterfaces == null) ? baseInterfaces = new ReturnTypeCollection() : baseInterfaces;
			}
		}

		public ReturnTypeCollection BaseTypes
		{
			get
			{
				// Created at field initialization and replaced as given by the setter; unlike
				// BaseIdentifiers, it is not recreated on read.
				return returnTypes;
			}
			set
			{
				returnTypes = value;
			}
		}

		public INamespaceDeclaration NamespaceDeclaration
		{
			get
			{
				return NamespaceDecl;
			}
			set
			{
				NamespaceDecl = value;
			}
		}

		public IRegion Region
		{
			get
			{
				return RegionSpan;
			}
			set
			{
				RegionSpan = value;
			}
		}

		public IIdentifier DeclarationIdentifier
		{
			get
			{
				return DeclIdentifier;
			}
			set
			{
				DeclIdentifier = value;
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

		public MemberModifiers Modifiers
		{
			get
			{
				return ModifierFlags;
			}
			set
			{
				ModifierFlags = value;
			}
		}

		public Dictionary<string, string> ReturnTypesCache
		{
			get
			{
				return returnTypesCache;
			}
		}

		public bool HasClassBases
		{
			get
			{
				// Reading this creates the empty class base collection if none exists yet.
				return GetClassBases().Count > 0;
			}
		}

		public bool IsPartial
		{
			get
			{
				return PartialFlag;
			}
			set
			{
				PartialFlag = value;
			}
		}

		#endregion

		#region Public Methods

		public ClassBaseCollection GetClassBases()
		{
			// Created once and kept, so every caller gets and fills the same instance.
			if (attributes == null)
			{
				attributes = new ClassBaseCollection();
			}
			return attributes;
		}

		public void WriteReflectionInfo(HelpFileNamingMethod method, XmlWriter writer, bool documentInheritedMembers)
		{
			// When the parent does not implement IClassBase, nothing is written.
			IClassBase parentClassBase = Parent as IClassBase;
			if (parentClassBase != null)
			{
				parentClassBase.WriteReflectionInfo(method, writer, documentInheritedMembers);
			}
		}

		#endregion

		#region IComparable Members

		private int CompareDeclaration(ITypeDeclaration type)
		{
			if (type != null)
			{
				int compareResult;
				if (HostProjectFile != null)
				{
					// The path step runs only when this type has a project file and the other type
					// has both a parent and a project file. The comparison ignores case, so
					// "A\x.cs" and "a\X.cs" compare equal and fall through to the next step.
					if (type.Parent != null && type.ProjectFile != null)
					{
						compareResult = String.Compare(HostProjectFile.FullName, type.ProjectFile.FullName, true);
						if (compareResult != 0)
						{
							return compareResult;
						}
					}
				}
				// Case sensitivity comes from this project if it has one, otherwise from the other
				// type's project, and defaults to false, meaning OrdinalIgnoreCase.
				bool projectCaseSensitive = false;
				if (HostProjectFile != null && HostProjectFile.Project != null)
				{
					projectCaseSensitive = HostProjectFile.Project.CaseSensitive;
				}
				else if (type.ProjectFile != null && type.ProjectFile.Project != null)
				{
					projectCaseSensitive = type.ProjectFile.Project.CaseSensitive;
				}
				if (ParentType != null)
				{
					if (type.Parent != null)
					{
						// Both parents must implement IClassContent, or the cast throws. If either
						// parent is null, this step is skipped.
						compareResult = String.Compare(((IClassContent)ParentType).FullyQualifiedName, ((IClassContent)type.Parent).FullyQualifiedName, projectCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
						if (compareResult != 0)
						{
							return compareResult;
						}
					}
				}
				// The region is the final tie-breaker. RegionSpan must be assigned before sorting,
				// or this throws.
				return RegionSpan.CompareTo(type.Region);
			}
			// A null declaration makes this instance sort before it.
			return -1;
		}

		int IComparable.CompareTo(object obj)
		{
			// Any object that is not an ITypeDeclaration becomes null here and so yields -1.
			return CompareDeclaration(obj as ITypeDeclaration);
		}

		#endregion
	}
}
