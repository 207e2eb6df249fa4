/*
 * Picks collision-free identifiers for code elements in a parsed project (namespaces, types,
 * members, parameters, type parameters and local variables) and answers whether a proposed name is
 * already taken. GetUniqueName and IsUniqueName cast the element to the first matching interface
 * and send it to a per-kind pair of helpers: a Get helper loops, feeding a failed candidate
 * through GenerateUniqueName, until the matching IsUnique helper accepts it. Case sensitivity
 * comes from the owning project. Lookups outside the element's own collections go through the
 * IParserService found in ServiceManager.Services, which must be registered before any of these
 * calls.
 */
using System;
using System.Text;
using System.ComponentModel;
using ZetaLongPaths;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.Core.Utils
{
	/// <summary>
	/// Static helper that holds no state; every result depends only on the arguments, the code
	/// model and the parser service.
	/// </summary>
	public sealed class SuggestCorrectedSnippetHelper
	{
		/// <summary>
		/// Message for the ArgumentException raised when an element matches none of the handled
		/// kinds.
		/// </summary>
		const string ERR_ELEMENT_NOT_FOUND = "Code Element not found.";
		
		/// <summary>
		/// The private constructor blocks instantiation, because every member is static.
		/// </summary>
		private SuggestCorrectedSnippetHelper()
		{
		}

		/// <summary>
		/// Returns a type name that is unique both in the code model and as a file: the candidate
		/// plus the extension of projectFilePath must not exist in that file's directory. Each file
		/// clash bumps the suffix and runs GetTypeName again, so the result passes both checks at
		/// once.
		/// </summary>
		public static string GetUniqueFileTypeName(string projectFilePath, string baseName, IClassBase classObject)
		{
			string directory = ZlpPathHelper.GetDirectoryPathNameFromFilePath(projectFilePath);
			string extension = ZlpPathHelper.GetFileExtensionFromFilePath(projectFilePath);
			string uniqueName = GetTypeName(baseName, classObject);

			// With a project file "Proj.csproj" and candidate "Foo", this tests for "Foo.csproj"
			// in the same folder; if it exists, "Foo1" is tried next.
			while (ZlpIOHelper.FileExists(ZlpPathHelper.Combine(directory, uniqueName + extension)))
			{
				uniqueName = GetTypeName(GenerateUniqueName(uniqueName), classObject);
			}
			
			return uniqueName;
		}
		
		public static string GetUniqueName(string baseName, object codeElement)
		{
			return GetUniqueName(baseName, codeElement, false);
		}

		/// <summary>
		/// The order of the casts below matters: the first interface that matches decides the
		/// branch. INamespace comes before INamespaceDeclaration, and IParameter and ITypeParameter
		/// come before the general IMemberChild, so parameters are never treated as local
		/// variables.
		/// </summary>
		public static string GetUniqueName(string baseName, object codeElement, bool isAttributeType)
		{
			// A null element yields an empty string, whereas IsUniqueName throws for the same
			// input.
			if (codeElement == null) {
				return string.Empty;
			}
			string name = string.Empty;
			INamespaceDeclaration namespaceDeclaration = null;
			IClassBase classBase = null;
			IMember member = null;
			IParameter parameter = null;
			IMemberChild memberChild = null;

			INamespace namespaceIntf = codeElement as INamespace;
			if (namespaceIntf != null) {
				name = GetNamespaceName(baseName, namespaceIntf);
			} else {
				namespaceDeclaration = codeElement as INamespaceDeclaration;
				if (namespaceDeclaration != null) {
					name = GetNamespaceDeclarationName(baseName, namespaceDeclaration);
				} else {
					classBase = codeElement as IClassBase;
					if (classBase != null) {
						name = GetTypeName(baseName, classBase, isAttributeType);
					} else {
						member = codeElement as IMember;
						if (member != null) {
							name = GetMemberName(baseName, member);
						} else {
							parameter = codeElement as IParameter;
							if (parameter != null) {
								name = GetMemberParameterUniqueName(baseName, ((IMemberChild)parameter).Parent);
							} else {
								ITypeParameter typeParameter = codeElement as ITypeParameter;
								if (typeParameter != null) {
									name = GetTypeParameterUniqueName(baseName, typeParameter.Owner);
								} else {
									memberChild = codeElement as IMemberChild;
									if (memberChild != null) {
										name = GetLocalVariableName(baseName, memberChild);
									}
								}
							}
						}
					}
				}
			}

			// An empty name means either that no branch matched or that the helper returned an
			// empty name (for example an empty baseName for a parameter of a null member); both
			// end in the ArgumentException below.
			if (name.Length > 0)
			{
				// Finds the compilation unit that decides what counts as a keyword. Type
				// parameters and namespaces get no unit here, so they skip the keyword check.
				ICompilationUnit s = null;
				
				if (member != null)
				{
					s = member.Unit;
				}
				else if (parameter != null)
				{
					s = ((IMemberChild)parameter).Parent.Unit;
				}
				else if (memberChild != null)
				{
					s = memberChild.Parent.Unit;
				}
				else if (classBase != null)
				{
					// For a type with several partial declarations, only the first declaration's
					// unit is consulted.
					s = classBase.TypeDeclarations.FirstDeclaration.Unit;
				}
				else if (namespaceDeclaration != null)
				{
					s = namespaceDeclaration.Unit;
				}

				if (s != null && !(codeElement is INamespace))
				{
					// A keyword such as "class" becomes "class1" and is then run through the full
					// uniqueness search again. The two-argument overload is used, so the retry
					// treats the name as a non-attribute type.
					if (s.IsKeyword(name))
					{
						name = GenerateUniqueName(name);
						name = GetUniqueName(name, codeElement);
					}
				}
				
				return name;
			}
			
			throw new ArgumentException(ERR_ELEMENT_NOT_FOUND, "codeElement");
		}

		/// <summary>
		/// Uses the same dispatch order as GetUniqueName but makes a single check with no renaming.
		/// A null or unrecognised element ends in the ArgumentException at the end.
		/// </summary>
		public static bool IsUniqueName(string baseName, object codeElement)
		{
			bool isCaseSensitive = false;

			INamespace namespaceIntf = codeElement as INamespace;
			if (namespaceIntf != null) {
				// A namespace can span several projects; only the first project's setting is used,
				// and with no project list the check ignores case.
				isCaseSensitive = namespaceIntf.Projects != null ? namespaceIntf.Projects[0].CaseSensitive : false;
				return IsUniqueNamespaceName(baseName, namespaceIntf.FullyQualifiedName, isCaseSensitive);
			}

			INamespaceDeclaration namespaceDeclaration = codeElement as INamespaceDeclaration;
			if (namespaceDeclaration != null) {
				isCaseSensitive = namespaceDeclaration.ProjectFile.Project.CaseSensitive;
				return IsUniqueNamespaceName(baseName, namespaceDeclaration.FullyQualifiedName, isCaseSensitive);
			}

			IClassBase classBase = codeElement as IClassBase;
			if (classBase != null) {
				ITypeDeclaration classDeclaration = classBase.TypeDeclarations.FirstDeclaration;
				isCaseSensitive = classDeclaration.ProjectFile.Project.CaseSensitive;
				return IsUniqueTypeDotNetName(baseName, classDeclaration, classBase, isCaseSensitive);
			}

			IMember member = codeElement as IMember;
			if (member != null) {
				isCaseSensitive = member.ProjectFile.Project.CaseSensitive;
				return IsMemberUniqueName(baseName, member, isCaseSensitive);
			}

			IParameter parameter = codeElement as IParameter;
			if (parameter != null) {
				isCaseSensitive = ((IMemberChild)parameter).Parent.ProjectFile.Project.CaseSensitive;
				return IsUniqueParameterName(baseName, ((IMemberChild)parameter).Parent, isCaseSensitive);
			}

			ITypeParameter typeParameter = codeElement as ITypeParameter;
			if (typeParameter != null) {
				ITypeParameters owner = typeParameter.Owner;
				// If the owner is neither a method nor a type declaration, the check stays
				// case-insensitive.
				if (owner is IMethod) {
					isCaseSensitive = ((IMethod)owner).ProjectFile.Project.CaseSensitive;
				} else if (owner is ITypeDeclaration) {
					isCaseSensitive = ((ITypeDeclaration)owner).ProjectFile.Project.CaseSensitive;
				}
				return IsUniqueTypeParameterName(baseName, owner, isCaseSensitive);
			}

			IMemberChild memberChild = codeElement as IMemberChild;
			if (memberChild != null) {
				isCaseSensitive = memberChild.Parent.ProjectFile.Project.CaseSensitive;
				return IsUniqueLocalVariableName(baseName, memberChild, isCaseSensitive);
			}

			throw new ArgumentException(ERR_ELEMENT_NOT_FOUND);
		}

		/// <summary>
		/// Adds or bumps a numeric suffix until no sibling namespace has the name.
		/// </summary>
		private static string GetNamespaceName(string c, INamespace d)
		{
			string name = c;

			bool isCaseSensitive = d.Projects != null ? d.Projects[0].CaseSensitive : false;
			while (!IsUniqueNamespaceName(name, d.FullyQualifiedName, isCaseSensitive)) {
				name = GenerateUniqueName(name);
			}
			
			return name;
		}

		/// <summary>
		/// Same loop as GetNamespaceName, but case sensitivity comes from the declaration's own
		/// project.
		/// </summary>
		private static string GetNamespaceDeclarationName(string c, INamespaceDeclaration d)
		{
			string name = c;

			bool isCaseSensitive = d.ProjectFile.Project.CaseSensitive;
			while (!IsUniqueNamespaceName(name, d.FullyQualifiedName, isCaseSensitive)) {
				name = GenerateUniqueName(name);
			}
			
			return name;
		}
		
		/// <summary>
		/// Swaps the last segment of the fully qualified name for baseName and asks the parser
		/// whether that namespace exists. Renaming "A.B.C" to "D" checks "A.B.D"; a single-segment
		/// name such as "Root" checks just "D".
		/// </summary>
		private static bool IsUniqueNamespaceName(string baseName, string fullyQualifiedName, bool isCaseSensitive)
		{
			IParserService service = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			int num = fullyQualifiedName.LastIndexOf('.');
			string str = (num >= 0 ? fullyQualifiedName.Substring(0, num) + "." + baseName : baseName);
			return service.GetNamespace(str, null, isCaseSensitive) == null;
		}

		private static string GetTypeName(string baseName, IClassBase baseClass)
		{
			return GetTypeName(baseName, baseClass, false);
		}

		/// <summary>
		/// Builds a unique type name with two special cases. Attribute types are made unique on the
		/// stem before the "Attribute" suffix, and generic types and delegates are checked under
		/// their arity form "Name`N". The backtick part is stripped before returning.
		/// </summary>
		private static string GetTypeName(string baseName, IClassBase baseClass, bool isAttributeType)
		{
			string name = baseName;

			ITypeDeclaration classDeclaration = baseClass.TypeDeclarations.FirstDeclaration;
			// A declaration without a project file is treated as case-sensitive.
			bool caseSensitive = classDeclaration.ProjectFile != null ? classDeclaration.ProjectFile.Project.CaseSensitive : true;

			IClassInterface implementation = baseClass as IClassInterface;
			bool hasTypeArguments = implementation != null && implementation.TypeParameters != null ? implementation.TypeParameters.Count > 0 : false;
			
			bool isDelegate = false;
			if (baseClass is IDelegate)
			{
				IMethod invokeMethod = ((IDelegate)baseClass).InvokeMethod;
				if (invokeMethod != null)
				{
					// A delegate counts as generic when its Invoke method declares type
					// parameters; it then gets the same backtick handling as a generic type.
					isDelegate = invokeMethod.TypeParameters != null && invokeMethod.TypeParameters.Count > 0;
				}
			}

			string removedString = string.Empty;
			if (isAttributeType)
			{
				// The length test leaves a bare "Attribute" intact. For "MyAttribute",
				// removedString keeps the caller's casing "Attribute" and name becomes "My".
				if (baseName.Length > "Attribute".Length)
				{
					if (((caseSensitive && baseName.EndsWith("Attribute")) || (!caseSensitive && baseName.ToLower().EndsWith("Attribute".ToLower()))))
					{
						removedString = baseName.Substring(baseName.Length - "Attribute".Length);
						name = name.Substring(0, name.Length - "Attribute".Length);
					}
				}
			}

			if (removedString != null && removedString.Length > 0)
			{
				string attributeName = name + removedString;
				// Numbering goes on the stem: a clash for "MyAttribute" tries "My1Attribute", then
				// "My2Attribute".
				while (!IsUniqueTypeDotNetName(attributeName, classDeclaration, baseClass, caseSensitive))
				{
						name = GenerateUniqueName(name);
						attributeName = name + removedString;
				}
			}
			else
			{
				if (hasTypeArguments)
				{
					// A type with two type parameters and base name "Pair" is tested as "Pair`2".
					name = name + "`" + implementation.TypeParameters.Count.ToString();
				}
				else if (isDelegate)
				{
					name = name + "`" + ((IDelegate)baseClass).InvokeMethod.TypeParameters.Count.ToString();
				}

				// For "Pair`2", a clash leads to stripping to "Pair", bumping to "Pair1" and
				// re-appending "`2". The loop ends on "Pair1`2", and the strip below returns
				// "Pair1".
				while (!IsUniqueTypeDotNetName(name, classDeclaration, baseClass, caseSensitive))
				{
					if (hasTypeArguments || isDelegate)
					{
						// Delete backquote and old number.
						name = name.Substring(0, name.IndexOf('`'));
					}
					
					name = GenerateUniqueName(name);
				
					if (hasTypeArguments)
					{
						name = name + "`" + implementation.TypeParameters.Count.ToString();
					}
					else if (isDelegate)
					{
						name = name + "`" + ((IDelegate)baseClass).InvokeMethod.TypeParameters.Count.ToString();
					}
				}
				
				if (hasTypeArguments || isDelegate)
				{
					// Delete backquote and new number.
					name = name.Substring(0, name.IndexOf('`'));
				}
			}
				
			// Puts the removed suffix back, so attribute names come back whole, for example
			// "My1Attribute".
			if (removedString != null && removedString.Length > 0)
			{
				return name + removedString;
			}
			
			return name;
		}
		
		
		/// <summary>
		/// Returns false if baseName clashes with any of these: an inner type of baseClass, a
		/// member of the declaring namespace, a namespace in the project, a class, enum, type
		/// parameter or delegate with the same full name in the project, a system class, or a
		/// member of the enclosing type.
		/// </summary>
		private static bool IsUniqueTypeDotNetName(string baseName, ITypeDeclaration classDeclaration, IClassBase baseClass, bool isCaseSensitive)
		{
			string fullyQualifiedName = classDeclaration.NamespaceDeclaration.FullyQualifiedName;

			string enclosingTypes = string.Empty;
			IType parentType = baseClass.Parent;
			// Walks outward from the innermost parent and prepends each name. For a class nested
			// in A.B, this builds "A.B." in front of baseName.
			while (parentType != null)
			{
				enclosingTypes = parentType.Name + "." + enclosingTypes;
					parentType = parentType.Parent;
			}

			if (baseClass.InnerTypeMembers != null)
			{
				if (baseClass.InnerTypeMembers.Count > 0)
				{
					IClassInterface implementation = baseClass as IClassInterface;
					if (implementation != null)
					{
						if (implementation.SearchInnerType(baseName, isCaseSensitive) != null)
						{
							return false;
						}
					}
				}
			}

			if (classDeclaration.NamespaceDeclaration.SearchNamespaceMember(baseName, isCaseSensitive, false) != null)
			{
				return false;
			}

			IParserService service = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

			if (classDeclaration.ProjectFile != null)
			{
				if (service.NamespaceExists(baseName, classDeclaration.ProjectFile.Project, isCaseSensitive))
				{
					return false;
				}
			}

			// Within namespace "N" and nested in A.B, the candidate "X" is looked up as "N.A.B.X".
			string fullName = fullyQualifiedName + "." + enclosingTypes + baseName;

			if (service.GetClass(baseClass.Project != null ? baseClass.Project.Name : null, fullName, isCaseSensitive) != null)
			{
				return false;
			}
			if (service.GetEnum(baseClass.Project != null ? baseClass.Project.Name : null, fullName, isCaseSensitive) != null)
			{
				return false;
			}
			if (service.GetTypeParameter(baseClass.Project != null ? baseClass.Project.Name : null, fullName, isCaseSensitive) != null)
			{
				return false;
			}
			if (service.GetDelegate(baseClass.Project != null ? baseClass.Project.Name : null, fullName, isCaseSensitive) != null)
			{
				return false;
			}
			if (service.GetSystemClass(fullName, isCaseSensitive) != null)
			{
				return false;
			}

			parentType = baseClass.Parent;
			if (parentType != null)
			{
				IClassInterface implementation = parentType as IClassInterface;
				if (implementation != null)
				{
					if (implementation.SearchMember(baseName) != null)
					{
						return false;
					}
				}
			}

			return true;
		}
		
		/// <summary>
		/// Bumps the suffix until no sibling member, inherited member or clashing type name uses
		/// the candidate.
		/// </summary>
		private static string GetMemberName(string baseName, IMember member)
		{
			string name = baseName;

			bool isCaseSensitive = member.ProjectFile.Project.CaseSensitive;
			while (!IsMemberUniqueName(name, member, isCaseSensitive)) {
				name = GenerateUniqueName(name);
			}

			return name;
		}

		/// <summary>
		/// Members of a class or interface are checked against the full type-and-member rules. Enum
		/// members are checked only against the other enum values. Any other parent accepts every
		/// name.
		/// </summary>
		private static bool IsMemberUniqueName(string baseName, IMember member, bool isCaseSensitive)
		{
			

			if (member.Parent is IClassInterface)
			{
				IClassInterface classInterface = (IClassInterface)member.Parent;
				IParserService service = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

				// The parser updates the base classes before IsUniqueClassMemberName reads
				// BaseClasses to walk inherited members.
				service.UpdateBaseClasses(classInterface, isCaseSensitive);

				// Picks the partial declaration that lives in the member's own file, so the
				// namespace and type lookups start from that file.
				ITypeDeclaration declaration = classInterface.TypeDeclarations[member.ProjectFile.FullName];
				
				return IsUniqueClassMemberName(baseName, declaration, classInterface, isCaseSensitive);
			}
			else if (member.Parent is IEnum)
			{
				IEnum enumeration = (IEnum)member.Parent;
				EnumMemberCollection members = enumeration.Members;
				int count = members.Count;
				for(int i = 0; i < count; i++)
				{
					if (string.Compare(members[i].Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
					{
						return false;
					}
				}
			}
			
			return true;
		}

		/// <summary>
		/// Rejects names that clash as types, then checks constants, fields, methods, indexers,
		/// properties, operators and events, then repeats the whole test on each base class. The
		/// recursion keeps the original declaration, so namespace lookups stay rooted in the
		/// derived type's file.
		/// </summary>
		private static bool IsUniqueClassMemberName(string baseName, ITypeDeclaration declaration, IClassInterface classInterface, bool isCaseSensitive)
		{
			if (!IsUniqueTypeDotNetName(baseName, declaration, classInterface, isCaseSensitive))
			{
				return false;
			}

			StringComparison comparison = isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;

			ConstantCollection constants = classInterface.Constants;
			int count = constants.Count;
			for(int i = 0; i < count; i++) {
				if (string.Compare(constants[i].Name, baseName, comparison) == 0) {
					return false;
				}
			}

			FieldCollection fields = classInterface.Fields;
			count = fields.Count;
			for(int i = 0; i < count; i++) {
				if (string.Compare(fields[i].Name, baseName, comparison) == 0) {
					return false;
				}
			}

			MethodCollection methods = classInterface.Methods;
			count = methods.Count;
			for(int i = 0; i < count; i++) {
				// Methods are matched by DisplayName rather than Name.
				if (string.Compare(methods[i].DisplayName, baseName, comparison) == 0) {
					return false;
				}
			}

			IndexerCollection indexers = classInterface.Indexers;
			count = indexers.Count;
			for(int i = 0; i < count; i++) {
				if (string.Compare(indexers[i].Name, baseName, comparison) == 0) {
					return false;
				}
			}

			PropertyCollection properties = classInterface.Properties;
			count = properties.Count;
			for(int i = 0; i < count; i++) {
				if (string.Compare(properties[i].Name, baseName, comparison) == 0) {
					return false;
				}
			}

			OperatorCollection operators = classInterface.Operators;
			count = operators.Count;
			for(int i = 0; i < count; i++) {
				if (string.Compare(operators[i].Name, baseName, comparison) == 0) {
					return false;
				}
			}

			EventCollection events = classInterface.Events;
			count = events.Count;
			for(int i = 0; i < count; i++) {
				if (string.Compare(events[i].Name, baseName, comparison) == 0) {
					return false;
				}
			}

			if (((IClassBase)classInterface).BaseClasses.Count > 0)
			{
				ClassCollection baseClasses = ((IClassBase)classInterface).BaseClasses;
				count = baseClasses.Count;
				for(int i = 0; i < count; i++) {
					if (!IsUniqueClassMemberName(baseName, declaration, baseClasses[i], isCaseSensitive)) {
						return false;
					}
				}
			}

			return true;
		}
		
		/// <summary>
		/// A null member gives baseName back unchanged, without any check.
		/// </summary>
		public static string GetMemberParameterUniqueName(string baseName, IMember member)
		{
			string name = baseName;

			if (member != null)
			{
				bool isCaseSensitive = member.ProjectFile.Project.CaseSensitive;
				while (!IsUniqueParameterName(name, member, isCaseSensitive))
				{
					name = GenerateUniqueName(name);
				}
			}
			
			return name;
		}
		
		/// <summary>
		/// A member can implement several of these interfaces, so all the matching checks run. For
		/// an anonymous method, the enclosing member is checked too, so a lambda parameter cannot
		/// reuse the outer method's parameters or locals.
		/// </summary>
		public static bool IsUniqueParameterName(string baseName, IMember member, bool isCaseSensitive)
		{
			if (member is IMethod) {
				ParameterCollection parameters = ((IMethod)member).Parameters;
				int count = parameters.Count;
				for(int i = 0; i < count; i++) {
					if (string.Compare(parameters[i].Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0) {
						return false;
					}
				}
			}
			
			if (member is IIndexer) {
				ParameterCollection parameters = ((IIndexer)member).Parameters;
				int count = parameters.Count;
				for(int i = 0; i < count; i++) {
					if (string.Compare(parameters[i].Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0) {
						return false;
					}
				}
			}
			
			if (member is IRoutine) {
				VariableCollection variables = ((IRoutine)member).Variables;
				int count = variables.Count;
				for(int i = 0; i < count; i++) {
					if (string.Compare(variables[i].Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0) {
						return false;
					}
				}
				LocalConstantCollection constants = ((IRoutine)member).Constants;
				count = constants.Count;
				for(int i = 0; i < count; i++) {
					if (string.Compare(constants[i].Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0) {
						return false;
					}
				}
			}
			
			if (member is IAnonymousMethod) {
				if (((IAnonymousMethod)member).ParentMember != null) {
					if (!IsUniqueParameterName(baseName, ((IAnonymousMethod)member).ParentMember, isCaseSensitive)) {
						return false;
					}
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// Builds a getter-style method name: "Get" is added unless the name already starts with
		/// "get" in any casing. For example "Count" becomes "GetCount", while "getValue" stays as
		/// it is. A name containing "get" later, such as "Target", still gets the prefix.
		/// </summary>
		public static string GetMethodUniqueNameForGetAccessor(IClassContent property)
		{
			string propertyName = string.Empty;
			if (property != null) {
				int num = property.Name.ToLower().IndexOf("get");
				if ((((num < 0) || (num > 0))))
				{
					propertyName = "Get" + property.Name;
				}
				else
				{
					propertyName = property.Name;
				}
				// Uniqueness is judged for the property element itself, through IsUniqueName's
				// dispatch.
				while (!IsUniqueName(propertyName, property))
				{
					propertyName = GenerateUniqueName(propertyName);
				}
			}
			return propertyName;
		}
		
		/// <summary>
		/// Mirror of the getter helper with "Set": "Name" becomes "SetName", and "setup" is kept
		/// unchanged.
		/// </summary>
		public static string GetMethodUniqueNameForSetAccessor(IClassContent property)
		{
			string propertyName = string.Empty;
			if (property != null) {
				int num = property.Name.ToLower().IndexOf("set");
				if ((((num < 0) || (num > 0))))
				{
					propertyName = "Set" + property.Name;
				}
				else
				{
					propertyName = property.Name;
				}
				while (!IsUniqueName(propertyName, property))
				{
					propertyName = GenerateUniqueName(propertyName);
				}
			}
			return propertyName;
		}
		
		/// <summary>
		/// An owner that is neither a method nor a type declaration gets baseName back with no
		/// check.
		/// </summary>
		public static string GetTypeParameterUniqueName(string baseName, ITypeParameters member)
		{
			string name = baseName;
			bool isCaseSensitive = true;
			
			if (member is IMethod)
			{
				isCaseSensitive = ((IMethod)member).ProjectFile.Project.CaseSensitive;
			}
			else if (member is ITypeDeclaration)
			{
				isCaseSensitive = ((ITypeDeclaration)member).ProjectFile.Project.CaseSensitive;
			}
			else
			{
				return baseName;
			}
			
			while (!IsUniqueTypeParameterName(name, member, isCaseSensitive))
			{
				name = GenerateUniqueName(name);
			}

			return name;
		}
		
		/// <summary>
		/// A null owner counts as having no type parameters, so every name is accepted.
		/// </summary>
		public static bool IsUniqueTypeParameterName(string baseName, ITypeParameters member, bool isCaseSensitive)
		{
			if (member != null) {
				ClassBaseCollection classBaseCollection = member.TypeParameters;
				int count = classBaseCollection.Count;
				for(int i = 0; i < count; i++) {
					if (string.Compare(classBaseCollection[i].Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0) {
						return false;
					}
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// Increments a trailing decimal number, or appends 1 if there is none. "Foo" becomes
		/// "Foo1", "Foo9" becomes "Foo10", and "Item007" becomes "Item8" because leading zeros are
		/// dropped. An empty string becomes "1", and null returns null.
		/// </summary>
		public static string GenerateUniqueName(string baseName)
		{
			if (baseName != null)
			{
				StringBuilder builder = new StringBuilder(baseName, baseName.Length);

				int startIndex;
				// The empty loop only moves startIndex left across trailing digits; it ends one
				// position before the first digit of the suffix, or at -1.
				for(startIndex = builder.Length - 1; startIndex >= 0 && char.IsDigit(builder[startIndex]); startIndex--) {
				}

				int number = 1;
				startIndex++;
				if (startIndex < builder.Length)
				{
					string str = baseName.Substring(startIndex);
					try {
						// Too many digits overflow int, and int.Parse throws. The exception goes
						// to the handled-exception service and number stays 1, so "A99999999999"
						// becomes "A1".
						number = int.Parse(str);
						number++;
					}
					catch (Exception exception) {
						((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).HandledExceptionHandler(exception);
					}
				}
				return baseName.Substring(0, startIndex) + number.ToString();
			}
			return null;
		}
				
		/// <summary>
		/// Loops the suffix until the local name does not clash within the enclosing routine or its
		/// anonymous methods.
		/// </summary>
		public static string GetLocalVariableName(string baseName, IMemberChild variable)
		{
			string name = baseName;
			
			bool isCaseSensitive = variable.Parent.ProjectFile.Project.CaseSensitive;
			while (!IsUniqueLocalVariableName(name, variable, isCaseSensitive))
			{
				name = GenerateUniqueName(name);
			}

			return name;
		}

		/// <summary>
		/// Only ILocalVariable elements are checked; any other member child is always unique. A
		/// local is compared with the enclosing method's parameters, the routine's local constants
		/// and variables, and the method's anonymous methods.
		/// </summary>
		private static bool IsUniqueLocalVariableName(string baseName, IMemberChild variable, bool isCaseSensitive)
		{
			if (variable is ILocalVariable)
			{
				if (((ILocalVariable)variable).Parent is IMethod)
				{
					ParameterCollection parameters = ((IMethod)((ILocalVariable)variable).Parent).Parameters;
					int count = parameters.Count;
					for(int i = 0; i < count; i++)
					{
						if (string.Compare(parameters[i].Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
						{
							return false;
						}
					}
				}

				if (((ILocalVariable)variable).Parent is IRoutine)
				{
					LocalConstantCollection localConstants = ((IRoutine)((ILocalVariable)variable).Parent).Constants;
					int count = localConstants.Count;
					for(int i = 0; i < count; i++) {
						if (string.Compare(localConstants[i].Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0) {
							return false;
						}
					}
					
					VariableCollection variables = ((IRoutine)((IMemberChild)variable).Parent).Variables;
					count = variables.Count;
					for(int i = 0; i < count; i++) {
						if (string.Compare(variables[i].Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0) {
							return false;
						}
					}
				}

				if (((ILocalVariable)variable).Parent is IMethod)
				{
					if (!IsUniqueLocalVariablesFromAnonymousMethods(baseName, ((IMethod)(((ILocalVariable)variable).Parent)).AnonymousMethods, isCaseSensitive))
					{
						return false;
					}
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// Each anonymous method is tested through IsUniqueParameterName, which covers its
		/// parameters and locals and also walks up through ParentMember. A null collection counts
		/// as no clash.
		/// </summary>
		private static bool IsUniqueLocalVariablesFromAnonymousMethods(string baseName, MethodCollection methods, bool isCaseSensitive)
		{
			if (methods != null) {
				int count = methods.Count;
				for(int i = 0; i < count; i++) {
					IMethod method = methods[i];
					if (!IsUniqueParameterName(baseName, method, isCaseSensitive)) {
						return false;
					}
				}
			}
			
			return true;
		}
	}
}
