/*
 * Queries the parser service's code model to gather classes, delegates and enums, to test
 * inheritance and to collect identifiers, and adds two Visual Studio helpers that reach a text
 * view from a window frame. Each method fetches IParserService or IHandledExceptionService from
 * ServiceManager.Services when it is called, so none of these classes keeps state of its own. Base
 * classes are filled in lazily: the inheritance checks ask the parser to update a class before
 * they read its BaseClasses, and the collectors add matches to a ClassBaseCollection that the
 * caller owns. The last class works out the text span of one declarator inside a local variable or
 * constant declaration statement, using its neighbours' regions.
 */
namespace TalreLio.Refactoring.Utils
{
    using System;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;

    /// <summary>
    /// Has no fields and an empty Dispose, so a using block around it releases nothing; all of the
    /// work goes through the parser service on each call.
    /// </summary>
    public sealed class ClassHelper : IDisposable
    {
        //--------------------------------------------------------------------------------
        public ClassHelper()
        { }

        //--------------------------------------------------------------------------------
        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion

        //--------------------------------------------------------------------------------
        public void GetClassesFromSolution(
            ISolution currentSolution, IProject currentProject, IClassBase currentClass,
            ClassBaseCollection classes, bool processInheritedClasses)
        {
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(
                typeof(IParserService));
            // The name is passed on below because the referenced-project test on another project
            // is given a project name, not a project object.
            string currentProjectName = currentProject.Name;

            ClassListDictionary classInterfaces = parserService.Classes;
            // i holds the count read once at the start, so n walks indices 0 to i-1 of the
            // parser's class list, and matches reach classes in that order.
            for(int i = classInterfaces.Count, n = 0; n < i; n++)
            {
                IClassInterface classInterface = classInterfaces[n];
                // The class being examined and system classes are never candidates; the first test
                // compares by reference.
                if(classInterface == currentClass || classInterface is ISystemClass)
                {
                    continue;
                }

                // Only the first declaration is consulted, so a class declared in several parts
                // counts as belonging to the project of its first part.
                IProject parserServiceCurrentProject =
                    classInterface.TypeDeclarations.FirstDeclaration.Unit.Project;
                // A class is kept when it lives in the current project or when its project
                // references a project with the current project's name. For example, with current
                // project Core, a class in App that references Core is kept, while a class in an
                // unrelated Tools project is skipped.
                if(parserServiceCurrentProject != currentProject &&
                   !parserServiceCurrentProject.IsContainsReferencedProject(currentProjectName))
                {
                    continue;
                }

                // When processInheritedClasses is false, every class that passed the filters is
                // added; when it is true, only those whose base chain reaches currentClass are
                // added.
                SetClassBaseCollectionFromClasses(
                    currentClass,
                    classInterface,
                    classes,
                    processInheritedClasses);
            }
        }

        //--------------------------------------------------------------------------------
        public void GetClassesFromProject(
            IProject currentProject, IClassBase currentClass,
            ClassBaseCollection classes, bool processInheritedClasses)
        {
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(
                typeof(IParserService));
            ClassListDictionary classInterfaces = parserService.Classes;
            for(int i = classInterfaces.Count, n = 0; n < i; n++)
            {
                IClassInterface classInterface = classInterfaces[n];
                if(classInterface == currentClass || classInterface is ISystemClass)
                {
                    continue;
                }

                // Unlike the solution variant, classes in referencing projects are left out: only
                // classes whose first declaration sits in currentProject itself reach the helper.
                if(classInterface.TypeDeclarations.FirstDeclaration.Unit.Project == currentProject)
                {
                    SetClassBaseCollectionFromClasses(
                        currentClass,
                        classInterface,
                        classes,
                        processInheritedClasses);
                }
            }
        }

        //--------------------------------------------------------------------------------
        public static bool IsInheritedFrom(
            IClassInterface currentClass, string fullTypeName, bool processBaseTypes)
        {
            // Name comparison defaults to case-sensitive when the first declaration has no unit,
            // and otherwise follows the project's CaseSensitive setting.
            bool caseSensitive = true;
            // A null class, or one with no declarations, is never treated as inheriting from
            // anything.
            if(currentClass?.TypeDeclarations == null || currentClass.TypeDeclarations.Count == 0)
            {
                return false;
            }
            ITypeDeclaration typeDeclaration = currentClass.TypeDeclarations.FirstDeclaration;
            if(typeDeclaration.Unit != null)
            {
                caseSensitive = typeDeclaration.Unit.Project.CaseSensitive;
            }
            // When BaseTypes is non-empty but BaseClasses is empty, BaseClasses has not been
            // filled in yet, so the parser is asked to update this class before the loop reads it.
            if(currentClass.BaseTypes?.Count > 0 && currentClass.BaseClasses != null &&
               currentClass.BaseClasses.Count == 0)
            {
                IParserService parserService = (IParserService)ServiceManager.Services.GetService(
                    typeof(IParserService));
                parserService.UpdateClassInterfaceBaseTypesAndMembers(
                    currentClass, caseSensitive, true);
            }
            // Only direct base classes are walked here; deeper ancestors are reached through the
            // recursive call when processBaseTypes is true.
            ClassCollection classBases = currentClass.BaseClasses;
            for(int i = classBases.Count, n = 0; n < i; n++)
            {
                IClassInterface classBase = classBases[n];
                // A base class that reports currentClass among its own base types is skipped
                // entirely: it is neither matched nor recursed into.
                if(!classBase.HasBaseType(currentClass))
                {
                    if(classBase.FullyQualifiedName != null && fullTypeName != null)
                    {
                        // The upper-cased equality is a quick filter, and the culture-aware
                        // String.Compare then decides. For example, base System.Object and
                        // fullTypeName system.object pass the filter, but in a case-sensitive
                        // project Compare returns non-zero, so they do not match.
                        if(classBase.FullyQualifiedName.ToUpper() == fullTypeName.ToUpper())
                        {
                            // ignoreCase is !caseSensitive, so case is ignored only for
                            // case-insensitive projects, and the culture comes from
                            // RefactoringManager.Instance.Culture.
                            if(String.Compare(
                                   classBase.FullyQualifiedName,
                                   fullTypeName,
                                   !caseSensitive,
                                   TalreLio.Refactoring.Resources.RefactoringManager.Instance.Culture
                              ) == 0)
                            {
                                return true;
                            }
                        }
                    }
                    // A base class whose fully qualified name equals currentClass's own name,
                    // under the same case rule, is skipped without recursion, so a class is never
                    // walked again through its own name.
                    if(classBase.FullyQualifiedName != null)
                    {
                        if(currentClass.FullyQualifiedName != null)
                        {
                            if(classBase.FullyQualifiedName.ToUpper() ==
                               currentClass.FullyQualifiedName.ToUpper())
                            {
                                if(String.Compare(
                                       classBase.FullyQualifiedName,
                                       currentClass.FullyQualifiedName,
                                       !caseSensitive,
                                       TalreLio.Refactoring.Resources.RefactoringManager.Instance.
                                          Culture
                                  ) == 0)
                                {
                                    continue;
                                }
                            }
                        }
                    }
                    // The recursive call always passes true, so once the search is enabled it
                    // covers the whole ancestor chain; bases with no BaseTypes are treated as
                    // leaves and are not descended into.
                    if(processBaseTypes)
                    {
                        if(classBase?.BaseTypes?.Count > 0)
                        {
                            if(IsInheritedFrom(classBase, fullTypeName, true))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            // Reached when no direct base, and no indirect base if processBaseTypes allowed them,
            // matched fullTypeName.
            return false;
        }

        //--------------------------------------------------------------------------------
        public bool IsInheritedFrom(IClassInterface currentClass, IClassInterface searchedClass)
        {
            // Either argument being null gives false. Matching in this overload is by object
            // reference, not by name.
            if(currentClass != null && searchedClass != null)
            {
                // Same lazy fill as the static overload: this class's BaseClasses is updated when
                // base types are declared but none have been resolved yet.
                if(currentClass.BaseTypes?.Count > 0 && currentClass.BaseClasses != null &&
                   currentClass.BaseClasses.Count == 0)
                {
                    ITypeDeclaration typeDeclaration =
                        currentClass.TypeDeclarations.FirstDeclaration;
                    bool caseSensitive = true;
                    if(typeDeclaration.Unit != null)
                    {
                        caseSensitive = typeDeclaration.Unit.Project.CaseSensitive;
                    }
                    IParserService parserService = (IParserService)ServiceManager.Services.GetService(
                        typeof(IParserService));
                    parserService.UpdateClassInterfaceBaseTypesAndMembers(
                        currentClass, caseSensitive, true);
                }
                ClassCollection classBases = currentClass.BaseClasses;
                for(int i = classBases.Count, n = 0; n < i; n++)
                {
                    IClassInterface classBase = classBases[n];
                    // A direct base that is the searched class ends the search with true.
                    if(classBase == searchedClass)
                    {
                        return true;
                    }
                    // A class listed as its own base is not searched again. Any other base with
                    // non-empty BaseTypes is searched depth first, and the first hit returns true.
                    if(classBase != currentClass)
                    {
                        if(classBase?.BaseTypes?.Count > 0)
                        {
                            if(IsInheritedFrom(classBase, searchedClass))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        //--------------------------------------------------------------------------------
        public static IClassInterface FindTypeDerivedFromType(
            IClassInterface classInterface, bool isCaseSensitive)
        {
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(
                typeof(IParserService));
            ClassListDictionary classInterfaces = parserService.Classes;
            // When the parser has no class list, the result is null.
            if(classInterfaces != null)
            {
                for(int i = classInterfaces.Count, n = 0; n < i; n++)
                {
                    IClassInterface currentClassInterface = classInterfaces[n];
                    // Only ClassType.Class entries can be returned; structs, interfaces and other
                    // kinds are skipped. UpdateBaseClasses runs on every class visited, before its
                    // BaseClasses is read.
                    if(currentClassInterface.ClassType == ClassType.Class)
                    {
                        parserService.UpdateBaseClasses(currentClassInterface, isCaseSensitive);

                        ClassCollection baseClasses = currentClassInterface.BaseClasses;
                        if(baseClasses != null && baseClasses.Count > 0)
                        {
                            for(int j = baseClasses.Count, k = 0; k < j; k++)
                            {
                                // Returns the first class, in parser list order, whose direct
                                // BaseClasses contains classInterface by reference. Indirect
                                // descendants are not found, and null means there was no match.
                                if(baseClasses[k] == classInterface)
                                {
                                    return currentClassInterface;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        //--------------------------------------------------------------------------------
        public static IClassInterface FindTypeImplementsInterface(
            IClassInterface classInterface, bool isCaseSensitive)
        {
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(
                typeof(IParserService));
            ClassListDictionary classInterfaces = parserService.Classes;
            if(classInterfaces != null)
            {
                for(int i = classInterfaces.Count, n = 0; n < i; n++)
                {
                    IClassInterface currentClassInterface = classInterfaces[n];
                    // Unlike FindTypeDerivedFromType, structs and interfaces are scanned as well;
                    // other kinds fall through the switch untouched.
                    switch(currentClassInterface.ClassType)
                    {
                        //find base classes from class, struct and interface
                        case ClassType.Class:
                        case ClassType.Struct:
                        case ClassType.Interface:

                            //fill class BaseClasses collection
                            parserService.UpdateBaseClasses(
                                currentClassInterface, isCaseSensitive);

                            //check for class implementing the classInterface
                            ClassCollection baseClasses = currentClassInterface.BaseClasses;
                            if(baseClasses != null && baseClasses.Count > 0)
                            {
                                for(int j = baseClasses.Count, k = 0; k < j; k++)
                                {
                                    // The first hit in list order wins, and only direct
                                    // BaseClasses entries are checked, so a type that reaches
                                    // classInterface only through one of its bases is not
                                    // returned.
                                    if(baseClasses[k] == classInterface)
                                    {
                                        return currentClassInterface;
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            return null;
        }

        //--------------------------------------------------------------------------------
        private void SetClassBaseCollectionFromClasses(
            IClassBase currentClass, IClassInterface classInterface, ClassBaseCollection classes,
            bool processInheritedClasses)
        {
            // currentClass is cast with as. When it is not an IClassInterface the cast yields
            // null, IsInheritedFrom returns false, and in inherited mode nothing is added.
            if(processInheritedClasses)
            {
                if(IsInheritedFrom(classInterface, currentClass as IClassInterface))
                {
                    classes.Add(classInterface);
                }
            }
            else
            {
                classes.Add(classInterface);
            }
        }
    }

    /// <summary>
    /// The constructor is private and every member is static, so this class is used without
    /// instances.
    /// </summary>
    public sealed class DocumentWindowHelper
    {
        //--------------------------------------------------------------------------------
        private DocumentWindowHelper()
        { }

        #region Public methods

        //--------------------------------------------------------------------------------
        public static Microsoft.VisualStudio.TextManager.Interop.IVsCodeWindow
        GetCodeWindowFromWindowFrame(Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame pFrame)
        {
            object retObj;
            // Asks the frame for its document view object; whether that worked is judged only by
            // the type of retObj afterwards.
            pFrame.GetProperty((int)
                               (Microsoft.VisualStudio.Shell.Interop.__VSFPROPID.
                                   VSFPROPID_DocView), out retObj);

            // Returns null when the document view is missing or is not an IVsCodeWindow.
            return retObj as Microsoft.VisualStudio.TextManager.Interop.IVsCodeWindow;
        }

        //--------------------------------------------------------------------------------
        public static Microsoft.VisualStudio.TextManager.Interop.IVsTextView
        GetTextViewFromWindowFrame(Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame pFrame)
        {
            Microsoft.VisualStudio.TextManager.Interop.IVsTextView textView = null;
            Microsoft.VisualStudio.TextManager.Interop.IVsCodeWindow codeWindow =
                GetCodeWindowFromWindowFrame(pFrame);

            if(codeWindow != null)
            {
                // The primary view is tried first, and the secondary view only when the primary
                // comes back null; success is judged by textView alone, not by the returned codes.
                int code = codeWindow.GetPrimaryView(
                    out textView);

                if(textView == null)
                {
                    int code2 = codeWindow.GetSecondaryView(out textView);
                }
            }

            // Null when the frame has no code window or when neither view is available.
            return textView;
        }

        #endregion
    }

    /// <summary>
    /// The work is done by static methods, each of which fills an out IdentifierCollection and logs
    /// exceptions instead of passing them to the caller.
    /// </summary>
    public sealed class IdentifierHelper
    {
        //--------------------------------------------------------------------------------
        public IdentifierHelper()
        { }

        //--------------------------------------------------------------------------------
        public static void GetIdentifiersFromMember(
            IMember codeMember, out IdentifierCollection identifiers)
        {
            // The out collection is created before any check, so callers always get a non-null
            // collection, which is empty for a null member.
            identifiers = new IdentifierCollection();
            if(codeMember == null)
            {
                return;
            }

            try
            {
                IdentifierCollection declarationIdentifiers = codeMember.Identifiers;
                // The declaration identifier goes first, and only when Identifiers does not
                // already contain it, so it appears once; for example, with Identifiers [x1, x2]
                // the result is [decl, x1, x2].
                if(declarationIdentifiers.IndexOf(codeMember.DeclarationIdentifier) < 0)
                {
                    identifiers.Add(codeMember.DeclarationIdentifier);
                }
                identifiers.AddRange(declarationIdentifiers);
            }
            catch(Exception exception)
            {
                // Any exception is logged through the handled-exception service and not rethrown;
                // identifiers then keeps whatever was added before the failure.
                IHandledExceptionService exceptionService =
                    (IHandledExceptionService)ServiceManager.Services.GetService(
                        typeof(IHandledExceptionService));

                exceptionService.LogExceptionHandler(exception);
            }
        }

        //--------------------------------------------------------------------------------
        public static void GetIdentifiersFromType(
            IProjectFile projectFile, IClassBase codeType, out IdentifierCollection identifiers)
        {
            identifiers = new IdentifierCollection();

            if(codeType == null)
            {
                return;
            }

            try
            {
                // The declaration is looked up by the file's full name, so for a type declared in
                // several files only the declaration in projectFile is used; a null projectFile
                // ends in the catch block.
                identifiers.Add(codeType.TypeDeclarations[projectFile.FullName].DeclarationIdentifier);
                IClassInterface classInterface = codeType as IClassInterface;
                if(classInterface != null)
                {
                    // Type parameters add the declaration identifier of each of their
                    // declarations, and parameters with no declarations are skipped.
                    ClassBaseCollection typeParams = classInterface.TypeParameters;
                    for(int i = typeParams.Count, n = 0; n < i; n++)
                    {
                        IClassBase param = typeParams[n];
                        if(param.TypeDeclarations == null)
                        {
                            continue;
                        }

                        for(int j = param.TypeDeclarations.Count, k = 0; k < j; k++)
                        {
                            ITypeDeclaration typeDeclaration = param.TypeDeclarations[k];
                            identifiers.Add(typeDeclaration.DeclarationIdentifier);
                        }
                    }
                }
            }
            catch(Exception exception)
            {
                IHandledExceptionService exceptionService =
                    (IHandledExceptionService)ServiceManager.Services.GetService(
                        typeof(IHandledExceptionService));

                exceptionService.LogExceptionHandler(exception);
            }
        }

        //--------------------------------------------------------------------------------
        public static void GetIdentifiersFromNamespace(
            INamespaceDeclaration namespaceObject, out IdentifierCollection identifiers)
        {
            identifiers = new IdentifierCollection();
            if(namespaceObject == null)
            {
                return;
            }

            try
            {
                // All of the namespace's declaration identifiers are appended in one call, after
                // the null check above.
                identifiers.AddRange(namespaceObject.DeclarationIdentifiers);
            }
            catch(Exception exception)
            {
                IHandledExceptionService exceptionService =
                    (IHandledExceptionService)ServiceManager.Services.GetService(
                        typeof(IHandledExceptionService));

                exceptionService.LogExceptionHandler(exception);
            }
        }
    }
}

namespace ExpressionEvaluatorSupport
{
	/// <summary>
	/// All members of this class are static and add delegate types from the parser service to a
	/// ClassBaseCollection supplied by the caller: either every delegate, one project's delegates,
	/// or those nested in one class.
	/// </summary>
	internal sealed class DelegateCollector
	{
		public DelegateCollector()
		{
		}

		//--------------------------------------------------------------------------------
		public static void AddAllDelegates(TalreLio.CodeObjectModel.Reflection.ClassBaseCollection classes)
		{
			// The parser service is fetched on every call, and the collection is only appended to,
			// never cleared, so anything already in it stays.
			TalreLio.CodeObjectModel.Reflection.DelegateListDictionary delegates =
			((TalreLio.CodeObjectModel.Reflection.IParserService)
				TalreLio.Core.Services.ServiceManager.Services.GetService(
					typeof(TalreLio.CodeObjectModel.Reflection.IParserService))).Delegates;
			for(int count = delegates.Count, n = 0; n < count; n++)
			{
				TalreLio.CodeObjectModel.Reflection.IDelegate delegateType = delegates[n];
				classes.Add(delegateType);
			}
		}

		//--------------------------------------------------------------------------------
		public static void AddProjectDelegates(
		TalreLio.CodeObjectModel.Reflection.IProject project, TalreLio.CodeObjectModel.Reflection.ClassBaseCollection classes)
		{
			TalreLio.CodeObjectModel.Reflection.DelegateListDictionary delegates =
			((TalreLio.CodeObjectModel.Reflection.IParserService)
				TalreLio.Core.Services.ServiceManager.Services.GetService(
					typeof(TalreLio.CodeObjectModel.Reflection.IParserService))).Delegates;
			for(int count = delegates.Count, n = 0; n < count; n++)
			{
				TalreLio.CodeObjectModel.Reflection.IDelegate delegateType = delegates[n];
				// Project membership is decided by the project file of the first declaration,
				// matched by reference against project.
				if(delegateType.TypeDeclarations.FirstDeclaration.ProjectFile.Project == project)
				{
					classes.Add(delegateType);
				}
			}
		}

		//--------------------------------------------------------------------------------
		public static void AddInnerDelegates(
		TalreLio.CodeObjectModel.Reflection.IClassInterface classInterface, TalreLio.CodeObjectModel.Reflection.ClassBaseCollection classes)
		{
			// A null class adds nothing; otherwise every entry in its InnerDelegates is appended.
			if(classInterface != null)
			{
				TalreLio.CodeObjectModel.Reflection.DelegateCollection innerDelegates = classInterface.InnerDelegates;
				for(int count = innerDelegates.Count, n = 0; n < count; n++)
				{
					TalreLio.CodeObjectModel.Reflection.IDelegate delegateType = innerDelegates[n];
					classes.Add(delegateType);
				}
			}
		}
	}
}

namespace ExpressionEvaluatorSupport
{
	/// <summary>
	/// Follows the same pattern as DelegateCollector but for enums: all enums, one project's enums,
	/// or a class's inner enums, appended to the caller's collection.
	/// </summary>
	internal sealed class EnumCollector
	{
		public EnumCollector()
		{
		}

		//--------------------------------------------------------------------------------
		public static void AddAllEnums(TalreLio.CodeObjectModel.Reflection.ClassBaseCollection classes)
		{
			// The parser service is fetched on every call, and classes is appended to without
			// being cleared.
			TalreLio.CodeObjectModel.Reflection.EnumListDictionary enums =
			((TalreLio.CodeObjectModel.Reflection.IParserService)
				TalreLio.Core.Services.ServiceManager.Services.GetService(
					typeof(TalreLio.CodeObjectModel.Reflection.IParserService))).Enums;
			for(int count = enums.Count, n = 0; n < count; n++)
			{
				TalreLio.CodeObjectModel.Reflection.IEnum enumType = enums[n];
				classes.Add(enumType);
			}
		}

		//--------------------------------------------------------------------------------
		public static void AddProjectEnums(
		TalreLio.CodeObjectModel.Reflection.IProject project, TalreLio.CodeObjectModel.Reflection.ClassBaseCollection classes)
		{
			TalreLio.CodeObjectModel.Reflection.EnumListDictionary enums =
			((TalreLio.CodeObjectModel.Reflection.IParserService)
				TalreLio.Core.Services.ServiceManager.Services.GetService(
					typeof(TalreLio.CodeObjectModel.Reflection.IParserService))).Enums;
			for(int count = enums.Count, n = 0; n < count; n++)
			{
				TalreLio.CodeObjectModel.Reflection.IEnum enumType = enums[n];
				// An enum belongs to the project of its first declaration's project file, compared
				// by reference.
				if(enumType.TypeDeclarations.FirstDeclaration.ProjectFile.Project == project)
				{
					classes.Add(enumType);
				}
			}
		}

		//--------------------------------------------------------------------------------
		public static void AddInnerEnums(
		TalreLio.CodeObjectModel.Reflection.IClassInterface classInterface, TalreLio.CodeObjectModel.Reflection.ClassBaseCollection classes)
		{
			// A null class adds nothing; otherwise every entry in InnerEnums is appended.
			if(classInterface != null)
			{
				TalreLio.CodeObjectModel.Reflection.EnumCollection innerEnums = classInterface.InnerEnums;
				for(int count = innerEnums.Count, n = 0; n < count; n++)
				{
					TalreLio.CodeObjectModel.Reflection.IEnum enumType = innerEnums[n];
					classes.Add(enumType);
				}
			}
		}
	}
}

namespace ExpressionEvaluatorSupport
{
	/// <summary>
	/// Works out the region covering one local variable or constant declarator, measured against
	/// its neighbours in the same statement, or the whole statement when it is the only declarator.
	/// </summary>
	internal sealed class LocalVariableRegionCalculator
	{
		public LocalVariableRegionCalculator()
		{
		}

		//--------------------------------------------------------------------------------
		internal static TalreLio.CodeObjectModel.Reflection.IRegion GetLocalVariableRegion(
		TalreLio.CodeObjectModel.Reflection.ILocalVariable localVariable, out bool hasSiblings)
		{
			TalreLio.CodeObjectModel.Reflection.IRegion variableRegion = localVariable.Region;
			// count and index start at 1 and -1, so a local that is neither a variable nor a
			// constant matches none of the cases below and gets the statement's region.
			int count = 1;
			int index = -1;
			hasSiblings = false;
			TalreLio.CodeObjectModel.Reflection.IRegion previousRegion = null;
			TalreLio.CodeObjectModel.Reflection.IRegion nextRegion = null;
			TalreLio.CodeObjectModel.Reflection.IStatement statement = localVariable.Statement;
			// Variables and constants are kept in separate collections on the statement, so the
			// sibling list is chosen by the runtime type of localVariable.
			if(typeof(TalreLio.CodeObjectModel.Reflection.IVariable).IsInstanceOfType(localVariable))
			{
				TalreLio.CodeObjectModel.Reflection.VariableCollection variables = statement.Variables;
				count = variables.Count;
				index = variables.IndexOf((TalreLio.CodeObjectModel.Reflection.IVariable)localVariable);
				if(count > 0)
				{
					// hasSiblings tells the caller whether the statement declares more than one
					// item of the same kind.
					hasSiblings = count > 1;
					// previousRegion and nextRegion stay null at the ends of the list; each case
					// below reads a neighbour only where its index guarantees that the neighbour
					// exists.
					if(index > 0)
					{
						previousRegion = statement.Variables[index - 1].Region;
					}
					if(index < (count - 1))
					{
						nextRegion = statement.Variables[index + 1].Region;
					}
				}
			}
			else if(typeof(TalreLio.CodeObjectModel.Reflection.ILocalConstant).IsInstanceOfType(localVariable))
			{
				TalreLio.CodeObjectModel.Reflection.LocalConstantCollection constants = statement.Constants;
				count = constants.Count;
				index = constants.IndexOf((TalreLio.CodeObjectModel.Reflection.ILocalConstant)localVariable);
				if(count > 0)
				{
					hasSiblings = count > 1;
					if(index > 0)
					{
						previousRegion = statement.Constants[index - 1].Region;
					}
					if(index < (count - 1))
					{
						nextRegion = statement.Constants[index + 1].Region;
					}
				}
			}
			TalreLio.CodeObjectModel.Reflection.IRegion statementRegion = localVariable.Statement.Region;
			// The result starts from statementRegion.Clone(), and only its start and end fields
			// are set below.
			TalreLio.CodeObjectModel.Reflection.IRegion region = statementRegion.Clone();
			// A lone declarator takes the whole statement; for example, in int a = 1; the result
			// is the full statement span.
			if(index == 0 && count == 1)
			{
				region.StartLine = statementRegion.StartLine;
				region.StartColumn = statementRegion.StartColumn;
				region.StartOffset = statementRegion.StartOffset;
				region.EndLine = statementRegion.EndLine;
				region.EndColumn = statementRegion.EndColumn;
				region.EndOffset = statementRegion.EndOffset;
			}
			else if(index == 0 && count > 1)
			{
				region.StartLine = variableRegion.StartLine;
				region.StartColumn = variableRegion.StartColumn;
				region.StartOffset = variableRegion.StartOffset;
				region.EndLine = nextRegion.StartLine;
				region.EndColumn = nextRegion.StartColumn;
				region.EndOffset = nextRegion.StartOffset;
			}
			else if(index > 0 && index < (count - 1))
			{
				region.StartLine = previousRegion.EndLine;
				region.StartColumn = previousRegion.EndColumn;
				region.StartOffset = previousRegion.EndOffset;
				region.EndLine = variableRegion.EndLine;
				region.EndColumn = variableRegion.EndColumn;
				region.EndOffset = variableRegion.EndOffset;
			}
			else if(index == count - 1)
			{
				region.StartLine = previousRegion.EndLine;
				region.StartColumn = previousRegion.EndColumn;
				region.StartOffset = previousRegion.EndOffset;
				region.EndLine = variableRegion.EndLine;
				region.EndColumn = variableRegion.EndColumn;
				region.EndOffset = variableRegion.EndOffset;
			}

			return region;
		}
	}
}
