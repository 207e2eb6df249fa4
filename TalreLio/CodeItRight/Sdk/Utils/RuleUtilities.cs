using System;
using System.Collections;
using System.IO;
using System.Xml;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.Core.Services;

using TalreLio.CodeItRight.Sdk.Commands;
using TalreLio.CodeItRight.Sdk.Xml;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.T4;

namespace TalreLio.CodeItRight.Sdk.Utils
{
    /// <summary>
    /// The wrapper class of the internal class  <see cref="TalreLio.CodeItRight.Sdk.Reflection.RuleUtilities" />
	/// from Code It Right SDK.
	/// </summary>
	/// <remarks>
	/// <para>The methods of the class are implemented in the <see cref="TalreLio.CodeItRight.Sdk.Reflection.RuleUtilities" />
	/// class and are wrapped in the <see cref="TalreLio.CodeItRight.Sdk.Utils.RuleUtilities" /> class because the
	/// internal class <see cref="TalreLio.CodeItRight.Sdk.Reflection.RuleUtilities" /> is no longer supported.
	/// All methods that are added to the SDK or existing methods that have new implementation are
	/// implemented in the <see cref="TalreLio.CodeItRight.Sdk.Utils.RuleUtilities" /> class.</para>
	///	<para>Additionally, the methods of the class return the Core types <i>ICodeElementInfo</i> wrappers and not
	/// the Ambience types <i>CodeInfo</i> due to the fact that the support of the <i>CodeInfo</i> wrappers will be dropped
	/// in the future.</para></remarks>
	/// <example lang="C#">
	/// // Example for using the RuleUtilities class
	/// using System;
	/// using System.Collections;
	/// using System.IO;
	/// using System.Reflection;
	///
	/// using TalreLio.CodeObjectModel.Reflection;
	/// using TalreLio.CodeItRight.Sdk.CodeIssueProviders;
	/// using TalreLio.CodeItRight.Sdk.Reflection;
	/// using TalreLio.CodeItRight.Sdk.Tools;
	/// using TalreLio.CodeItRight.Sdk.Utils;
	/// using TalreLio.CodeItRight.Sdk.Core.Reflection;
	/// using TalreLio.CodeItRight.Sdk.Core.Utils;
	///
	/// namespace  TestRefactoringWrapper
	/// {
	///    public class UserRule : CodeIssue
	///    {
	///        public UserRule(IServiceProvider serviceProvider)
	///			 : base(serviceProvider)
	///        {
	///        }
	///
	///        public override void Start()
	///        {
	///              IProjectInfoCollection projects = CurrentSolution.Projects;
	///			// If the projects collection is null or no projects then throw an exception
	///            if (projects == null)
	///            {
	///                throw new RuleExecutionException("No projects :(");
	///            }
	///
	///            bool isWindowsFormsSolution = RuleUtilities.IsWindowsFormsSolution();
	///        }
	///    }
	/// }
	/// </example>
	public static class RuleUtilities
	{
		#region Constructor


		#endregion //Constructor
		
		#region Public Methods		

		/// <summary>
		/// Gets an array of the <see cref="TalreLio.CodeItRight.Sdk.Core.Reflection.IMethodInfo"/> wrappers of the methods
		/// that the method represented by the <i>methodInfo</i> wrapper implements.
		/// </summary>
		/// <param name="methodInfo">The <i>IMethodInfo</i> wrapper that represents the method to check.</param>
		/// <returns>The array of the <i>IMethodInfo</i> methods wrappers that the method represented by <i>methodInfo</i>
		/// implements.</returns>
		/// <example lang="C#">
		/// using System;
		/// using System.Collections;
		/// using System.IO;
		/// using System.Reflection;
		///
		/// using TalreLio.CodeObjectModel.Reflection;
		/// using TalreLio.CodeItRight.Sdk.CodeIssueProviders;
		/// using TalreLio.CodeItRight.Sdk.Reflection;
		/// using TalreLio.CodeItRight.Sdk.Tools;
		/// using TalreLio.CodeItRight.Sdk.Utils;
		/// using TalreLio.CodeItRight.Sdk.Core.Reflection;
		/// using TalreLio.CodeItRight.Sdk.Core.Utils;
		///
		/// namespace  TestRefactoringWrapper
		/// {
		///    public class UserRule : CodeIssue
		///    {
		///        public UserRule(IServiceProvider serviceProvider)
		///			 : base(serviceProvider)
		///        {
		///        }
		///
		///        public override void Start()
		///        {
		///          IProjectInfoCollection projects = CurrentSolution.Projects;
		///			// If the projects collection is null or no projects then throw an exception
		///            if (projects == null)
		///            {
		///                throw new RuleExecutionException("No projects :(");
		///            }
		///
		///            IMethodInfo methodInfo = projects[1].Files[0].ClassInterfaces[0].Methods[1];
		///            IMemberInfo[] implementedMethods = RuleUtilities.GetBaseMethods(methodInfo);
		///        }
		///    }
		/// }
		/// </example>
		public static IMemberInfo[] GetBaseMethods(IMethodInfo methodInfo)
		{
			IMethod method = CodeElementFactory.GetMethod(methodInfo);
			if (method != null)
			{
				IClassInterface ci = method.Parent as IClassInterface;
				// The refresh runs only when the list is empty. This keeps an already resolved
				// method from triggering another parse.
				if (ci != null
					&& method.ImplementInterfaceMembers.Count == 0
					&& method.ProjectFile != null
					&& method.ProjectFile.Project != null)
				{
					bool isCaseSensitive = method.ProjectFile.Project.CaseSensitive;
					// When the method declares no explicit implemented members, the parser
					// refreshes the base types and members of the containing class.
					// ImplementInterfaceMembers is then filled for implicit interface
					// implementations. Without this step the result below would miss them.
					IParserService parserService = (IParserService)ServiceManager.Services.GetService(
						typeof(IParserService));
					parserService.UpdateClassInterfaceBaseTypesAndMembers(
						ci, isCaseSensitive, true);
				}

				MemberCollection implementInterfaceMembers = method.ImplementInterfaceMembers;
				// The result is null when no method model is found. It is an empty array when the
				// method implements nothing.
				if (implementInterfaceMembers != null)
				{
					return (CodeElementInfoFactory.GetMemberInfoArray(implementInterfaceMembers.GetArray()));
				}
			}
			return null;
		}

		/// <summary>
		/// Checks if the code element represented by the corresponding wrapper is a event handler method.
		/// </summary>
		/// <param name="codeElement">An <i>ICodeElementInfo</i> wrapper.</param>
		/// <returns>Returns true if the method represented by the <i>codeElement</i> wrapper is a event handler.
		/// Otherwise returns false.</returns>
		/// <example lang="C#">
		/// using System;
		/// using System.Collections;
		/// using System.IO;
		/// using System.Reflection;
		///
		/// using TalreLio.CodeObjectModel.Reflection;
		/// using TalreLio.CodeItRight.Sdk.CodeIssueProviders;
		/// using TalreLio.CodeItRight.Sdk.Reflection;
		/// using TalreLio.CodeItRight.Sdk.Tools;
		/// using TalreLio.CodeItRight.Sdk.Utils;
		/// using TalreLio.CodeItRight.Sdk.Core.Reflection;
		/// using TalreLio.CodeItRight.Sdk.Core.Utils;
		///
		/// namespace  TestRefactoringWrapper
		/// {
		///    public class UserRule : CodeIssue
		///    {
		///        public UserRule(IServiceProvider serviceProvider)
		///			 : base(serviceProvider)
		///        {
		///        }
		///
		///        public override void Start()
		///        {
		///          IProjectInfoCollection projects = CurrentSolution.Projects;
		///			// If the projects collection is null or no projects then throw an exception
		///            if (projects == null)
		///            {
		///                throw new RuleExecutionException("No projects :(");
		///            }
		///
		///            IMemberInfo memberInfo = projects[1].Files[0].ClassInterfaces[0].Methods[1];
		///            bool isEventHandler = RuleUtilities.IsEventHandler(memberInfo);
		///        }
		///    }
		/// }
		/// </example>
		public static bool IsEventHandler(ICodeElementInfo codeElement)
		{
			IMemberInfo memberInfo = codeElement as IMemberInfo;
			if (memberInfo != null)
			{
				IMethodInfo methodInfo = codeElement as IMethodInfo;
				if (methodInfo != null && !methodInfo.IsConstructor && !methodInfo.IsDestructor)
				{
					if (methodInfo.ProjectFile != null
						&& methodInfo.ProjectFile.Project != null
						&& methodInfo.ProjectFile.Project.Language == ProjectInfoLanguage.VBNet)
					{
						// A VB.NET method with a Handles clause counts as a handler regardless of
						// its signature.
						IMethod method = CodeElementFactory.GetMethod(methodInfo);
						if (method != null
							&& method.HandlesIdentifiers != null
							&& method.HandlesIdentifiers.Count > 0)
						{
							return true;
						}
					}

					IParameterInfo[] parametersInfo = methodInfo.GetParameters();
					if (parametersInfo != null)
					{
						int parameterCount = parametersInfo.Length;
						// Otherwise the signature decides: exactly two parameters, where the
						// second is EventArgs or a type assignable to it. The type of the first
						// parameter is not checked.
						if (parameterCount == 2)
						{
							bool isCaseSensitive = methodInfo.CaseSensitive;

							IParameterInfo parameterInfo = parametersInfo[1];
							IReturnTypeInfo returnTypeInfo = parameterInfo.ReturnType;
							if (returnTypeInfo != null)
							{
								ITypeInfo typeInfo = returnTypeInfo.GetType();
								if (typeInfo != null)
								{
									// The && group binds tighter than ||, so an exact
									// "System.EventArgs" name match and the assignability test are
									// alternatives. The length test only avoids the string
									// comparison.
									if (typeInfo.FullyQualifiedName != null
										&& typeInfo.FullyQualifiedName.Length == "System.EventArgs".Length
										&& string.Compare(typeInfo.FullyQualifiedName, "System.EventArgs",
										isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0 ||
										typeInfo.IsAssignableFrom("System.EventArgs"))
									{
										return true;
									}	
								}
							}							
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Checks if the code element represented by the corresponding wrapper is an override.
		/// </summary>
		/// <param name="codeElement">An <i>ICodeElementInfo</i> wrapper.</param>
		/// <returns>Returns true if the method represented by the <i>codeElement</i> wrapper is an override method.
		/// Otherwise returns false.</returns>
		/// <example lang="C#">
		/// using System;
		/// using System.Collections;
		/// using System.IO;
		/// using System.Reflection;
		///
		/// using TalreLio.CodeObjectModel.Reflection;
		/// using TalreLio.CodeItRight.Sdk.CodeIssueProviders;
		/// using TalreLio.CodeItRight.Sdk.Reflection;
		/// using TalreLio.CodeItRight.Sdk.Tools;
		/// using TalreLio.CodeItRight.Sdk.Utils;
		/// using TalreLio.CodeItRight.Sdk.Core.Reflection;
		/// using TalreLio.CodeItRight.Sdk.Core.Utils;
		///
		/// namespace  TestRefactoringWrapper
		/// {
		///    public class UserRule : CodeIssue
		///    {
		///        public UserRule(IServiceProvider serviceProvider)
		///			 : base(serviceProvider)
		///        {
		///        }
		///
		///        public override void Start()
		///        {
		///          IProjectInfoCollection projects = CurrentSolution.Projects;
		///			// If the projects collection is null or no projects then throw an exception
		///            if (projects == null)
		///            {
		///                throw new RuleExecutionException("No projects :(");
		///            }
		///
		///			IMemberInfo memberInfo1 = projects[1].Files[0].ClassInterfaces[1].Methods[1];
		///			IMemberInfo memberInfo2 = projects[1].Files[0].ClassInterfaces[1].Methods[2];
		///            bool isEventHandler1 = RuleUtilities.IsMemberOverride(memberInfo1);
		///            bool isEventHandler2 = RuleUtilities.IsMemberOverride(memberInfo2);
		///        }
		///    }
		/// }
		/// </example>
		public static bool IsMemberOverride(ICodeElementInfo codeElement)
		{
			IMemberInfo memberInfo = codeElement as IMemberInfo;
			if (memberInfo != null)
			{
				// A declared override is accepted without touching the parser. The costlier
				// refresh below is reached only for methods that do not override.
				if (memberInfo.IsOverride)
				{
					return true;
				}

				//Check that the method is interface impemetation
				//without explicit Implements statement
				IMethodInfo methodInfo = codeElement as IMethodInfo;
				if (methodInfo != null)
				{
					IMethod method = CodeElementFactory.GetMethod(methodInfo);
					if (method != null)
					{
						IClassInterface ci = method.Parent as IClassInterface;
						if (ci != null
							&& method.ImplementInterfaceMembers.Count == 0
							&& method.ProjectFile != null
							&& method.ProjectFile.Project != null)
						{
							bool isCaseSensitive = method.ProjectFile.Project.CaseSensitive;
							// This is the same refresh as in GetBaseMethods. An implicit interface
							// implementation only shows up in ImplementInterfaceMembers after the
							// class members are updated.
							IParserService parserService = (IParserService)ServiceManager.Services.GetService(
								typeof(IParserService));
							parserService.UpdateClassInterfaceBaseTypesAndMembers(
								ci, isCaseSensitive, true);
						}

						if (method.ImplementInterfaceMembers.Count > 0)
						{
							return true;
						}

						// VB.NET explicit Implements clauses are listed here even when member
						// resolution found nothing.
						if (method.ImplementsIdentifiers != null
							&& method.ImplementsIdentifiers.Count > 0)
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Gets an array of the types that are defined into the namespace represented by the <i>namespaceInfo</i>
		/// wrapper.
		/// </summary>
		/// <param name="namespaceInfo">The <i>INamespaceInfo</i> wrapper that reprresents the namespace.</param>
		/// <returns>The array of the <i>ITypeInfo</i> wrappers of types that are defined in the namespace represented
		/// by the <i>namespaceInfo</i> wrapper.</returns>
		/// <example lang="C#">
		/// using System;
		/// using System.Collections;
		/// using System.IO;
		/// using System.Reflection;
		///
		/// using TalreLio.CodeObjectModel.Reflection;
		/// using TalreLio.CodeItRight.Sdk.CodeIssueProviders;
		/// using TalreLio.CodeItRight.Sdk.Reflection;
		/// using TalreLio.CodeItRight.Sdk.Tools;
		/// using TalreLio.CodeItRight.Sdk.Utils;
		/// using TalreLio.CodeItRight.Sdk.Core.Reflection;
		/// using TalreLio.CodeItRight.Sdk.Core.Utils;
		///
		/// namespace  TestRefactoringWrapper
		/// {
		///    public class UserRule : CodeIssue
		///    {
		///        public UserRule(IServiceProvider serviceProvider)
		///			 : base(serviceProvider)
		///        {
		///        }
		///
		///        public override void Start()
		///        {
		///          IProjectInfoCollection projects = CurrentSolution.Projects;
		///			// If the projects collection is null or no projects then throw an exception
		///            if (projects == null)
		///            {
		///                throw new RuleExecutionException("No projects :(");
		///            }
		///
		///           INamespaceInfo namespaceInfo = projects[1].Files[0].Namespaces[0];
		///            ITypeInfo[] typesFromNamespace = RuleUtilities.GetTypesFromNamespace(namespaceInfo);
		///        }
		///    }
		/// }
		/// </example>
		public static ITypeInfo[] GetTypesFromNamespace(INamespaceInfo namespaceInfo)
		{
			INamespace ns = CodeElementFactory.GetNamespace(namespaceInfo);
			if (ns != null)
			{
				ClassBaseListDictionary dictionary = ns.InnerTypes;
				return (CodeElementInfoFactory.GetTypeInfoArray(dictionary.GetArray()));
			}
			return null;
		}

		/// <summary>
		/// Checks if the code element is a field with not public member modifier.
		/// </summary>
		/// <param name="codeElement">The <i>ICodeElementInfo</i> wrapper.</param>
		/// <returns>Returns true if the code element represented by the <i>codeElement</i> wrapper is a non-public
		/// field. Otherwise returns false.</returns>
		/// <example lang="C#">
		/// using System;
		/// using System.Collections;
		/// using System.IO;
		/// using System.Reflection;
		///
		/// using TalreLio.CodeObjectModel.Reflection;
		/// using TalreLio.CodeItRight.Sdk.CodeIssueProviders;
		/// using TalreLio.CodeItRight.Sdk.Reflection;
		/// using TalreLio.CodeItRight.Sdk.Tools;
		/// using TalreLio.CodeItRight.Sdk.Utils;
		/// using TalreLio.CodeItRight.Sdk.Core.Reflection;
		/// using TalreLio.CodeItRight.Sdk.Core.Utils;
		///
		/// namespace  TestRefactoringWrapper
		/// {
		///    public class UserRule : CodeIssue
		///    {
		///        public UserRule(IServiceProvider serviceProvider)
		///			 : base(serviceProvider)
		///        {
		///        }
		///
		///       public override void Start()
		///        {
		///          IProjectInfoCollection projects = CurrentSolution.Projects;
		///			// If the projects collection is null or no projects then throw an exception
		///            if (projects == null)
		///            {
		///                throw new RuleExecutionException("No projects :(");
		///            }
		///
		///			IFieldInfo fieldInfo = projects[1].Files[0].ClassInterfaces[1].Fields[1];
		///            bool isNonPublicField = RuleUtilities.IsNonPublicField(fieldInfo);
		///        }
		///    }
		/// }
		/// </example>
		public static bool IsNonPublicField(ICodeElementInfo codeElement)
		{
			IFieldInfo fieldInfo = codeElement as IFieldInfo;
			if (fieldInfo != null)
			{
				return !fieldInfo.IsPublic;
			}

			return false;
		}

		/// <summary>
		/// Checks if a code element (namespace, type, member, project or assembly) has attribute.
		/// </summary>
		/// <param name="elementInfo">The <i>IElementInfo</i> wrapper that represents a code element
		/// (namespace, type, member, project or assembly) that is checked if has the attribute specified by
		/// the <i>attributeFullName</i> parameter.</param>
		/// <param name="attributeFullName">The fully qualified name of the attribute that is checked.</param>
		/// <param name="isCaseSensitive">A <i>bool</i> value that specifies whether the lookup for the attribute is
		/// case-sensitive (<i>true</i>) or case-insensitive (<i>false</i>).</param>
		/// <returns>Returns true if the code element represented by the <i>elementInfo</i> wrapper has the attribute
		/// specified by the <i>attributeFullName</i> parameter (the lookup can be case-sensitive if specified
		/// so by the <i>isCaseSensitive</i> parameter). Otherwise returns false.</returns>
		/// <example lang="C#">
		/// using System;
		/// using System.Collections;
		/// using System.IO;
		/// using System.Reflection;
		///
		/// using TalreLio.CodeObjectModel.Reflection;
		/// using TalreLio.CodeItRight.Sdk.CodeIssueProviders;
		/// using TalreLio.CodeItRight.Sdk.Reflection;
		/// using TalreLio.CodeItRight.Sdk.Tools;
		/// using TalreLio.CodeItRight.Sdk.Utils;
		/// using TalreLio.CodeItRight.Sdk.Core.Reflection;
		/// using TalreLio.CodeItRight.Sdk.Core.Utils;
		///
		/// namespace  TestRefactoringWrapper
		/// {
		///    public class UserRule : CodeIssue
		///    {
		///        public UserRule(IServiceProvider serviceProvider)
		///			 : base(serviceProvider)
		///        {
		///        }
		///
		///        public override void Start()
		///        {
		///          IProjectInfoCollection projects = CurrentSolution.Projects;
		///			// If the projects collection is null or no projects then throw an exception
		///            if (projects == null)
		///            {
		///                 throw new RuleExecutionException("No projects :(");
		///            }
		///
		///			IMethodInfo methodInfo = projects[1].Files[0].ClassInterfaces[1].Methods[0];
		///			IParameterInfo parameterInfo = methodInfo.GetParameters()[0];
		///            bool hasAttribute = RuleUtilities.HasAttribute(parameterInfo,
		///				"TalreLio.CodeItRight.Sdk.CodeIssueProviders.UsageAttribute", true);
		///        }
		///    }
		/// }
		/// </example>
		public static bool HasAttribute(this IElementInfo elementInfo, string attributeFullName, bool isCaseSensitive)
		{
			return (GetAttribute(elementInfo, attributeFullName, isCaseSensitive) != null);
		}

		/// <summary>
		/// Gets the <see cref="TalreLio.CodeItRight.Sdk.Core.Reflection.IAttributeInfo">IAttributeInfo</see> wrapper of an attribute
		/// that has the specified fully qualified name. The attribute is defined above a code element represented
		/// by a corresponding wrapper.
		/// </summary>
		/// <param name="elementInfo">An <i>IElementInfo</i> wrapper.</param>
		/// <param name="attributeFullName">The fully qualified name of the atribute to check.</param>
		/// <param name="isCaseSensitive">A <i>bool</i> value that specifies whether the lookup of the attribute is
		/// case-insensitive or case-sensitive.</param>
		/// <returns>The <i>IAttributeInfo</i> wrapper of an attribute that has the fully qualified name specified by
		/// the <i>attributeFullName</i> parameter, and is defined above a code element represented by the
		/// <i>elementInfo</i> wrapper.</returns>
		/// <example lang="C#">
		/// using System;
		/// using System.Collections;
		/// using System.IO;
		/// using System.Reflection;
		///
		/// using TalreLio.CodeObjectModel.Reflection;
		/// using TalreLio.CodeItRight.Sdk.CodeIssueProviders;
		/// using TalreLio.CodeItRight.Sdk.Reflection;
		/// using TalreLio.CodeItRight.Sdk.Tools;
		/// using TalreLio.CodeItRight.Sdk.Utils;
		/// using TalreLio.CodeItRight.Sdk.Core.Reflection;
		/// using TalreLio.CodeItRight.Sdk.Core.Utils;
		///
		/// namespace  TestRefactoringWrapper
		/// {
		///    public class UserRule : CodeIssue
		///    {
		///        public UserRule(IServiceProvider serviceProvider)
		///			 : base(serviceProvider)
		///        {
		///        }
		///
		///       public override void Start()
		///        {
		///          IProjectInfoCollection projects = CurrentSolution.Projects;
		///			// If the projects collection is null or no projects then throw an exception
		///            if (projects == null)
		///            {
		///                throw new RuleExecutionException("No projects :(");
		///            }
		///
		///            ITypeInfo typeInfo = projects[1].Files[0].ClassInterfaces[2];
		///            IAttributeInfo attributeInfo = RuleUtilities.GetAttribute(typeInfo,
		///				"TalreLio.CodeItRight.Sdk.CodeIssueProviders.UsageAttribute", true);
		///        }
		///    }
		/// }
		/// </example>
		public static IAttributeInfo GetAttribute(this IElementInfo elementInfo, string attributeFullName, bool isCaseSensitive)
		{
			if (elementInfo != null)
			{
				AttributeSectionCollection attributeSections = null;

				ITypeInfo typeInfo = elementInfo as ITypeInfo;
				if (typeInfo != null)
				{
					attributeSections = GetTypeAttributeSections(typeInfo);
				}

				IMemberInfo memberInfo = elementInfo as IMemberInfo;
				if (memberInfo != null)
				{
					attributeSections = GetMemberAttributeSections(memberInfo);
					// For a member, typeInfo becomes the parent type, so the namespace lookup
					// below uses the file where the parent is declared. For project and assembly
					// wrappers typeInfo stays null, and GetNamespaceDeclaration falls back to the
					// first namespace of the file's compilation unit.
					typeInfo = memberInfo.Parent;
				}

				IProjectInfo projectInfo = elementInfo as IProjectInfo;
				if (projectInfo != null)
				{
					IAssemblyInfo assemblyInfo = projectInfo.AssemblyInfo;
					if (assemblyInfo != null)
					{
						attributeSections = GetAssemblyAttributeSections(assemblyInfo);
					}
				}

				IAssemblyInfo assemblyInformation = elementInfo as IAssemblyInfo;
				if (assemblyInformation != null)
				{
					attributeSections = GetAssemblyAttributeSections(assemblyInformation);
				}

				// The searched attribute is resolved to its declared full name first, so that
				// short names and case variants compare equal below. An attribute type unknown to
				// the parser makes the result null, even if it appears in the source.
				IType searchedIType = GetTypeByFullName(null, attributeFullName, isCaseSensitive);
				if (searchedIType != null)
				{
					string searchedTypeFullyQualifiedName =
						searchedIType.FullyQualifiedName;

					if (searchedTypeFullyQualifiedName != null)
					{
						int searchedTypeFullyQualifiedNameLength = searchedTypeFullyQualifiedName.Length;
						if (attributeSections != null)
						{
							StringComparison stringComparison = isCaseSensitive ?
								StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
							int attributeSectionsCount = attributeSections.Count;
							for (int i = 0; i < attributeSectionsCount; i++)
							{
								IAttributeSection attributeSection = attributeSections[i];
								if (attributeSection != null)
								{
									// A referenced type's sections (read from its assembly) have
									// no file: their names are full names.
									bool referenced = attributeSection.ProjectFile == null;
									{
										// Each attribute name is resolved in the using context of
										// the file that holds its section. The same short name can
										// therefore resolve differently in different partial
										// files.
										INamespaceDeclaration namespaceDeclaration = referenced ? null :
											GetNamespaceDeclaration(typeInfo,
												attributeSection.ProjectFile.Project != null
													? attributeSection.ProjectFile.Project.Name : null,
												attributeSection.ProjectFile.FullName);

										AttributeCollection attributes = attributeSection.Attributes;
										if (attributes != null)
										{
											int attributeCount = attributes.Count;
											for (int j = 0; j < attributeCount; j++)
											{
												IAttribute currentAttribute = attributes[j];
												if (currentAttribute != null)
												{
													// The first attribute whose resolved full name
													// matches is returned. Any later duplicates are
													// ignored.
													IType currentAttributeType = referenced ? GetTypeByFullName(null, currentAttribute.Name, isCaseSensitive) : ResolveAttributeType(
														namespaceDeclaration, currentAttribute.Name,
														isCaseSensitive);
													if (currentAttributeType != null
														&& currentAttributeType.FullyQualifiedName != null
														&& currentAttributeType.FullyQualifiedName.Length
														== searchedTypeFullyQualifiedNameLength)
													{
														if (string.Compare(
															currentAttributeType.FullyQualifiedName,
															searchedTypeFullyQualifiedName, stringComparison) == 0)
														{
															return CodeElementInfoFactory.GetAttributeInfo(currentAttribute);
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
			return null;
		}

		/// <summary>
		/// Sets accessibility modifiers to a member.
		/// </summary>
		/// <param name="modifiers">A value of the <i>MemberInfoModifiers</i> enumeration that represents the modifiers
		/// of a member before setting new accessibilty modifier.</param>
		/// <param name="accessibilityModifier">A value of the <i>MemberInfoModifiers</i> enumeration that represents
		/// the accessibility level.</param>
		/// <example lang="C#">
		/// using System;
		/// using System.Collections;
		/// using System.IO;
		/// using System.Reflection;
		///
		/// using TalreLio.CodeObjectModel.Reflection;
		/// using TalreLio.CodeItRight.Sdk.CodeIssueProviders;
		/// using TalreLio.CodeItRight.Sdk.Reflection;
		/// using TalreLio.CodeItRight.Sdk.Tools;
		/// using TalreLio.CodeItRight.Sdk.Utils;
		/// using TalreLio.CodeItRight.Sdk.Core.Reflection;
		/// using TalreLio.CodeItRight.Sdk.Core.Utils;
		///
		/// namespace  TestRefactoringWrapper
		/// {
		///    public class UserRule : CodeIssue
		///    {
		///        public UserRule(IServiceProvider serviceProvider)
		///			 : base(serviceProvider)
		///        {
		///        }
		///
		///        public override void Start()
		///        {
		///          IProjectInfoCollection projects = CurrentSolution.Projects;
		///			// If the projects collection is null or no projects then throw an exception
		///            if (projects == null)
		///            {
		///                throw new RuleExecutionException("No projects :(");
		///            }
		///
		///            IFieldInfo memberInfo = projects[1].Files[0].ClassInterfaces[1].Fields[0];
		///            MemberInfoModifiers modifiers = memberInfo.Modifiers;
		///            RuleUtilities.SetAccessibilityModifiers(ref modifiers, MemberInfoModifiers.Private);
		///        }
		///    }
		/// }
		/// </example>
		public static void SetAccessibilityModifiers(ref MemberInfoModifiers modifiers, MemberInfoModifiers accessibilityModifier)
		{
			// When the new modifier includes any restricted access flag, every existing access
			// flag is cleared before the new one is ORed in. A public modifier, for example, is
			// simply added to whatever is already set.
			if (((accessibilityModifier & MemberInfoModifiers.Private) == MemberInfoModifiers.Private) ||
				((accessibilityModifier & MemberInfoModifiers.Protected) == MemberInfoModifiers.Protected) ||
				((accessibilityModifier & MemberInfoModifiers.ProtectedAndInternal) == MemberInfoModifiers.ProtectedAndInternal) ||
				((accessibilityModifier & MemberInfoModifiers.ProtectedInternal) == MemberInfoModifiers.ProtectedInternal) ||
				((accessibilityModifier & MemberInfoModifiers.Internal) == MemberInfoModifiers.Internal))
			{
				// Each flag is tested before the XOR, so the XOR only ever clears a bit that is
				// set. An unconditional XOR would turn a cleared bit on.
				if ((modifiers & MemberInfoModifiers.Public) == MemberInfoModifiers.Public)
				{
					modifiers ^= MemberInfoModifiers.Public;
				}
				if ((modifiers & MemberInfoModifiers.Private) == MemberInfoModifiers.Private)
				{
					modifiers ^= MemberInfoModifiers.Private;
				}
				if ((modifiers & MemberInfoModifiers.Protected) == MemberInfoModifiers.Protected)
				{
					modifiers ^= MemberInfoModifiers.Protected;
				}
				if ((modifiers & MemberInfoModifiers.ProtectedAndInternal) == MemberInfoModifiers.ProtectedAndInternal)
				{
					modifiers ^= MemberInfoModifiers.ProtectedAndInternal;
				}
				// There is no separate clear for ProtectedInternal. If its bits overlap
				// the protected and internal flags, it is cleared through those; if not, an
				// existing value of it survives.
				if ((modifiers & MemberInfoModifiers.Internal) == MemberInfoModifiers.Internal)
				{
					modifiers ^= MemberInfoModifiers.Internal;
				}
			}

			modifiers |= accessibilityModifier;
		}

		/// <summary>
		/// Gets the <see cref="TalreLio.CodeItRight.Sdk.Core.Reflection.ITypeInfo">ITypeInfo</see> wrapper of a type that
		/// has the specified fully qualified name.
		/// </summary>
		/// <param name="projectName">The location name (e.g. assembly name) of the type.</param>
		/// <param name="typeFullName">The fully qualified name of the type to look up.</param>
		/// <returns>The <i>ITypeInfo</i> wrapper of the type that has the specified fully qualified name
		/// referenced by the <i>typeFullName</i> parameter, and is in the location represented by the location
		/// name specified for the parameter <i>projectName</i>.</returns>
		/// <example lang="C#">
		/// using System;
		/// using System.Collections;
		/// using System.IO;
		/// using System.Reflection;
		///
		/// using TalreLio.CodeObjectModel.Reflection;
		/// using TalreLio.CodeItRight.Sdk.CodeIssueProviders;
		/// using TalreLio.CodeItRight.Sdk.Reflection;
		/// using TalreLio.CodeItRight.Sdk.Tools;
		/// using TalreLio.CodeItRight.Sdk.Utils;
		/// using TalreLio.CodeItRight.Sdk.Core.Reflection;
		/// using TalreLio.CodeItRight.Sdk.Core.Utils;
		///
		/// namespace  TestRefactoringWrapper
		/// {
		///    public class UserRule : CodeIssue
		///    {
		///        public UserRule(IServiceProvider serviceProvider)
		///			 : base(serviceProvider)
		///        {
		///        }
		///
		///        public override void Start()
		///        {
		///			string typeName = "System.IO.File";
		///            ITypeInfo typeInfo = RuleUtilities.GetTypeInfoByFullName(null, typeName);
		///        }
		///    }
		/// }
		/// </example>
		public static ITypeInfo GetTypeInfoByFullName(string projectName, string typeFullName)
		{
			IType type = GetTypeByFullName(projectName, typeFullName, true);
			if (type != null)
			{
				return CodeElementInfoFactory.GetTypeInfo(type);
			}
			return null;
		}

		/// <summary>
		/// Checks whether two ITypeInfo types names are obtained by the specified comparison type
		/// (case-sensitive/case-insensitive).
		/// </summary>
		/// <param name="typeInfoA">First type.</param>
		/// <param name="typeInfoB">Second type.</param>
		/// <param name="isCaseSensitive">A <i>bool</i> value that specifies whether the comparison of the types is case-sensitive.</param>
		/// <returns><i>true</i> if the types are the same (obtained by the comparison),
		/// otherwise return <i>false</i>.</returns>
		/// <example lang="C#">
		/// using System;
		/// using System.Collections;
		/// using System.IO;
		/// using System.Reflection;
		///
		/// using TalreLio.CodeObjectModel.Reflection;
		/// using TalreLio.CodeItRight.Sdk.CodeIssueProviders;
		/// using TalreLio.CodeItRight.Sdk.Reflection;
		/// using TalreLio.CodeItRight.Sdk.Tools;
		/// using TalreLio.CodeItRight.Sdk.Utils;
		/// using TalreLio.CodeItRight.Sdk.Core.Reflection;
		/// using TalreLio.CodeItRight.Sdk.Core.Utils;
		///
		/// namespace  TestRefactoringWrapper
		/// {
		///    public class UserRule : CodeIssue
		///    {
		///        public UserRule(IServiceProvider serviceProvider)
		///			 : base(serviceProvider)
		///        {
		///        }
		///
		///        public override void Start()
		///        {
		///          IProjectInfoCollection projects = CurrentSolution.Projects;
		///			// If the projects collection is null or no projects then throw an exception
		///            if (projects == null)
		///            {
		///                throw new RuleExecutionException("No projects :(");
		///            }
		///
		///            ITypeInfo typeInfo = projects[1].Files[0].ClassInterfaces[0];
		///            IFieldInfo fieldInfo =
		///				projects[1].Files[0].ClassInterfaces[1].Fields[0];
		///            IReturnTypeInfo returnTypeInfo = fieldInfo.ReturnType;
		///            ITypeInfo type = returnTypeInfo.GetType();
		///            bool isSameType = RuleUtilities.Compare(type, typeInfo, false);
		///        }
		///    }
		/// }
		/// </example>
		public static bool Compare(ITypeInfo typeInfoA, ITypeInfo typeInfoB, bool isCaseSensitive)
		{
			if (typeInfoA != null && typeInfoB != null)
			{
				IType typeA = CodeElementFactory.GetType(typeInfoA);
				IType typeB = CodeElementFactory.GetType(typeInfoB);
				if (typeA != null && typeB != null)
				{
					if (typeA.FullyQualifiedName != null
						&& typeB.FullyQualifiedName != null
						&& typeA.FullyQualifiedName.Length == typeB.FullyQualifiedName.Length)
					{
						StringComparison stringComparison = isCaseSensitive ?
							StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;

						return String.Compare(typeA.FullyQualifiedName,
							typeB.FullyQualifiedName, stringComparison) == 0;
					}
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Creates a parameter as an <i>IParameter</i> CodeObjectModel type that represents a method parameter.
		/// This method is usually used in the <i>DeclareInternalUsageRule</i> instance methods implementations
		/// to create method parameter for the declared internal usage. For more information, see the SDK
		/// sample implementations of the <i>UserRule</i> type instance methods in the rule project templates.
		/// </summary>
		/// <param name="methodInfo">The <i>IMethodInfo</i> wrapper that represents the method that will receive
		/// the new method parameter.</param>
		/// <param name="modifier">A <i>ParameterModifier</i> value that the specifies the parameter modifier.</param>
		/// <param name="parameterName">The parameter's name.</param>
		/// <param name="returnTypeInfoFullName">A <i>string</i> value that specifies the fully qualified name of the
		/// type of the parameter.</param>
		/// <param name="returnTypeArrayDimensions">A <i>int[]</i> value that specifies the parameter's array dimensions.</param>
		/// <param name="returnTypePointerNestingLevel">The pointer nesting level of the parameter.</param>
		/// <returns>A new <i>IParameter</i> CodeObjectModel type that represents a method parameter.</returns>
		/// <example lang="C#">
		/// using System;
		/// using System.Collections;
		/// using System.IO;
		/// using System.Reflection;
		///
		/// using TalreLio.CodeObjectModel.Reflection;
		/// using TalreLio.CodeItRight.Sdk.CodeIssueProviders;
		/// using TalreLio.CodeItRight.Sdk.Reflection;
		/// using TalreLio.CodeItRight.Sdk.Tools;
		/// using TalreLio.CodeItRight.Sdk.Utils;
		/// using TalreLio.CodeItRight.Sdk.Core.Reflection;
		/// using TalreLio.CodeItRight.Sdk.Core.Utils;
		///
		/// namespace  TestRefactoringWrapper
		/// {
		///   /// Usage analysis rule that decalres internal usage
		/// public class DeclareInternalAcccess : DeclareInternalUsageRule
		/// {
		///		public DeclareInternalAcccess(IServiceProvider serviceProvider)
		///			: base(serviceProvider) { }
		///
		///		protected override bool ProcessMethodDeclaration(IMethodInfo methodInfo, string declarationName)
		///		{
		///			if (((IMemberInfo)methodInfo).Parent.Language.Value == ProjectInfoLanguage.VBNet)
		///			{
		///				if (((IMethodInfo)methodInfo).IsConstructor)
		///				{
		///					if (((IMethodInfo)methodInfo).GetParameters().Length == 0)
		///					{
		///						IParameterInfo parameterInfo = RuleUtilities.CreateParameter(
		///							methodInfo, ParameterModifier.None, "name",
		///							"System.String", null, 0);
		///						if (parameterInfo != null)
		///						{
		///							((IMethodInfo)methodInfo).AddParameter(parameterInfo);
		///							return true;
		///						}
		///					}
		///				}
		///			}
		///			return base.ProcessMethodDeclaration(methodInfo, declarationName);
		///		}
		/// }
		/// }
		/// </example>
		public static TalreLio.CodeObjectModel.Reflection.IParameter CreateParameter(IMethodInfo methodInfo,
			ParameterModifier modifier, string parameterName, string returnTypeInfoFullName,
			int[] returnTypeArrayDimensions, int returnTypePointerNestingLevel)
		{
			TalreLio.CodeObjectModel.Reflection.IParameter parameter = null;
			IParserService parserService = (IParserService)ServiceManager.Services.GetService(
				typeof(IParserService));
			IMethod method = CodeElementFactory.GetMethod(methodInfo);
			if (method != null)
			{
				IReturnType returnsTo = parserService.CreateVirtualReturnType(
					returnTypeInfoFullName, returnTypeArrayDimensions, returnTypePointerNestingLevel);

				if (returnsTo != null)
				{
					parameter = parserService.CreateVirtualParameter(method, returnsTo,
						modifier, parameterName);
				}
			}
			return parameter;
		}

		/// <summary>
		/// Checks if a method contains an expression cointaining field assignment.
		/// </summary>
		/// <param name="methodInfo">The <i>IMethodInfo</i> wrapper representing a method that is
		/// checked for field assignment expression.</param>
		/// <param name="fieldInfo">The <i>IFieldInfo</i> wrapper representing a field that the
		/// method in the <i>methodInfo</i> parameter is checked whether has an internal assignment.</param>
		/// <returns>Returns true if the method represented by the <i>methodInfo</i> wrapper has a call
		/// to a expression containing the code element represented by the <i>fieldInfo</i> wrapper.</returns>
		/// <example lang="C#">
		/// using System;
		/// using System.Collections;
		/// using System.IO;
		/// using System.Reflection;
		///
		/// using TalreLio.CodeObjectModel.Reflection;
		/// using TalreLio.CodeItRight.Sdk.CodeIssueProviders;
		/// using TalreLio.CodeItRight.Sdk.Reflection;
		/// using TalreLio.CodeItRight.Sdk.Tools;
		/// using TalreLio.CodeItRight.Sdk.Utils;
		/// using TalreLio.CodeItRight.Sdk.Core.Reflection;
		/// using TalreLio.CodeItRight.Sdk.Core.Utils;
		///
		/// namespace  TestRefactoringWrapper
		/// {
		///    public class UserRule : CodeIssue
		///    {
		///        public UserRule(IServiceProvider serviceProvider)
		///			 : base(serviceProvider)
		///        {
		///        }
		///
		///        public override void Start()
		///        {
		///          IProjectInfoCollection projects = CurrentSolution.Projects;
		///			// If the projects collection is null or no projects then throw an exception
		///            if (projects == null)
		///            {
		///                throw new RuleExecutionException("No projects :(");
		///            }
		///
		///			IMethodInfo methodInfo = projects[1].Files[0].ClassInterfaces[1].Methods[1];
		///			IFieldInfo fieldInfo = projects[1].Files[0].ClassInterfaces[1].Fields[0];
		///			bool isAssigned = RuleUtilities.IsMethodContainsFieldAssignmentExpression(methodInfo, fieldInfo);
		///        }
		///    }
		/// }
		/// </example>
		public static bool IsMethodContainsFieldAssignmentExpression(IMethodInfo methodInfo, IFieldInfo fieldInfo)
		{
			IMethod method = CodeElementFactory.GetMethod(methodInfo);
			if (method != null && method.Block != null)
			{
				StatementCollection statements = method.Block.Statements;
				int statementCount = statements.Count;

				for (int i = 0; i < statementCount; i++)
				{
					IStatement statement = statements[i];
					// Only top-level if and expression statements are scanned. Assignments nested
					// inside loops, try blocks or inner blocks are not seen.
					if (statement.StatementType.Equals(StatementType.If) ||
						statement.StatementType.Equals(StatementType.Expression))
					{
						ExpressionCollection expressions = statement.Expressions;
						int expressionCount = expressions.Count;
						for (int j = 0; j < expressionCount; j++)
						{
							if (IsFieldAssignmentExpression(expressions[j], fieldInfo))
							{
								return true;
							}
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Checks if a particular namespace is imported in a specified source code file.
		/// </summary>
		/// <param name="typeDeclaration">An <i>ITypeDeclaration</i> CodeObjectModel type that represents
		/// the type declaration belonging to the file where the code issue is detected.</param>
		/// <param name="namespaceFullName">A <i>string</i> value that specifies the fully qualified
		/// name of the namespace of which import is checked.</param>
		/// <param name="region">The region of the place in which the namespace import needs to be
		/// added if the check result is (<i>false</i>).</param>
		/// <param name="import">An <i>IUsing</i> CodeObjectModel type that represents a namespace
		/// import if the check result is (<i>true</i>).</param>
		/// <returns>(<i>true</i>) the namespace is imported; (<i>false</i>), otherwise.</returns>
		/// <example lang="C#">
		/// using System;
		/// using System.Collections;
		/// using System.IO;
		/// using System.Reflection;
		///
		/// using TalreLio.CodeObjectModel.Reflection;
		/// using TalreLio.CodeItRight.Sdk.CodeIssueProviders;
		/// using TalreLio.CodeItRight.Sdk.Reflection;
		/// using TalreLio.CodeItRight.Sdk.Tools;
		/// using TalreLio.CodeItRight.Sdk.Utils;
		/// using TalreLio.CodeItRight.Sdk.Core.Reflection;
		/// using TalreLio.CodeItRight.Sdk.Core.Utils;
		///
		/// namespace  TestRefactoringWrapper
		/// {
		///    public class UserRule : CodeIssue
		///    {
		///        public UserRule(IServiceProvider serviceProvider)
		///			 : base(serviceProvider)
		///        {
		///        }
		///
		///        public override void Start()
		///        {
		///          IProjectInfoCollection projects = CurrentSolution.Projects;
		///			// If the projects collection is null or no projects then throw an exception
		///            if (projects == null)
		///            {
		///                throw new RuleExecutionException("No projects :(");
		///            }
		///
		///			ITypeDeclaration typeDeclaration = projects[1].GetCodeElement("TestCompanyPrj.Test2InterfaceA")
		///				.TypeDeclarations[0];
		///			IRegion region = null;
		///			IUsing import = null;
		///            bool isNamespaceImported1 = RuleUtilities.IsNamespaceImported(typeDeclaration,
		///				"TestCompanyPrj", out region, out import);
		///            bool isNamespaceImported2 = RuleUtilities.IsNamespaceImported(typeDeclaration,
		///				"TestCompanyPrj1", out region, out import);
		///        }
		///    }
		/// }
		/// </example>
		public static bool IsNamespaceImported(ITypeDeclaration typeDeclaration, string namespaceFullName,
			out IRegion region, out IUsing import)
		{
			region = null;
			import = null;
			if (namespaceFullName != null)
			{
				IProjectFile projectFile = typeDeclaration.ProjectFile;
				IParserService parserService = (IParserService)ServiceManager.Services.GetService(
					typeof(IParserService));
				ICompilationUnit cu = parserService.GetCompilationUnitFromProjectFile(projectFile);

				INamespaceDeclaration rootNamespaceDeclaration = cu.NamespaceDeclarations[0];
				if (typeDeclaration != null)
				{
					return UsingHelperProxy.IsNamespaceExistInProjectFile(rootNamespaceDeclaration,
						namespaceFullName, typeDeclaration, projectFile, ref region, ref import);
				}
			}

			return false;
		}

		/// <summary>
		/// Checks if a particular namespace is imported in a specified source code file.
		/// </summary>
		/// <param name="rootNamespaceDeclaration">An <i>INamespaceDeclaration</i> CodeObjectModel type that represents
		/// the root namespace declaration belonging to the file where the code issue is detected.</param>
		/// <param name="namespaceFullName">A <i>string</i> value that specifies the fully qualified
		/// name of the namespace of which import is checked.</param>
		/// <param name="region">The region of the place in which the namespace import needs to be
		/// added if the check result is (<i>false</i>).</param>
		/// <param name="import">An <i>IUsing</i> CodeObjectModel type that represents a namespace
		/// import if the check result is (<i>true</i>).</param>
		/// <returns>(<i>true</i>) the namespace is imported; (<i>false</i>), otherwise.</returns>
		/// <example lang="C#">
		/// using System;
		/// using System.Collections;
		/// using System.IO;
		/// using System.Reflection;
		///
		/// using TalreLio.CodeObjectModel.Reflection;
		/// using TalreLio.CodeItRight.Sdk.CodeIssueProviders;
		/// using TalreLio.CodeItRight.Sdk.Reflection;
		/// using TalreLio.CodeItRight.Sdk.Tools;
		/// using TalreLio.CodeItRight.Sdk.Utils;
		/// using TalreLio.CodeItRight.Sdk.Core.Reflection;
		/// using TalreLio.CodeItRight.Sdk.Core.Utils;
		///
		/// namespace  TestRefactoringWrapper
		/// {
		///    public class UserRule : CodeIssue
		///    {
		///        public UserRule(IServiceProvider serviceProvider)
		///			 : base(serviceProvider)
		///        {
		///        }
		///
		///        public override void Start()
		///        {
		///          IProjectInfoCollection projects = CurrentSolution.Projects;
		///			// If the projects collection is null or no projects then throw an exception
		///            if (projects == null)
		///            {
		///                throw new RuleExecutionException("No projects :(");
		///            }
		///
		///			INamespaceDeclaration namespaceDeclaration = CodeElementFactory.RetrieveCodeModel(projects[1].Files[0])
		///				.NamespaceDeclarations[0];
		///			IRegion region = null;
		///			IUsing import = null;
		///            bool isNamespaceImported1 = RuleUtilities.IsNamespaceImported(namespaceDeclaration,
		///				"System", out region, out import);
		///            bool isNamespaceImported2 = RuleUtilities.IsNamespaceImported(namespaceDeclaration,
		///				"System1", out region, out import);
		///        }
		///    }
		/// }
		/// </example>
		public static bool IsNamespaceImported(INamespaceDeclaration rootNamespaceDeclaration, string namespaceFullName,
			out IRegion region, out IUsing import)
		{
			region = null;
			import = null;
			if (namespaceFullName != null)
			{
				return UsingHelperProxy.IsNamespaceExistInProjectFile(rootNamespaceDeclaration,
					namespaceFullName, null, rootNamespaceDeclaration.ProjectFile, ref region, ref import);
			}

			return false;
		}

		/// <summary>
		/// Gets the short name of a type from a specified namespace declaration.
		/// </summary>
		/// <param name="nd">An <i>INamespaceDeclaration</i> CodeObjectModel type that represents
		/// the root namespace declaration belonging to the file where the code issue is detected.</param>
		/// <param name="typeFullName">A <i>string</i> value that specifies the fully qualified
		/// name of the type of which short name is given.</param>
		/// <returns>A <i>string</i> value that represents the short name of the type
		/// or <i>typeFullName</i> if the search wasn't successful.</returns>
		/// <example lang="C#">
		/// using System;
		/// using System.Collections;
		/// using System.IO;
		/// using System.Reflection;
		///
		/// using TalreLio.CodeObjectModel.Reflection;
		/// using TalreLio.CodeItRight.Sdk.CodeIssueProviders;
		/// using TalreLio.CodeItRight.Sdk.Reflection;
		/// using TalreLio.CodeItRight.Sdk.Tools;
		/// using TalreLio.CodeItRight.Sdk.Utils;
		/// using TalreLio.CodeItRight.Sdk.Core.Reflection;
		/// using TalreLio.CodeItRight.Sdk.Core.Utils;
		///
		/// namespace  TestRefactoringWrapper
		/// {
		///    public class UserRule : CodeIssue
		///    {
		///        public UserRule(IServiceProvider serviceProvider)
		///			 : base(serviceProvider)
		///        {
		///        }
		///
		///        public override void Start()
		///        {
		///			IMethodInfo methodInfo = projects[1].Files[0].ClassInterfaces[1].Methods[0];
		///            INamespaceDeclaration nd = methodInfo.Parent.ProjectFile.Project.GetCodeElement(methodInfo.Parent.ProjectFile.FullName).NamespaceDeclarations[0];
		///            string shortName = RuleUtilities.GetTypeShortName(nd, "System.STAThreadAttribute");
		///        }
		///    }
		/// }
		/// </example>
		public static string GetTypeShortName(INamespaceDeclaration nd, string typeFullName)
		{
			bool isCaseSensitive = nd.ProjectFile.Project.CaseSensitive;
			IParserService parserService = (IParserService)ServiceManager.Services.GetService(
				typeof(IParserService));
			IClassBase searchedClass = parserService.ResolveTypeByName(nd, typeFullName);
			if (searchedClass != null)
			{
				return searchedClass.ShortName;
			}
			return typeFullName;
		}

		/// <summary>
		/// Gets the short name of a type from a specified type declaration.
		/// </summary>
		/// <param name="type">An <i>IType</i> CodeObjectModel type that represents the code
		/// model type where the type given by <i>typeFullName</i> declaration belonging is located.</param>
		/// <param name="projectFile">The code model project file.</param>
		/// <param name="typeFullName">A <i>string</i> value that specifies the fully qualified
		/// name of the type of which short name is given.</param>
		/// <returns>A <i>string</i> value that represents the short name of the type
		/// or <i>typeFullName</i> if the search wasn't successful.</returns>
		/// <example lang="C#">
		/// using System;
		/// using System.Collections;
		/// using System.IO;
		/// using System.Reflection;
		///
		/// using TalreLio.CodeObjectModel.Reflection;
		/// using TalreLio.CodeItRight.Sdk.CodeIssueProviders;
		/// using TalreLio.CodeItRight.Sdk.Reflection;
		/// using TalreLio.CodeItRight.Sdk.Tools;
		/// using TalreLio.CodeItRight.Sdk.Utils;
		/// using TalreLio.CodeItRight.Sdk.Core.Reflection;
		/// using TalreLio.CodeItRight.Sdk.Core.Utils;
		///
		/// namespace  TestRefactoringWrapper
		/// {
		///    public class UserRule : CodeIssue
		///    {
		///        public UserRule(IServiceProvider serviceProvider)
		///			 : base(serviceProvider)
		///        {
		///        }
		///
		///        public override void Start()
		///        {
		///			IMethodInfo methodInfo = projects[1].Files[0].ClassInterfaces[1].Methods[0];
		///			IProjectFile projectFile = methodInfo.Parent.ProjectFile.Project.GetCodeElement(methodInfo.Parent.ProjectFile.FullName);
		///            string shortName = RuleUtilities.GetTypeShortName(methodInfo.Parent, projectFile, "System.STAThreadAttribute");
		///        }
		///    }
		/// }
		/// </example>
		public static string GetTypeShortName(IType type, IProjectFile projectFile, string typeFullName)
		{
			bool isCaseSensitive = projectFile.Project.CaseSensitive;
			IParserService parserService = (IParserService)ServiceManager.Services.GetService(
				typeof(IParserService));
			IClassBase searchedClass = parserService.ResolveTypeByName(type, projectFile, typeFullName);
			if (searchedClass != null)
			{
				return searchedClass.ShortName;
			}
			return typeFullName;
		}

		/// <summary>
		/// Gets the <see cref="TalreLio.CodeObjectModel.Reflection.IType">IType</see> CodeObjectModel type of the
		/// return type.
		/// </summary>
		/// <param name="memberInfo">A <i>IMemberInfo</i> interface wrapper that encapsulates a code member
		/// (field, property, indexer or method) which has a return type.</param>
		/// <returns>The <i>IType</i> CodeObjectModel type of the return type.</returns>
		/// <example lang="C#">
		/// using System;
		/// using System.Collections;
		/// using System.IO;
		/// using System.Reflection;
		///
		/// using TalreLio.CodeObjectModel.Reflection;
		/// using TalreLio.CodeItRight.Sdk.CodeIssueProviders;
		/// using TalreLio.CodeItRight.Sdk.Reflection;
		/// using TalreLio.CodeItRight.Sdk.Tools;
		/// using TalreLio.CodeItRight.Sdk.Utils;
		/// using TalreLio.CodeItRight.Sdk.Core.Reflection;
		/// using TalreLio.CodeItRight.Sdk.Core.Utils;
		///
		/// namespace  TestRefactoringWrapper
		/// {
        ///    public class UserRule : CodeIssue
		///    {
		///        public UserRule(IServiceProvider serviceProvider)
		///			 : base(serviceProvider)
		///        {
		///        }
		///
		///        public override void Start()
		///        {
		///			IMethodInfo methodInfo = projects[1].Files[0].ClassInterfaces[1].Methods[0];
		///			TalreLio.CodeObjectModel.Reflection.IType returnType = RuleUtilities.GetTypeFromMemberReturnType(methodInfo);
		///        }
		/// }
		/// }
		/// </example>
		public static IType GetTypeFromMemberReturnType(this IMemberInfo memberInfo)
		{
			IMember member = CodeElementFactory.GetMember(memberInfo);
			if (member != null)
			{
				IReturnType returnType = member.ReturnType;
				IProjectFile projectFile = member.ProjectFile;
				if (returnType != null && projectFile != null)
				{
					ITypeDeclaration typeDeclaration =
						member.Parent.TypeDeclarations[projectFile.FullName];
					if (typeDeclaration != null)
					{
						return returnType.FindType(typeDeclaration, member,
							projectFile.Project.CaseSensitive, false);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Determines whether the type represented by a specified wrapper contains any non-static fields
		/// of an unmanaged type.
		/// </summary>
		/// <param name="typeInfo">The type to be checked.</param>
		/// <param name="unmanagedFieldInfo">The <i>IFieldInfo</i> wrapper of the field that is returned
		/// if a non-static field of an unmanaged type is found.</param>
		/// <returns>Returns true if the type <i>typeInfo</i> contains any non-static fields of
		/// an unmanaged type. Otherwise returns false.</returns>
		public static bool HasUnmanagedTypeFields(ITypeMembersInfo typeInfo, out IFieldInfo unmanagedFieldInfo)
		{
			unmanagedFieldInfo = null;

			IMemberInfo[] fieldsInfo = typeInfo.GetFields();
			if (fieldsInfo != null)
			{
				int fieldCount = fieldsInfo.Length;
				for (int i = 0; i < fieldCount; i++)
				{
					IFieldInfo fieldInfo = fieldsInfo[i] as IFieldInfo;
					if (fieldInfo != null)
					{
						if (fieldInfo.IsStatic == false)
						{
							if (RuleUtilities.IsUnmanagedType(fieldInfo.ReturnType, fieldInfo.CaseSensitive))
							{
								if (RuleUtilities.IsAssignedFromCode(fieldsInfo, fieldInfo))
								{
									unmanagedFieldInfo = fieldInfo;
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Determines whether a specified type is an unmanaged type.
		/// </summary>
		/// <param name="returnTypeInfo">The type to be checked.</param>
		/// <param name="isCaseSensitive">A <i>bool</i> value that specifies whether the comparison of the types is
		/// case-sensitive or case-insensitive.</param>
		/// <returns>Returns true if the type <i>typeInfo</i> is an unmanaged type
		/// Otherwise returns false.</returns>
		public static bool IsUnmanagedType(IReturnTypeInfo returnTypeInfo, bool isCaseSensitive)
		{
			if (returnTypeInfo != null && !returnTypeInfo.IsArray && !returnTypeInfo.IsPointer)
			{
				ITypeInfo typeInfo = returnTypeInfo.GetType();
				if (typeInfo != null)
				{
					if (typeInfo.FullyQualifiedName != null)
					{
						// The length is compared before the string, so most names are rejected
						// without a full comparison. Arrays and pointers of these types are not
						// counted.
						if (typeInfo.FullyQualifiedName.Length == "System.IntPtr".Length)
						{
							if (String.Compare(typeInfo.FullyQualifiedName, "System.IntPtr",
								isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
							{
								return true;
							}
						}
						if (typeInfo.FullyQualifiedName.Length == "System.UIntPtr".Length)
						{
							if (String.Compare(typeInfo.FullyQualifiedName, "System.UIntPtr",
								isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
							{
								return true;
							}
						}
						if (typeInfo.FullyQualifiedName.Length == "System.Runtime.InteropServices.HandleRef".Length)
						{
							if (String.Compare(typeInfo.FullyQualifiedName, "System.Runtime.InteropServices.HandleRef",
								isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
							{
								return true;
							}
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Determines whether a specified type is a mutable type.
		/// </summary>
		/// <param name="returnTypeInfo">The type to be checked.</param>
		/// <param name="isCaseSensitive">A <i>bool</i> value that specifies whether the comparison of the types is
		/// case-sensitive or case-insensitive.</param>
		/// <returns>Returns true if the type <i>typeInfo</i> is a mutable type
		/// Otherwise returns false.</returns>
		public static bool IsMutableType(IReturnTypeInfo returnTypeInfo, bool isCaseSensitive)
		{
			if (returnTypeInfo != null && !returnTypeInfo.IsArray && !returnTypeInfo.IsPointer)
			{
				ITypeInfo typeInfo = returnTypeInfo.GetType();
				if (typeInfo != null && typeInfo.FullyQualifiedName != null)
				{
					// Enums and structs are never treated as mutable, whatever the keyword list
					// says.
					if (typeInfo is IEnumInfo || typeInfo is IStructInfo)
					{
						return false;
					}

					if (ReservedKeywords.IsMutableType(typeInfo.FullyQualifiedName))
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Determines whether the type represented by a specified wrapper re-implements the interface represented
		/// by a specified name.
		/// </summary>
		/// <param name="typeInfo">The type to be checked.</param>
		/// <param name="interfaceFullName">The fully qualified name of the interface.</param>
		/// <param name="baseTypeImplementedInterface">The <i>ITypeInfo</i> wrapper of the base types that has
		/// implemented the interface with the full name <i>interfaceFullName</i> in the type represented by
		/// the <i>typeInfo</i> parameter which caused the re-implementation of the interface.</param>
		/// <returns>Returns true if the type represented by the <i>typeInfo</i> wrapper has implemented
		/// the interface according to the full name <i>interfaceFullName</i> and has re-implemented
		/// the interface. Otherwise returns false.</returns>
		public static bool IsReimplementsInterface(ITypeInfo typeInfo, string interfaceFullName,
			out ITypeInfo baseTypeImplementedInterface)
		{
			baseTypeImplementedInterface = null;

			// Re-implementation means the type implements the interface and one of its base types
			// is already assignable to it. That base type is returned.
			if (typeInfo.IsImplementsInterface(interfaceFullName))
			{
				ITypeInfo[] baseTypesInfo = typeInfo.GetBaseTypes();
				if (baseTypesInfo != null)
				{
					int baseTypesInfoCount = baseTypesInfo.Length;
					for (int i = 0; i < baseTypesInfoCount; i++)
					{
						ITypeInfo baseTypeInfo = baseTypesInfo[i];
						if (baseTypeInfo != null && baseTypeInfo.IsAssignableFrom(interfaceFullName))
						{
							baseTypeImplementedInterface = baseTypeInfo;
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Determines whether the type represented by a specified wrapper has an overload of the specified member name,
		/// in other words is it an overloaded member.
		/// </summary>
		/// <param name="typeInfo">The type to be checked.</param>
		/// <param name="memberName">The member name to be checked if is overloaded.</param>
		/// <returns>Returns true if the type represented by the <i>typeInfo</i> wrapper has an overloaded member
		/// according to the member name <i>memberName</i>. Otherwise returns false.</returns>
		public static bool IsOverloadedMember(ITypeMembersInfo typeInfo, string memberName)
		{
			if (typeInfo != null)
			{
				if (typeInfo.Project != null)
				{
					if (typeInfo.Project.Language.Equals(ProjectInfoLanguage.VBNet))
					{
						IMemberInfo[] membersInfo = typeInfo.SearchMember(memberName);
						if (membersInfo != null)
						{
							int memberInfoCount = membersInfo.Length;
							for (int i = 0; i < memberInfoCount; i++)
							{
								IMethodInfo methodInfo = membersInfo[i] as IMethodInfo;
								if (methodInfo != null)
								{
									if (methodInfo.IsOverloads)
									{
										return true;
									}
								}
							}
						}
					}
				}
			}

			// The recursion climbs base types. It assumes typeInfo also implements ITypeInfo and
			// is not null at this point; the VB.NET Overloads check only applies to VB.NET
			// projects.
			ITypeInfo[] baseTypesInfo = typeInfo.GetBaseTypes();
			if (baseTypesInfo != null)
			{
				int baseTypesInfoCount = baseTypesInfo.Length;
				for (int i = 0; i < baseTypesInfoCount; i++)
				{
					if (IsOverloadedMember(baseTypesInfo[i] as ITypeMembersInfo, memberName))
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Gets the version of the currently used Visual Studio.
		/// </summary>
		/// <returns>The version of the currently used Visual Studio.</returns>
		public static string GetVisualStudioVersion()
		{
			// A FileNotFoundException most likely means an assembly could not be loaded outside
			// Visual Studio. It is turned into null, and any other exception still propagates.
			try
			{
				return GetVisualStudioVersionInternal();
			}
			catch (FileNotFoundException)
			{
			}

			return null;
		}

		/// <summary>
		/// Searches regions (such as expressions, statements, type declarations, etc.)
		/// where a particular code element (such as class, method, etc.) is used.
		/// </summary>
		/// <param name="codeElementInfo">An <i>ICodeElementInfo</i> wrapper representing the
		/// code element being searched for.</param>
		/// <returns>An <i>ProjectFileSortedRegionsDictionary</i> type containing the searching
		/// results.</returns>
		public static ProjectFileSortedRegionsDictionary FindUsage(ICodeElementInfo codeElementInfo)
		{
			return FindUsage(codeElementInfo, null, false);
		}

		/// <summary>
		/// Searches regions (such as expressions, statements, type declarations, etc.)
		/// where a particular code element (such as class, method, etc.) is used.
		/// </summary>
		/// <param name="codeElementInfo">An <i>ICodeElementInfo</i> wrapper representing the
		/// code element being searched for.</param>
		/// <param name="typesToSkip">An <i>ITypeInfo[]</i> array of type wrappers representing
		/// the types (if any) what will be excluded from the search.</param>
		/// <param name="findUsageOnly">If (<i>true</i>) the search won't search the declaration
		/// of assemblies in the current solution; otherwise, will perform a search on the declaration
		/// of assemblies.</param>
		/// <returns>An <i>ProjectFileSortedRegionsDictionary</i> type containing the searching
		/// results.</returns>
		public static ProjectFileSortedRegionsDictionary FindUsage(ICodeElementInfo codeElementInfo,
			ITypeInfo[] typesToSkip, bool findUsageOnly)
		{
			ProjectFileSortedRegionsDictionary psrd = null;

			IProjectFile projectFile;
			object codeElement;
			CodeElementInfo.FindCodeElementAndProjectFile(codeElementInfo, out codeElement, out projectFile);

			if (codeElement != null && projectFile != null)
			{				
				IIdentifier identifier = null;
				INamespaceInfo namespaceInfo = codeElementInfo as INamespaceInfo;
				if (namespaceInfo != null)
				{
					INamespaceDeclaration namespaceDeclaration =
						CodeElementFactory.GetFirstNamespaceDeclaration(namespaceInfo);
					if (namespaceDeclaration != null && namespaceDeclaration.DeclarationIdentifiers != null
						&& namespaceDeclaration.DeclarationIdentifiers.Count > 0)
					{
						// For a namespace, the last identifier of a dotted declaration is used.
						// For "A.B.C", the search starts from "C".
						identifier = namespaceDeclaration.DeclarationIdentifiers.LastItem;
					}
				}
				ClassBaseCollection typesToSkipCollection = null;
				if (typesToSkip != null)
				{
					int cnt = typesToSkip.Length;
					typesToSkipCollection = new ClassBaseCollection(cnt);
					for (int i = 0; i < cnt; i++)
					{
						IClassBase classBase = CodeElementFactory.GetType(typesToSkip[i]) as IClassBase;
						if (classBase != null)
						{
							typesToSkipCollection.Add(classBase);
						}
					}
				}
				psrd = RefactoringWrapper.RunSearchForIdentifiersCommand(identifier,
					projectFile, codeElement, typesToSkipCollection, null, false, findUsageOnly, false);
			}
			return psrd;
		}

		/// <summary>
		/// Searches regions (such as expressions, statements, type declarations, etc.)
		/// where a particular type (class, interface, enumeration, delegate or structure) is used.
		/// </summary>
		/// <param name="typeInfo">An <i>ITypeInfo</i> wrapper representing the type being searched for.</param>
		/// <param name="typeIdentifierTable">A returned value (type) representing a mapping between the
		/// project files (keys) and the first found expressions that match the conditions (values).</param>
		/// <param name="findUsageOnly">If (<i>true</i>) the search won't search the declaration
		/// of assemblies in the current solution; otherwise, will perform a search on the declaration
		/// of assemblies.</param>
		/// <returns>An <i>ProjectFileSortedRegionsDictionary</i> type containing the searching
		/// results.</returns>
		public static ProjectFileSortedRegionsDictionary FindTypeUsage(ITypeInfo typeInfo,
			bool findUsageOnly, out Hashtable typeIdentifierTable)
		{
			typeIdentifierTable = null;
			ProjectFileSortedRegionsDictionary psrd = null;

			IProjectFile projectFile;
			object codeElement;
			CodeElementInfo.FindCodeElementAndProjectFile(typeInfo, out codeElement, out projectFile);

			if (codeElement != null && projectFile != null)
			{
				IClassBase classBase = codeElement as IClassBase;

				IProjectFile typeProjectFile = null;
				IProjectFileInfo[] projectFilesInfo = typeInfo.GetProjectFiles();
				// Only the first declaring file of the type is used as the search origin.
				if (projectFilesInfo != null && projectFilesInfo.Length > 0)
				{
					typeProjectFile = CodeElementFactory.GetProjectFile(projectFilesInfo[0]);
				}

				if (projectFile != null && classBase != null && projectFile.Project != null
					&& typeProjectFile != null)
				{
					psrd = RefactoringWrapper.RunSearchForTypeCommand(typeProjectFile, classBase,
						null, true, out typeIdentifierTable, findUsageOnly, false);
				}
			}
			return psrd;
		}

		/// <summary>
		/// Searches identifiers in regions (such as expressions, statements, type declarations, etc.) that
		/// are corresponding the searched member.
		/// </summary>
		/// <param name="memberInfo">An <i>IMemberInfo</i> wrapper representing the searched member.</param>
		/// <returns>A <i>Hashtable</i> containing the identifiers in regions (such as expressions, statements,
		/// type declarations, etc.) of the corresponding text. Every key is the identifier.</returns>
		public static Hashtable FindMemberIdentifierUsage(IMemberInfo memberInfo)
		{
			IMember member = CodeElementFactory.GetMember(memberInfo);
			if (member != null && member.DeclarationIdentifier != null)
			{
				Hashtable idTable;
				RefactoringWrapper.RunSearchForMemberCommand(member, out idTable);
				return idTable;
			}

			return null;
		}

		/// <summary>
		/// Searches regions (such as expressions, statements, type declarations, etc.) where
		/// a particular <i>TalreLio.CodeObjectModel.Reflection.IMember</i> implementation type (class, method, etc.) is used.
		/// </summary>
		/// <param name="codeElementInfo">An <i>ICodeElementInfo</i> wrapper representing
		/// the member being searched for.</param>
		/// <param name="findUsageOnly">If (<i>true</i>) the search won't search the declaration
		/// of assemblies in the current solution; otherwise, will perform a search on the declaration
		/// of assemblies.</param>
		/// <returns>An <i>Hashtable</i> containing the searching result.</returns>
		public static Hashtable FindMemberUsage(ICodeElementInfo codeElementInfo, bool findUsageOnly)
		{
			Hashtable ht = null;

			IProjectFile projectFile;
			object codeElement;
			CodeElementInfo.FindCodeElementAndProjectFile(codeElementInfo, out codeElement, out projectFile);

			if (codeElement != null && projectFile != null)
			{
				IIdentifier identifier = null;
				INamespaceInfo namespaceInfo = codeElementInfo as INamespaceInfo;
				if (namespaceInfo != null)
				{
					INamespaceDeclaration namespaceDeclaration =
						CodeElementFactory.GetFirstNamespaceDeclaration(namespaceInfo);
					if (namespaceDeclaration != null && namespaceDeclaration.DeclarationIdentifiers != null
						&& namespaceDeclaration.DeclarationIdentifiers.Count > 0)
					{
						identifier = namespaceDeclaration.DeclarationIdentifiers.LastItem;
					}
				}
				ht = RefactoringWrapper.RunSearchForIdentifiersMembersCommand(identifier,
					projectFile, codeElement, null, false, findUsageOnly);
			}
			return ht;
		}

		/// <summary>
		/// Searches regions (such as expressions, statements, type declarations, etc.)
		/// where a particular parameter is used.
		/// </summary>
		/// <param name="parameter">A <i>IParameter</i> CodeObjectModel type representing
		/// the parameter being searched for.</param>
		/// <returns>An <i>ProjectFileSortedRegionsDictionary</i> type containing the searching
		/// results.</returns>
		public static ProjectFileSortedRegionsDictionary FindUsage(IParameter parameter)
		{
			try
			{
				return RefactoringWrapper.RunSearchForIdentifiersCommand(
					parameter.DeclarationIdentifier, parameter.Parent.ProjectFile,
					parameter, null, null, false, true, false);
			}
			catch (System.Exception ex)
			{
				IHandledExceptionService service = (IHandledExceptionService)ServiceManager.Services.GetService(
					typeof(IHandledExceptionService));
				service.LogExceptionHandler(ex);
			}
			return null;
		}

		/// <summary>
		/// Searches regions (such as expressions, statements, type declarations, etc.)
		/// where a particular local variable is used.
		/// </summary>
		/// <param name="var">A <i>ILocalVariable</i> CodeObjectModel type representing
		/// the local variable being searched for.</param>
		/// <returns>An <i>ProjectFileSortedRegionsDictionary</i> type containing the searching
		/// results.</returns>
		public static ProjectFileSortedRegionsDictionary FindUsage(ILocalVariable var)
		{
			try
			{
				return RefactoringWrapper.RunSearchForIdentifiersCommand(
					var.DeclarationIdentifier, var.Parent.ProjectFile,
					var, null, null, false, true, false);
			}
			catch (System.Exception ex)
			{
				IHandledExceptionService service = (IHandledExceptionService)ServiceManager.Services.GetService(
					typeof(IHandledExceptionService));
				service.LogExceptionHandler(ex);
			}
			return null;
		}

		/// <summary>
		/// Gets a list of the members from which the corresponding member is called.
		/// </summary>
		/// <param name="memberInfo">An <i>IMemberInfo</i> wrapper representing the member to be checked.</param>
		/// <returns>An <i>IMemberInfo[]</i> array returned, representing the callers or an empty reference if there
		/// are no callers.
		/// </returns>
		public static IMemberInfo[] GetCallers(IMemberInfo memberInfo)
		{
			MemberCollection callers = new MemberCollection();

			IMember member = CodeElementFactory.GetMember(memberInfo);
			if (member != null && member.DeclarationIdentifier != null)
			{
				Hashtable callersTable = FindMemberUsage(memberInfo, false);
				if (callersTable != null)
				{
					ICollection keys = callersTable.Values;
					if (keys != null)
					{
						foreach (object idObject in keys)
						{
							IMember badMember = idObject as IMember;
							// The member itself is excluded, so recursive calls do not list it as
							// its own caller. A caller found more than once is added once per
							// occurrence.
							if (badMember != null && badMember != member)
							{
								callers.Add(badMember);
							}
						}
					}
				}
			}

			// An empty result gives null rather than an empty array, as the documentation says.
			if (callers != null && callers.Count > 0)
			{
				return CodeElementInfoFactory.GetMemberInfoArray(callers.GetArray());
			}

			return null;
		}

		/// <summary>
		/// Finds the definition of the current identifier.
		/// </summary>
		/// <param name="identifier">An <i>IIdentifier</i> CodeObjectModel type representing the identifier
		/// which definition is being looked for.</param>
		/// <param name="expression">An <i>IExpression</i> CodeObjectModel type representing the expression on
		/// which the identifier belongs.</param>
		/// <param name="parentType">An <i>IType</i> CodeObjectModel type representing the parent type containing
		/// the identifier.</param>
		/// <param name="cleanupDefinitionBeforeProcessing">If (<i>true</i>) the identifier definition's
		/// expression objects are not processed.</param>
		/// <returns>An <i>IExpression</i> CodeObjectModel type containing the search result.</returns>
		public static object ResolveIdentifierDefinition(IIdentifier identifier,
			IExpression expression, IClassBase parentType, bool cleanupDefinitionBeforeProcessing)
		{
			if (cleanupDefinitionBeforeProcessing)
			{
				object definition = identifier.Definition;
				if (definition != null)
				{
					ArrayList al = definition as ArrayList;
					if (al != null && al.Count > 0)
					{
						System.Type t = al[0].GetType();
						// A cached definition whose first item is an expression-evaluator result
						// is thrown away. The definition is then resolved again through the
						// find-definition command rather than returned as is. The type is
						// recognised by its full name string only.
						if (t != null)
						{
							if (t.FullName != null
								&& t.FullName == "TalreLio.Refactoring.ExpressionEvaluator.ExpressionResult")
							{
								definition = null;
							}
						}
					}
				}
				// Only a cached definition that survives the check above skips the costlier
				// command call. This is why the four-argument overload with true performs better
				// than the obsolete one.
				if (definition != null)
				{
					return definition;
				}
			}
			try
			{
				return RefactoringWrapper.RunFindDefinitionCommand(identifier, expression, parentType);
			}
			catch (System.Exception ex)
			{
				IHandledExceptionService service = (IHandledExceptionService)ServiceManager.Services.GetService(
					typeof(IHandledExceptionService));
				service.LogExceptionHandler(ex);
			}
			return null;
		}

		/// <summary>
		/// Finds the definition of the current identifier.
		/// </summary>
		/// <param name="identifier">An <i>IIdentifier</i> CodeObjectModel type representing the identifier
		/// which definition is being looked for.</param>
		/// <param name="expression">An <i>IExpression</i> CodeObjectModel type representing the expression on
		/// which the identifier belongs.</param>
		/// <param name="currentType">An <i>IClassBase</i> CodeObjectModel type representing the parent type that
		/// defines the identifier.</param>
		/// <returns>An <i>IExpression</i> CodeObjectModel type representing the identifier's definition.</returns>
		/// <remarks>This method is made obsolete, use <b>ResolveIdentifierDefinition(IIdentifier, IExpression,
		/// IClassBase, bool)</b> instead to improve the performance.</remarks>
		public static object ResolveIdentifierDefinition(IIdentifier identifier,
			IExpression expression, IClassBase currentType)
		{
			return RuleUtilities.ResolveIdentifierDefinition(identifier, expression, currentType, false);
		}

		/// <summary>
		/// Searches a class of type <b>IType</b> by name.
		/// </summary>
		/// <param name="searchedTypeName">The name of the searched class.</param>
		/// <param name="currentTypeInfo">The type info representing the type holding the class been searched for.</param>
		/// <param name="projectName">The project name to look for the type into.</param>
		/// <param name="projectFileFullName">The full name of the file to look for the class into.</param>
		/// <param name="isCaseSensitive">Specifies whether the search is case-sensitive, or insensitive.</param>
		public static IType SearchTypeByName(string searchedTypeName, ITypeInfo currentTypeInfo,
			string projectName, string projectFileFullName, bool isCaseSensitive)
		{
			INamespaceDeclaration namespaceDeclaration =
				RuleUtilities.GetNamespaceDeclaration(currentTypeInfo, projectName, projectFileFullName);
			if (namespaceDeclaration != null)
			{
				return namespaceDeclaration.SearchType(searchedTypeName, true, isCaseSensitive, false);
			}
			return null;
		}

		/// <summary>
		/// Logs a message to the log view, status bar and visual studio event log depending on the settings.
		/// </summary>
		/// <param name="textToLog">A <i>string</i> value that specifies the text to log.</param>
		public static void LogMessage(string textToLog)
		{
			IHandledExceptionService service = (IHandledExceptionService)ServiceManager.Services.GetService(
				typeof(IHandledExceptionService));
			service.LogHandler(textToLog);
		}

		/// <summary>
		/// Checks if the project file, represented by the <i>projectInfo</i> wrapper, is ASP project.
		/// </summary>
		/// <param name="projectInfo">An <i>IProjectInfo</i> wrapper representing the file to be processed.</param>
		/// <returns>(<i>true</i>) the project is Asp project; (<i>false</i>), otherwise.</returns>
		public static bool IsAspProject(IProjectInfo projectInfo)
		{
			return projectInfo.IsAspProject;
		}

		/// <summary>
		/// Checks if the project file, represented by the <i>projectInfo</i> wrapper, is .Net Core project.
		/// </summary>
		/// <param name="projectInfo">An <i>IProjectInfo</i> wrapper representing the file to be processed.</param>
		/// <returns>(<i>true</i>) the project is .Net Core project; (<i>false</i>), otherwise.</returns>
		public static bool IsDotNetCoreProject(IProjectInfo projectInfo)
		{
			return projectInfo.IsDotNetCoreProject;
		}

		/// <summary>
		/// Checks if the project file, represented by the <i>projectFileInfo</i> wrapper, is ASP project file.
		/// </summary>
		/// <param name="projectFileInfo">An <i>IProjectFileInfo</i> wrapper representing the file to be processed.</param>
		/// <returns>(<i>true</i>) the project file is ASP project file; (<i>false</i>), otherwise.</returns>
		public static bool IsAspProjectFile(IProjectFileInfo projectFileInfo)
		{
			if (projectFileInfo != null)
			{
				string fullName = projectFileInfo.FullName;
				if (fullName != null)
				{
					if (ReservedKeywords.IsAspExtension(Path.GetExtension(fullName)))
					{
						return true;
					}

					string codeFileExt = Path.GetExtension(fullName);
					// The length bound skips names that consist only of an extension. Stripping
					// such a name would leave an empty string.
					if (codeFileExt != null && codeFileExt.Length > 0 && codeFileExt.Length < fullName.Length)
					{
						fullName = fullName.Substring(0, fullName.Length - codeFileExt.Length);
						if (fullName != null && fullName.Length > 0
							&& ReservedKeywords.IsAspExtension(Path.GetExtension(fullName)))
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Checks if the Visual Studio solution currently open in the IDE is a Windows Forms solution.
		/// </summary>
		/// <returns>(<i>true</i>) the solution is a Windows Forms solution; (<i>false</i>), otherwise.</returns>
		public static bool IsWindowsFormsSolution()
		{
			IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(
				typeof(IProjectService));
			ISolution currentSolution = projectService.CurrentOpenSolution;
			if (currentSolution != null)
			{
				ProjectListDictionary projects = currentSolution.Projects;
				if (projects != null)
				{
					int projectCount = projects.Count;
					for (int i = 0; i < projectCount; i++)
					{
						IProject project = projects[i];
						if (project != null)
						{
							ProjectReferencesArray refAsms = project.ReferencedAssemblies;
							if (refAsms != null)
							{
								int refAsmsCount = refAsms.Count;
								for (int j = 0; j < refAsmsCount; j++)
								{
									IProjectReference prj = refAsms[j];
									// ToLower runs before the null check, so a reference with a
									// null Name throws here. The comparisons below are ordinal
									// against a lower-case literal, which makes the match
									// case-insensitive in effect.
									String refName = prj.Name.ToLower(System.Globalization.CultureInfo.InvariantCulture);
									if (refName != null && refName.Length > 0)
									{
										if (string.Compare(refName, "system.windows.forms", StringComparison.Ordinal) == 0)
										{
											return true;
										}
										else
										{
											// A longer name that starts with the prefix also
											// counts, such as
											// "system.windows.forms.datavisualization". So does
											// any other name with that prefix.
											if (refName.Length > "system.windows.forms".Length)
											{
												if (refName.StartsWith("system.windows.forms", StringComparison.Ordinal))
												{
													return true;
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

			return false;
		}

		/// <summary>
		/// Checks if the ComVisible attribute is set and is equal to the specified value.
		/// </summary>
		/// <param name="elementInfo">A <i>IElementInfo</i> CodeItRight SDK wrapper representing an assembly code element.</param>
		/// <param name="value">A <i>bool</i> value that specifies the value to be checked.</param>
		/// <returns>(<i>true</i>) the ComVisible attribute value matches the specified value;
		/// (<i>false</i>), otherwise.</returns>
		public static bool IsComVisibleSetAndEqualToSpecifiedValue(this IElementInfo elementInfo, bool value)
		{
			if (elementInfo == null)
			{
				throw new ArgumentNullException("elementInfo");
			}

			// Case sensitivity starts as false and is then taken from whichever wrapper kind
			// matches below. A project is swapped for its assembly wrapper first, so the type and
			// member checks that follow never see the project itself.
			bool isCaseSensitive = false;

			IProjectInfo projectInfo = elementInfo as IProjectInfo;
			if (projectInfo != null)
			{
				isCaseSensitive = projectInfo.CaseSensitive;
				// From here on elementInfo is the assembly wrapper, and it may be null if the
				// project has none. The later IsGeneric and attribute lookups work on that
				// replacement.
				elementInfo = projectInfo.AssemblyInfo;
			}

			ITypeInfo typeInfo = elementInfo as ITypeInfo;
			if (typeInfo != null)
			{
				if (!typeInfo.IsPublic)
				{
					return false;
				}

				isCaseSensitive = typeInfo.CaseSensitive;
			}

			IMemberInfo memberInfo = elementInfo as IMemberInfo;
			if (memberInfo != null)
			{
				if (!memberInfo.IsPublic)
				{
					return false;
				}

				isCaseSensitive = memberInfo.CaseSensitive;
			}

			// IsGeneric throws on null, so the null check must stay ahead of it. The null case
			// comes from a project that has no assembly wrapper.
			if (elementInfo != null && RuleUtilities.IsGeneric(elementInfo))
			{
				return false;
			}

			IAttribute comVisibleAttribute =
				RuleUtilities.GetComVisibleAttribute(elementInfo, isCaseSensitive);
			if (comVisibleAttribute != null && comVisibleAttribute.PositionalArguments != null
				&& comVisibleAttribute.PositionalArguments.Count == 1)
			{
				IExpression ex = comVisibleAttribute.PositionalArguments[0];
				// The argument's text is not parsed; a match is taken from its width alone. For
				// value true, ToString gives "True", so a positional argument spanning 4 columns
				// counts as equal, and for false one spanning 5 columns does. This relies on the
				// argument being written as a bare literal on one line.
				if (ex.Region != null && ex.Region.EndColumn - ex.Region.StartColumn == value.ToString().Length)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Checks if the field represented by the specified wrapper is a part of multiple fields
		/// declared in the same text line.
		/// </summary>
		/// <param name="fieldInfo">An <i>IFieldInfo</i> CodeItRight SDK type representing the wrapper that is to be checked.</param>
		/// <returns>(<i>true</i>) the code element represented by the specified wrapper is a part of
		/// multiple fields declared in the same text line; (<i>false</i>), otherwise.</returns>
		public static bool IsMultipleFieldsDeclaration(IFieldInfo fieldInfo)
		{
			if (fieldInfo != null)
			{
				IField field = CodeElementFactory.GetField(fieldInfo);
				if (field != null)
				{
					IClassInterface ci = field.Parent as IClassInterface;
					if (ci != null)
					{
						FieldCollection fields = ci.Fields;
						int currentFieldIndex = fields.IndexOf(field);
						// The field counts as part of a multiple declaration only when the field
						// just before it in the Fields collection starts on the same line. The
						// first field on a shared line returns false, because it has no
						// predecessor on that line.
						if (currentFieldIndex > 0)
						{
							// The pre-decrement reads the previous field. currentFieldIndex is
							// greater than 0 at this point, so the index never goes below 0.
							IField prevField = fields[--currentFieldIndex];
							if (prevField != null && prevField.Region.StartLine == field.Region.StartLine)
							{
								return true;
							}
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Gets the list of the statements existing in the method represented by the specified wrapper.
		/// </summary>
		/// <param name="methodInfo">An <i>IMethodInfo</i> CodeItRight SDK type representing
		/// the wrapper that is to be checked.</param>
		/// <returns>The statements collection of the statements existing in the method.</returns>
		public static StatementCollection GetMethodStatements(IMethodInfo methodInfo)
		{
			IMethod method = CodeElementFactory.GetMethod(methodInfo);
			if (method != null)
			{
				IBlock block = method.Block;
				if (block != null)
				{
					return block.Statements;
				}
			}

			return null;
		}

		/// <summary>
		/// Checks if the type represented by the specified wrapper is used outside of its containing
		/// type (the local type is represented by the wrapper <i>nestedTypeInfo.Parent</i>).
		/// </summary>
		/// <param name="nestedTypeInfo">An <i>ITypeInfo</i> CodeItRight SDK type representing
		/// the wrapper that is to be checked.</param>
		/// <returns>(<i>true</i>) the code element represented by the specified wrapper is used
		/// outside of its containing type; (<i>false</i>), otherwise.</returns>
		public static bool IsTypeUsedOutsideParentType(ITypeInfo nestedTypeInfo)
		{
			ITypeInfo typeInfo = nestedTypeInfo.Parent;
			IType nest = CodeElementFactory.GetType(typeInfo);
			IProjectFileInfo[] projectFilesInfo = typeInfo.GetProjectFiles();
			if (nest != null && projectFilesInfo != null && projectFilesInfo.Length > 0)
			{
				ProjectFileSortedRegionsDictionary psrd = RuleUtilities.FindUsage(nestedTypeInfo,
					new ITypeInfo[] { typeInfo }, true);
				if (psrd != null)
				{
					int psrdCount = psrd.Count;
					for (int i = 0; i < psrdCount; i++)
					{
						ProjectFileSortedRegions psr = psrd[i];
						IProjectFile projectFile = psr.ProjectFile;

						// Any usage in a file that does not declare the parent type counts as
						// outside use. No region check is needed in that case.
						if (!IsProjectFileInArray(projectFilesInfo, projectFile))
						{
							return true;
						}

						RegionCollection rc = psr.SortedRegions;
						int rcCount = rc.Count;
						for (int j = 0; j < rcCount; j++)
						{
							IRegion region = rc[j];
							ITypeDeclaration typeDeclaration = nest.TypeDeclarations[projectFile.FullName];

							if (typeDeclaration != null)
							{
								IRegion typeDeclarationRegion = typeDeclaration.Region;
								// A usage counts as outside when its region is not contained in
								// the parent's declaration in that file. For partial types, only
								// the declaration in the current file is considered.
								if (region != null && typeDeclarationRegion != null && !typeDeclarationRegion.IsInsideRegion(region))
								{
									return true;
								}
							}
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Checks if the member represented by the specified wrapper is used outside of its containing
		/// type in which it is declared.
		/// </summary>
		/// <param name="memberInfo">An <i>IMemberInfo</i> CodeItRight SDK type representing
		/// the wrapper that is to be checked.</param>
		/// <returns>(<i>true</i>) the code member is used outside of its containing type;
		/// (<i>false</i>), otherwise.</returns>
		public static bool IsMemberUsedOutsideParentType(this IMemberInfo memberInfo)
		{
			TalreLio.CodeItRight.Sdk.Core.Reflection.ITypeInfo typeInfo = memberInfo.Parent;
			IType nest = CodeElementFactory.GetType(typeInfo);
			IProjectFileInfo[] projectFilesInfo = typeInfo.GetProjectFiles();
			if (nest != null && projectFilesInfo != null && projectFilesInfo.Length > 0)
			{
				ProjectFileSortedRegionsDictionary psrd = RuleUtilities.FindUsage(memberInfo);
				if (psrd != null)
				{
					int psrdCount = psrd.Count;
					for (int i = 0; i < psrdCount; i++)
					{
						ProjectFileSortedRegions psr = psrd[i];
						IProjectFile projectFile = psr.ProjectFile;

						if (!IsProjectFileInArray(projectFilesInfo, projectFile))
						{
							return true;
						}

						RegionCollection rc = psr.SortedRegions;
						int rcCount = rc.Count;
						for (int j = 0; j < rcCount; j++)
						{
							IRegion region = rc[j];
							ITypeDeclaration typeDeclaration = nest.TypeDeclarations[projectFile.FullName];

							if (typeDeclaration != null)
							{
								IRegion typeDeclarationRegion = typeDeclaration.Region;
								if (region != null && typeDeclarationRegion != null && !typeDeclarationRegion.IsInsideRegion(region))
								{
									return true;
								}
							}
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Checks if the overriden method Dispose in the type "IDisposable" is implemented
		/// according to the corrent pattern.
		/// </summary>
		/// <param name="disposeMethodInfo">An <i>IMethodInfo</i> CodeItRight SDK type representing
		/// the wrapper that is to be checked.</param>
		/// <returns>(<i>true</i>) the Dispose method is implemented correctly;
		/// (<i>false</i>), otherwise.</returns>
		public static bool HasCorrectDisposeMethodImplementation(this IMethodInfo disposeMethodInfo)
		{
			IMethod method = CodeElementFactory.GetMethod(disposeMethodInfo);
			if (method != null && method.Block != null)
			{
				StatementCollection statements = method.Block.Statements;
				int statementCount = statements.Count;
				// The expected pattern is exactly two statements: the Dispose call, then the
				// SuppressFinalize call. Any extra statement makes it fail.
				if (statementCount == 2)
				{
					IStatement firstStatement = statements[0];
					if (firstStatement != null && IsDisposeBoolInvocation(firstStatement))
					{
						IStatement secondStatement = statements[1];
						if (secondStatement != null && IsSuppressFinalizeInvocation(secondStatement))
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Checks if the type's destructor "Finalize" contains call to the virtual method "Finalize()"
		/// of the class base type.
		/// </summary>
		/// <param name="finalizerMethodInfo">An <i>IMethodInfo</i> CodeItRight SDK type representing
		/// the wrapper that is to be checked.</param>
		/// <returns>(<i>true</i>) the Finalize method is implemented correctly;
		/// (<i>false</i>), otherwise.</returns>
		public static bool HasCorrectFinalizeImplementation(IMethodInfo finalizerMethodInfo)
		{
			if (finalizerMethodInfo.ProjectFile != null && finalizerMethodInfo.ProjectFile.Project != null)
			{
				ProjectInfoLanguage lang = finalizerMethodInfo.ProjectFile.Project.Language;
				IMethod method = CodeElementFactory.GetMethod(finalizerMethodInfo);
				if (method != null && method.Block != null)
				{
					StatementCollection statements = method.Block.Statements;
					int statementCount = statements.Count;
					if (statementCount > 0)
					{
						IStatement firstStatement =
							RuleUtilities.GetFirstValidStatement(statements, lang);
						if (firstStatement != null)
						{
							if (RuleUtilities.IsDisposeBoolInvocation(firstStatement) ||
								RuleUtilities.IsBaseFinalizerInvocation(firstStatement))
							{
								// VB.NET needs both checks to hold: the Try part and the Finally
								// part must each call Dispose or the base Finalize. C# is
								// satisfied by the first valid statement alone.
								if (lang.Equals(ProjectInfoLanguage.VBNet))
								{
									IStatement secondStatement =
										RuleUtilities.GetSecondValidStatement(statements);

									if (secondStatement != null
										&& (RuleUtilities.IsDisposeBoolInvocation(secondStatement) ||
										RuleUtilities.IsBaseFinalizerInvocation(secondStatement)))
									{
										return true;
									}
								}
								else
								{
									return true;
								}
							}
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Checks if any type in the source code is derived from the type represented
		/// by the <i>typeInfo</i> wrapper.
		/// </summary>
		/// <param name="typeInfo">An <i>ITypeInfo</i> CodeItRight SDK type representing
		/// the wrapper that is to be checked.</param>
		/// <returns>(<i>true</i>) if some type in the source code is derived from
		/// the specified type; (<i>false</i>), otherwise.</returns>
		public static bool IsAnyTypeDerivedFromType(ITypeInfo typeInfo)
		{
			IClassInterface ci = CodeElementFactory.GetType(typeInfo) as IClassInterface;

			return (ci != null && ClassHelperProxy.FindTypeDerivedFromType(ci,
				typeInfo.CaseSensitive) != null);
		}

		/// <summary>
		/// Checks if any type in the source code implements the specified interface.
		/// </summary>
		/// <param name="interfaceInfo">An <i>IInterfaceInfo</i> CodeItRight SDK type representing
		/// the wrapper that is to be checked.</param>
		/// <returns>(<i>true</i>) if some type in the source code implements the specified
		/// interface; (<i>false</i>), otherwise.</returns>
		public static bool IsAnyTypeImplementsInterface(IInterfaceInfo interfaceInfo)
		{
			IClassInterface ci = CodeElementFactory.GetType(interfaceInfo) as IClassInterface;

			return (ci != null && ClassHelperProxy.FindTypeImplementsInterface(ci,
				interfaceInfo.CaseSensitive) != null);
		}

		/// <summary>
		/// Gets the list of members of the base type of the specified type.
		/// </summary>
		/// <param name="typeInfo">An <i>ITypeInfo</i> CodeItRight SDK type representing
		/// the wrapper that is to be checked.</param>
		/// <param name="methodName">The method name or a filter to locate the method.</param>
		/// <param name="isCaseSensitive">A <i>bool</i> value that specifies whether the comparison
		/// of the members should be case-sensitive or case-insensitive.</param>
		/// <returns>The array of the members of the base type.</returns>
		public static IMemberInfo[] GetBaseTypeMembers(ITypeInfo typeInfo, string methodName, bool isCaseSensitive)
		{
			ITypeInfo[] baseTypes = typeInfo.GetBaseTypes();
			if (baseTypes != null && baseTypes.Length > 0)
			{
				// Only the first base type is used, and only when it is a class, which skips
				// interfaces listed as bases.
				ITypeMembersInfo baseMembers = baseTypes[0] as ITypeMembersInfo;
				if (baseMembers != null && baseMembers.ClassType == ClassInfoType.Class)
				{
					return baseMembers.SearchMember(methodName, false);
				}
			}
			return null;
		}

		/// <summary>
		/// Checks if the rules are executed from withing Visual Studio IDE.
		/// </summary>
		/// <returns>(<i>true</i>) the rules are executed from withing Visual Studio;
		/// (<i>false</i>), otherwise.</returns>
		public static bool IsRunFromVisualStudio()
		{
			// As above, a load failure outside the IDE is reported as false instead of being
			// thrown.
			try
			{
				return IsRunFromVisualStudioInternal();
			}
			catch (FileNotFoundException)
			{
			}

			return false;
		}

		/// <summary>
		/// Wraps specified statement(s) into try/catch block.
		/// </summary>
		/// <param name="statement">An <i>IStatement</i> CodeObjectModel type representing the statement to be wrapped.</param>
		/// <param name="exceptionTypeFullName">The full name of the type to be used for the exception.</param>
		/// <param name="onlyRethrow">(<i>true</i>) if the only statement in the catch block should be throw statement;
		/// (<i>false</i>) if the only statement in the catch block should be expression containing log.
		/// </param>
		public static void WrapInTryCatch(IStatement statement, string exceptionTypeFullName, bool onlyRethrow)
		{
			if (statement != null)
			{
				IMember member = statement.Member;
				if (member != null)
				{
					using (SaveWrapStatementInTryCatchCommand saveCommand = new SaveWrapStatementInTryCatchCommand(statement,
						exceptionTypeFullName, member.ProjectFile, onlyRethrow))
					{
						saveCommand.Run();
					}
				}
			}
		}

		/// <summary>
		/// Wraps specified statement into using block.
		/// </summary>
		/// <param name="statement">An <i>IStatement</i> CodeObjectModel type representing the statement to be wrapped.</param>
		public static void WrapInUsing(IStatement statement)
		{
			if (statement != null)
			{
				IMember member = statement.Member;
				if (member != null)
				{
					using (SaveWrapStatementInUsingCommand cmd =
						new SaveWrapStatementInUsingCommand(statement, member.ProjectFile))
					{
						cmd.Run();
					}
				}
			}
		}

		/// <summary>
		/// Wraps specified statement into lock block.
		/// </summary>
		/// <param name="member">An <i>IMember</i> CodeObjectModel type representing the member where
		/// the currently processed artifact is located.</param>
		/// <param name="outerBlock">An <i>IBlock</i> CodeObjectModel type representing the block to be wrapped.</param>
		/// <param name="statementsToWrap">A <i>StatementCollection</i> CodeItRight SDK type representing the statements
		/// to be wrapped.</param>
		/// <param name="lockObjectName">The name of the variable (object) to be locked.</param>
		public static void WrapInLock(IMember member, IBlock outerBlock, StatementCollection statementsToWrap, string lockObjectName)
		{
			if (member != null && (outerBlock != null || statementsToWrap != null))
			{
				using (SaveWrapStatementInLockCommand cmd =
					new SaveWrapStatementInLockCommand(outerBlock, statementsToWrap, member.ProjectFile, lockObjectName))
				{
					cmd.Run();
				}
			}
		}

		/// <summary>
		/// Replaces the expression code with new one and updates expression object accordingly.
		/// </summary>
		/// <param name="expression">An <i>IExpression</i> CodeObjectModel type representing the expression to be updated.</param>
		/// <param name="newExpressionCode">The new expression code.</param>
		public static void ReplaceExpressionCode(IExpression expression, string newExpressionCode)
		{
			if (expression != null && expression.Region != null)
			{
				using (SaveReplaceExpressionCodeCommand cmd = new SaveReplaceExpressionCodeCommand(
					expression, newExpressionCode))
				{
					cmd.Run();
				}
			}
		}

		/// <summary>
		/// Checks if the method represented by the <i>methodInfo</i> wrapper is an action in MVC project type.
		/// The method has to be a public instance member and the return type must be
		/// <b>System.Web.Mvc.ActionResult</b>.
		/// </summary>
		/// <param name="methodInfo">An <i>IMethodInfo</i> CodeItRight SDK type representing
		/// the wrapper that is to be checked.</param>
		/// <returns>(<i>true</i>) the code element represented by the specified wrapper is an action in MVC
		/// project type; (<i>false</i>), otherwise.</returns>
		public static bool IsMVCControllerAction(IMethodInfo methodInfo)
		{
			if (methodInfo.ReturnType != null)
			{
				ITypeInfo typeInfo = methodInfo.ReturnType.GetType();
				if (typeInfo != null)
				{
					if (typeInfo.FullyQualifiedName != null
						&& typeInfo.FullyQualifiedName.Length == "System.Web.Mvc.ActionResult".Length)
					{
						if (String.Compare(typeInfo.FullyQualifiedName, "System.Web.Mvc.ActionResult",
							methodInfo.CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
						{
							if (methodInfo.Parent != null)
							{
								// An action must return exactly ActionResult and be declared in a
								// type assignable to Controller. Derived result types do not
								// match.
								if (methodInfo.Parent.IsAssignableFrom("System.Web.Mvc.Controller"))
								{
									return true;
								}
							}
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Gets the <see cref="TalreLio.CodeItRight.Sdk.Core.Reflection.IProjectFileInfo">IProjectFileInfo</see>
		/// wrapper of the project file with the file name specified by the <i>fileName</i> parameter in the
		/// project with the specified name.
		/// </summary>
		/// <param name="projectName">The name of the project.</param>
		/// <param name="fileName">The name of the project file to lookup.</param>
		/// <returns>The <i>IProjectFileInfo</i> wrapper of the file in the project with the name <i>projectName</i>
		/// that has the filel name specified by the <i>fileName</i> parameter.</returns>
		public static IProjectFileInfo GetProjectFileInfoByFileName(string projectName, string fileName)
		{
			if (fileName != null)
			{
				IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(
					typeof(IProjectService));
				IProjectFile projectFile = projectService.GetProjectFileByFileName(projectName, fileName);				
				if (projectFile != null)
				{
					return CodeElementInfoFactory.GetProjectFileInfo(projectFile);
				}
			}
			
			return null;
		}

		/// <summary>
		/// Gets the index of the type name following the "new" keyword in a creation expression.
		/// </summary>
		/// <param name="expression">An <i>IExpression</i> CodeObjectModel type representing the expression to be inserted.</param>
		/// <param name="types">An <i>string[]</i> array of the types to be checked.</param>
		/// <returns>The index of the type name following the "new" keyword in a creation expression.</returns>
		public static int CreatationExpressionTypeIndexOf(IExpression expression, string[] types)
		{
			int result = -1;

			if (expression != null)
			{
				if (expression.ExpressionType == ExpressionType.Creation)
				{
					// This assumes the expression has a unit with a project attached. There is no
					// null check along that chain.
					bool isCaseSensitive = expression.Unit.Project.CaseSensitive;
					IType value = expression.Value as IType;
					if (value == null)
					{
						if (expression.Identifiers != null && expression.Identifiers.LastItem != null)
						{
							string lastIdName = expression.Identifiers.LastItem.Name;
							for (int i = 0; i < types.Length; i++)
							{
								string typeFullName = types[i];
								// This is a cheap suffix test on the last identifier that decides
								// whether full evaluation is worth doing. "System.IO.File" ends
								// with "File" and is longer, so it matches. An equal-length name
								// never matches here.
								if (typeFullName.Length > lastIdName.Length &&
									typeFullName.EndsWith(lastIdName, !isCaseSensitive, System.Globalization.CultureInfo.InvariantCulture))
								{
									result = i;
									break;
								}
							}
						}

						if (result >= 0)
						{
							// Evaluation fills expression.Value as a side effect. It is run only
							// when some candidate name matched by suffix, which avoids evaluating
							// every creation expression.
							ExpressionEvaluatorProxy.EvaluateCreation(expression, isCaseSensitive);
							value = expression.Value as IType;
						}
					}
					if (value != null)
					{
						// An expression that was already evaluated, or was just evaluated above,
						// is matched again by exact full name. The earlier result from the suffix
						// match is discarded. For example, the suffix match may pick
						// "System.IO.File" for the identifier "File", but the resolved type may be
						// something else, which gives -1.
						result = -1;
						for (int i = 0; i < types.Length; i++)
						{
							string typeFullName = types[i];
							if (typeFullName.Length == value.FullyQualifiedName.Length &&
								string.Compare(typeFullName, value.FullyQualifiedName, !isCaseSensitive) == 0)
							{
								result = i;
								break;
							}
						}

						return result;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Gets the constructor of the type represented by the specified wrapper.
		/// </summary>
		/// <param name="typeInfo">An <i>ITypeInfo</i> CodeItRight SDK type representing
		/// the wrapper that is to be checked.</param>
		/// <param name="isStatic">(<i>true</i>) get a static constructor;
		/// (<i>false</i>), otherwise.</param>
		/// <returns>The <i>IMethod</i> CodeObjectModel type representing the method constructor
		/// of type (static or regular).</returns>
		public static TalreLio.CodeObjectModel.Reflection.IMethod GetConstructor(ITypeMembersInfo typeInfo, bool isStatic)
		{
			if (typeInfo != null)
			{
				IClassInterface ci = CodeElementFactory.GetType(typeInfo) as IClassInterface;
				if (ci != null)
				{
					MethodCollection methods = ci.Methods;
					if (methods != null)
					{
						int methodCount = methods.Count;
						for (int i = 0; i < methodCount; i++)
						{
							IMethod method = methods[i];
							if (method != null)
							{
								if (method.IsConstructor)
								{
									// With isStatic false, the first constructor in member order
									// is returned even if it is static. With isStatic true, only a
									// static constructor is returned.
									if (!isStatic || method.IsStatic)
									{
										return method;
									}
								}
							}
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Gets the expression object X when the statement is assignment x = X.
		/// </summary>
		/// <param name="fieldInfo">An <i>IFieldInfo</i> CodeItRight SDK type representing
		/// the wrapper of the field of which expression object is to be retrieved.</param>
		/// <returns>The <i>IExpression</i> CodeObjectModel type representing the expression
		/// assigned to the field.
		/// </returns>
		public static IExpression GetFieldInitExpression(IFieldInfo fieldInfo)
		{
			IExpression expression = null;
			IField field = CodeElementFactory.GetField(fieldInfo);
			if (field != null)
			{
				expression = field.InitExpression;
			}

			// A field initializer takes precedence. The constructor is searched only when no
			// initializer exists.
			if (expression == null)
			{
				expression = GetFieldInitExpressionFromConstructor(fieldInfo);
			}

			return expression;
		}

		/// <summary>
		/// Transform the text template according to the records specified in the Hashtable parameteters.
		/// </summary>
		/// <param name="templateText">The text which will be transformed.</param>
		/// <param name="parameters">A Hashtable containing key-value pairs where the key is the name of the record and the
		/// value is the replacement text.</param>
		/// <returns>The transformed text.</returns>
		public static string TransformTextTemplate(string templateText, Hashtable parameters)
		{
			T4TransformationService service = ServiceManager.Services.GetService(
				typeof(T4TransformationService)) as T4TransformationService;
			// The transformation service is created on first use and registered, so later calls
			// reuse the same instance.
			if (service == null)
			{
				service = new T4TransformationService();
				ServiceManager.Services.AddService(service);
			}

			// The parameters are set into the shared Context before processing. The template reads
			// them from there, so the two calls must stay in this order.
			Context.Initialize(parameters);

			return service.ProcessTemplate(templateText);
		}

		/// <summary>
		/// Gets the <see cref="TalreLio.CodeObjectModel.Reflection.IAttribute">IAttribute</see> CodeObjectModel type
		/// of the attribute has the fully qualified name <b>System.Runtime.InteropServices.ComVisibleAttribute</b> that is
		/// placed above the assembly, type or member codeElementInfo.
		/// </summary>
		/// <param name="elementInfo">A <i>IElementInfo</i> CodeItRight SDK type representing
		/// the wrapper that is to be checked.</param>
		/// <param name="isCaseSensitive">A <i>bool</i> value that specifies whether the lookup of the attribute is
		/// case-sensitive or case-insensitive.</param>
		/// <returns>The <i>IAttribute</i> CodeObjectModel type of the attribute has the fully qualified name
		/// <b>System.Runtime.InteropServices.ComVisibleAttribute</b> that is placed above the assembly, type or member codeElementInfo.</returns>
		public static IAttribute GetComVisibleAttribute(IElementInfo elementInfo, bool isCaseSensitive)
		{
			if (elementInfo != null)
			{
				AttributeSectionCollection attributeSections = null;
				IClassInterface currentTypeContent = null;

				ITypeInfo typeInfo = elementInfo as ITypeInfo;
				if (typeInfo != null)
				{
					currentTypeContent = CodeElementFactory.GetType(typeInfo) as IClassInterface;
					if (currentTypeContent != null)
					{
						attributeSections = currentTypeContent.Attributes;
					}
				}

				IMemberInfo memberInfo = elementInfo as IMemberInfo;
				if (memberInfo != null)
				{
					IMember member = CodeElementFactory.GetMember(memberInfo);
					if (member != null)
					{
						attributeSections = member.Attributes;
						currentTypeContent = member.Parent as IClassInterface;
					}
				}

				IAssemblyInfo assemblyInfo = elementInfo as IAssemblyInfo;
				if (assemblyInfo != null)
				{
					IProject project = CodeElementFactory.GetProject(assemblyInfo);
					if (project != null)
					{
						Hashtable attributeSectionsTable = project.AssemblyAttributes;
						if (attributeSectionsTable != null)
						{
							attributeSections = new AttributeSectionCollection();

							// Assembly attributes are kept per file, and the sections from all
							// files are merged into one list.
							foreach (AttributeSectionCollection asc in attributeSectionsTable.Values)
							{
								if (asc != null)
								{
									attributeSections.AddRange(asc);
								}
							}
						}
						currentTypeContent = null;
					}
				}

				if (attributeSections != null)
				{
					int attributeSectionsCount = attributeSections.Count;
					for (int i = 0; i < attributeSectionsCount; i++)
					{
						IAttributeSection attributeSection = attributeSections[i];
						INamespaceDeclaration namespaceDeclaration = null;

						if (currentTypeContent != null)
						{
							// This assumes every section's file has a declaration of the type.
							namespaceDeclaration =
								currentTypeContent.TypeDeclarations[attributeSection.ProjectFile.FullName].NamespaceDeclaration;
						}
						else if (elementInfo is IAssemblyInfo)
						{
							IProjectFile projectFile = attributeSection.ProjectFile;
							if (projectFile != null)
							{
								IParserService service = (IParserService)ServiceManager.Services.GetService(
									typeof(IParserService));
								ICompilationUnit unit = service.GetCompilationUnitFromProjectFile(projectFile);
								if (unit != null && unit.NamespaceDeclarations != null && unit.NamespaceDeclarations.Count > 0)
								{
									namespaceDeclaration = unit.NamespaceDeclarations[0];
								}
							}
						}

						AttributeCollection attributes = attributeSection.Attributes;
						int attibuteCount = attributes.Count;
						for (int j = 0; j < attibuteCount; j++)
						{
							IAttribute attribute = attributes[j];
							IType type = ResolveAttributeType(namespaceDeclaration, attribute.Name, isCaseSensitive);
							if (type != null && type.FullyQualifiedName != null
								&& type.FullyQualifiedName.Length == "System.Runtime.InteropServices.ComVisibleAttribute".Length)
							{
								if (String.Compare(type.FullyQualifiedName,
									"System.Runtime.InteropServices.ComVisibleAttribute",
									isCaseSensitive ? StringComparison.Ordinal :
									StringComparison.OrdinalIgnoreCase) == 0)
								{
									return attribute;
								}
							}
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Checks whether the specified wrapper is the program Main method.
		/// </summary>
		/// <param name="methodInfo">An <i>IMethodInfo</i> CodeItRight SDK type representing
		/// the wrapper that is to be checked.</param>
		/// <returns>(<i>true</i>) the code member is the Main method; (<i>false</i>), otherwise.</returns>		
		public static bool IsMainMethod(this IMethodInfo methodInfo)
		{
			if (methodInfo.IsStatic)
			{
				if (string.Compare(methodInfo.Name, "Main",
					methodInfo.CaseSensitive ? StringComparison.Ordinal :
					StringComparison.OrdinalIgnoreCase) == 0)
				{
					IParameterInfo[] parametersInfo = methodInfo.GetParameters();
					// A static Main with no parameters or with one parameter qualifies. Neither
					// the parameter type nor the return type is checked.
					if (parametersInfo == null || parametersInfo.Length == 0 || parametersInfo.Length == 1)
					{
						return true;
					}
				}
			}

			return false;
		}
		
		/// <summary>
		/// Determines whether the specified xpath is valid in the web.config file.
		/// </summary>
		/// <param name="projectInfo">An <i>IProjectInfo</i> CodeItRight SDK type representing
		/// the wrapper that is to be checked.</param>
		/// <param name="primaryXPathCondition">The xpath to be checked in the web.config file.</param>
		/// <returns>(<i>true</i>) if the xpath is valid in the web.config file;
		/// (<i>false</i>), otherwise.</returns>
		public static bool CheckWebConfigXPathCondition(IProjectInfo projectInfo, string primaryXPathCondition)
		{
			string projFullName = projectInfo.FileName;
			if (projFullName != null && projFullName.Length > 0)
			{
				string dirTemp = Path.GetDirectoryName(projFullName);
				if (dirTemp != null && dirTemp.Length > 0)
				{
					string webConfigFilePath = Path.Combine(dirTemp, "web.config");
					if (File.Exists(webConfigFilePath))
					{
						string webConfigFileContent;
						TalreLio.Core.Services.FileUtilityService.GetProjectItemContent(webConfigFilePath,
							out webConfigFileContent);

						if (webConfigFileContent != null)
						{
							LineInfoDocument xmlDocument = new LineInfoDocument();
							// With no resolver set, the loader never fetches external DTDs or
							// entities that the web.config refers to.
							xmlDocument.XmlResolver = null;
							xmlDocument.LoadXml(webConfigFileContent);

							XmlNamespaceManager nsm = null;
							// GetAttribute returns an empty string, not null, when no xmlns is
							// present. The manager is therefore always created, and PrepareXPath
							// always adds the "ns:" prefix.
							string xmlns = xmlDocument.DocumentElement.GetAttribute("xmlns");
							if (xmlns != null)
							{
								nsm = new XmlNamespaceManager(xmlDocument.NameTable);
								nsm.AddNamespace("ns", xmlns);
							}

							if (xmlDocument.DocumentElement != null)
							{
								// An empty or null condition only checks that the file loads with
								// a root element.
								if (primaryXPathCondition != null && primaryXPathCondition.Length > 0)
								{
									XmlNode nodeToCheck = xmlDocument.SelectSingleNode(PrepareXPath(nsm,
										primaryXPathCondition), nsm);
									if (nodeToCheck != null)
									{
										return true;
									}
								}
								else
								{
									return true;
								}
							}
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Gets the xpath element node if such node exists in the web.config file.
		/// </summary>
		/// <param name="projectInfo">An <i>IProjectInfo</i> CodeItRight SDK type representing
		/// the wrapper that is to be checked.</param>
		/// <param name="nodeXPath">An xpath to the element to be found in the web.config file.</param>
		/// <param name="webConfigFilePath">The web.config file path.</param>
		/// <param name="elementRegionInfo">The region where the xpath element is located.</param>
		/// <returns>The xpath element node if such exists in the web.config file, null if the specified
		/// element has not been found in the web.config file.</returns>
		public static XmlNode GetWebConfigElement(IProjectInfo projectInfo, string nodeXPath,
			out string webConfigFilePath, out IRegionInfo elementRegionInfo)
		{
			webConfigFilePath = string.Empty;
			elementRegionInfo = null;

			string projFullName = projectInfo.FileName;

			if (projFullName != null && projFullName.Length > 0)
			{
				string dirTemp = Path.GetDirectoryName(projFullName);
				if (dirTemp != null && dirTemp.Length > 0)
				{
					string tempWebConfigFilePath = Path.Combine(dirTemp, "web.config");
					if (File.Exists(tempWebConfigFilePath))
					{
						webConfigFilePath = tempWebConfigFilePath;
						string webConfigFileContent;
						TalreLio.Core.Services.FileUtilityService.GetProjectItemContent(tempWebConfigFilePath,
							out webConfigFileContent);

						if (webConfigFileContent != null)
						{
							LineInfoDocument xmlDocument = new LineInfoDocument();
							xmlDocument.XmlResolver = null;
							xmlDocument.LoadXml(webConfigFileContent);

							XmlNamespaceManager nsm = null;
							string xmlns = xmlDocument.DocumentElement.GetAttribute("xmlns");
							if (xmlns != null)
							{
								nsm = new XmlNamespaceManager(xmlDocument.NameTable);
								nsm.AddNamespace("ns", xmlns);
							}

							if (xmlDocument.DocumentElement != null)
							{
								LineInfoElement nodeToCheck = xmlDocument.SelectSingleNode(
									PrepareXPath(nsm, nodeXPath), nsm) as LineInfoElement;
								if (nodeToCheck != null)
								{
									// The region covers the element name on its start line. Its
									// end column is the start column plus the length of the name.
									elementRegionInfo = new RegionInfo(nodeToCheck.LineNumber, nodeToCheck.LinePosition,
										nodeToCheck.LineNumber, nodeToCheck.LinePosition + nodeToCheck.Name.Length);

									return nodeToCheck;
								}
							}
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Searches for a method call only using it's name or by full type name and
		/// method name.
		/// </summary>
		/// <param name="member">The <i>TalreLio.CodeObjectModel.Reflection.IMember</i> to look in.</param>
		/// <param name="fullTypeName">The full type name.</param>
		/// <param name="methodName">The name of the method to look for.</param>
		/// <param name="isCaseSensitive">Specifies whether the search is case-sensitive, or insensitive.</param>
		/// <returns>the search result</returns>
		public static IExpression SearchForMethodCall(IRoutine member, string[] fullTypeName,
			string methodName, bool isCaseSensitive)
		{
			if (member != null)
			{
				return member.SearchForExpression(
					delegate(IStatement currentStatement, IExpression currentExpression)
					{
						// The current expression is used when it is itself an invocation.
						// Otherwise the first invocation found inside it is used, so only one
						// invocation per expression is checked.
						IExpression candidate = currentExpression.ExpressionType == ExpressionType.Invocation ?
							currentExpression : currentExpression.FindByType(ExpressionType.Invocation);

						if (candidate != null)
						{
							if (RuleUtilities.CheckForMethodInvocation(fullTypeName, methodName, isCaseSensitive, currentStatement, candidate))
							{
								return candidate;
							}
						}
						return null;
					}
				);
			}
			return null;
		}

		/// <summary>
		/// Gets the web.config attribute if such node exists in the web.config file.
		/// </summary>
		/// <param name="projectInfo">An <i>IProjectInfo</i> CodeItRight SDK type representing
		/// the wrapper that is to be checked.</param>
		/// <param name="nodeXPath">An xpath to the element to be found in the web.config file.</param>
		/// <param name="attributeName">The name of the attribute to be gotten from the web.config file.</param>
		/// <param name="webConfigFilePath">The web.config file path.</param>
		/// <param name="attributeRegionInfo">The region where the web.config attribute is located.</param>
		/// <returns>The xpath element attribute if such attribute exists in the web.config file, null
		/// if the specified element or the attribute has not been found.</returns>
		public static XmlAttribute GetWebConfigAttribute(IProjectInfo projectInfo, string nodeXPath, string attributeName,
			out string webConfigFilePath, out IRegionInfo attributeRegionInfo)
		{
			webConfigFilePath = string.Empty;
			attributeRegionInfo = null;

			string projFullName = projectInfo.FileName;

			if (projFullName != null && projFullName.Length > 0)
			{
				string dirTemp = Path.GetDirectoryName(projFullName);
				if (dirTemp != null && dirTemp.Length > 0)
				{
					string tempWebConfigFilePath = Path.Combine(dirTemp, "web.config");
					if (File.Exists(tempWebConfigFilePath))
					{
						webConfigFilePath = tempWebConfigFilePath;
						string webConfigFileContent;
						TalreLio.Core.Services.FileUtilityService.GetProjectItemContent(
							tempWebConfigFilePath, out webConfigFileContent);

						if (webConfigFileContent != null)
						{
							LineInfoDocument xmlDocument = new LineInfoDocument();
							xmlDocument.XmlResolver = null;
							xmlDocument.LoadXml(webConfigFileContent);

							XmlNamespaceManager nsm = null;
							string xmlns = xmlDocument.DocumentElement.GetAttribute("xmlns");
							if (xmlns != null)
							{
								nsm = new XmlNamespaceManager(xmlDocument.NameTable);
								nsm.AddNamespace("ns", xmlns);
							}

							if (xmlDocument.DocumentElement != null)
							{
								LineInfoElement nodeToCheck = xmlDocument.SelectSingleNode(
									PrepareXPath(nsm, nodeXPath), nsm) as LineInfoElement;
								if (nodeToCheck != null && nodeToCheck.Attributes != null)
								{
									LineInfoAttribute attribute = nodeToCheck.Attributes[attributeName] as LineInfoAttribute;
									if (attribute != null)
									{
										attributeRegionInfo = new RegionInfo(attribute.LineNumber, attribute.LinePosition,
											attribute.LineNumber, attribute.LinePosition + attribute.Name.Length);
									}
									// The element's attribute, or null, is returned once the
									// element is found. The file path out value is set whenever
									// the file exists.
									return attribute;
								}
							}
						}
					}
				}
			}

			return null;
		}

		#endregion //Public Methods

		#region Internal Methods
		
		internal static bool IsGeneratedProjectFile(string projectFileFullName)
		{
			string fileName = Path.GetFileNameWithoutExtension(projectFileFullName);
			if (fileName != null)
			{
				// The length tests make the bare names ".designer" and ".partial" not count. The
				// extension is removed first, so "Form1.Designer.cs" is checked as
				// "Form1.Designer".
				if (fileName.Length > ".designer".Length && fileName.EndsWith(".designer", StringComparison.OrdinalIgnoreCase)
					|| fileName.Length > ".partial".Length && fileName.EndsWith(".partial", StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}

		#endregion //Internal Methods

		#region Private Methods

		private static bool IsAssignedFromCode(IMemberInfo[] members, IFieldInfo fieldInfo)
		{
			return true;
		}

		private static IType GetTypeByFullName(string projectName, string typeFullName, bool isCaseSensitive)
		{
			IParserService parserService = (IParserService)ServiceManager.Services.GetService(
				typeof(IParserService));
			// Solution projects are searched first. System classes are searched only when the
			// project search finds nothing, so a solution type with a framework name shadows the
			// framework type.
			IType type = parserService.GetClass(projectName, typeFullName, isCaseSensitive);
			if (type == null)
			{
				type = parserService.GetSystemClass(typeFullName, isCaseSensitive);
			}
			return type;
		}

		/// <summary>
		/// This method resolves the attribute type name.
		/// </summary>
		/// <param name="namespaceDeclaration">An <i>INamespaceDeclaration</i> that indicates the namespace declaration in which
		/// the type is being searched.</param>
		/// <param name="attributeName">A <i>string</i> value that specifies the attribute name.</param>
		/// <param name="isCaseSensitive">A <i>bool</i> value that specifies whether the search should be case sensitive or not.</param>
		public static IType ResolveAttributeType(INamespaceDeclaration namespaceDeclaration, string attributeName,
			bool isCaseSensitive)
		{
			IType type = null;

			if (namespaceDeclaration != null)
			{
				// The suffix test ignores case. Names like "ComVisible" get "Attribute" appended,
				// while "ComVisibleAttribute" is searched as written. A name that is exactly
				// "attribute" also gets the suffix appended.
				if (attributeName != null && attributeName.Length > "attribute".Length && attributeName.EndsWith(
					"attribute", StringComparison.OrdinalIgnoreCase))
				{
					type = namespaceDeclaration.SearchType(attributeName, true, isCaseSensitive, false);
				}
				else
				{
					type = namespaceDeclaration.SearchType(attributeName + "Attribute",
						true, isCaseSensitive, false);
				}
			}

			return type;
		}

		/// <summary>
		/// Gets the <i>INamespaceDeclaration</i> of <i>INamespace</i> object type where a type has been declared.
		/// </summary>
		/// <param name="typeInfo">The typeInfo wrapper used to search for the <i>TalreLio.CodeObjectModel.Reflection.INamespace</i> type.</param>
		/// <param name="projectName">The name of the project where the parent type is declared.</param>
		/// <param name="projectFileFullName">The full name of the project file where the type is declared.</param>
		/// <returns>The <i>INamespace</i> object type where the type has been declared.</returns>
		private static INamespaceDeclaration GetNamespaceDeclaration(ITypeInfo typeInfo,
			string projectName, string projectFileFullName)
		{
			if (typeInfo != null)
			{
				IType type = CodeElementFactory.GetType(typeInfo);
				if (type != null && type.TypeDeclarations != null && type.TypeDeclarations.Count > 0)
				{
					// Partial types keep one declaration per file, and the file's full name
					// selects the one whose namespace context applies.
					ITypeDeclaration typeDeclaration = type.TypeDeclarations[projectFileFullName];
					if (typeDeclaration != null)
					{
						return typeDeclaration.NamespaceDeclaration;
					}
				}
			}
			else
			{
				IParserService parserService = (IParserService)ServiceManager.Services.GetService(
					typeof(IParserService));
				ICompilationUnit cu = parserService.GetCompilationUnitFromProjectFileName(
					projectName, projectFileFullName);

				if (cu != null)
				{
					// This assumes the compilation unit has at least one namespace declaration,
					// which is the root of the file.
					return cu.NamespaceDeclarations[0];
				}
			}

			return null;
		}

		private static bool IsFieldAssignmentExpression(IExpression expression, IFieldInfo fieldInfo)
		{
			IExpression expr = expression;
			// This matches assignments whose left side is the field's name (Unary, Primary,
			// SimpleName). The left side may also be wrapped in a typed expression.
			if (expr.ExpressionType.Equals(ExpressionType.Assignment) && expr.InnerExpressions != null &&
				expr.InnerExpressions.Count > 0)
			{
				expr = expr.InnerExpressions[0];

				if (UsageRuleUtilities.IsExpressionHasExpressionType(expr))
				{
					if (expr.InnerExpressions != null && expr.InnerExpressions.Count > 0)
					{
						expr = expr.InnerExpressions[0];
					}
				}

				if (expr.ExpressionType.Equals(ExpressionType.Unary) &&
					expr.InnerExpressions != null && expr.InnerExpressions.Count > 0)
				{
					expr = expr.InnerExpressions[0];
					if (expr.ExpressionType.Equals(ExpressionType.Primary) &&
						expr.InnerExpressions != null && expr.InnerExpressions.Count > 0)
					{
						expr = expr.InnerExpressions[0];
						// VB.NET can nest one more primary level, so it is unwrapped once more
						// before the identifier is read.
						if (expression.ProjectFile.Project.Language.Equals(ProjectLanguage.VisualBasic))
						{
							if (expr.ExpressionType.Equals(ExpressionType.Primary) &&
							expr.InnerExpressions != null && expr.InnerExpressions.Count > 0)
							{
								expr = expr.InnerExpressions[0];
							}
						}

						if (expr.ExpressionType.Equals(ExpressionType.SimpleName) ||
							expr.ExpressionType.Equals(ExpressionType.ElementAccess))
						{
							if (expr.Identifiers != null && expr.Identifiers.Count > 0)
							{
								string identifierName = expr.Identifiers[0].Name;
								// Comparing lengths first avoids the string comparison for names
								// that cannot be equal.
								if (identifierName != null && fieldInfo.Name != null &&
									identifierName.Length == fieldInfo.Name.Length)
								{
									if (string.Compare(identifierName, fieldInfo.Name,
										fieldInfo.CaseSensitive ? StringComparison.Ordinal
										: StringComparison.OrdinalIgnoreCase) == 0)
									{
										return true;
									}
								}
							}
						}
					}
				}
			}

			return false;
		}

		private static bool IsProjectFileInArray(IProjectFileInfo[] projectFilesInfo, IProjectFile projectFile)
		{
			string projectFileName = projectFile.FullName;
			int projectFilesInfoLength = projectFilesInfo.Length;
			for (int i = 0; i < projectFilesInfoLength; i++)
			{
				IProjectFileInfo projectFileInfo = projectFilesInfo[i];
				if (projectFileName != null && projectFileInfo.FullName != null &&
					projectFileName.Length == projectFileInfo.FullName.Length)
				{
					// File paths are compared without regard to case, and the length check avoids
					// the comparison for paths that cannot be equal.
					if (String.Compare(projectFileName, projectFileInfo.FullName, StringComparison.CurrentCultureIgnoreCase) == 0)
					{
						return true;
					}
				}					
			}

			return false;
		}

		private static bool IsDisposeBoolInvocation(IStatement statement)
		{
			ExpressionCollection expressions = statement.Expressions;
			if (expressions != null && expressions.Count > 0)
			{
				return UsageRuleUtilities.IsMethodInvocationExpression(expressions[0], "Dispose");
			}

			return false;
		}

		private static bool IsSuppressFinalizeInvocation(IStatement statement)
		{
			ExpressionCollection expressions = statement.Expressions;
			if (expressions != null && expressions.Count > 0)
			{
				return UsageRuleUtilities.IsMethodInvocationInMemberAccessExpression(
					expressions[0], "SuppressFinalize");
			}

			return false;
		}

		private static IStatement GetFirstValidStatement(StatementCollection statements,
			ProjectInfoLanguage language)
		{
			// The caller guarantees the list is not empty (statementCount > 0). In C#, a body
			// shaped as block, then try, yields the try's first statement. In VB.NET, a leading
			// expression statement inside the block is returned. In every other case the unwrapped
			// statement is returned unchanged.
			IStatement firstStatement = statements[0];
			if (firstStatement.StatementType.Equals(StatementType.Block) &&
				((IBlockContent)firstStatement).Statements != null
				&& ((IBlockContent)firstStatement).Statements.Count > 0)
			{
				if (language.Equals(ProjectInfoLanguage.CSharp))
				{
					statements = firstStatement.Statements;
					firstStatement = statements[0];
					if (firstStatement.StatementType.Equals(StatementType.Try) &&
						((IBlockContent)firstStatement).Statements != null
						&& ((IBlockContent)firstStatement).Statements.Count > 0)
					{
						return firstStatement.Statements[0];
					}
				}
				else if (language.Equals(ProjectInfoLanguage.VBNet))
				{
					statements = firstStatement.Statements;
					firstStatement = statements[0];
					if (firstStatement.StatementType.Equals(StatementType.Expression))
					{
						return firstStatement;
					}
				}
			}
			return firstStatement;
		}

		private static IStatement GetSecondValidStatement(StatementCollection statements)
		{
			IStatement firstStatement = statements[0];
			if (firstStatement.StatementType.Equals(StatementType.Block) &&
				((IBlockContent)firstStatement).Statements != null
				&& ((IBlockContent)firstStatement).Statements.Count > 0)
			{
				statements = firstStatement.Statements;
				// This takes the last statement of the outer block and reads its inner statements.
				// In VB.NET this is the Finally part of the Try that wraps a Finalize body, so its
				// first expression statement counts as the second valid statement. The cast
				// assumes the last statement is a block.
				statements = statements[statements.Count - 1].Statements;
				if (statements != null && statements.Count > 0)
				{
					if (statements[0].StatementType.Equals(StatementType.Expression))
					{
						return statements[0];
					}
				}
			}

			// When the outer block path is taken, statements now refers to the inner Finally list,
			// not the method body. The fallback index of 1 then applies to that list.
			if (statements.Count > 1)
			{
				return statements[1];
			}

			return null;
		}
		 
		private static bool IsBaseFinalizerInvocation(IStatement statement)
		{
			ExpressionCollection expressions = statement.Expressions;
			if (expressions != null && expressions.Count > 0)
			{
				return UsageRuleUtilities.IsBaseTypeMethodInvocationExpression(
					expressions[0], "Finalize");
			}

			return false;
		}

		private static IExpression GetFieldInitExpressionFromConstructor(IFieldInfo fieldInfo)
		{
			// A static field takes its value from a static constructor. An instance field accepts
			// the first constructor found of either kind, because GetConstructor with isStatic
			// false matches any constructor.
			IMethod constructor = RuleUtilities.GetConstructor(fieldInfo.Parent as ITypeMembersInfo,
				fieldInfo.IsStatic);

			if (constructor != null)
			{
				ExpressionCollection expressions = constructor.GetExpressions(ExpressionType.SimpleName);
				if (expressions != null)
				{
					int expressionCount = expressions.Count;
					// The search walks backwards, so the last matching assignment in the
					// constructor wins.
					for (int i = expressionCount - 1; i >= 0; i--)
					{
						IExpression expression = expressions[i];
						if (expression.Identifiers != null && expression.Identifiers.Count == 1)
						{
							IIdentifier identifier = expression.Identifiers[0];
							if (identifier.Name != null && fieldInfo.Name != null
								&& identifier.Name.Length == fieldInfo.Name.Length)
							{
								if (string.Compare(identifier.Name, fieldInfo.Name,
									fieldInfo.CaseSensitive ? StringComparison.Ordinal
									: StringComparison.OrdinalIgnoreCase) == 0)
								{
									IExpression assignment = identifier.GetAssignmentExpression();
									if (assignment != null && assignment.InnerExpressions != null
										&& assignment.InnerExpressions.Count == 2)
									{
										return assignment.InnerExpressions[1];
									}
								}
							}
						}
					}
				}
			}

			return null;
		}

		private static bool IsGeneric(IElementInfo elementInfo)
		{
			if (elementInfo == null)
			{
				throw new ArgumentNullException("elementInfo");
			}

			ITypeMembersInfo typeInfo = elementInfo as ITypeMembersInfo;
			if (typeInfo != null)
			{
				IClassInterface ci = CodeElementFactory.GetType(typeInfo) as IClassInterface;
				if (ci != null && ci.TypeParameters != null && ci.TypeParameters.Count > 0)
				{
					return true;
				}
			}

			IMethodInfo methodInfo = elementInfo as IMethodInfo;
			if (methodInfo != null)
			{
				IMethod method = CodeElementFactory.GetMethod(methodInfo);
				if (method != null && method.TypeParameters != null && method.TypeParameters.Count > 0)
				{
					return true;
				}
			}

			return false;
		}

		private static string GetVisualStudioVersionInternal()
		{
			IAmbienceAddInService service = (IAmbienceAddInService)
				ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
			if (service != null && service.ApplicationObject != null)
			{
				return service.ApplicationObject.Version;
			}
			return null;
		}

		private static bool IsRunFromVisualStudioInternal()
		{
			IAmbienceAddInService service = (IAmbienceAddInService)
				ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
			if (service != null && service.ApplicationObject != null)
			{
				return true;
			}
			return false;
		}

		private static AttributeSectionCollection GetAssemblyAttributeSections(IAssemblyInfo assemblyInfo)
		{
			IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(
				typeof(IProjectService));
			ISolution solution = projectService.CurrentOpenSolution;
			if (solution != null)
			{
				IProject prj = solution.GetProjectByProjectFileName(assemblyInfo.FileName);
				Hashtable attibuteSectionsTable = prj.AssemblyAttributes;
				AttributeSectionCollection attributeSections = new AttributeSectionCollection();

				foreach (AttributeSectionCollection asc in attibuteSectionsTable.Values)
				{
					if (asc != null)
					{
						attributeSections.AddRange(asc);
					}
				}

				return (attributeSections);
			}
			return null;
		}

		private static AttributeSectionCollection GetTypeAttributeSections(ITypeInfo typeInfo)
		{
			IDecoration decorationInfo = CodeElementFactory.GetType(typeInfo) as IDecoration;
			if (decorationInfo != null)
			{
				return decorationInfo.Attributes;
			}
			return null;
		}

		private static AttributeSectionCollection GetMemberAttributeSections(IMemberInfo memberInfo)
		{
			IMember member = CodeElementFactory.GetMember(memberInfo);
			if (member != null)
			{
				return member.Attributes;
			}
			return null;
		}

		private static string PrepareXPath(XmlNamespaceManager nsmRequest, string directiveXPath)
		{
			if (nsmRequest != null)
			{
				// Every step of the path gets the "ns" prefix, and the result is anchored with
				// "//" so it can match at any depth. For example, "system.web/compilation" becomes
				// "//ns:system.web/ns:compilation".
				string[] directiveXPathParts = directiveXPath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
				if (directiveXPathParts != null)
				{
					int directiveXPathPartsLength = directiveXPathParts.Length;
					for (int i = 0; i < directiveXPathPartsLength; i++)
					{
						directiveXPathParts[i] = "ns:" + directiveXPathParts[i];
					}

					return ("//" + string.Join("/", directiveXPathParts));
				}
			}

			return ("//" + directiveXPath);
		}

		private static bool CheckForMethodInvocation(string[] fullTypeName, string methodName,
			bool isCaseSensetive, IStatement currentStatement, IExpression invocationExpression)
		{
			IExpression candidateExpression =
				invocationExpression.FindByType(ExpressionType.MemberAccess);
			if (candidateExpression != null)
			{
				if (candidateExpression.Identifiers != null)
				{
					if (candidateExpression.Identifiers.Count > 0)
					{
						// The method name is matched first. The receiver identifier is then
						// evaluated so its declared type can be checked against any entry of
						// fullTypeName.
						if (string.Compare(candidateExpression.Identifiers[0].Name, methodName, !isCaseSensetive) == 0)
						{
							IExpression processedExpression =
								invocationExpression.FindByType(ExpressionType.SimpleName);
							if (processedExpression != null)
							{
								// Evaluate the type since this is a type member call and we can provide
								// a resolver for the expression.
								ExpressionEvaluatorProxy.Evaluate(processedExpression, isCaseSensetive);

								IType type = processedExpression.Value as IType;
								if (type != null)
								{
									if (Array.FindIndex<string>(fullTypeName, delegate(string typeName)
									{
										return (typeName.Length == type.FullyQualifiedName.Length &&
											string.Compare(typeName, type.FullyQualifiedName, !isCaseSensetive) == 0);
									}
									) >= 0)
									{
										return true;
									}
								}
							}
						}
					}
				}
			}
			return false;
		}

		#endregion //Private Methods
	}
}
