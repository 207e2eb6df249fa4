/*
 * Supplies the shared model for a type parameter that is treated as a type. It stores a qualified
 * name, the owning type or method (Owner), one declaration per source file and a lazily created
 * constraint list. Name, ShortName, Namespace, Project and Key are all derived from these.
 * AddDeclaration is where per-file declarations and attributes are merged in. The two
 * WriteReflectionInfo overloads emit a "template" XML element for documentation output.
 */
using System;
using System.Xml;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	abstract class TypeBase : ClassCore, ITypeParameter, IClassBase, IDecoration, IComparable, IType, IClassContent
	{
		/// <summary>
		/// The declaration most recently added; Namespace reads the case-sensitivity setting
		/// through it.
		/// </summary>
		protected ITypeDeclaration declaration;
		protected ITypeParameters typeParameters;
		protected ReturnTypeCollection constraintList;
		/// <summary>
		/// Keyed by the full path of each declaration's project file, so each file contributes at
		/// most one entry.
		/// </summary>
		protected TypeDeclarationListDictionary declarationsByFile = new TypeDeclarationListDictionary();
		protected string qualifiedName = string.Empty;

		protected TypeBase()
		{
		}

		/// <summary>
		/// The project name is prefixed only when both a project and its name exist. For example,
		/// project "Core" and full name "A.B.T" give "Core:A.B.T"; with no project the key is just
		/// "A.B.T".
		/// </summary>
		public virtual string Key
		{
			get
			{
				var project = Project;
				if (project != null)
				{
					if (project.Name != null)
					{
						return project.Name + ":" + FullyQualifiedName;
					}
				}
				return FullyQualifiedName;
			}
		}

		/// <summary>
		/// The project comes from the owner. A type owner supplies its own project, and a method
		/// owner supplies the project of its declaring type. Any other owner, or no owner, yields
		/// null.
		/// </summary>
		public IProject Project
		{
			get
			{
				if (typeParameters != null)
				{
					if (typeParameters is IType)
					{
						var type = typeParameters as IType;
						return type.Project;
					}
					var method = typeParameters as IMethod;
					if (method != null)
					{
						return method.Parent.Project;
					}
				}

				return null;
			}
		}

		/// <summary>
		/// The list is created on first access, so this property never returns null.
		/// </summary>
		public ReturnTypeCollection Constraints
		{
			get
			{
				if (constraintList == null)
				{
					constraintList = new ReturnTypeCollection();
				}
				return constraintList;
			}
		}

		public ITypeParameters Owner
		{
			get
			{
				return typeParameters;
			}
			set
			{
				typeParameters = value;
			}
		}

		/// <summary>
		/// These members return fixed values, and their setters discard whatever is assigned.
		/// </summary>
		public bool IsUnitTested
		{
			get
			{
				return true;
			}
			set
			{
			}
		}

		/// <summary>
		/// The namespace prefix and its following dot are removed only when the full name is
		/// strictly longer than the prefix and starts with it. For example, "A.B.C.T" in namespace
		/// "A.B" gives "C.T". An empty or null namespace name leaves the full name unchanged.
		/// </summary>
		public string ShortName
		{
			get
			{
				var type = qualifiedName;
				var parentNamespace = Namespace;
				if (parentNamespace != null)
				{
					var parentNamespaceName = parentNamespace.FullyQualifiedName;
					if (parentNamespaceName != null)
					{
						if (parentNamespaceName.Length > 0 && type.Length > parentNamespaceName.Length)
						{
							if (type.StartsWith(parentNamespaceName))
							{
								type = type.Substring(parentNamespaceName.Length + ".".Length);
							}
						}
					}
				}
				return type;
			}
		}

		public TypeDeclarationListDictionary TypeDeclarations
		{
			get
			{
				return declarationsByFile;
			}
		}

		public ITypeDeclaration CurrentTypeDeclaration
		{
			get
			{
				return declaration;
			}
		}

		public IType Parent
		{
			get
			{
				return null;
			}
			set
			{
			}
		}

		public virtual string FullyQualifiedName
		{
			get
			{
				return qualifiedName;
			}
			set
			{
				qualifiedName = value;
			}
		}

		/// <summary>
		/// Splitting on both '.' and '+' also handles nested-type separators. For example,
		/// "Outer+Inner.T" gives "T". A name with no separator is returned whole.
		/// </summary>
		public virtual string Name
		{
			get
			{
				if (qualifiedName == null)
				{
					return null;
				}
				var name = qualifiedName;
				var names = name.Split('.', '+');
				return names[names.Length - 1];
			}
		}

		/// <summary>
		/// Everything from the first backtick on is dropped, so the generic arity suffix
		/// disappears. For example, "List`1" becomes "List".
		/// </summary>
		public virtual string DisplayName
		{
			get
			{
				var name = Name;
				if (name != null)
				{
					var idx = name.IndexOf('`');
					if (idx >= 0)
					{
						name = name.Substring(0, idx);
					}
				}
				return name;
			}
		}

		/// <summary>
		/// Case sensitivity defaults to false unless the current declaration leads to a project.
		/// The namespace itself is resolved through the first declaration in the per-file
		/// dictionary, so that dictionary must not be empty.
		/// </summary>
		public virtual INamespace Namespace
		{
			get
			{
				var caseSensitive = false;
				if (declaration != null)
				{
					if (declaration.ProjectFile != null)
					{
						if (declaration.ProjectFile.Project != null)
						{
							caseSensitive = declaration.ProjectFile.Project.CaseSensitive;
						}
					}
				}
				return declarationsByFile.FirstDeclaration.NamespaceDeclaration.GetNamespace(caseSensitive);
			}
		}

		public bool IsGenericTypeDefinition
		{
			get
			{
				return true;
			}
		}
		public ReturnTypeCollection BaseTypes
		{
			get
			{
				return null;
			}
		}

		public ClassCollection BaseClasses
		{
			get
			{
				return null;
			}
			set
			{
			}
		}
		public ClassType ClassType
		{
			get
			{
				return ClassType.Struct;
			}
		}
		public bool IsNestedType
		{
			get
			{
				return true;
			}
		}
		public ClassBaseCollection InnerTypeMembers
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// The attributes contributed by the declaration's file are dropped together with that
		/// file's dictionary entry.
		/// </summary>
		protected void RemoveDeclaration(ITypeDeclaration typeDeclaration)
		{
			var file = typeDeclaration.ProjectFile;
			Attributes.RemoveByProjectFile(file);
			declarationsByFile.Remove(file.FullName);
		}

		/// <summary>
		/// Suppose the same file already holds a declaration with an equal region, as happens when
		/// the same source is parsed again. That entry and its attributes are removed first, so the
		/// new declaration replaces it instead of duplicating it. The new declaration then becomes
		/// the current one, and its identifier is pointed at this type.
		/// </summary>
		public void AddDeclaration(ITypeDeclaration typeDeclaration, AttributeSectionCollection attributes, IType parent, ICompilationUnit unit)
		{
			var file = typeDeclaration.ProjectFile;
			if (declarationsByFile.Contains(file.FullName))
			{
				if (declarationsByFile[file.FullName].Region != null)
				{
					if (declarationsByFile[file.FullName].Region.CompareTo(typeDeclaration.Region) == 0)
					{
						RemoveDeclaration(typeDeclaration);
					}
				}
			}

			if (typeDeclaration.DeclarationIdentifier != null)
			{
				typeDeclaration.DeclarationIdentifier.Parent = this;
				typeDeclaration.DeclarationIdentifier.Definition = this;
			}

			typeDeclaration.Parent = this;
			declaration = typeDeclaration;
			declarationsByFile.Add(declaration);

			AddAttributes(attributes);
		}

		public void Cleanup()
		{
		}

		public void Cleanup(IProjectFile fileToSkip)
		{
		}

		public void Deserialize()
		{
		}

		public void Deserialize(IProjectFile fileToSkip)
		{
		}

		/// <summary>
		/// Each section is re-parented to this type before being appended. A null or empty
		/// collection is ignored.
		/// </summary>
		protected void AddAttributes(AttributeSectionCollection attributes)
		{
			// merge the attributes
			if (attributes != null)
			{
				var count = attributes.Count;
				if (count > 0)
				{
					for (var i = 0; i < count; i++)
					{
						attributes[i].SetParent(this);
					}
					Attributes.AddRange(attributes);
				}
			}
		}

		#region IReflectableType Member

		public string ReflectionName
		{
			get
			{
				return DocReflectionUtility.EscapeReflectionTypeName(Name);
			}
		}

		/// <summary>
		/// The "constrained" element, holding one "implements" child per constraint, is written
		/// only when at least one constraint exists. Each constraint is written with the owner as
		/// the type-parameter context.
		/// </summary>
		public void WriteReflectionInfo(HelpFileNamingMethod method, XmlWriter writer, bool documentInheritedMembers)
		{
			writer.WriteStartElement("template");
			writer.WriteAttributeString("name", Name);

			var tps = Constraints;
			if (tps != null)
			{
				var count = tps.Count;
				if (count > 0)
				{
					writer.WriteStartElement("constrained");
					for (var i = 0; i < count; i++)
					{
						var constraint = tps[i];
						writer.WriteStartElement("implements");
						constraint.WriteReflectionInfo(writer, null, typeParameters, true);
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
				}
			}

			writer.WriteEndElement();
		}

		/// <summary>
		/// The index and api attributes are added only when includeParent is set and the owner is a
		/// ClassModelBase. Index is written only when the owner reports an integer index string.
		/// For example, "0" is written and an empty result is skipped.
		/// </summary>
		public void WriteReflectionInfo(HelpFileNamingMethod method, XmlWriter writer, bool documentInheritedMembers, bool includeParent)
		{
			writer.WriteStartElement("template");
			writer.WriteAttributeString("name", Name);

			if (includeParent)
			{
				if (typeParameters is ClassModelBase parent)
				{
					var member = parent.GetTypeParameterIndex(this);
					if (String.IsNullOrEmpty(member) == false)
					{
						int index;
						if (int.TryParse(member, out index))
						{
							writer.WriteAttributeString("index", member);
						}
					}
					writer.WriteAttributeString("api", parent.ReflectionName);
				}
			}

			writer.WriteEndElement();
		}

		public void WriteMembersReflectionInfo(HelpFileNamingMethod method, XmlWriter writer, string prefix, string subgroup, MemberCollection members, MemberCollection inheritedMembers, bool documentInheritedMembers)
		{
		}

		public virtual void WriteOverloadMembersReflectionInfo(HelpFileNamingMethod method, XmlWriter writer, MemberCollection members)
		{
		}

		#endregion
	}
}
