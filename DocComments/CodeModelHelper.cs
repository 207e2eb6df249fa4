/*
 * Wraps the Visual Studio automation code model (EnvDTE) for a documentation add-in. It finds the
 * code element at a cursor position or parser region, looks up types and members by name across
 * files, projects and referenced projects, and walks base types and implemented interfaces to find
 * the base member or base constructor that matches a given one. Most entry points get the DTE from
 * the ambience add-in service through ServiceManager and then walk FileCodeModel or CodeModel
 * collections, which are 1-based. Text-level helpers read doc comments, start points and
 * selections, using reflection and a private binder when Visual C++ code model types are involved.
 * Failures from the automation objects are mostly caught, often logged through
 * UnhandledExceptionManager, and turned into null, empty or false results, so callers must check
 * for those.
 */
namespace DocComments
{
    using EnvDTE;
    using EnvDTE80;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.ExceptionHandling;
    using TalreLio.Core.Services;
    using TalreLio.Core.Utils;
    using TalreLio.GhostDoc;
    using TalreLio.Parser.Services;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using ParameterModifier = TalreLio.CodeObjectModel.Reflection.ParameterModifier;

    internal static class CodeModelHelper
    {
        /// <summary>
        /// Separators for GetTypeParameters: splitting on both comma and space with empty entries
        /// removed turns "T, U" into "T" and "U" without any trimming.
        /// </summary>
        private static readonly char[] genericTypeSeparator = new char[] { ',', ' ' };

        /// <summary>
        /// Builds a type name from a code model type reference and appends one "[]" per array level
        /// by recursing on ElementType; for example, a jagged array of int recurses twice and
        /// yields the element's AsString followed by "[][]". A null reference gives an empty
        /// string, so a null element type reached through recursion gives just "[]".
        /// </summary>
        internal static string GetTypeName(CodeTypeRef codeTypeRef)
        {
            if (codeTypeRef == null)
            {
                return string.Empty;
            }
            if (codeTypeRef.TypeKind != vsCMTypeRef.vsCMTypeRefArray)
            {
                return codeTypeRef.AsString;
            }
            return (GetTypeName(codeTypeRef.ElementType) + "[]");
        }

        /// <summary>
        /// Returns the Parent of a function, variable, property or event element as a CodeElement.
        /// Any other kind, a Parent that is not a CodeElement, or a failure gives null. Exceptions
        /// while reading Parent are logged, except for properties, whose Parent errors are ignored
        /// silently and also give null.
        /// </summary>
        internal static CodeElement GetDeclaringType(CodeElement element)
        {
            object member = null;
            try
            {
                switch (element.Kind)
                {
                    case vsCMElement.vsCMElementFunction:
                        member = ((CodeFunction) element).Parent;
                        break;

                    case vsCMElement.vsCMElementVariable:
                        member = ((CodeVariable) element).Parent;
                        break;

                    case vsCMElement.vsCMElementProperty:
                        try
                        {
                            member = ((CodeProperty) element).Parent;
                        }
                        catch (Exception)
                        {
                        }
                        break;

                    case vsCMElement.vsCMElementEvent:
                        member = ((CodeEvent) element).Parent;
                        break;
                }
            }
            catch (Exception exception)
            {
                UnhandledExceptionManager.LogExceptionHandler("GetDeclaringType", exception);
            }
            if (member == null)
            {
                return null;
            }
            CodeElement element2 = null;
            try
            {
                // The as-cast gives null instead of throwing when Parent is not a CodeElement.
                element2 = member as CodeElement;
            }
            catch
            {
            }
            return element2;
        }

        /// <summary>
        /// Finds a project in the open solution whose FullName matches projectFullName, ignoring
        /// case under the current culture. Returns null when there is no DTE, no solution, no
        /// projects or no match.
        /// </summary>
        internal static Project FindProjectByName(string projectFullName)
        {
            IAmbienceAddInService service = (IAmbienceAddInService) ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
            _DTE applicationObject = service.ApplicationObject;
            if (applicationObject != null)
            {
                Solution solution = applicationObject.Solution;
                if (solution != null)
                {
                    EnvDTE.Projects projects = solution.Projects;
                    if (projects != null)
                    {
                        if (projects.Count > 0)
                        {
                            // The enumerator is obtained in its own try because that step can
                            // throw NullReferenceException; in that case the loop is skipped and
                            // null is returned.
                            IEnumerator enumerator = null;
                            try
                            {
                                enumerator = projects.GetEnumerator();
                            }
                            catch (NullReferenceException)
                            {
                            }
                            if (enumerator != null)
                            {
                                try
                                {
                                    while (enumerator.MoveNext())
                                    {
                                        Project current = enumerator.Current as Project;
                                        if (current != null)
                                        {
                                            // Kind is read defensively; a project whose Kind
                                            // throws keeps an empty string and is then compared by
                                            // FullName like an ordinary project.
                                            string str2 = string.Empty;
                                            try
                                            {
                                                str2 = current.Kind;
                                            }
                                            catch (Exception)
                                            {
                                            }
                                            // Projects of this Kind are not compared themselves.
                                            // Their children are reached through ProjectItems and
                                            // SubProject by the private overload, and a miss there
                                            // continues with the next top-level project.
                                            if (str2 == "{66A26720-8FB5-11D2-AA7E-00C04F688DDE}")
                                            {
                                                Project project = FindProjectByName(current, projectFullName);
                                                if (project != null)
                                                {
                                                    return project;
                                                }
                                                continue;
                                            }
                                            string fullName = current.FullName;
                                            if ((fullName != null) && string.Equals(fullName, projectFullName, StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                return current;
                                            }
                                        }
                                    }
                                }
                                catch (Exception exception)
                                {
                                    // An exception anywhere in the loop, including one from
                                    // reading FullName, is logged and ends the whole search, so
                                    // later projects are not examined and null is returned.
                                    UnhandledExceptionManager.LogExceptionHandler(exception);
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Recursive part of the project search. It walks the container's ProjectItems by 1-based
        /// index, takes each item's SubProject, recurses into subprojects of the same container
        /// Kind, and otherwise compares FullName case-insensitively. Unlike the public overload, an
        /// exception on one item is logged and the loop goes on with the next index.
        /// </summary>
        private static Project FindProjectByName(Project project, string projectFullName)
        {
            ProjectItems projectItems = project.ProjectItems;
            if (projectItems != null)
            {
                int num = projectItems.Count;
                // ProjectItems.Item is 1-based, so the index runs from 1 to Count inclusive.
                for (int i = 1; i <= num; i++)
                {
                    try
                    {
                        ProjectItem item = projectItems.Item(i);
                        if (item != null)
                        {
                            Project project2 = item.SubProject;
                            if (project2 != null)
                            {
                                string str = string.Empty;
                                try
                                {
                                    str = project2.Kind;
                                }
                                catch (Exception)
                                {
                                }
                                // A nested container of the same Kind is searched recursively, and
                                // a miss there moves on to the next item.
                                if (str == "{66A26720-8FB5-11D2-AA7E-00C04F688DDE}")
                                {
                                    Project project3 = FindProjectByName(project2, projectFullName);
                                    if (project3 != null)
                                    {
                                        return project3;
                                    }
                                }
                                else
                                {
                                    string fullName = project2.FullName;
                                    if ((fullName != null) && string.Equals(fullName, projectFullName, StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        return project2;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        UnhandledExceptionManager.LogExceptionHandler(exception);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Maps a parameter's kind to a ParameterModifier flag value returned as an int. Only
        /// CodeParameter2 exposes ParameterKind; other parameters, C++ parameters and code models
        /// that throw NotImplementedException all stay at In. Because ctx holds a single value, at
        /// most one flag is set. A C# ref parameter gives Ref alone, and a kind outside the five
        /// tested, such as vsCMParameterKindNone, gives ParameterModifier.None.
        /// </summary>
        internal static int GetParameterModifiers(CodeParameter parameter, CodeLanguage language)
        {
            vsCMParameterKind ctx = vsCMParameterKind.vsCMParameterKindIn;
            CodeParameter2 parameter2 = parameter as CodeParameter2;
            if (parameter2 != null)
            {
                ctx = vsCMParameterKind.vsCMParameterKindIn;
                try
                {
                    // C++ parameters are never asked for ParameterKind and are always reported as
                    // In.
                    if (language != CodeLanguage.CPlusPlus)
                    {
                        ctx = parameter2.ParameterKind;
                    }
                }
                catch (NotImplementedException)
                {
                }
            }
            ParameterModifier none = ParameterModifier.None;
            if (ctx == vsCMParameterKind.vsCMParameterKindIn)
            {
                none |= ParameterModifier.In;
            }
            if (ctx == vsCMParameterKind.vsCMParameterKindOut)
            {
                none |= ParameterModifier.Out;
            }
            if (ctx == vsCMParameterKind.vsCMParameterKindRef)
            {
                none |= ParameterModifier.Ref;
            }
            if (ctx == vsCMParameterKind.vsCMParameterKindOptional)
            {
                none |= ParameterModifier.Optional;
            }
            if (ctx == vsCMParameterKind.vsCMParameterKindParamArray)
            {
                none |= ParameterModifier.Params;
            }
            return (int) none;
        }

        /// <summary>
        /// Entry point that takes an untyped function object, which must be a CodeFunction or the
        /// cast throws. A null descendant makes the search start at the function's declaring type
        /// and look only in that type's bases.
        /// </summary>
        internal static CodeElement FindBaseConstructor(object func, CodeLanguage language)
        {
            return FindBaseConstructor((CodeFunction) func, null, language);
        }

        /// <summary>
        /// Collects the full names of a class's base classes and implemented interfaces, bases
        /// first, skipping System.Object among the bases. Each name goes through
        /// MakeGenericTypeName, so "N.Base&lt;T&gt;" comes back as "N.Base{T}". A null class gives
        /// an empty array.
        /// </summary>
        internal static string[] GetBaseTypeNamesOfClass(CodeClass2 codeClass)
        {
            CodeElements bases = null;
            CodeElements implementedInterfaces = null;
            List<string> list = new List<string>();
            if (codeClass != null)
            {
                bases = codeClass.Bases;
                implementedInterfaces = codeClass.ImplementedInterfaces;
            }
            if (bases != null)
            {
                foreach (CodeElement element in bases)
                {
                    if (!(element.FullName == "System.Object"))
                    {
                        string item = element.FullName;
                        MakeGenericTypeName(ref item);
                        list.Add(item);
                    }
                }
            }
            if (implementedInterfaces != null)
            {
                foreach (CodeElement element2 in implementedInterfaces)
                {
                    string str2 = element2.FullName;
                    MakeGenericTypeName(ref str2);
                    list.Add(str2);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Does the same as the class version for an interface's Bases: System.Object is skipped
        /// and angle brackets become braces. A null interface gives an empty array.
        /// </summary>
        internal static string[] GetBaseTypeNamesOfInterface(CodeInterface2 codeInterface)
        {
            CodeElements bases = null;
            List<string> list = new List<string>();
            if (codeInterface != null)
            {
                bases = codeInterface.Bases;
            }
            if (bases != null)
            {
                foreach (CodeElement element in bases)
                {
                    if (!(element.FullName == "System.Object"))
                    {
                        string item = element.FullName;
                        MakeGenericTypeName(ref item);
                        list.Add(item);
                    }
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Structs contribute only implemented interfaces, and their Bases are not read. A null
        /// struct gives an empty array.
        /// </summary>
        internal static string[] GetBaseTypeNamesOfStruct(CodeStruct2 codeStruct)
        {
            CodeElements implementedInterfaces = null;
            List<string> list = new List<string>();
            if (codeStruct != null)
            {
                implementedInterfaces = codeStruct.ImplementedInterfaces;
            }
            if (implementedInterfaces != null)
            {
                foreach (CodeElement element in implementedInterfaces)
                {
                    string item = element.FullName;
                    MakeGenericTypeName(ref item);
                    list.Add(item);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Resolves a source file path and a type full name to the names of the type's bases and
        /// interfaces. The file is located with Solution.FindProjectItem, and the type is searched
        /// with generic matching on, so a name without type arguments or with a backtick can match
        /// a generic declaration. Returns null for an empty path, a file or type that is not found,
        /// a type that is not a class, interface or struct, or any logged exception.
        /// </summary>
        internal static string[] GetBaseTypeFullNames(string projectFile, string typeFullName)
        {
            if (!string.IsNullOrEmpty(projectFile))
            {
                try
                {
                    AmbienceAddInService service = (AmbienceAddInService) ServiceManager.Services.GetService(typeof(AmbienceAddInService));
                    DTE2 applicationObject = service.ApplicationObject;
                    Solution solution = null;
                    EnvDTE.ProjectItem item = null;
                    solution = applicationObject.Solution;
                    try
                    {
                        item = solution.FindProjectItem(projectFile);
                    }
                    catch (Exception)
                    {
                    }
                    if (item != null)
                    {
                        object codeType = FindCodeTypeByName(item, typeFullName, true);
                        if (codeType != null)
                        {
                            if (codeType is CodeClass2)
                            {
                                return GetBaseTypeNamesOfClass(codeType as CodeClass2);
                            }
                            if (codeType is CodeInterface2)
                            {
                                return GetBaseTypeNamesOfInterface(codeType as CodeInterface2);
                            }
                            if (codeType is CodeStruct2)
                            {
                                return GetBaseTypeNamesOfStruct(codeType as CodeStruct2);
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    UnhandledExceptionManager.LogExceptionHandler("GetBaseTypeFullNames: ", exception);
                }
            }
            return null;
        }

        /// <summary>
        /// Recursive worker for the base constructor search. With descendant null it resolves the
        /// declaring type of descFunc and goes straight to that type's bases. Otherwise descendant
        /// is a base type, and its members are scanned for a non-static function named like the
        /// type's short name whose parameters match descFunc by name and full type name. Bases are
        /// visited depth first, so each base and all of its own bases are searched before the next
        /// base, and the first match is returned. Implemented interfaces are not searched.
        /// </summary>
        private static CodeElement FindBaseConstructor(CodeFunction descFunc, CodeElement descendant, CodeLanguage language)
        {
            CodeElement declaringType;
            if (descendant == null)
            {
                // The starting function's own type is never scanned; only types reached from it
                // through Bases are.
                declaringType = GetDeclaringType((CodeElement) descFunc);
                if (declaringType == null)
                {
                    return null;
                }
            }
            else
            {
                declaringType = descendant;
                List<EnvDTE.CodeElement> members = GetMembers(declaringType);
                if ((members == null) || (members.Count == 0))
                {
                    return null;
                }
                // Short name of the base type: for "Outer.Inner" the last dot is at index 5 and
                // the name becomes "Inner"; with no dot, LastIndexOf gives -1 and Substring(0)
                // keeps the whole name.
                int num = declaringType.Name.LastIndexOf('.');
                string strB = declaringType.Name.Substring(num + 1);
                foreach (CodeElement element in members)
                {
                    try
                    {
                        if ((element.Kind != vsCMElement.vsCMElementFunction) || (element.Name != strB))
                        {
                            continue;
                        }
                        // Static constructors are skipped, except in interfaces, where this check
                        // is not made.
                        if ((declaringType.Kind != vsCMElement.vsCMElementInterface) && IsSharedMember(element))
                        {
                            continue;
                        }
                    }
                    catch (Exception exception)
                    {
                        // When reading Kind, Name or IsShared throws, the exception is logged and
                        // the element still goes on to the parameter comparison below.
                        UnhandledExceptionManager.LogExceptionHandler("FindBaseConstructor: ", exception);
                    }
                    if (!CompareCodeFunction((CodeFunction) element, descFunc, language))
                    {
                        continue;
                    }
                    return element;
                }
            }
            // Flattens the base types of the current type, including bases declared on its other
            // partial parts, into one list for the depth-first recursion.
            ArrayList list2 = new ArrayList();
            List<EnvDTE.CodeElements> elementMembers = GetElementMembers(declaringType);
            if (elementMembers != null)
            {
                foreach (CodeElements elements in elementMembers)
                {
                    foreach (CodeElement element2 in elements)
                    {
                        list2.Add(element2);
                    }
                }
            }
            CodeElement element3 = null;
            foreach (CodeElement element4 in list2)
            {
                // Each base is searched with itself as descendant, and that call recurses into the
                // base's own bases before returning here.
                element3 = FindBaseConstructor(descFunc, element4, language);
                if (element3 != null)
                {
                    break;
                }
            }
            return element3;
        }

        /// <summary>
        /// Copies a CodeElements collection into a list and sorts it by source position with
        /// ElementPositionComparer, so callers see elements in file order. projectFile is used only
        /// by the comparer to decide how start points are read for header files.
        /// </summary>
        internal static List<EnvDTE.CodeElement> GetSortedCodeElements(IProjectFile projectFile, EnvDTE.CodeElements codeElements)
        {
            List<EnvDTE.CodeElement> list = new List<EnvDTE.CodeElement>();
            foreach (CodeElement element in codeElements)
            {
                list.Add(element);
            }
            list.Sort(new ElementPositionComparer<EnvDTE.CodeElement>(projectFile));
            return list;
        }

        /// <summary>
        /// Finds the member of the active document that encloses the given line and column. The
        /// current selection serves only as a source for an EditPoint, which is moved to the
        /// position without moving the caret. The active document's FileCodeModel is then searched
        /// by span containment. Returns null when there is no active text selection.
        /// </summary>
        internal static CodeElement GetCodeElementAtSelection(int line, int column)
        {
            IAmbienceAddInService service = (IAmbienceAddInService) ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
            _DTE applicationObject = service.ApplicationObject;
            TextSelection selection = GetCurrentTextSelection();
            if (selection == null)
            {
                return null;
            }
            EditPoint editPoint = selection.ActivePoint.CreateEditPoint();
            editPoint.MoveToLineAndOffset(line, column);
            // The active document's project item is both the root of the code model search and the
            // ProjectItem that candidate members must belong to.
            return GetCodeElementFromProjectFileElementForSelectionStartPoint(applicationObject.ActiveDocument.ProjectItem, applicationObject.ActiveDocument.ProjectItem.FileCodeModel.CodeElements, editPoint);
        }

        /// <summary>
        /// Returns the open document whose FullName equals projectFile.FullName, ignoring case
        /// under the current culture, and takes the first match. An exception while enumerating
        /// documents is swallowed and leaves the result null, as does a file that is not open.
        /// </summary>
        internal static Document GetOpenDocument(IProjectFile projectFile)
        {
            Document document = null;
            IAmbienceAddInService service = (IAmbienceAddInService) ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
            _DTE applicationObject = service.ApplicationObject;
            try
            {
                foreach (Document openDocument in applicationObject.Documents)
                {
                    if (string.Compare(projectFile.FullName, openDocument.FullName, StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        document = openDocument;
                        break;
                    }
                }
            }
            catch
            {
            }
            return document;
        }

        /// <summary>
        /// Finds the code element at a position in an open project file by asking
        /// FileCodeModel2.CodeElementFromPoint for one kind at a time. A property is tried first
        /// and accepted only if the result really is a CodeProperty. Then come function, variable,
        /// events declaration and event, where a Visual C++ base element is discarded, and last
        /// enum, delegate, interface, struct and class. Because member kinds come first, a point
        /// inside a method body resolves to the method rather than its class. Returns null when the
        /// file is not open, has no selection, or no kind matches.
        /// </summary>
        internal static CodeElement GetPropertyOrMemberAtPosition(IProjectFile projectFile, int line, int column)
        {
            Document document;
            TextSelection selection = GetProjectFileTextSelection(projectFile, out document);
            if (selection == null)
            {
                return null;
            }
            // The EditPoint is a separate cursor created from the selection, so moving it to the
            // line and column leaves the visible caret where it was.
            EditPoint editPoint = selection.ActivePoint.CreateEditPoint();
            editPoint.MoveToLineAndOffset(line, column);
            CodeElement element = null;
            FileCodeModel2 fileCodeModel = document.ProjectItem.FileCodeModel as FileCodeModel2;
            if (fileCodeModel == null)
            {
                return null;
            }
            try
            {
                // CodeElementFromPoint can throw for a kind that has no element at the point, so
                // each kind is tried in its own try and a failure moves on to the next kind.
                element = fileCodeModel.CodeElementFromPoint(editPoint, vsCMElement.vsCMElementProperty);
                if ((element != null) && (element is CodeProperty))
                {
                    return element;
                }
            }
            catch (Exception)
            {
            }
            vsCMElement[] memberKinds = new vsCMElement[] { vsCMElement.vsCMElementFunction, vsCMElement.vsCMElementVariable, vsCMElement.vsCMElementEventsDeclaration, vsCMElement.vsCMElementEvent };
            foreach (vsCMElement kind in memberKinds)
            {
                try
                {
                    element = fileCodeModel.CodeElementFromPoint(editPoint, kind);
                    if (element != null)
                    {
                        // A vsCMElementVCBase result is treated as no match, so the next member
                        // kind is tried.
                        if (element.Kind != vsCMElement.vsCMElementVCBase)
                        {
                            break;
                        }
                        element = null;
                    }
                }
                catch
                {
                }
            }
            if (element != null)
            {
                return element;
            }
            // Type kinds come last, and the first kind that returns an element wins, so a delegate
            // or enum containing the point is preferred over an enclosing class.
            vsCMElement[] typeKinds = new vsCMElement[] { vsCMElement.vsCMElementEnum, vsCMElement.vsCMElementDelegate, vsCMElement.vsCMElementInterface, vsCMElement.vsCMElementStruct, vsCMElement.vsCMElementClass };
            foreach (vsCMElement kind in typeKinds)
            {
                try
                {
                    element = fileCodeModel.CodeElementFromPoint(editPoint, kind);
                    if (element != null)
                    {
                        break;
                    }
                }
                catch
                {
                }
            }
            return element;
        }

        /// <summary>
        /// Moves the caret of the file's text document to the region's start line and column
        /// without extending the selection, and returns that selection. The text document comes
        /// from the add-in service. Unlike the EditPoints used by the lookups, this changes what
        /// the user sees.
        /// </summary>
        internal static TextSelection SelectRegion(IProjectFile projectFile, IRegion region)
        {
            IAmbienceAddInService service = (IAmbienceAddInService) ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
            TextDocument textDocument = service.GetTextDocument(projectFile);
            textDocument.Selection.MoveToLineAndOffset(region.StartLine, region.StartColumn, false);
            return textDocument.Selection;
        }

        /// <summary>
        /// Runs the same kind-by-kind lookup as GetPropertyOrMemberAtPosition, but at the start of
        /// a parser region, after SelectRegion has moved the caret there.
        /// </summary>
        internal static CodeElement GetMemberAtRegion(IProjectFile projectFile, IRegion region)
        {
            TextSelection selection = SelectRegion(projectFile, region);
            if (selection == null)
            {
                return null;
            }
            EditPoint editPoint = selection.ActivePoint.CreateEditPoint();
            editPoint.MoveToLineAndOffset(region.StartLine, region.StartColumn);
            // The code model comes from the open document for the file, found by case-insensitive
            // FullName, so a file that is not open gives null.
            Document document = GetOpenDocument(projectFile);
            if (document == null)
            {
                return null;
            }
            CodeElement element = null;
            FileCodeModel2 fileCodeModel = document.ProjectItem.FileCodeModel as FileCodeModel2;
            if (fileCodeModel == null)
            {
                return null;
            }
            try
            {
                element = fileCodeModel.CodeElementFromPoint(editPoint, vsCMElement.vsCMElementProperty);
                if ((element != null) && (element is CodeProperty))
                {
                    return element;
                }
            }
            catch (Exception)
            {
            }
            // Member kinds are tried before type kinds, and Visual C++ base results are discarded,
            // in the same way as in GetPropertyOrMemberAtPosition.
            vsCMElement[] memberKinds = new vsCMElement[] { vsCMElement.vsCMElementFunction, vsCMElement.vsCMElementVariable, vsCMElement.vsCMElementEventsDeclaration, vsCMElement.vsCMElementEvent };
            foreach (vsCMElement kind in memberKinds)
            {
                try
                {
                    element = fileCodeModel.CodeElementFromPoint(editPoint, kind);
                    if (element != null)
                    {
                        if (element.Kind != vsCMElement.vsCMElementVCBase)
                        {
                            break;
                        }
                        element = null;
                    }
                }
                catch
                {
                }
            }
            if (element != null)
            {
                return element;
            }
            vsCMElement[] typeKinds = new vsCMElement[] { vsCMElement.vsCMElementEnum, vsCMElement.vsCMElementDelegate, vsCMElement.vsCMElementInterface, vsCMElement.vsCMElementStruct, vsCMElement.vsCMElementClass };
            foreach (vsCMElement kind in typeKinds)
            {
                try
                {
                    element = fileCodeModel.CodeElementFromPoint(editPoint, kind);
                    if (element != null)
                    {
                        break;
                    }
                }
                catch
                {
                }
            }
            return element;
        }

        /// <summary>
        /// Returns the selection of the active document's text view. A missing active document, or
        /// one whose Object("TextDocument") is not a TextDocument, is logged and gives null. An
        /// exception while reading Selection is also logged and gives null.
        /// </summary>
        internal static TextSelection GetCurrentTextSelection()
        {
            TextSelection selection = null;
            IAmbienceAddInService service = (IAmbienceAddInService) ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
            _DTE applicationObject = service.ApplicationObject;
            Document activeDocument = null;
            try
            {
                // Reading ActiveDocument can throw; the exception is swallowed and handled like a
                // null document.
                activeDocument = applicationObject.ActiveDocument;
            }
            catch
            {
            }
            if (activeDocument == null)
            {
                UnhandledExceptionManager.LogHandler("CodeDOMHelper->GetCurrentTextSelection, activeDocument is null.");
                return null;
            }
            TextDocument currentTextDocument = activeDocument.Object("TextDocument") as TextDocument;
            if (currentTextDocument == null)
            {
                UnhandledExceptionManager.LogHandler("CodeDOMHelper->GetCurrentTextSelection, currentTextDocument is null.");
                return null;
            }
            try
            {
                selection = currentTextDocument.Selection;
            }
            catch (Exception exception)
            {
                UnhandledExceptionManager.LogExceptionHandler("CodeDOMHelper->GetCurrentTextSelection, getting selection error: ", exception);
            }
            return selection;
        }

        /// <summary>
        /// Works like GetCurrentTextSelection, but for the open document that matches projectFile
        /// by case-insensitive FullName, which is also handed back through document. document keeps
        /// the match even when a later step fails and null is returned, and it is null when the
        /// file is not open.
        /// </summary>
        internal static TextSelection GetProjectFileTextSelection(IProjectFile projectFile, out Document document)
        {
            document = null;
            TextSelection selection = null;
            IAmbienceAddInService service = (IAmbienceAddInService) ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
            _DTE applicationObject = service.ApplicationObject;
            try
            {
                foreach (Document openDocument in applicationObject.Documents)
                {
                    if (string.Compare(projectFile.FullName, openDocument.FullName, StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        document = openDocument;
                        break;
                    }
                }
            }
            catch
            {
            }
            if (document == null)
            {
                UnhandledExceptionManager.LogHandler("CodeDOMHelper->GetProjectFileTextSelection, activeDocument is null.");
                return null;
            }
            TextDocument currentTextDocument = document.Object("TextDocument") as TextDocument;
            if (currentTextDocument == null)
            {
                UnhandledExceptionManager.LogHandler("CodeDOMHelper->GetProjectFileTextSelection, currentTextDocument is null.");
                return null;
            }
            try
            {
                selection = currentTextDocument.Selection;
            }
            catch (Exception exception)
            {
                UnhandledExceptionManager.LogExceptionHandler("CodeDOMHelper->GetProjectFileTextSelection, getting selection error: ", exception);
            }
            return selection;
        }

        /// <summary>
        /// Reports whether the referenced type's code model Name is exactly "Nullable". A null
        /// reference or a failure reading CodeType gives false. DebuggerStepThrough keeps the
        /// debugger from stepping into this method.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        internal static bool IsNullableType(CodeTypeRef codeTypeRef)
        {
            CodeType codeType = null;
            try
            {
                codeType = codeTypeRef.CodeType;
            }
            catch (Exception)
            {
            }
            if (codeType != null)
            {
                if (codeType.Name == "Nullable")
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Decides which accessors of a property to document. A first value comes from
        /// CodeProperty2.ReadWrite, or from which of Getter and Setter exist when ReadWrite is
        /// unavailable or throws. When both accessors exist with different access levels, the
        /// property's access is combined with the access of its class chain, and a rule below may
        /// drop the less visible accessor and return only Get or only Set.
        /// </summary>
        internal static Accessors GetPropertyAccessors(CodeProperty property)
        {
            CodeFunction getter = null;
            CodeFunction setter = null;
            try
            {
                // Getter and Setter are read in separate try blocks, so an accessor whose read
                // throws simply stays null.
                getter = property.Getter;
            }
            catch
            {
            }
            try
            {
                setter = property.Setter;
            }
            catch
            {
            }
            Accessors accessors = Accessors.None;
            CodeProperty2 property2 = property as CodeProperty2;
            if (property2 != null)
            {
                try
                {
                    // A ReadWrite value other than the three listed leaves accessors at None
                    // without looking at Getter or Setter.
                    switch (property2.ReadWrite)
                    {
                        case vsCMPropertyKind.vsCMPropertyKindReadOnly:
                            accessors = Accessors.Get;
                            break;

                        case vsCMPropertyKind.vsCMPropertyKindReadWrite:
                            accessors = Accessors.Get | Accessors.Set;
                            break;

                        case vsCMPropertyKind.vsCMPropertyKindWriteOnly:
                            accessors = Accessors.Set;
                            break;
                    }
                }
                catch (Exception)
                {
                    // When ReadWrite throws, the value falls back to which of Getter and Setter
                    // were read successfully.
                    if (setter != null)
                    {
                        accessors |= Accessors.Set;
                    }
                    if (getter != null)
                    {
                        accessors |= Accessors.Get;
                    }
                }
            }
            else
            {
                if (setter != null)
                {
                    accessors |= Accessors.Set;
                }
                if (getter != null)
                {
                    accessors |= Accessors.Get;
                }
            }
            try
            {
                // A public property in a public class with a private setter has effective access
                // Public, so the first test returns Get. With an internal setter instead, the
                // Public branch finds the setter neither public, protected nor protected internal,
                // and it also returns Get. An internal property in a public class with a private
                // getter has effective access Project, so the second test returns Set.
                if ((getter != null) && (setter != null) && (getter.Access != setter.Access))
                {
                    vsCMAccess propertyAccess = property.Access;
                    // property.Parent is the containing class, and ComputeClassAccess folds in the
                    // access of enclosing classes for nested types.
                    vsCMAccess classAccess = ComputeClassAccess(property.Parent);
                    vsCMAccess effectiveAccess = ComputeAccess(propertyAccess, classAccess);
                    if ((setter.Access == vsCMAccess.vsCMAccessPrivate) && (effectiveAccess != vsCMAccess.vsCMAccessPrivate))
                    {
                        return Accessors.Get;
                    }
                    if ((getter.Access == vsCMAccess.vsCMAccessPrivate) && (effectiveAccess != vsCMAccess.vsCMAccessPrivate))
                    {
                        return Accessors.Set;
                    }
                    if ((effectiveAccess == vsCMAccess.vsCMAccessPublic) || (effectiveAccess == vsCMAccess.vsCMAccessProtected) || (effectiveAccess == vsCMAccess.vsCMAccessProjectOrProtected))
                    {
                        if ((setter.Access != vsCMAccess.vsCMAccessPublic) && (setter.Access != vsCMAccess.vsCMAccessProtected) && (setter.Access != vsCMAccess.vsCMAccessProjectOrProtected))
                        {
                            return Accessors.Get;
                        }
                        if ((getter.Access != vsCMAccess.vsCMAccessPublic) && (getter.Access != vsCMAccess.vsCMAccessProtected) && (getter.Access != vsCMAccess.vsCMAccessProjectOrProtected))
                        {
                            return Accessors.Set;
                        }
                    }
                    else if ((effectiveAccess == vsCMAccess.vsCMAccessProject) || (effectiveAccess == vsCMAccess.vsCMAccessAssemblyOrFamily) || (effectiveAccess == vsCMAccess.vsCMAccessProjectOrProtected))
                    {
                        if (setter.Access == vsCMAccess.vsCMAccessPrivate)
                        {
                            return Accessors.Get;
                        }
                        if (getter.Access == vsCMAccess.vsCMAccessPrivate)
                        {
                            return Accessors.Set;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                UnhandledExceptionManager.LogExceptionHandler("DocumentThisCommandImplementation -> FilterAccessors exception", exception);
            }
            // This point is reached when only one accessor exists, both share one access level, or
            // no narrowing rule applied; the value from ReadWrite or accessor presence is then
            // kept.
            return accessors;
        }

        /// <summary>
        /// Returns true only for a CodeFunction whose FunctionKind is vsCMFunctionConstructor;
        /// other elements and read failures give false. FindBaseMember relies on this to match
        /// constructors without comparing names.
        /// </summary>
        internal static bool IsOrdinaryFunction(CodeElement element)
        {
            try
            {
                CodeFunction function = element as CodeFunction;
                if (function != null)
                {
                    if (function.FunctionKind == vsCMFunction.vsCMFunctionConstructor)
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Returns true only for a CodeFunction whose FunctionKind is vsCMFunctionDestructor; other
        /// elements and read failures give false.
        /// </summary>
        internal static bool IsOperatorMethod(CodeElement element)
        {
            try
            {
                CodeFunction function = element as CodeFunction;
                if (function != null)
                {
                    if (function.FunctionKind == vsCMFunction.vsCMFunctionDestructor)
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Returns true only for a CodeFunction whose FunctionKind is vsCMFunctionOperator; other
        /// elements and read failures give false.
        /// </summary>
        internal static bool IsConversionMethod(CodeElement element)
        {
            try
            {
                CodeFunction function = element as CodeFunction;
                if (function != null)
                {
                    if (function.FunctionKind == vsCMFunction.vsCMFunctionOperator)
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Detects a C# extension method by reading the source text of its first parameter. The
        /// function must be static and have at least one parameter, and the text from the
        /// parameter's start point to its end point must be longer than "this " and start with it,
        /// compared ordinally. "this string value" passes, while "thisValue" and a bare "this" do
        /// not. Every other language gives false.
        /// </summary>
        internal static bool IsExtensionMethod(CodeFunction functionElement, CodeLanguage language)
        {
            if (((language == CodeLanguage.CSharp) && (functionElement.IsShared && (functionElement.Parameters != null))) && (functionElement.Parameters.Count > 0))
            {
                // Parameters is a 1-based collection, so Item(1) is the first parameter.
                CodeParameter parameter = functionElement.Parameters.Item(1) as CodeParameter;
                if (parameter != null)
                {
                    try
                    {
                        if ((parameter.StartPoint != null) && (parameter.EndPoint != null))
                        {
                            TextDocument document = parameter.StartPoint.Parent;
                            if (document != null)
                            {
                                // A fresh EditPoint from the document start is moved to the
                                // parameter's start, so GetText reads exactly up to the
                                // parameter's end point.
                                EditPoint startPoint = document.StartPoint.CreateEditPoint();
                                startPoint.MoveToLineAndOffset(parameter.StartPoint.Line, parameter.StartPoint.LineCharOffset);
                                string text = startPoint.GetText(parameter.EndPoint);
                                if (text != null)
                                {
                                    if (text.Length > "this ".Length)
                                    {
                                        if (text.StartsWith("this ", StringComparison.Ordinal))
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        UnhandledExceptionManager.LogExceptionHandler("Error in IsExtensionMethod: ", exception);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Looks up a class, interface or struct by full name, first in the item's own file code
        /// model and then in the code model of the whole containing project. A null projectItem
        /// gives null without searching, and any exception is logged and gives null.
        /// </summary>
        internal static object FindCodeTypeByName(ProjectItem projectItem, string typeName, bool matchGenerics)
        {
            try
            {
                object codeType = null;
                if ((projectItem != null) && (projectItem.FileCodeModel != null))
                {
                    codeType = FindCodeTypeInElements(projectItem.FileCodeModel.CodeElements, typeName, matchGenerics);
                }
                if ((codeType == null) && (projectItem != null))
                {
                    if ((projectItem.ContainingProject != null) && (projectItem.ContainingProject.CodeModel != null))
                    {
                        codeType = FindCodeTypeInElements(projectItem.ContainingProject.CodeModel.CodeElements, typeName, matchGenerics);
                    }
                }
                return codeType;
            }
            catch (Exception exception)
            {
                UnhandledExceptionManager.LogExceptionHandler("DefaultXDRWritePolicy->FindCodeTypeByName: ", exception);
                return null;
            }
        }

        /// <summary>
        /// Returns true when the object is a second-generation class, interface or struct, or any
        /// CodeType. Everything else, including null, gives false.
        /// </summary>
        internal static bool IsCodeTypeObject(object codeObject)
        {
            if ((codeObject as CodeClass2) != null)
            {
                return true;
            }
            if ((codeObject as CodeInterface2) != null)
            {
                return true;
            }
            if ((codeObject as CodeStruct2) != null)
            {
                return true;
            }
            if ((codeObject as CodeType) != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gives the full name of a code type object with C++ scope separators "::" turned into
        /// dots. Only classes lose their type argument list: for "N.Foo&lt;T&gt;", IndexOf('&lt;')
        /// is 5 and the name is cut to "N.Foo". Interfaces and structs keep their argument list. A
        /// non-type object gives an empty string.
        /// </summary>
        internal static string GetCodeTypeName(object codeObject)
        {
            string name = string.Empty;
            CodeClass2 codeClass = codeObject as CodeClass2;
            if (codeClass != null)
            {
                name = codeClass.FullName;
                if (name.IndexOf('<') > 0)
                {
                    name = name.Substring(0, name.IndexOf('<'));
                }
            }
            else
            {
                CodeInterface2 codeInterface = codeObject as CodeInterface2;
                if (codeInterface != null)
                {
                    name = codeInterface.FullName;
                }
                else
                {
                    CodeStruct2 codeStruct = codeObject as CodeStruct2;
                    if (codeStruct != null)
                    {
                        name = codeStruct.FullName;
                    }
                    else
                    {
                        CodeType codeType = codeObject as CodeType;
                        if (codeType != null)
                        {
                            name = codeType.FullName;
                        }
                    }
                }
            }
            if (name != null)
            {
                // A null FullName from any branch gives an empty string instead of null.
                return name.Replace("::", ".");
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds a doc-comment ID for a type reference. "::" becomes ".", C++/CLI handle marks "^"
        /// are removed, and the result is trimmed and prefixed with "T:", so "System::String^"
        /// gives "T:System.String". Arrays recurse on ElementType and append "[]" after the
        /// prefixed name, giving "T:System.String[]". codeTypeRef must not be null.
        /// </summary>
        internal static string GetDocCommentTypeName(CodeTypeRef codeTypeRef)
        {
            if (codeTypeRef.TypeKind != vsCMTypeRef.vsCMTypeRefArray)
            {
                string name = codeTypeRef.AsString;
                name = name.Replace("::", ".");
                name = name.Replace("^", "");
                name = name.Trim();
                return ("T:" + name);
            }
            return (GetDocCommentTypeName(codeTypeRef.ElementType) + "[]");
        }

        /// <summary>
        /// Returns the namespace of a class, interface, struct or other CodeType object, or null.
        /// The checks run one after another without else, so for an object that matches several
        /// types the last readable Namespace wins, and the CodeType check comes last. An exception
        /// outside the class branch stops the checks and returns what was found so far.
        /// </summary>
        internal static CodeNamespace GetContainingNamespace(object codeObject)
        {
            CodeNamespace codeNamespace = null;
            try
            {
                CodeClass2 codeClass = codeObject as CodeClass2;
                if (codeClass != null)
                {
                    try
                    {
                        codeNamespace = codeClass.Namespace;
                    }
                    catch (Exception)
                    {
                    }
                }
                CodeInterface2 codeInterface = codeObject as CodeInterface2;
                if (codeInterface != null)
                {
                    codeNamespace = codeInterface.Namespace;
                }
                CodeStruct2 codeStruct = codeObject as CodeStruct2;
                if (codeStruct != null)
                {
                    codeNamespace = codeStruct.Namespace;
                }
                CodeType codeType = codeObject as CodeType;
                if (codeType != null)
                {
                    codeNamespace = codeType.Namespace;
                }
            }
            catch (Exception)
            {
            }
            return codeNamespace;
        }

        /// <summary>
        /// Maps a code model access value to member modifier flags. Default access maps to Private,
        /// and both vsCMAccessProjectOrProtected and vsCMAccessAssemblyOrFamily map to Protected |
        /// Internal. Any value not listed gives None.
        /// </summary>
        internal static MemberModifiers ToMemberModifiers(vsCMAccess access)
        {
            MemberModifiers modifiers = MemberModifiers.None;
            switch (access)
            {
                case vsCMAccess.vsCMAccessPublic:
                    modifiers = MemberModifiers.Public;
                    break;

                case vsCMAccess.vsCMAccessPrivate:
                case vsCMAccess.vsCMAccessDefault:
                    modifiers = MemberModifiers.Private;
                    break;

                case vsCMAccess.vsCMAccessProject:
                    modifiers = MemberModifiers.Internal;
                    break;

                case vsCMAccess.vsCMAccessProtected:
                    modifiers = MemberModifiers.Protected;
                    break;

                case vsCMAccess.vsCMAccessProjectOrProtected:
                case vsCMAccess.vsCMAccessAssemblyOrFamily:
                    modifiers = MemberModifiers.Protected | MemberModifiers.Internal;
                    break;
            }
            return modifiers;
        }

        /// <summary>
        /// Finds where a doc comment for a declaration should start. Parser declarations
        /// (ITypeDeclaration or IMember) carry a region, and an EditPoint from the file's text
        /// document is moved to the region's start line and column. Code model functions, classes,
        /// interfaces and structs use their own start point, or that of their first attribute,
        /// moved to the beginning of its line. Any other object, or a parser declaration whose text
        /// document is unavailable, gives null.
        /// </summary>
        internal static EditPoint GetDeclarationStartPoint(object declaration, IProjectFile projectFile)
        {
            EditPoint editPoint = null;
            IRegion region = null;
            if (declaration is ITypeDeclaration)
            {
                region = ((ITypeDeclaration) declaration).Region;
            }
            else if (declaration is IMember)
            {
                region = ((IMember) declaration).Region;
            }
            if (region != null)
            {
                IAmbienceAddInService service = (IAmbienceAddInService) ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                TextDocument textDocument = service.GetTextDocument(projectFile);
                if (textDocument != null)
                {
                    // The edit point starts at the top of the document and is moved to the region
                    // start, so the position comes entirely from the parser region.
                    editPoint = textDocument.CreateEditPoint(textDocument.StartPoint);
                    editPoint.MoveToLineAndOffset(region.StartLine, region.StartColumn);
                }
            }
            else if ((declaration is CodeFunction2) || (declaration is CodeClass2) || (declaration is CodeInterface2) || (declaration is CodeStruct2))
            {
                TextPoint startPoint = GetCodeElementPointForDocComment(declaration);
                editPoint = startPoint.CreateEditPoint();
                // StartOfLine moves to the first column of the line where the element or its first
                // attribute begins, in front of any indentation.
                editPoint.StartOfLine();
            }
            return editPoint;
        }

        /// <summary>
        /// Each type parameter getter returns null for a non-generic declaration and otherwise
        /// parses the parameter list out of FullName with GetTypeParameters.
        /// </summary>
        internal static string[] GetPropertyTypeParameters(CodeProperty2 property, CodeLanguage language)
        {
            if (!property.IsGeneric)
            {
                return null;
            }
            return GetTypeParameters(property.FullName, language);
        }

        internal static string[] GetFunctionTypeParameters(CodeFunction2 func, CodeLanguage language)
        {
            if (!func.IsGeneric)
            {
                return null;
            }
            return GetTypeParameters(func.FullName, language);
        }

        /// <summary>
        /// A delegate that is not a CodeDelegate2 has no IsGeneric to check and is always parsed;
        /// GetTypeParameters then returns null when its name has no bracketed list.
        /// </summary>
        internal static string[] GetDelegateTypeParameters(CodeDelegate func, CodeLanguage language)
        {
            CodeDelegate2 delegate2 = func as CodeDelegate2;
            if (delegate2 != null)
            {
                if (!delegate2.IsGeneric)
                {
                    return null;
                }
            }
            return GetTypeParameters(func.FullName, language);
        }

        internal static string[] GetClassTypeParameters(CodeClass2 cssClass, CodeLanguage language)
        {
            if (!cssClass.IsGeneric)
            {
                return null;
            }
            return GetTypeParameters(cssClass.FullName, language);
        }

        internal static string[] GetStructTypeParameters(CodeStruct2 codeStruct, CodeLanguage language)
        {
            if (!codeStruct.IsGeneric)
            {
                return null;
            }
            return GetTypeParameters(codeStruct.FullName, language);
        }

        internal static string[] GetInterfaceTypeParameters(CodeInterface2 codeInterface, CodeLanguage language)
        {
            if (!codeInterface.IsGeneric)
            {
                return null;
            }
            return GetTypeParameters(codeInterface.FullName, language);
        }

        /// <summary>
        /// Extracts type parameter names from the last opening bracket in a name: angle brackets
        /// for C# and parentheses for every other language, with the "Of" keyword removed only for
        /// Basic. For "N.Foo&lt;T, U&gt;", the text between '&lt;' and the next '&gt;' is "T, U",
        /// which splits into "T" and "U". For "N.Foo(Of T, U)" the inner text "Of T, U" loses "Of"
        /// because its third character is whitespace, leaving " T, U" and the same two names. A
        /// name without the opening or the closing bracket gives null.
        /// </summary>
        private static string[] GetTypeParameters(string name, CodeLanguage language)
        {
            char ch = (language == CodeLanguage.CSharp) ? '<' : '(';
            char ch2 = (language == CodeLanguage.CSharp) ? '>' : ')';
            int index = name.LastIndexOf(ch);
            if (index == -1)
            {
                return null;
            }
            int num2 = name.IndexOf(ch2, index);
            if (num2 == -1)
            {
                return null;
            }
            string str = name.Substring(index + 1, (num2 - index) - 1);
            if (language == CodeLanguage.Basic)
            {
                str = str.Trim();
                // The whitespace test after "Of" keeps a parameter whose name only starts with
                // those letters, such as "Offset", from being cut.
                if (str.StartsWith("Of", StringComparison.OrdinalIgnoreCase) && (str.Length > 2))
                {
                    char ch3 = str[2];
                    if (char.IsWhiteSpace(ch3))
                    {
                        str = str.Substring(2);
                    }
                }
            }
            return str.Split(genericTypeSeparator, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Entry point for the base member search with an untyped member, which must be a
        /// CodeElement. A null descendant makes the search begin at the bases and interfaces of the
        /// member's declaring type, never at that type itself.
        /// </summary>
        internal static CodeElement FindBaseMemberOfObject(object member, CodeLanguage language)
        {
            return FindBaseMember((CodeElement) member, null, language);
        }

        /// <summary>
        /// Searches base types and interfaces for the member that matches the given one. In each
        /// candidate type it scans members of the same kind and name, skipping static members
        /// outside interfaces, and then applies a test for each kind: fields match on name alone,
        /// properties on name with indexers also compared by accessor parameters, methods on
        /// parameters, type parameters and return type name, and events on type name. When nothing
        /// matches, it recurses depth first into the type's bases and then, for non-interface
        /// types, into implemented interfaces from all partial parts, and returns the first hit.
        /// </summary>
        internal static CodeElement FindBaseMember(CodeElement member, CodeElement descendant, CodeLanguage language)
        {
            CodeElement declaringType;
            if (descendant == null)
            {
                declaringType = GetDeclaringType(member);
                if (declaringType == null)
                {
                    return null;
                }
            }
            else
            {
                declaringType = descendant;
                List<EnvDTE.CodeElement> members = GetMembers(declaringType);
                if ((members == null) || (members.Count == 0))
                {
                    return null;
                }
                // The short name is taken after the last dot, so an explicitly qualified
                // "IFoo.Bar" is compared as "Bar".
                string name = member.Name;
                int num2 = member.Name.LastIndexOf('.');
                name = member.Name.Substring(num2 + 1);
                // A C# member named "this" is looked for under the candidate name "@this".
                if ((name == "this") && (language == CodeLanguage.CSharp))
                {
                    name = "@" + name;
                }
                try
                {
                    for (int i = 0; i < members.Count; i++)
                    {
                        CodeElement element2 = members[i];
                        try
                        {
                            if (element2.Kind != member.Kind)
                            {
                                continue;
                            }
                            // The name comparison is skipped only when both elements are
                            // constructors, so a base constructor matches on parameters alone.
                            // Otherwise the candidate's type argument list is cut at '<' before
                            // comparing, so "Run<T>" matches "Run".
                            if (!IsOrdinaryFunction(element2) || !IsOrdinaryFunction(member))
                            {
                                string elementName = element2.Name;
                                if (elementName.IndexOf('<') > 0)
                                {
                                    elementName = elementName.Substring(0, elementName.IndexOf('<'));
                                }
                                if (elementName != name)
                                {
                                    continue;
                                }
                            }
                            // Static members of classes and structs are never treated as base
                            // members; interface members are not filtered this way.
                            if ((declaringType.Kind != vsCMElement.vsCMElementInterface) && IsSharedMember(element2))
                            {
                                continue;
                            }
                        }
                        catch (Exception exception)
                        {
                            // As in FindBaseConstructor, an exception in these filters is logged
                            // and the candidate still reaches the kind test below.
                            UnhandledExceptionManager.LogExceptionHandler("FindBaseMember: ", exception);
                        }
                        switch (element2.Kind)
                        {
                            case vsCMElement.vsCMElementVariable:
                                return element2;

                            case vsCMElement.vsCMElementProperty:
                                // Indexers share one name, so they are told apart by the parameter
                                // list of their getter, or of their setter when there is no
                                // getter. When either side has no accessor or the lists differ,
                                // the switch is left and the scan moves on to the next member.
                                if ((element2.Name == "@this") || (element2.Name == "this"))
                                {
                                    CodeFunction funcToCompare = GetCodeFunctionForProperty(element2);
                                    CodeFunction funcCompared = GetCodeFunctionForProperty(member);
                                    if ((funcToCompare == null) || (funcCompared == null))
                                    {
                                        break;
                                    }
                                    if (!CompareCodeFunction(funcToCompare, funcCompared, language))
                                    {
                                        break;
                                    }
                                    return element2;
                                }
                                return element2;

                            // Methods must agree on parameter names and full types, on their type
                            // parameter lists, and on the return type name from GetTypeName. A
                            // difference in any of these leaves the candidate unmatched.
                            case vsCMElement.vsCMElementFunction:
                            {
                                CodeFunction2 func = (CodeFunction2) element2;
                                CodeFunction2 function2 = (CodeFunction2) member;
                                if (CompareCodeFunction((CodeFunction) func, (CodeFunction) function2, language))
                                {
                                    if (CompareCodeFunctionTypes(func, function2, language))
                                    {
                                        string fullName = GetTypeName(func.Type);
                                        string strB = GetTypeName(function2.Type);
                                        if (fullName == strB)
                                        {
                                            return element2;
                                        }
                                    }
                                }
                                break;
                            }
                            case vsCMElement.vsCMElementEvent:
                            {
                                CodeEvent event2 = (CodeEvent) element2;
                                CodeEvent event3 = (CodeEvent) member;
                                // Events match on their type name alone, since the names were
                                // already compared above.
                                if (GetTypeName(event2.Type) == GetTypeName(event3.Type))
                                {
                                    return element2;
                                }
                                break;
                            }
                        }
                    }
                }
                catch (Exception exception2)
                {
                    UnhandledExceptionManager.LogExceptionHandler("FindBaseMember", exception2);
                }
            }
            // Bases are gathered before interfaces, so the whole base chain, including interfaces
            // reached through it, is searched before the current type's own interfaces.
            ArrayList list2 = new ArrayList();
            List<EnvDTE.CodeElements> elementMembers = GetElementMembers(declaringType);
            if (elementMembers != null)
            {
                for (int j = 0; j < elementMembers.Count; j++)
                {
                    CodeElements elements = elementMembers[j];
                    for (int k = 0; k < elements.Count; k++)
                    {
                        // CodeElements.Item is 1-based, hence k + 1.
                        CodeElement element3 = elements.Item(k + 1);
                        list2.Add(element3);
                    }
                }
            }
            try
            {
                if (declaringType.Kind != vsCMElement.vsCMElementInterface)
                {
                    // Interfaces are skipped here; their inherited interfaces already came through
                    // Bases above.
                    List<EnvDTE.CodeElements> implementedInterfaces = GetImplementedInterfaces(declaringType);
                    if (implementedInterfaces != null)
                    {
                        for (int m = 0; m < implementedInterfaces.Count; m++)
                        {
                            CodeElements elements3 = implementedInterfaces[m];
                            for (int n = 0; n < elements3.Count; n++)
                            {
                                CodeElement element4 = elements3.Item(n + 1);
                                list2.Add(element4);
                            }
                        }
                    }
                }
            }
            catch (Exception exception3)
            {
                UnhandledExceptionManager.LogExceptionHandler("FindBaseMember: ", exception3);
            }
            CodeElement element5 = null;
            for (int i2 = 0; i2 < list2.Count; i2++)
            {
                element5 = list2[i2] as CodeElement;
                element5 = FindBaseMember(member, element5, language);
                if (element5 != null)
                {
                    break;
                }
            }
            return element5;
        }

        /// <summary>
        /// Returns the point where a doc comment for a code element should go: its StartPoint, or
        /// the StartPoint of its first attribute when it has any, so the comment lands above the
        /// attributes. Both properties are read late-bound with InvokeMember, so the element must
        /// expose public StartPoint and Attributes properties or an exception is thrown.
        /// </summary>
        private static TextPoint GetCodeElementPointForDocComment(object codeElement)
        {
            Type type = codeElement.GetType();
            TextPoint result = type.InvokeMember("StartPoint", BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty, null, codeElement, null) as TextPoint;
            CodeElements elements = type.InvokeMember("Attributes", BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty, null, codeElement, null) as CodeElements;
            if (elements != null)
            {
                if (elements.Count > 0)
                {
                    // Attributes.Item is 1-based, so Item(1) is the first attribute.
                    result = elements.Item(1).StartPoint;
                }
            }
            return result;
        }

        /// <summary>
        /// Recursively searches a code element tree for a class, interface or struct with the given
        /// full name, descending into namespaces and into type members to reach nested types. With
        /// matchGenerics, a name also matches a declaration that adds a '&lt;' or '(' argument list
        /// after it. A typeName containing a backtick is compared with the FullyQualifiedName that
        /// TopicWriter.ParseReturnType produces from the declaration's name. The first match in
        /// document order wins.
        /// </summary>
        private static object FindCodeTypeInElements(CodeElements elements, string typeName, bool matchGenerics)
        {
            foreach (CodeElement element in elements)
            {
                CodeClass codeClass = element as CodeClass;
                CodeInterface codeInterface = element as CodeInterface;
                CodeStruct codeStruct = element as CodeStruct;
                object codeType = null;
                string fullName = null;
                if (codeClass != null)
                {
                    codeType = codeClass;
                    fullName = codeClass.FullName;
                }
                else if (codeInterface != null)
                {
                    codeType = codeInterface;
                    fullName = codeInterface.FullName;
                }
                else if (codeStruct != null)
                {
                    codeType = codeStruct;
                    fullName = codeStruct.FullName;
                }
                if (codeType != null)
                {
                    if (fullName == typeName)
                    {
                        return codeType;
                    }
                    if (matchGenerics)
                    {
                        // With typeName "N.Foo" and fullName "N.Foo<T>", the lengths are 5 and 8,
                        // the prefix matches, and fullName[5] is '<', so the declaration is
                        // returned. "N.Foobar" fails because fullName[5] is 'b'.
                        if ((fullName.Length > typeName.Length) && fullName.StartsWith(typeName))
                        {
                            if ((fullName[typeName.Length] == '<') || (fullName[typeName.Length] == '('))
                            {
                                return codeType;
                            }
                        }
                        if (typeName.IndexOf('`') > 0)
                        {
                            IReturnType returnType = null;
                            if (fullName.IndexOf('<') > 0)
                            {
                                // A '<' marks a C# style declaration name and "(Of" a Visual Basic
                                // one; any other name is not parsed and cannot match through this
                                // test.
                                returnType = TopicWriter.ParseReturnType(fullName, ProjectLanguage.CSharp);
                            }
                            else if (fullName.IndexOf("(Of") > 0)
                            {
                                returnType = TopicWriter.ParseReturnType(fullName, ProjectLanguage.VisualBasic);
                            }
                            if ((returnType != null) && (returnType.FullyQualifiedName == typeName))
                            {
                                return codeType;
                            }
                        }
                    }
                    // Type members are searched next so that a nested type is found under its
                    // containing type. codeStruct is non-null whenever the first two are null
                    // here, because codeType was set from one of the three.
                    CodeElements members = (codeClass != null) ? codeClass.Members : ((codeInterface != null) ? codeInterface.Members : codeStruct.Members);
                    object found = FindCodeTypeInElements(members, typeName, matchGenerics);
                    if (found != null)
                    {
                        return found;
                    }
                }
                CodeNamespace codeNamespace = element as CodeNamespace;
                if (codeNamespace != null)
                {
                    object found = FindCodeTypeInElements(codeNamespace.Members, typeName, matchGenerics);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Computes a class's effective access by combining its own access with that of each
        /// enclosing class, recursing through Parent while the parent is a class. A top-level
        /// class, whose Parent is not a CodeClass, keeps its own access.
        /// </summary>
        private static vsCMAccess ComputeClassAccess(CodeClass codeClass)
        {
            vsCMAccess access = codeClass.Access;
            if (codeClass.Parent != null)
            {
                CodeClass parentClass = codeClass.Parent as CodeClass;
                if (parentClass != null)
                {
                    vsCMAccess parentAccess = ComputeClassAccess(parentClass);
                    return ComputeAccess(access, parentAccess);
                }
            }
            return access;
        }

        /// <summary>
        /// Narrows an access level by its container's level and returns the more restrictive one
        /// for the listed pairs. Public inside Project gives Project, protected internal inside
        /// Private gives Private, Project inside Private gives Private, and Protected inside
        /// Project gives Project. Equal levels, and pairs not listed such as Private inside Public,
        /// keep originalAccess.
        /// </summary>
        private static vsCMAccess ComputeAccess(vsCMAccess originalAccess, vsCMAccess parentAccess)
        {
            if (parentAccess != originalAccess)
            {
                if (originalAccess == vsCMAccess.vsCMAccessPublic)
                {
                    if ((parentAccess == vsCMAccess.vsCMAccessPrivate) || (parentAccess == vsCMAccess.vsCMAccessProjectOrProtected) || (parentAccess == vsCMAccess.vsCMAccessProtected) || (parentAccess == vsCMAccess.vsCMAccessAssemblyOrFamily) || (parentAccess == vsCMAccess.vsCMAccessProject))
                    {
                        return parentAccess;
                    }
                }
                else if ((originalAccess == vsCMAccess.vsCMAccessProjectOrProtected) || (originalAccess == vsCMAccess.vsCMAccessAssemblyOrFamily))
                {
                    if ((parentAccess == vsCMAccess.vsCMAccessPrivate) || (parentAccess == vsCMAccess.vsCMAccessProject))
                    {
                        return parentAccess;
                    }
                }
                else if ((originalAccess == vsCMAccess.vsCMAccessProject) && (parentAccess == vsCMAccess.vsCMAccessPrivate))
                {
                    return vsCMAccess.vsCMAccessPrivate;
                }
                if (originalAccess == vsCMAccess.vsCMAccessProtected)
                {
                    if ((parentAccess == vsCMAccess.vsCMAccessPrivate) || (parentAccess == vsCMAccess.vsCMAccessProjectOrProtected) || (parentAccess == vsCMAccess.vsCMAccessAssemblyOrFamily) || (parentAccess == vsCMAccess.vsCMAccessProject))
                    {
                        return parentAccess;
                    }
                }
            }
            return originalAccess;
        }

        /// <summary>
        /// Returns the Bases collections of a class, interface or struct as a list, with one
        /// collection per partial part for partial classes. Other kinds, or a failure, give an
        /// empty list. The parts are compared by reference with the element itself so that its own
        /// Bases are not added twice.
        /// </summary>
        private static List<EnvDTE.CodeElements> GetElementMembers(EnvDTE.CodeElement element)
        {
            List<EnvDTE.CodeElements> list = new List<EnvDTE.CodeElements>();
            try
            {
                switch (element.Kind)
                {
                    case vsCMElement.vsCMElementClass:
                    {
                        list.Add(((CodeClass) element).Bases);
                        CodeClass2 codeClass = element as CodeClass2;
                        // Only partial classes are expanded, and the element itself is skipped
                        // when it appears among the parts.
                        if ((codeClass != null) && (codeClass.ClassKind == vsCMClassKind.vsCMClassKindPartialClass) && (codeClass.PartialClasses != null))
                        {
                            foreach (CodeElement element3 in codeClass.PartialClasses)
                            {
                                if (element3 != element)
                                {
                                    list.Add(((CodeClass) element3).Bases);
                                }
                            }
                        }
                        break;
                    }
                    case vsCMElement.vsCMElementInterface:
                        list.Add(((CodeInterface) element).Bases);
                        break;

                    case vsCMElement.vsCMElementStruct:
                        list.Add(((CodeStruct) element).Bases);
                        break;
                }
            }
            catch
            {
            }
            return list;
        }

        /// <summary>
        /// Works like GetElementMembers but for ImplementedInterfaces, for classes including their
        /// other partial parts and for structs. Interfaces and other kinds give an empty list, and
        /// failures are logged.
        /// </summary>
        private static List<EnvDTE.CodeElements> GetImplementedInterfaces(EnvDTE.CodeElement element)
        {
            List<EnvDTE.CodeElements> list = new List<EnvDTE.CodeElements>();
            try
            {
                switch (element.Kind)
                {
                    case vsCMElement.vsCMElementClass:
                    {
                        list.Add(((CodeClass) element).ImplementedInterfaces);
                        CodeClass2 codeClass = element as CodeClass2;
                        if ((codeClass != null) && (codeClass.ClassKind == vsCMClassKind.vsCMClassKindPartialClass) && (codeClass.PartialClasses != null))
                        {
                            foreach (CodeElement element3 in codeClass.PartialClasses)
                            {
                                if (element3 != element)
                                {
                                    list.Add(((CodeClass) element3).ImplementedInterfaces);
                                }
                            }
                        }
                        break;
                    }
                    case vsCMElement.vsCMElementStruct:
                        list.Add(((CodeStruct) element).ImplementedInterfaces);
                        break;
                }
            }
            catch (Exception exception)
            {
                UnhandledExceptionManager.LogExceptionHandler("GetImplementedInterfaces: ", exception);
            }
            return list;
        }

        /// <summary>
        /// Lists the members of a class, struct, interface or Visual C++ base element. Interfaces
        /// that implement CodeInterface2 collect members from all their parts. For a VC base, the
        /// base's "Class" property is read by reflection through the VC code model type, and that
        /// class's members are used. Any other kind, or a failure, gives an empty list.
        /// </summary>
        private static List<EnvDTE.CodeElement> GetMembers(EnvDTE.CodeElement element)
        {
            List<EnvDTE.CodeElement> list = new List<EnvDTE.CodeElement>();
            CodeElements members = null;
            try
            {
                switch (element.Kind)
                {
                    case vsCMElement.vsCMElementClass:
                        members = ((CodeClass) element).Members;
                        break;

                    case vsCMElement.vsCMElementStruct:
                        members = ((CodeStruct) element).Members;
                        break;

                    case vsCMElement.vsCMElementInterface:
                    {
                        CodeInterface2 codeInterface = element as CodeInterface2;
                        if (codeInterface != null)
                        {
                            try
                            {
                                AddInterfaceMembers(codeInterface, list);
                                // A failure inside AddInterfaceMembers falls through to the break
                                // and returns the list with whatever members were added before the
                                // failure.
                                return list;
                            }
                            catch (Exception)
                            {
                            }
                        }
                        else
                        {
                            members = ((CodeInterface) element).Members;
                        }
                        break;
                    }
                    case vsCMElement.vsCMElementVCBase:
                        try
                        {
                            // The VC base type comes from GetVCBaseType and is read with the
                            // custom binder; a failure is logged and leaves members null.
                            Type vcBaseType = VcCodeModelBinder.GetVCBaseType(element);
                            VcCodeModelBinder binder = new VcCodeModelBinder();
                            CodeType baseClass = vcBaseType.InvokeMember("Class", BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty, binder, element, null) as CodeType;
                            if (baseClass != null)
                            {
                                members = baseClass.Members;
                            }
                        }
                        catch (Exception exception)
                        {
                            UnhandledExceptionManager.LogExceptionHandler("GetMembers,vsCMElementVCBase: ", exception);
                        }
                        break;
                }
            }
            catch
            {
            }
            if (members != null)
            {
                foreach (CodeElement member in members)
                {
                    list.Add(member);
                }
            }
            return list;
        }

        /// <summary>
        /// Guards the typed overload, so a non-property element gives null. If reading Kind throws,
        /// the exception is logged and the cast below is attempted anyway.
        /// </summary>
        private static CodeFunction GetCodeFunctionForProperty(EnvDTE.CodeElement elem)
        {
            try
            {
                if (elem.Kind != vsCMElement.vsCMElementProperty)
                {
                    return null;
                }
            }
            catch (Exception exception)
            {
                UnhandledExceptionManager.LogExceptionHandler("GetCodeFunctionForProperty: ", exception);
            }
            return GetCodeFunctionForProperty((CodeProperty)elem);
        }

        /// <summary>
        /// Returns the property's getter, or its setter when there is no getter. Both reads are
        /// guarded so that a throwing accessor counts as missing, and null comes back when neither
        /// exists.
        /// </summary>
        private static CodeFunction GetCodeFunctionForProperty(CodeProperty prop)
        {
            CodeFunction getter = null;
            CodeFunction setter = null;
            try
            {
                getter = prop.Getter;
            }
            catch
            {
            }
            if (getter != null)
            {
                return getter;
            }
            try
            {
                setter = prop.Setter;
            }
            catch
            {
            }
            return setter;
        }

        /// <summary>
        /// Two functions match when they have the same parameter count and, position by position,
        /// the same parameter names and the same Type.AsFullName. Return types and type parameters
        /// are not compared here.
        /// </summary>
        private static bool CompareCodeFunction(CodeFunction funcToCompare, CodeFunction funcCompared, CodeLanguage language)
        {
            if (funcToCompare.Parameters.Count != funcCompared.Parameters.Count)
            {
                return false;
            }
            for (int i = 1; i <= funcToCompare.Parameters.Count; i++)
            {
                CodeParameter param = funcToCompare.Parameters.Item(i) as CodeParameter;
                CodeParameter parameter2 = funcCompared.Parameters.Item(i) as CodeParameter;
                if (param.Name != parameter2.Name)
                {
                    return false;
                }
                string strA = param.Type.AsFullName;
                string strB = parameter2.Type.AsFullName;
                if (strA != strB)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Compares the type parameter lists parsed from both functions' full names, in order and
        /// case-sensitively. Two non-generic functions match; a generic function and a non-generic
        /// one, or lists of different length, do not.
        /// </summary>
        private static bool CompareCodeFunctionTypes(CodeFunction2 funcToCompare, CodeFunction2 funcCompared, CodeLanguage language)
        {
            string[] typeParameters = GetFunctionTypeParameters(funcToCompare, language);
            string[] strArray2 = GetFunctionTypeParameters(funcCompared, language);
            if ((typeParameters == null) && (strArray2 == null))
            {
                return true;
            }
            if ((typeParameters == null) || (strArray2 == null) || (typeParameters.Length != strArray2.Length))
            {
                return false;
            }
            for (int i = 0; i < typeParameters.Length; i++)
            {
                if (string.Compare(typeParameters[i], strArray2[i]) != 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Tells whether a function, variable or property is static, judging a property by its
        /// getter, or by its setter when there is no getter. Other kinds, a property without
        /// accessors, and any failure give false.
        /// </summary>
        private static bool IsSharedMember(EnvDTE.CodeElement element)
        {
            try
            {
                switch (element.Kind)
                {
                    case vsCMElement.vsCMElementFunction:
                        return ((CodeFunction) element).IsShared;

                    case vsCMElement.vsCMElementVariable:
                        return ((CodeVariable) element).IsShared;

                    case vsCMElement.vsCMElementProperty:
                    {
                        CodeFunction accessor = GetCodeFunctionForProperty((CodeProperty) element);
                        if (accessor != null)
                        {
                            return accessor.IsShared;
                        }
                        break;
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Recursively collects into relatedSymbols the leaf members of a code element tree that
        /// overlap the range from startPoint to endPoint. Namespaces, interfaces, enums, classes
        /// and structs are never added themselves; their members are searched instead. Delegates,
        /// events, variables, functions and properties are added when CheckElementInBoundry accepts
        /// them. Elements are visited in source order from GetSortedCodeElements, so symbols are
        /// appended in the order they appear in the file.
        /// </summary>
        public static void CollectElementsInRange(IProjectFile projectFile, EnvDTE.TextSelection fullSelection, EnvDTE.CodeElements codeElements, EnvDTE.TextPoint startPoint, EnvDTE.TextPoint endPoint, List<object> relatedSymbols)
        {
            if (codeElements != null)
            {
                List<EnvDTE.CodeElement> list = GetSortedCodeElements(projectFile, codeElements);
                if (list != null)
                {
                    int count = list.Count;
                    for (int i = 0; i < count; i++)
                    {
                        EnvDTE.CodeElement element = list[i];
                        CodeNamespace namespace2 = element as CodeNamespace;
                        if (namespace2 != null)
                        {
                            CollectElementsInRange(projectFile, fullSelection, namespace2.Members, startPoint, endPoint, relatedSymbols);
                        }
                        CodeInterface2 interface2 = element as CodeInterface2;
                        if (interface2 != null)
                        {
                            CollectElementsInRange(projectFile, fullSelection, interface2.Members, startPoint, endPoint, relatedSymbols);
                        }
                        CodeEnum enum2 = element as CodeEnum;
                        if (enum2 != null)
                        {
                            CollectElementsInRange(projectFile, fullSelection, enum2.Members, startPoint, endPoint, relatedSymbols);
                        }
                        CodeClass2 class2 = element as CodeClass2;
                        if (class2 != null)
                        {
                            CollectElementsInRange(projectFile, fullSelection, class2.Members, startPoint, endPoint, relatedSymbols);
                        }
                        CodeStruct2 struct2 = element as CodeStruct2;
                        if (struct2 != null)
                        {
                            CollectElementsInRange(projectFile, fullSelection, struct2.Members, startPoint, endPoint, relatedSymbols);
                        }
                        CodeDelegate delegate2 = element as CodeDelegate;
                        if (delegate2 != null)
                        {
                            if (CheckElementInBoundry(delegate2, startPoint, endPoint))
                            {
                                relatedSymbols.Add(delegate2);
                            }
                        }
                        CodeEvent event2 = element as CodeEvent;
                        if (event2 != null)
                        {
                            if (CheckElementInBoundry(event2, startPoint, endPoint))
                            {
                                relatedSymbols.Add(event2);
                            }
                        }
                        CodeVariable2 variable = element as CodeVariable2;
                        if (variable != null)
                        {
                            if (CheckElementInBoundry(variable, startPoint, endPoint))
                            {
                                relatedSymbols.Add(variable);
                            }
                        }
                        CodeFunction2 function = element as CodeFunction2;
                        if (function != null)
                        {
                            if (CheckElementInBoundry(function, startPoint, endPoint))
                            {
                                relatedSymbols.Add(function);
                            }
                        }
                        CodeProperty property = element as CodeProperty;
                        if (property != null)
                        {
                            if (CheckElementInBoundry(property, startPoint, endPoint))
                            {
                                relatedSymbols.Add(property);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads an object's StartPoint late-bound and replaces it with the start of the first
        /// attribute when the object has attributes, so attributes count as part of the element.
        /// Namespaces skip the attribute lookup and keep their own start point.
        /// </summary>
        internal static TextPoint GetStartPointByReflection(Type type, object obj)
        {
            TextPoint point = type.InvokeMember("StartPoint", BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty, null, obj, null) as TextPoint;
            if (!(obj is CodeNamespace))
            {
                CodeElements elements = type.InvokeMember("Attributes", BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty, null, obj, null) as CodeElements;
                if (elements != null)
                {
                    if (elements.Count > 0)
                    {
                        point = elements.Item(1).StartPoint;
                    }
                }
            }
            return point;
        }

        /// <summary>
        /// Reads an object's EndPoint late-bound; a value that is not a TextPoint gives null.
        /// </summary>
        internal static TextPoint GetEndPointByReflection(Type type, object obj)
        {
            return (type.InvokeMember("EndPoint", BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty, null, obj, null) as TextPoint);
        }

        private static bool CheckElementInBoundry(object codeElementObj, TextPoint startPoint, TextPoint endPoint)
        {
            Type type = codeElementObj.GetType();
            TextPoint elementStartPoint = GetStartPointByReflection(type, codeElementObj);
            TextPoint elementEndPoint = GetEndPointByReflection(type, codeElementObj);
            try
            {
                if ((elementStartPoint != null) && (elementEndPoint != null))
                {
                    if (elementStartPoint.GreaterThan(startPoint) && elementStartPoint.LessThan(endPoint))
                    {
                        return true;
                    }
                    if (elementEndPoint.GreaterThan(startPoint) && elementEndPoint.LessThan(endPoint))
                    {
                        return true;
                    }
                    if (elementStartPoint.LessThan(startPoint) && elementEndPoint.GreaterThan(endPoint))
                    {
                        return true;
                    }
                    if (elementStartPoint.GreaterThan(startPoint) && elementEndPoint.LessThan(endPoint))
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Finds a member by type name and member name, first in the given project's items. When
        /// that fails, and unless the solution setting "SearchInheritedCommentsOnlyWithinProject"
        /// is on, it searches the source projects that the project references. The References
        /// collection is reached by reflection on project.Object, and references without a
        /// SourceProject are skipped. Exceptions are logged and give the result found so far.
        /// </summary>
        public static CodeElement FindMemberInSolution(Project project, string fullTypeName, string typeName, string memberName, ProjectLanguage language)
        {
            CodeElement element = null;
            try
            {
                element = FindCodeElementInProjectItems(project.ProjectItems, fullTypeName, typeName, memberName, language);
                if (element == null)
                {
                    SolutionPropertyService service = (SolutionPropertyService) ServiceManager.Services.GetService(typeof(SolutionPropertyService));
                    if (service != null)
                    {
                        // With the setting on, a miss in the project itself ends the search with
                        // null, without looking at references.
                        if (service.GetCachedProperty("SearchInheritedCommentsOnlyWithinProject", false))
                        {
                            return null;
                        }
                    }
                    object projectObject = project.Object;
                    if (projectObject != null)
                    {
                        object references = ReflectionUtility.GetProperty("References", projectObject);
                        if (references != null)
                        {
                            // The reflected References collection is 1-based, so Item is called
                            // with i + 1.
                            int num = (int) ReflectionUtility.GetProperty("Count", references);
                            for (int i = 0; i < num; i++)
                            {
                                object reference = ReflectionUtility.RunMethod("Item", references, new object[] { i + 1 });
                                if (reference != null)
                                {
                                    Project project2 = ReflectionUtility.GetProperty("SourceProject", reference) as Project;
                                    if (project2 != null)
                                    {
                                        element = FindCodeElementInProjectItems(project2.ProjectItems, fullTypeName, typeName, memberName, language);
                                        if (element != null)
                                        {
                                            return element;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                UnhandledExceptionManager.LogExceptionHandler("FindMemberInSolution: ", exception);
            }
            return element;
        }

        /// <summary>
        /// Reads the DocComment property late-bound. Functions and variables are bound through the
        /// Visual C++ code model types, which fall back to the object's own type when that assembly
        /// is absent. Any failure, including a missing property, gives null.
        /// </summary>
        public static string GetDocComment(object codeObject)
        {
            try
            {
                Type type = codeObject.GetType();
                if (codeObject is CodeFunction)
                {
                    type = VcCodeModelBinder.GetVCFunctionType(codeObject);
                }
                else if (codeObject is CodeVariable)
                {
                    type = VcCodeModelBinder.GetVCVariableType(codeObject);
                }
                VcCodeModelBinder binder = new VcCodeModelBinder();
                return type.InvokeMember("DocComment", BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty, binder, codeObject, null) as string;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the start point of a function's header with attributes by calling StartPointOf with
        /// vsCMPartHeaderWithAttributes and the value 1 through the Visual C++ function type.
        /// Unlike the other late-bound readers, this one does not catch exceptions. The comparer
        /// below uses it for functions in ".h" files.
        /// </summary>
        internal static TextPoint GetStartPointOf(object codeFunction)
        {
            Type functionType = VcCodeModelBinder.GetVCFunctionType(codeFunction);
            VcCodeModelBinder binder = new VcCodeModelBinder();
            object[] args = new object[] { vsCMPart.vsCMPartHeaderWithAttributes, 1 };
            object result = functionType.InvokeMember("StartPointOf", BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty, binder, codeFunction, args);
            return (result as TextPoint);
        }

        /// <summary>
        /// Writes newComment to a function's DocComment property through the Visual C++ function
        /// type. Any failure is swallowed, so callers get no signal that the write did not happen.
        /// </summary>
        public static void SetDocComment(object codeFunction, string newComment)
        {
            try
            {
                Type functionType = VcCodeModelBinder.GetVCFunctionType(codeFunction);
                VcCodeModelBinder binder = new VcCodeModelBinder();
                object[] args = new object[] { newComment };
                functionType.InvokeMember("DocComment", BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty, binder, codeFunction, args);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Depth-first search over project items and their nested items by 1-based index. Each
        /// item's file code model is searched first, then its child items, and the first element
        /// found is returned, or null.
        /// </summary>
        private static CodeElement FindCodeElementInProjectItems(EnvDTE.ProjectItems projectItems, string fullTypeName, string typeName, string memberName, ProjectLanguage language)
        {
            CodeElement element = null;
            for (int i = 0; i < projectItems.Count; i++)
            {
                EnvDTE.ProjectItem item = projectItems.Item(i + 1);
                // Items without a code model are skipped here but are still searched through their
                // child items.
                if ((item.FileCodeModel != null) && (item.FileCodeModel.CodeElements != null))
                {
                    element = FindCodeElementInProjectItem(item.FileCodeModel.CodeElements, fullTypeName, typeName, memberName, language);
                    if (element != null)
                    {
                        return element;
                    }
                }
                if (item.ProjectItems != null)
                {
                    element = FindCodeElementInProjectItems(item.ProjectItems, fullTypeName, typeName, memberName, language);
                    if (element != null)
                    {
                        return element;
                    }
                }
            }
            return element;
        }

        /// <summary>
        /// Walks a code element collection, recursing into namespaces and passing each interface,
        /// class and struct to FindClassMember, which also recurses into nested types. The first
        /// element found is returned.
        /// </summary>
        private static CodeElement FindCodeElementInProjectItem(EnvDTE.CodeElements codeElements, string fullTypeName, string typeName, string memberName, ProjectLanguage language)
        {
            CodeElement element = null;
            for (int i = 0; i < codeElements.Count; i++)
            {
                CodeElement element2 = codeElements.Item(i + 1);
                CodeNamespace namespace2 = element2 as CodeNamespace;
                if (namespace2 != null)
                {
                    element = FindCodeElementInProjectItem(namespace2.Members, fullTypeName, typeName, memberName, language);
                    if (element != null)
                    {
                        return element;
                    }
                }
                CodeInterface2 interface2 = element2 as CodeInterface2;
                if (interface2 != null)
                {
                    element = FindClassMember(interface2.Name, interface2.FullName, interface2.Members, fullTypeName, typeName, memberName, language);
                    if (element != null)
                    {
                        return element;
                    }
                }
                CodeClass2 class2 = element2 as CodeClass2;
                if (class2 != null)
                {
                    element = FindClassMember(class2.Name, class2.FullName, class2.Members, fullTypeName, typeName, memberName, language);
                    if (element != null)
                    {
                        return element;
                    }
                }
                CodeStruct2 struct2 = element2 as CodeStruct2;
                if (struct2 != null)
                {
                    element = FindClassMember(struct2.Name, struct2.FullName, struct2.Members, fullTypeName, typeName, memberName, language);
                    if (element != null)
                    {
                        return element;
                    }
                }
            }
            return element;
        }

        /// <summary>
        /// Checks whether a type is the one named and, if so, looks for the member in it;
        /// otherwise, or when the member is absent, the type's members are searched for nested
        /// types. The short name must equal typeName exactly. Then the type's full name, parsed by
        /// the parser service with a trailing space appended, must give a FullyQualifiedName equal
        /// to fullTypeName, so that types with the same short name in different namespaces are told
        /// apart.
        /// </summary>
        private static CodeElement FindClassMember(string className, string classFullName, CodeElements members, string fullTypeName, string typeName, string memberName, ProjectLanguage language)
        {
            CodeElement element = null;
            // The length test is only a quick rejection; the comparison itself is
            // culture-invariant and case-sensitive.
            if (className.Length == typeName.Length)
            {
                if (string.Compare(className, typeName, StringComparison.InvariantCulture) == 0)
                {
                    SolutionParserService service = (SolutionParserService) ServiceManager.Services.GetService(typeof(ParserService));
                    IReturnType type = service.ParseReturnType(classFullName + " ", language);
                    if ((type != null) && ((type.FullyQualifiedName.Length == fullTypeName.Length) && (string.Compare(type.FullyQualifiedName, fullTypeName, StringComparison.InvariantCulture) == 0)))
                    {
                        element = FindCodeElementInClassMembers(members, memberName, language);
                        if (element != null)
                        {
                            return element;
                        }
                    }
                }
            }
            element = FindCodeElementInProjectItem(members, fullTypeName, typeName, memberName, language);
            return element;
        }

        /// <summary>
        /// Returns the first member whose Name equals memberName exactly and case-sensitively, so
        /// with overloads this is the first in collection order. Members are read by 1-based index.
        /// </summary>
        private static CodeElement FindCodeElementInClassMembers(CodeElements members, string memberName, ProjectLanguage language)
        {
            for (int i = 0; i < members.Count; i++)
            {
                CodeElement element = members.Item(i + 1);
                if (element != null)
                {
                    if (element.Name.Length == memberName.Length)
                    {
                        if (string.Compare(element.Name, memberName, StringComparison.InvariantCulture) == 0)
                        {
                            return element;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Walks namespaces and types looking for the member whose span contains the edit point,
        /// handing the members of each interface, class and struct to the span check below. The
        /// first member found is returned, or null.
        /// </summary>
        private static CodeElement GetCodeElementFromProjectFileElementForSelectionStartPoint(ProjectItem item, CodeElements codeElements, EnvDTE.EditPoint editPoint)
        {
            CodeElement element = null;
            for (int i = 0; i < codeElements.Count; i++)
            {
                CodeElement element2 = codeElements.Item(i + 1);
                CodeNamespace namespace2 = element2 as CodeNamespace;
                if (namespace2 != null)
                {
                    element = GetCodeElementFromProjectFileElementForSelectionStartPoint(item, namespace2.Members, editPoint);
                    if (element != null)
                    {
                        return element;
                    }
                }
                CodeInterface2 interface2 = element2 as CodeInterface2;
                if (interface2 != null)
                {
                    element = GetClassCodeElementFromElementForSelectionStartPoint(item, interface2.Members, editPoint);
                    if (element != null)
                    {
                        return element;
                    }
                }
                CodeClass2 class2 = element2 as CodeClass2;
                if (class2 != null)
                {
                    element = GetClassCodeElementFromElementForSelectionStartPoint(item, class2.Members, editPoint);
                    if (element != null)
                    {
                        return element;
                    }
                }
                CodeStruct2 struct2 = element2 as CodeStruct2;
                if (struct2 != null)
                {
                    element = GetClassCodeElementFromElementForSelectionStartPoint(item, struct2.Members, editPoint);
                    if (element != null)
                    {
                        return element;
                    }
                }
            }
            return element;
        }

        /// <summary>
        /// Returns the first member that reports the same project item and whose span strictly
        /// contains the point, so members from parts declared in another file are skipped. Because
        /// members are checked before any recursion, a nested type that contains the point is
        /// returned itself rather than one of its members. Members whose points cannot be read are
        /// skipped.
        /// </summary>
        private static CodeElement GetClassCodeElementFromElementForSelectionStartPoint(ProjectItem item, CodeElements members, EnvDTE.EditPoint startPoint)
        {
            CodeElement element = null;
            foreach (CodeElement element2 in members)
            {
                try
                {
                    if (element2 != null)
                    {
                        if ((element2.ProjectItem == item) && ((element2.StartPoint != null) && (element2.EndPoint != null)))
                        {
                            // Both comparisons are strict, so a point exactly at a member's start
                            // or end does not count as inside it.
                            if (startPoint.GreaterThan(element2.StartPoint) && startPoint.LessThan(element2.EndPoint))
                            {
                                return element2;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            // When no member contains the point, the same members are passed back to the container
            // walk, which descends into any nested types among them.
            if ((element = GetCodeElementFromProjectFileElementForSelectionStartPoint(item, members, startPoint)) != null)
            {
                return element;
            }
            return element;
        }

        /// <summary>
        /// Turns a generic name into the brace form used in doc-comment references by replacing
        /// every '&lt;' with '{' and every '&gt;' with '}', so "IList&lt;int&gt;" becomes
        /// "IList{int}". A name with no '&gt;' after its first character is left unchanged.
        /// </summary>
        private static void MakeGenericTypeName(ref string type)
        {
            if (type.IndexOf('>') > 0)
            {
                type = type.Replace("<", "{");
                type = type.Replace(">", "}");
            }
        }

        /// <summary>
        /// Adds an interface's members to the list. They are taken from each entry in Parts when
        /// Parts is readable and non-empty, and from the interface's own Members otherwise. A part
        /// may be an interface or a class, and the members of either are added.
        /// </summary>
        private static void AddInterfaceMembers(CodeInterface2 codeInterface, List<EnvDTE.CodeElement> members)
        {
            CodeElements parts = null;
            try
            {
                parts = codeInterface.Parts;
            }
            catch (Exception)
            {
            }
            if ((parts != null) && (parts.Count > 0))
            {
                foreach (CodeElement part in parts)
                {
                    CodeInterface2 partInterface = part as CodeInterface2;
                    if (partInterface != null)
                    {
                        foreach (CodeElement member in partInterface.Members)
                        {
                            members.Add(member);
                        }
                    }
                    CodeClass2 partClass = part as CodeClass2;
                    if (partClass != null)
                    {
                        foreach (CodeElement member in partClass.Members)
                        {
                            members.Add(member);
                        }
                    }
                }
            }
            else
            {
                foreach (CodeElement member in codeInterface.Members)
                {
                    members.Add(member);
                }
            }
        }

        /// <summary>
        /// Reflection binder used when Visual C++ code model members are invoked late-bound. It
        /// picks a method or property only when parameter types match exactly, converts values with
        /// Convert.ChangeType, and never reorders arguments, so it keeps no binding state.
        /// </summary>
        private class VcCodeModelBinder : Binder
        {
            public VcCodeModelBinder()
            {
            }

            public static Type GetVCFunctionType(object codeFunction)
            {
                return GetVCType(codeFunction, "Microsoft.VisualStudio.VCCodeModel.VCCodeFunction");
            }

            public static Type GetVCVariableType(object codeVariable)
            {
                return GetVCType(codeVariable, "Microsoft.VisualStudio.VCCodeModel.VCCodeVariable");
            }

            public static Type GetVCBaseType(object codeBase)
            {
                return GetVCType(codeBase, "Microsoft.VisualStudio.VCCodeModel.VCCodeBase");
            }

            /// <summary>
            /// Loads the Visual C++ code model assembly from the PublicAssemblies folder next to
            /// the host process's executable and returns the requested type from it. When that file
            /// does not exist, the object's own runtime type is used instead. Assembly.GetType
            /// returns null for a type name the assembly does not contain.
            /// </summary>
            private static Type GetVCType(object codeModelObject, string requestedTypeName)
            {
                // The path is built from the main module's directory, so the result depends on the
                // process that hosts the add-in.
                string str = Path.Combine(Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName), "PublicAssemblies\\Microsoft.VisualStudio.VCCodeModel.dll");
                if (File.Exists(str))
                {
                    AssemblyName assemblyRef = AssemblyName.GetAssemblyName(str);
                    Assembly assembly = Assembly.Load(assemblyRef);
                    if (assembly != null)
                    {
                        return assembly.GetType(requestedTypeName);
                    }
                }
                return codeModelObject.GetType();
            }

            /// <summary>
            /// Returns the first candidate whose parameter types equal the argument runtime types
            /// exactly, position by position, with no conversion or overload ranking. state stays
            /// null because ReorderArgumentArray does nothing.
            /// </summary>
            public override MethodBase BindToMethod(BindingFlags bindingAttr, MethodBase[] match, ref object[] args, System.Reflection.ParameterModifier[] modifiers, CultureInfo culture, string[] names, out object state)
            {
                if (match == null)
                {
                    throw new ArgumentNullException("match");
                }
                state = null;
                foreach (MethodBase base2 in match)
                {
                    if (this.IsParametersEqual(base2.GetParameters(), args))
                    {
                        return base2;
                    }
                }
                return null;
            }

            /// <summary>
            /// Picks the first field whose declared type is exactly the runtime type of value;
            /// value must not be null.
            /// </summary>
            public override FieldInfo BindToField(BindingFlags bindingAttr, FieldInfo[] match, object value, CultureInfo culture)
            {
                if (match == null)
                {
                    throw new ArgumentNullException("match");
                }
                foreach (FieldInfo info in match)
                {
                    if (info.FieldType == value.GetType())
                    {
                        return info;
                    }
                }
                return null;
            }

            /// <summary>
            /// Applies the same exact-match rule as BindToMethod to the requested parameter types.
            /// </summary>
            public override MethodBase SelectMethod(BindingFlags bindingAttr, MethodBase[] match, Type[] types, System.Reflection.ParameterModifier[] modifiers)
            {
                if (match == null)
                {
                    throw new ArgumentNullException("match");
                }
                foreach (MethodBase base2 in match)
                {
                    if (this.IsParametersEqual(base2.GetParameters(), types))
                    {
                        return base2;
                    }
                }
                return null;
            }

            /// <summary>
            /// A property is chosen only when its type equals returnType exactly and its index
            /// parameter types equal indexes position by position.
            /// </summary>
            public override PropertyInfo SelectProperty(BindingFlags bindingAttr, PropertyInfo[] match, Type returnType, Type[] indexes, System.Reflection.ParameterModifier[] modifiers)
            {
                if (match == null)
                {
                    throw new ArgumentNullException("match");
                }
                foreach (PropertyInfo info in match)
                {
                    if ((info.PropertyType == returnType) && this.IsParametersEqual(info.GetIndexParameters(), indexes))
                    {
                        return info;
                    }
                }
                return null;
            }

            /// <summary>
            /// Converts through Convert.ChangeType. An InvalidCastException gives null instead,
            /// while other conversion errors propagate to the caller.
            /// </summary>
            public override object ChangeType(object value, Type myChangeType, CultureInfo culture)
            {
                try
                {
                    return Convert.ChangeType(value, myChangeType);
                }
                catch (InvalidCastException)
                {
                    return null;
                }
            }

            /// <summary>
            /// There is nothing to restore, since binding never reorders arguments.
            /// </summary>
            public override void ReorderArgumentArray(ref object[] args, object state)
            {
            }

            /// <summary>
            /// Matches when the counts agree and each parameter type equals the argument's runtime
            /// type exactly. Every argument must be non-null because its type is read, and an
            /// argument of a derived type does not match a base-typed parameter.
            /// </summary>
            private bool IsParametersEqual(ParameterInfo[] parameters, object[] args)
            {
                if (parameters.Length != args.Length)
                {
                    return false;
                }
                for (int i = 0; i < parameters.Length; i++)
                {
                    if (parameters[i].ParameterType != args[i].GetType())
                    {
                        return false;
                    }
                }
                return true;
            }

            private bool IsParametersEqual(ParameterInfo[] parameters, Type[] types)
            {
                if (parameters.Length != types.Length)
                {
                    return false;
                }
                for (int i = 0; i < parameters.Length; i++)
                {
                    if (parameters[i].ParameterType != types[i])
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        private class ElementPositionComparer<T> : IComparer<T> where T : EnvDTE.CodeElement
        {
            /// <summary>
            /// The file being sorted; when it is null, every element uses its own StartPoint.
            /// </summary>
            private IProjectFile projectFile;

            public ElementPositionComparer(IProjectFile projectFile)
            {
                this.projectFile = projectFile;
            }

            public int Compare(T codeElement1, T codeElement2)
            {
                EnvDTE.TextPoint point = this.GetStartPoint(codeElement1);
                EnvDTE.TextPoint point2 = this.GetStartPoint(codeElement2);
                int num = point.Line - point2.Line;
                if (num != 0)
                {
                    return num;
                }
                if (point.Line != point2.Line)
                {
                    return 0;
                }
                return (point.LineCharOffset - point2.LineCharOffset);
            }

            private EnvDTE.TextPoint GetStartPoint(T elem)
            {
                if (this.projectFile != null)
                {
                    // The extension test lowercases the extension first, so ".H" also counts as a
                    // header.
                    if ((Path.GetExtension(this.projectFile.Name).ToLower() == ".h") && (elem is EnvDTE.CodeFunction))
                    {
                        return GetStartPointOf(elem);
                    }
                }
                return elem.StartPoint;
            }
        }
    }
}
