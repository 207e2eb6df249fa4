/*
 * Wraps code-model objects (solutions, projects, files, namespaces, types, members, parameters,
 * statements, expressions, comments, regions, attributes and markup tags) in info objects through
 * static factory methods. Most single-item methods return null for a null input and otherwise
 * construct a new wrapper, and the array methods map their input element by element through those
 * single-item methods. GetTypeInfo, GetMethodInfo, GetMemberInfo and GetCodeElement choose a
 * wrapper from the runtime interfaces of the object. The statement, expression and comment
 * "element" methods differ: each reuses one static instance per kind and overwrites its fields, so
 * a returned object changes on the next call of that kind. Code-region and XAML tag lookups fetch
 * the compilation unit of a project file through the IParserService registered with
 * ServiceManager.
 */
namespace TalreLio.CodeItRight.Sdk
{
	#region Using Directives

	using System;
	using System.Collections;

	using TalreLio.Core.Services;
	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.CodeItRight.Sdk.Reflection;
	using TalreLio.CodeItRight.Sdk.Core.Reflection;

	#endregion

	/// <summary>
	/// Holds no instance state; all members are static and callers use the class name directly.
	/// </summary>
	public class CodeElementInfoFactory
	{
		/// <summary>
		/// Private so no instance can be created.
		/// </summary>
		private CodeElementInfoFactory()
		{}

		#region Current Info

		/// <summary>
		/// Single shared wrapper handed out by GetExpressionElementInfo, which overwrites its
		/// Expression on every call, so a caller keeping an earlier result sees the newest
		/// expression; GetExpressionInfo returns a fresh object instead.
		/// </summary>
		private static IExpressionElementInfo _currentExpressionElementInfo =
			new ExpressionElementInfo();

		/// <summary>
		/// Shared wrapper reused by GetJavaScriptExpressionElementInfo; each call replaces its
		/// Expression.
		/// </summary>
		private static IJavaScriptExpressionElementInfo _currentJavaScriptExpressionElementInfo =
			new JavaScriptExpressionElementInfo();

		/// <summary>
		/// Shared wrapper reused by GetStatementElementInfo; each call replaces its Statement,
		/// unlike GetStatementInfo which allocates.
		/// </summary>
		private static IStatementElementInfo _currentStatementElementInfo =
			new StatementElementInfo();

		/// <summary>
		/// Shared wrapper reused by GetJavaScriptStatementElementInfo; each call replaces its
		/// Statement.
		/// </summary>
		private static IJavaScriptStatementElementInfo _currentJavaScriptStatementElementInfo =
			new JavaScriptStatementElementInfo();

		/// <summary>
		/// Shared wrapper reused by GetCommentElementInfo; its Comment, Index and ProjectFile are
		/// all overwritten together on each call.
		/// </summary>
		private static ICommentElementInfo _currentCommentElementInfo =
			new CommentElementInfo();

		/// <summary>
		/// Shared wrapper reused by GetXmlCommentElementInfo, overwritten the same way as the
		/// comment wrapper above.
		/// </summary>
		private static IXmlCommentElementInfo _currentXmlCommentElementInfo =
			new XmlCommentElementInfo();

		#endregion

		#region VisualStudioInfo
		
		/// <summary>
		/// Takes no input and allocates a new VisualStudioInfo on every call.
		/// </summary>
		public static IVisualStudioInfo GetVisualStudioInfo()
		{
			return new VisualStudioInfo();
		}

		#endregion

		#region SolutionInfo

		/// <summary>
		/// Returns null for a null solution, otherwise a new wrapper around it.
		/// </summary>
		public static ISolutionInfo GetSolutionInfo(ISolution solution)
		{
			if (solution != null)
			{
				ISolutionInfo solutionInfo =
					new SolutionInfo(solution);

				return solutionInfo;
			}

			return null;
		}

		#endregion

		#region ProjectInfo

		public static IProjectInfo GetProjectInfo(IProject project)
		{
			if (project != null)
			{
				IProjectInfo projectInfo =
					new ProjectInfo(project);

				return projectInfo;
			}

			return null;
		}

		/// <summary>
		/// Returns null for a null array; otherwise the result has the same length and order, and
		/// null entries stay null because GetProjectInfo maps null to null, e.g. [p0, null, p2]
		/// gives [info0, null, info2].
		/// </summary>
		public static IProjectInfo[] GetProjectInfoArray(IProject[] projects)
		{
			if (projects != null)
			{
				int count = projects.Length;

				IProjectInfo[] projectDescriptions =
					new IProjectInfo[count];

				for (int i = 0; i < count; i++)
				{
					projectDescriptions[i] = GetProjectInfo(projects[i]);
				}

				return projectDescriptions;
			}

			return null;
		}

		#endregion

		#region IAssemblyInfo

		/// <summary>
		/// Builds the assembly view from a project, not from an assembly object; null project gives
		/// null.
		/// </summary>
		public static IAssemblyInfo GetAssemblyInfo(IProject project)
		{
			if (project != null)
			{
				IAssemblyInfo assemblyInfo =
					new AssemblyInfo(project);

				return assemblyInfo;
			}

			return null;
		}

		#endregion

		#region ProjectFileInfo

		public static IProjectFileInfo GetProjectFileInfo(IProjectFile projectFile)
		{
			if (projectFile != null)
			{
				IProjectFileInfo projectFileInfo =
					new ProjectFileInfo(projectFile);

				return projectFileInfo;
			}

			return null;
		}

		/// <summary>
		/// Same length-preserving mapping as GetProjectInfoArray; null entries remain null in the
		/// result.
		/// </summary>
		public static IProjectFileInfo[] GetProjectFileInfoArray(IProjectFile[] projectFiles)
		{
			if (projectFiles != null)
			{
				int count = projectFiles.Length;

				IProjectFileInfo[] projectFileInfos =
					new IProjectFileInfo[count];

				for (int i = 0; i < count; i++)
				{
					projectFileInfos[i] = GetProjectFileInfo(projectFiles[i]);
				}

				return projectFileInfos;
			}

			return null;
		}

		#endregion

		#region NamespaceInfo

		public static INamespaceInfo GetNamespaceInfo(INamespace ns)
		{
			if (ns != null)
			{
				INamespaceInfo nsInfo =
					new NamespaceInfo(ns);

				return nsInfo;
			}

			return null;
		}

		/// <summary>
		/// Wraps one declaration of a namespace, as distinct from GetNamespaceInfo which wraps the
		/// namespace itself.
		/// </summary>
		public static INamespaceDeclarationInfo GetNamespaceDeclarationInfo(INamespaceDeclaration namespaceDeclaration)
		{
			if (namespaceDeclaration != null)
			{
				INamespaceDeclarationInfo provInfo =
					new NamespaceDeclarationInfo(namespaceDeclaration);

				return provInfo;
			}

			return null;
		}

		/// <summary>
		/// Length-preserving mapping; a null declaration produces a null slot.
		/// </summary>
		public static INamespaceDeclarationInfo[] GetNamespaceDeclarationInfoArray(INamespaceDeclaration[] namespaceDeclarations)
		{
			if (namespaceDeclarations != null)
			{
				int count = namespaceDeclarations.Length;

				INamespaceDeclarationInfo[] valColl =
					new INamespaceDeclarationInfo[count];

				for (int i = 0; i < count; i++)
				{
					valColl[i] = GetNamespaceDeclarationInfo(namespaceDeclarations[i]);
				}

				return valColl;
			}

			return null;
		}

		#endregion

		#region TypeInfo

		/// <summary>
		/// The first matching interface in this chain decides the wrapper, so a type implementing
		/// several of them gets the earliest one; ISystemClass and IClass both map to ClassInfo. A
		/// non-null type that matches none of the seven interfaces yields null.
		/// </summary>
		public static ITypeInfo GetTypeInfo(IType type)
		{
			if (type != null)
			{
				ITypeInfo typeInfo = null;

				if (type is ISystemClass)
				{
					typeInfo = new ClassInfo(type);
				}
				else if (type is IClass)
				{
					typeInfo = new ClassInfo(type);
				}
				else if (type is IInterface)
				{
					typeInfo = new InterfaceInfo(type);
				}
				else if (type is IDelegate)
				{
					typeInfo = new DelegateInfo(type);
				}
				else if (type is IEnum)
				{
					typeInfo = new EnumInfo(type);
				}
				else if (type is IModule)
				{
					typeInfo = new ModuleInfo(type);
				}
				else if (type is IStruct)
				{
					typeInfo = new StructInfo(type);
				}

				return typeInfo;
			}

			return null;
		}

		/// <summary>
		/// Unlike the other array methods this one filters: null inputs and types GetTypeInfo
		/// cannot classify are dropped, so the result can be shorter, e.g. [class, null,
		/// unmatchedType] gives a one-element array. An empty input gives an empty array, not null.
		/// </summary>
		public static ITypeInfo[] GetTypeInfoArray(IType[] types)
		{
			if (types != null)
			{
				int count = types.Length;

				// Collects only the non-null results before sizing the output array.
				ArrayList typeInfos =
					new ArrayList();

				for (int i = 0; i < count; i++)
				{
					if (types[i] != null)
					{
						ITypeInfo typeInfo = GetTypeInfo(types[i]);

						if (typeInfo != null)
						{
							typeInfos.Add(typeInfo);
						}
					}
				}

				ITypeInfo[] elements = null;

				// typeInfos was just created and is never null here, so an array is always
				// produced.
				if (typeInfos != null)
				{
					// Created with element type ITypeInfo so that ArrayList.CopyTo can store the
					// wrappers and the cast to ITypeInfo[] succeeds.
					elements = (ITypeInfo[])Array.CreateInstance(typeof(ITypeInfo), typeInfos.Count);

					typeInfos.CopyTo(elements, 0);
				}

				return elements;
			}

			return null;
		}
		#endregion

		#region ClassInfo

		/// <summary>
		/// Takes the specific class interface and skips the dispatch in GetTypeInfo, but still
		/// returns the general ITypeInfo.
		/// </summary>
		public static ITypeInfo GetClassInfo(IClass someClass)
		{
			if (someClass != null)
			{
				IClassInfo classInfo =
					new ClassInfo(someClass);

				return classInfo;
			}

			return null;
		}

		#endregion

		#region StructInfo

		/// <summary>
		/// Direct struct wrapper returned as ITypeInfo; null gives null.
		/// </summary>
		public static ITypeInfo GetStructInfo(IStruct someStruct)
		{
			if (someStruct != null)
			{
				IStructInfo structInfo =
					new StructInfo(someStruct);

				return structInfo;
			}

			return null;
		}

		#endregion

		#region InterfaceInfo

		public static ITypeInfo GetInterfaceInfo(IInterface someInterface)
		{
			if (someInterface != null)
			{
				IInterfaceInfo interfaceInfo =
					new InterfaceInfo(someInterface);

				return interfaceInfo;
			}

			return null;
		}

		#endregion

		#region DelegateInfo

		public static ITypeInfo GetDelegateInfo(IDelegate someDelegate)
		{
			if (someDelegate != null)
			{
				IDelegateInfo delegateInfo =
					new DelegateInfo(someDelegate);

				return delegateInfo;
			}

			return null;
		}

		#endregion

		#region ModuleInfo

		public static ITypeInfo GetModuleInfo(IModule someModule)
		{
			if (someModule != null)
			{
				IModuleInfo moduleInfo =
					new ModuleInfo(someModule);

				return moduleInfo;
			}

			return null;
		}

		#endregion

		#region EnumInfo

		public static ITypeInfo GetEnumInfo(IEnum someEnum)
		{
			if (someEnum != null)
			{
				IEnumInfo enumInfo =
					new EnumInfo(someEnum);

				return enumInfo;
			}

			return null;
		}

		#endregion

		#region EnumItemInfo

		/// <summary>
		/// Wraps a single enum member; GetMemberInfo builds the same wrapper when given an
		/// IEnumMember.
		/// </summary>
		public static IEnumMemberInfo GetEnumMemberInfo(IEnumMember someEnumItem)
		{
			if (someEnumItem != null)
			{
				IEnumMemberInfo enumItemInfo =
					new EnumMemberInfo(someEnumItem);

				return enumItemInfo;
			}

			return null;
		}

		#endregion

		#region Constants

		/// <summary>
		/// Returned as the general IMemberInfo; null constant gives null.
		/// </summary>
		public static IMemberInfo GetConstantInfo(IConstant constant)
		{
			if (constant != null)
			{
				IConstantInfo constantInfo =
					new ConstantInfo(constant);

				return constantInfo;
			}

			return null;
		}

		#endregion

		#region FieldInfo

		public static IMemberInfo GetFieldInfo(IField field)
		{
			if (field != null)
			{
				IFieldInfo fieldInfo =
					new FieldInfo(field);

				return fieldInfo;
			}

			return null;
		}

		#endregion

		#region JavaScriptGlobalVariableInfo

		/// <summary>
		/// Builds a global-variable wrapper; GetJavaScriptVariableInfo wraps the same
		/// IScriptVariable type as an ordinary variable, so the caller picks the view.
		/// </summary>
		public static IJavaScriptGlobalVariableInfo GetJavaScriptGlobalVariableInfo(IScriptVariable var)
		{
			if (var != null)
			{
				IJavaScriptGlobalVariableInfo globalVariableInfo =
					new JavaScriptGlobalVariableInfo(var);

				return globalVariableInfo;
			}

			return null;
		}

		#endregion

		#region EventInfo

		public static IMemberInfo GetEventInfo(IEvent ev)
		{
			if (ev != null)
			{
				IEventInfo eventInfo =
					new EventInfo(ev);

				return eventInfo;
			}

			return null;
		}

		#endregion

		#region MethodInfo

		/// <summary>
		/// Anonymous methods are tested first so they get AnonymousMethodInfo; every other non-null
		/// method gets MethodInfo.
		/// </summary>
		public static IMethodInfo GetMethodInfo(IMethod method)
		{
			if (method != null)
			{
				IMethodInfo methodInfo = null;

				if (method is IAnonymousMethod)
				{
					methodInfo = new AnonymousMethodInfo(method);
				}
				else
				{
					methodInfo = new MethodInfo(method);
				}

				return methodInfo;
			}

			return null;
		}

		#endregion

		#region FunctionInfo

		/// <summary>
		/// Wraps a script function; its parameters can later be wrapped with this result as their
		/// parent.
		/// </summary>
		public static IJavaScriptFunctionInfo GetJavaScriptFunctionInfo(IScriptFunction function)
		{
			if (function != null)
			{
				IJavaScriptFunctionInfo functionInfo =
					new JavaScriptFunctionInfo(function);

				return functionInfo;
			}

			return null;
		}

		#endregion

		#region OperatorInfo

		public static IMemberInfo GetOperatorInfo(IOperator op)
		{
			if (op != null)
			{
				IOperatorInfo operatorInfo =
					new OperatorInfo(op);

				return operatorInfo;
			}

			return null;
		}

		#endregion

		#region PropertyInfo

		public static IMemberInfo GetPropertyInfo(IProperty property)
		{
			if (property != null)
			{
				IPropertyInfo propertyInfo =
					new PropertyInfo(property);

				return propertyInfo;
			}

			return null;
		}

		#endregion

		#region IndexerInfo

		public static IMemberInfo GetIndexerInfo(IIndexer idx)
		{
			if (idx != null)
			{
				IIndexerInfo indexerInfo =
					new IndexerInfo(idx);

				return indexerInfo;
			}

			return null;
		}

		#endregion

		#region MemberInfo

		/// <summary>
		/// The checks are independent rather than an else-if chain, so when a member matches
		/// several interfaces the last assignment wins; for example a member that is both IField
		/// and IProperty ends up as PropertyInfo. A member matching none of the checked interfaces
		/// yields null.
		/// </summary>
		public static IMemberInfo GetMemberInfo(IMember member)
		{
			if (member != null)
			{
				IMemberInfo memberInfo = null;

				IConstant constant = member as IConstant;

				if (constant != null)
				{
					memberInfo = new ConstantInfo(constant);
				}

				IEnumMember enumMember = member as IEnumMember;

				if (enumMember != null)
				{
					memberInfo = new EnumMemberInfo(enumMember);
				}

				IEvent ev = member as IEvent;

				if (ev != null)
				{
					memberInfo = new EventInfo(ev);
				}

				IField field = member as IField;

				if (field != null)
				{
					memberInfo = new FieldInfo(field);
				}

				IIndexer indexer = member as IIndexer;

				if (indexer != null)
				{
					memberInfo = new IndexerInfo(indexer);
				}

				// Only here is there an else: the method checks run just when the member is not an
				// operator, and within them anonymous methods take priority over plain methods.
				IOperator op = member as IOperator;

				if (op != null)
				{
					memberInfo = new OperatorInfo(op);
				}
				else
				{
					IAnonymousMethod anonMethod = member as IAnonymousMethod;

					if (anonMethod != null)
					{
						memberInfo = new AnonymousMethodInfo(anonMethod);
					}
					else
					{
						IMethod method = member as IMethod;

						if (method != null)
						{
							memberInfo = new MethodInfo(method);
						}
					}
				}

				// Checked last, so a property match overrides any wrapper chosen above.
				IProperty property = member as IProperty;

				if (property != null)
				{
					memberInfo = new PropertyInfo(property);
				}

				return memberInfo;
			}

			return null;
		}

		/// <summary>
		/// Keeps the input length; null members and unclassified members both leave null slots.
		/// </summary>
		public static IMemberInfo[] GetMemberInfoArray(IMember[] members)
		{
			if (members != null)
			{
				int count = members.Length;

				IMemberInfo[] memberElements =
					new IMemberInfo[count];

				for (int i = 0; i < count; i++)
				{
					memberElements[i] = GetMemberInfo(members[i]);
				}

				return memberElements;
			}

			return null;
		}

		#endregion

		#region CodeElement

		/// <summary>
		/// Tries member, type, namespace declaration and type declaration in that order and returns
		/// on the first match; any other object, or null, yields null.
		/// </summary>
		public static ICodeElementInfo GetCodeElement(object element)
		{
			if (element != null)
			{
				IMember member = element as IMember;

				if (member != null)
				{
					return GetMemberInfo(member);
				}

				IType type = element as IType;

				if (type != null)
				{
					return GetTypeInfo(type);
				}

				INamespaceDeclaration namespaceDeclaration = element as INamespaceDeclaration;

				if (namespaceDeclaration != null)
				{
					return GetNamespaceDeclarationInfo(namespaceDeclaration);
				}

				ITypeDeclaration typeDeclaration = element as ITypeDeclaration;

				// A type declaration is reported through its Parent type, so the result is a type
				// wrapper rather than one for the declaration itself.
				if (typeDeclaration != null)
				{
					return GetTypeInfo(typeDeclaration.Parent);
				}
			}

			return null;
		}

		#endregion

		#region ParameterInfo

		/// <summary>
		/// Creates a parameter wrapper with no owning member; the two-argument overload attaches
		/// one.
		/// </summary>
		public static IParameterInfo GetParameterInfo(IParameter parameter)
		{
			if (parameter != null)
			{
				IParameterInfo parameterInfo =
					new ParameterInfo(parameter);

				return parameterInfo;
			}

			return null;
		}

		public static IJavaScriptParameterInfo GetJavaScriptParameterInfo(IScriptParameter parameter)
		{
			if (parameter != null)
			{
				IJavaScriptParameterInfo parameterInfo =
					new JavaScriptParameterInfo(parameter);

				return parameterInfo;
			}

			return null;
		}

		/// <summary>
		/// Attaches the owning script function so the wrapper knows its parent.
		/// </summary>
		public static IJavaScriptParameterInfo GetJavaScriptParameterInfo(IScriptParameter parameter, IJavaScriptFunctionInfo parent)
		{
			if (parameter != null)
			{
				IJavaScriptParameterInfo parameterInfo =
					new JavaScriptParameterInfo(parameter, parent);

				return parameterInfo;
			}

			return null;
		}

		/// <summary>
		/// Links the parameter to the member wrapper that owns it.
		/// </summary>
		public static IParameterInfo GetParameterInfo(IParameter parameter, IMemberInfo methodInfo)
		{
			if (parameter != null)
			{
				IParameterInfo parameterInfo =
					new ParameterInfo(parameter, methodInfo);

				return parameterInfo;
			}

			return null;
		}

		/// <summary>
		/// Every parameter is linked to the same parent; null entries stay null in the result.
		/// </summary>
		public static IParameterInfo[] GetParameterInfoArray(IParameter[] parameters, IMemberInfo parent)
		{
			if (parameters != null)
			{
				int count = parameters.Length;

				IParameterInfo[] paramArray =
					new IParameterInfo[count];

				for (int i = 0; i < count; i++)
				{
					paramArray[i] = GetParameterInfo(parameters[i], parent);
				}

				return paramArray;
			}

			return null;
		}

		/// <summary>
		/// Reads the collection through Count and its indexer; each parameter gets the same parent
		/// function.
		/// </summary>
		public static IJavaScriptParameterInfo[] GetJavaScriptParameterInfoArray(ScriptParameterCollection parameters, IJavaScriptFunctionInfo parent)
		{
			if (parameters != null)
			{
				int count = parameters.Count;

				IJavaScriptParameterInfo[] paramArray =
					new IJavaScriptParameterInfo[count];

				for (int i = 0; i < count; i++)
				{
					paramArray[i] = GetJavaScriptParameterInfo(parameters[i], parent);
				}

				return paramArray;
			}

			return null;
		}

		#endregion

		#region LocalConstantInfo

		/// <summary>
		/// Wraps a local constant; null gives null.
		/// </summary>
		public static ILocalConstantInfo GetLocalConstantInfo(ILocalConstant constant)
		{
			if (constant != null)
			{
				ILocalConstantInfo constInfo =
					new LocalConstantInfo(constant);

				return constInfo;
			}

			return null;
		}

		/// <summary>
		/// Length-preserving mapping with null slots for null entries.
		/// </summary>
		public static ILocalConstantInfo[] GetLocalConstantInfoArray(ILocalConstant[] constants)
		{
			if (constants != null)
			{
				int count = constants.Length;

				ILocalConstantInfo[] valColl =
					new ILocalConstantInfo[count];

				for (int i = 0; i < count; i++)
				{
					valColl[i] = GetLocalConstantInfo(constants[i]);
				}

				return valColl;
			}

			return null;
		}

		#endregion

		#region VariableInfo

		public static IVariableInfo GetVariableInfo(IVariable variable)
		{
			if (variable != null)
			{
				IVariableInfo variableInfo =
					new VariableInfo(variable);

				return variableInfo;
			}

			return null;
		}

		public static IJavaScriptVariableInfo GetJavaScriptVariableInfo(IScriptVariable variable)
		{
			if (variable != null)
			{
				IJavaScriptVariableInfo variableInfo =
					new JavaScriptVariableInfo(variable);

				return variableInfo;
			}

			return null;
		}

		/// <summary>
		/// Maps each script variable through GetJavaScriptVariableInfo, so every element is an
		/// ordinary-variable wrapper, never a global one.
		/// </summary>
		public static IJavaScriptVariableInfo[] GetJavaScriptVariableInfoArray(IScriptVariable[] variables)
		{
			if (variables != null)
			{
				int count = variables.Length;

				IJavaScriptVariableInfo[] valColl =
					new IJavaScriptVariableInfo[count];

				for (int i = 0; i < count; i++)
				{
					valColl[i] = GetJavaScriptVariableInfo(variables[i]);
				}

				return valColl;
			}

			return null;
		}

		public static IVariableInfo[] GetVariableInfoArray(IVariable[] variables)
		{
			if (variables != null)
			{
				int count = variables.Length;

				IVariableInfo[] valColl =
					new IVariableInfo[count];

				for (int i = 0; i < count; i++)
				{
					valColl[i] = GetVariableInfo(variables[i]);
				}

				return valColl;
			}

			return null;
		}

		#endregion

		#region Statement

		/// <summary>
		/// Returns the shared instance after replacing its Statement; the object handed to an
		/// earlier caller is the same and now points at this statement.
		/// </summary>
		public static IJavaScriptStatementElementInfo GetJavaScriptStatementElementInfo(IScriptStatement statement)
		{
			if (statement != null)
			{
				_currentJavaScriptStatementElementInfo.Statement = statement;

				return _currentJavaScriptStatementElementInfo;
			}

			return null;
		}
		
		/// <summary>
		/// Same reuse as above for statements: one shared object, rebound on each non-null call.
		/// </summary>
		public static IStatementElementInfo GetStatementElementInfo(IStatement statement)
		{
			if (statement != null)
			{
				_currentStatementElementInfo.Statement = statement;

				return _currentStatementElementInfo;
			}

			return null;
		}

		/// <summary>
		/// Allocates a new wrapper per call, so results stay independent of later calls.
		/// </summary>
		public static IJavaScriptStatementInfo GetJavaScriptStatementInfo(IScriptStatement statement)
		{
			if (statement != null)
			{
				IJavaScriptStatementInfo statementInfo =
					new JavaScriptStatementInfo(statement);

				return statementInfo;
			}

			return null;
		}

		/// <summary>
		/// The array is created with the concrete JavaScriptStatementInfo element type, so it can
		/// only hold that class or null; writing another IJavaScriptStatementInfo into the returned
		/// array throws ArrayTypeMismatchException.
		/// </summary>
		public static IJavaScriptStatementInfo[] GetJavaScriptStatementInfoArray(ScriptStatementCollection statements)
		{
			if (statements != null)
			{
				int count = statements.Count;

				IJavaScriptStatementInfo[] valColl =
					new JavaScriptStatementInfo[count];

				for (int i = 0; i < count; i++)
				{
					valColl[i] = GetJavaScriptStatementInfo(statements[i]);
				}

				return valColl;
			}

			return null;
		}
		/// <summary>
		/// Allocates a new statement wrapper on each call, unlike GetStatementElementInfo.
		/// </summary>
		public static IStatementInfo GetStatementInfo(IStatement stmt)
		{
			if (stmt != null)
			{
				IStatementInfo statementInfo =
					new StatementInfo(stmt);

				return statementInfo;
			}

			return null;
		}

		/// <summary>
		/// Also created with the concrete StatementInfo element type, with the same storage rule as
		/// the script version.
		/// </summary>
		public static IStatementInfo[] GetStatementInfoArray(StatementCollection statements)
		{
			if (statements != null)
			{
				int count = statements.Count;

				IStatementInfo[] valColl =
					new StatementInfo[count];

				for (int i = 0; i < count; i++)
				{
					valColl[i] = GetStatementInfo(statements[i]);
				}

				return valColl;
			}

			return null;
		}

		/// <summary>
		/// Wraps a block; null gives null.
		/// </summary>
		public static IBlockInfo GetBlockInfo(IBlock block)
		{
			if (block != null)
			{
				IBlockInfo blockInfo =
					new BlockInfo(block);

				return blockInfo;
			}

			return null;
		}

		#endregion

		#region IExpression

		/// <summary>
		/// Rebinds and returns the shared script-expression wrapper.
		/// </summary>
		public static IJavaScriptExpressionElementInfo GetJavaScriptExpressionElementInfo(IScriptExpression expression)
		{
			if (expression != null)
			{
				_currentJavaScriptExpressionElementInfo.Expression = expression;

				return _currentJavaScriptExpressionElementInfo;
			}

			return null;
		}
		
		/// <summary>
		/// Rebinds and returns the shared expression wrapper; a previous result now refers to this
		/// expression.
		/// </summary>
		public static IExpressionElementInfo GetExpressionElementInfo(IExpression expression)
		{
			if (expression != null)
			{
				_currentExpressionElementInfo.Expression = expression;

				return _currentExpressionElementInfo;
			}

			return null;
		}

		/// <summary>
		/// New wrapper on every call.
		/// </summary>
		public static IJavaScriptExpressionInfo GetJavaScriptExpressionInfo(IScriptExpression expression)
		{
			if (expression != null)
			{
				IJavaScriptExpressionInfo expressionInfo =
					new JavaScriptExpressionInfo(expression);

				return expressionInfo;
			}

			return null;
		}

		/// <summary>
		/// Length-preserving mapping using fresh wrappers, so elements do not alias each other.
		/// </summary>
		public static IJavaScriptExpressionInfo[] GetJavaScriptExpressionsInfoArray(ScriptExpressionCollection expressions)
		{
			if (expressions != null)
			{
				int count = expressions.Count;

				IJavaScriptExpressionInfo[] valColl =
					new IJavaScriptExpressionInfo[count];

				for (int i = 0; i < count; i++)
				{
					valColl[i] = GetJavaScriptExpressionInfo(expressions[i]);
				}

				return valColl;
			}

			return null;
		}

		public static IExpressionInfo GetExpressionInfo(IExpression expression)
		{
			if (expression != null)
			{
				IExpressionInfo expressionInfo =
					new ExpressionInfo(expression);

				return expressionInfo;
			}

			return null;
		}

		/// <summary>
		/// Same mapping as the script version, producing one new ExpressionInfo per element.
		/// </summary>
		public static IExpressionInfo[] GetExpressionsInfoArray(ExpressionCollection expressions)
		{
			if (expressions != null)
			{
				int count = expressions.Count;

				IExpressionInfo[] valColl =
					new IExpressionInfo[count];

				for (int i = 0; i < count; i++)
				{
					valColl[i] = GetExpressionInfo(expressions[i]);
				}

				return valColl;
			}

			return null;
		}

		#endregion

		#region CommentInfo

		/// <summary>
		/// Only the comment is checked; index and projectFile are stored as given, possibly null.
		/// All three fields of the shared instance are replaced, so earlier results change too.
		/// </summary>
		public static ICommentElementInfo GetCommentElementInfo(IComment comment, int index, IProjectFile projectFile)
		{
			if (comment != null)
			{
				_currentCommentElementInfo.Comment = comment;
				_currentCommentElementInfo.Index = index;
				_currentCommentElementInfo.ProjectFile = projectFile;

				return _currentCommentElementInfo;
			}

			return null;
		}

		/// <summary>
		/// New object per call holding the comment, its index and the project file.
		/// </summary>
		public static ICommentInfo GetCommentInfo(IComment comment, int index, IProjectFile projectFile)
		{
			if (comment != null)
			{
				return new CommentInfo(comment, index, projectFile);
			}

			return null;
		}

		/// <summary>
		/// Same shared-instance behaviour as GetCommentElementInfo, using the XML comment wrapper.
		/// </summary>
		public static IXmlCommentElementInfo GetXmlCommentElementInfo(IComment comment, int index, IProjectFile projectFile)
		{
			if (comment != null)
			{
				_currentXmlCommentElementInfo.Comment = comment;
				_currentXmlCommentElementInfo.Index = index;
				_currentXmlCommentElementInfo.ProjectFile = projectFile;

				return _currentXmlCommentElementInfo;
			}

			return null;
		}

		/// <summary>
		/// Fresh XML comment wrapper per call.
		/// </summary>
		public static IXmlCommentInfo GetXmlCommentInfo(IComment comment, int index, IProjectFile projectFile)
		{
			if (comment != null)
			{
				return new XmlCommentInfo(comment, index, projectFile);
			}

			return null;
		}

		#endregion

		#region RegionInfo

		public static IRegionInfo GetRegionInfo(IRegion region)
		{
			if (region != null)
			{
				IRegionInfo regionInfo =
					new RegionInfo(region);

				return regionInfo;
			}

			return null;
		}

		/// <summary>
		/// Only region is checked; a null project file is passed on to LineInfo unchanged.
		/// </summary>
		public static ILineInfo GetLineInfo(IRegion region, IProjectFile projectFile)
		{
			if (region != null)
			{
				return new LineInfo(region, projectFile);
			}

			return null;
		}

		#endregion

		#region HTMLTagInfo

		/// <summary>
		/// Passes the whole tag collection along with the tag; the collection itself is not
		/// checked.
		/// </summary>
		public static IHtmlTagInfo GetHtmlTagInfo(ITag tag, TagCollection tags)
		{
			if (tag != null)
			{
				return new HtmlTagInfo(tag, tags);
			}

			return null;
		}

		#endregion

		#region IdentifierInfo

		/// <summary>
		/// Wraps one identifier; null gives null.
		/// </summary>
		public static IIdentifierInfo GetIdentifierInfo(IIdentifier identifier)
		{
			if (identifier != null)
			{
				IIdentifierInfo identifierInfo = new
					IdentifierInfo(identifier);

				return identifierInfo;
			}

			return null;
		}

		/// <summary>
		/// Length-preserving mapping; null identifiers leave null slots.
		/// </summary>
		public static IIdentifierInfo[] GetIdentifiersInfoArray(IIdentifier[] identifiers)
		{
			if (identifiers != null)
			{
				int count = identifiers.Length;

				IIdentifierInfo[] identifierInfos =
					new IIdentifierInfo[count];

				for (int i = 0; i < count; i++)
				{
					identifierInfos[i] = GetIdentifierInfo(identifiers[i]);
				}

				return identifierInfos;
			}

			return null;
		}

		#endregion

		#region ReturnTypeInfo

		/// <summary>
		/// Only returnType is checked; the file, parent type and member wrappers are passed through
		/// as given and may be null.
		/// </summary>
		public static IReturnTypeInfo GetReturnTypeInfo(
			IReturnType returnType,
			IProjectFileInfo projectFileInfo,
			ITypeInfo parentTypeInfo,
			IMemberInfo memberInfo)
		{
			if (returnType != null)
			{
				IReturnTypeInfo returnTypeInfo = new
					ReturnTypeInfo(returnType, projectFileInfo, parentTypeInfo, memberInfo);

				return returnTypeInfo;
			}

			return null;
		}

		#endregion

		#region CodeRegionInfo

		/// <summary>
		/// Wraps a preprocessor region together with the file it belongs to.
		/// </summary>
		public static ICodeRegionInfo GetCodeRegionInfo(IPPRegion ppRegion, IProjectFileInfo projectFileInfo)
		{
			if (ppRegion != null)
			{
				ICodeRegionInfo codeRegionInfo =
					new CodeRegionInfo(ppRegion, projectFileInfo);

				return codeRegionInfo;
			}

			return null;
		}

		/// <summary>
		/// Resolves the project file from its wrapper, asks the parser service for that file's
		/// compilation unit and wraps each of its preprocessor regions. A null result at any step
		/// (file info, project file, unit or region collection) makes the whole call return null.
		/// </summary>
		public static ICodeRegionInfo[] GetCodeRegionInfoArray(IProjectFileInfo projectFileInfo)
		{
			if (projectFileInfo != null)
			{
				IProjectFile projectFile = CodeElementFactory.GetProjectFile(projectFileInfo);

				if (projectFile != null)
				{
					// Requires an IParserService registered with ServiceManager; the lookup result
					// is cast and used without a null check.
					IParserService parserService =
						(IParserService)ServiceManager.Services.GetService(typeof(IParserService));

					ICompilationUnit unit = parserService.GetCompilationUnitFromProjectFile(projectFile);

					if (unit != null)
					{
						PPRegionCollection regions = unit.PPRegions;

						if (regions != null)
						{
							int count = regions.Count;

							CodeRegionInfo[] regionInfos =
								new CodeRegionInfo[count];

							for (int i = 0; i < count; i++)
							{
								// The cast holds because GetCodeRegionInfo constructs
								// CodeRegionInfo; a null region yields null, which casts without
								// error.
								regionInfos[i] = (CodeRegionInfo)GetCodeRegionInfo(regions[i], projectFileInfo);
							}

							return regionInfos;
						}
					}
				}
			}

			return null;
		}

		#endregion

		#region IAttributeSectionInfo

		public static IAttributeSectionInfo GetAttributeSectionInfo(IAttributeSection attributeSection)
		{
			if (attributeSection != null)
			{
				IAttributeSectionInfo attributeSectionInfo =
					new AttributeSectionInfo(attributeSection);

				return attributeSectionInfo;
			}

			return null;
		}

		public static IAttributeSectionInfo[] GetAttributeSectionInfoArray(IAttributeSection[] attributes)
		{
			if (attributes != null)
			{
				int count = attributes.Length;

				IAttributeSectionInfo[] attributeSectionInfos =
					new IAttributeSectionInfo[count];

				for (int i = 0; i < count; i++)
				{
					attributeSectionInfos[i] = GetAttributeSectionInfo(attributes[i]);
				}

				return attributeSectionInfos;
			}

			return null;
		}

		#endregion

		#region IAttributeInfo

		/// <summary>
		/// Convenience overload that leaves the attribute without a parent section.
		/// </summary>
		public static IAttributeInfo GetAttributeInfo(IAttribute attribute)
		{
			return GetAttributeInfo(attribute, null);
		}

		public static IAttributeInfo GetAttributeInfo(IAttribute attribute, IAttributeSectionInfo parentSection)
		{
			if (attribute != null)
			{
				IAttributeInfo attributeInfo =
					new AttributeInfo(attribute, parentSection);

				return attributeInfo;
			}

			return null;
		}

		/// <summary>
		/// Every attribute is linked to the same parent section; null entries stay null.
		/// </summary>
		public static IAttributeInfo[] GetAttributeInfoArray(IAttribute[] attributes, IAttributeSectionInfo parentSection)
		{
			if (attributes != null)
			{
				int count = attributes.Length;

				IAttributeInfo[] attributeInfos =
					new IAttributeInfo[count];

				for (int i = 0; i < count; i++)
				{
					attributeInfos[i] = GetAttributeInfo(attributes[i], parentSection);
				}

				return attributeInfos;
			}

			return null;
		}

		#endregion

		#region IXamlTagInfo

		/// <summary>
		/// Only projectFile is checked; the tag must appear in the compilation unit's ServerTags,
		/// and its position there is stored, e.g. the third server tag gets index 2. A tag not in
		/// the list, or a file with no tags or no unit, gives null.
		/// </summary>
		public static IXamlTagInfo GetXamlTagInfo(IXamlTag tag, IProjectFile projectFile)
		{
			if (projectFile != null)
			{
				IParserService parserService =
					(IParserService)ServiceManager.Services.GetService(typeof(IParserService));

				ICompilationUnit unit = parserService.GetCompilationUnitFromProjectFile(projectFile);

				if (unit != null)
				{
					if (unit.ServerTags != null && unit.ServerTags.Count > 0)
					{
						int index = unit.ServerTags.IndexOf(tag);

						if (index >= 0)
						{
							return new XamlTagInfo(
								tag, GetProjectFileInfo(projectFile), index);
						}
					}
				}
			}

			return null;
		}

		#endregion

		#region XamlTagAttributeInfo

		/// <summary>
		/// Works only for attributes whose parent is an IXamlTag that GetXamlTagInfo can locate;
		/// the result holds the attribute name and the tag wrapper, otherwise null.
		/// </summary>
		public static IXamlTagAttributeInfo GetXamlTagAttributeInfo(ITagAttribute tagAttribute, IProjectFile projectFile)
		{
			if (tagAttribute != null)
			{
				IXamlTag tag = tagAttribute.Parent as IXamlTag;

				if (tag != null)
				{
					IXamlTagInfo xamlTagInfo =
						GetXamlTagInfo(tag, projectFile);

					if (xamlTagInfo != null)
					{
						return new XamlTagAttributeInfo(tagAttribute.Name, xamlTagInfo);
					}
				}
			}

			return null;
		}

		#endregion
	}
}
