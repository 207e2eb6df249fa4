using System;
using System.Globalization;
using System.Text;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.Core.Utils
{
    /// <summary>
    /// Special helper class to suggest a corrected cir snippet usage.
    /// </summary>
    public sealed class SuggestCorrectedCirSnippetHelper
    {
        private const string CodeElementNotFoundMessage = "Code Element not found.";

        #region Constructors and destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SuggestCorrectedCirSnippetHelper"/> class.
        /// </summary>
        private SuggestCorrectedCirSnippetHelper()
        {
        }

        #endregion

        #region Static methods for Refactoring

        /// <summary>
        /// Gets the type file name.
        /// </summary>
        /// <param name="projectFilePath">The project file path.</param>
        /// <param name="baseName">Base name of the type file.</param>
        /// <param name="classObject">The class object.</param>
        /// <returns></returns>
        public static string GetUniqueFileTypeName(string projectFilePath, string baseName, IClassBase classObject)
        {
            string path            = System.IO.Path.GetDirectoryName(projectFilePath);
            string fileTypeName    = System.IO.Path.GetExtension(projectFilePath);
            string suggestedUnique = GetUniqueNameFromClass(baseName, classObject);

            // The candidate must also be free as a file name. The file extension is taken from the
            // project file, so for a ".csproj" project with base name "Foo", the file checked is
            // "Foo.csproj" in the project's folder.
            while (System.IO.File.Exists(System.IO.Path.Combine(path, suggestedUnique + fileTypeName)))
            {
                // Each retry increments the name and then runs the class-level uniqueness check
                // again, so the final name is free both in code and on disk.
                suggestedUnique = GetUniqueNameFromClass(GenerateUniqueName(suggestedUnique), classObject);
            }

            return suggestedUnique;
        }

        /// <summary>
        /// Get a unique name for the given element.
        /// </summary>
        /// <param name="baseName">Base name of the element.</param>
        /// <param name="codeElement">Code element</param>
        /// <returns>Returns a unique name for the namespace or type.</returns>
        public static string GetUniqueName(string baseName, object codeElement)
        {
            return SuggestCorrectedCirSnippetHelper.GetUniqueName(baseName, codeElement, false);
        }

        /// <summary>
        /// Get a unique name for the given element.
        /// </summary>
        /// <param name="baseName">Base name of the element.</param>
        /// <param name="codeElement">Code element</param>
        /// <param name="isAttributeType">Value indicating whether the element is parent of an attribute type.</param>
        /// <returns>Returns a unique name for the namespace or type.</returns>
        public static string GetUniqueName(string baseName, object codeElement, bool isAttributeType)
        {
            string uniqueName = string.Empty;

            INamespace            namespaceObject = null;
            INamespaceDeclaration namespaceDeclarationObject = null;
            IClassBase            classObject = null;
            IMember               member = null;
            IParameter            parameter = null;
            IMemberChild          memberChild = null;

            // Comments have no naming scope, so the base name is returned unchanged.
            if (codeElement is IComment)
            {
                return baseName;
            }
            else if (codeElement != null)
            {
                namespaceObject = codeElement as INamespace;

                if (namespaceObject != null)
                {
                    // generate new base name for usage if we have a namespace
                    uniqueName = SuggestCorrectedCirSnippetHelper.GetUniqueNameFromNamespace(baseName, namespaceObject);
                }
                else
                {
                    namespaceDeclarationObject = codeElement as INamespaceDeclaration;

                    if (namespaceDeclarationObject != null)
                    {
                        // generate new base name for usage if we have a namespace declaration
                        uniqueName = SuggestCorrectedCirSnippetHelper.GetUniqueNameFromNamespace(baseName, namespaceDeclarationObject);
                    }
                    else
                    {
                        classObject = codeElement as IClassBase;

                        if (classObject != null)
                        {
                            // generate new base name for usage if we have a class, type or namespace
                            uniqueName = SuggestCorrectedCirSnippetHelper.GetUniqueNameFromClass(baseName, classObject, isAttributeType);
                        }
                        else
                        {
                            member = codeElement as IMember;

                            if (member != null)
                            {
                                // generate new base name for usage if we have a member
                                uniqueName = SuggestCorrectedCirSnippetHelper.GetUniqueNameFromMember(baseName, member);
                            }
                            else
                            {
                                parameter = codeElement as IParameter;

                                if (parameter != null)
                                {
                                    // generate new base name for usage if we have a parameter
                                    uniqueName = SuggestCorrectedCirSnippetHelper.GetMemberParameterUniqueName(baseName, parameter.Parent);
                                }
                                else
                                {
                                    memberChild = codeElement as IMemberChild;

                                    if (memberChild != null)
                                    {
                                        // generate new base name for usage if we have a variable or a parameter
                                        uniqueName = SuggestCorrectedCirSnippetHelper.GetUniqueNameFromMemberChild(baseName, memberChild);
                                    }
                                }
                            }
                        }
                    }
                }

                // An empty result means the element was of no handled kind, or the base name
                // itself was empty. Either case ends in the exception below.
                if (uniqueName.Length > 0)
                {
                    ICompilationUnit unit = null;

                    // The compilation unit is needed only for the keyword check. It is taken from
                    // whichever branch matched above.
                    if (member != null)
                    {
                        unit = member.Unit;
                    }
                    else if (parameter != null)
                    {
                        unit = parameter.Parent.Unit;
                    }
                    else if (memberChild != null)
                    {
                        unit = memberChild.Parent.Unit;
                    }
                    else if (classObject != null)
                    {
                        unit = classObject.TypeDeclarations.FirstDeclaration.Unit;
                    }
                    else if (namespaceDeclarationObject != null)
                    {
                        unit = namespaceDeclarationObject.Unit;
                    }

                    // Namespaces are never tested against keywords. For an INamespace no unit is
                    // assigned, and the test also excludes them explicitly.
                    if (unit != null && !(codeElement is INamespace))
                    {
                        if (unit.IsKeyword(uniqueName))
                        {
                            // A keyword result is bumped (for example "class" becomes "class1")
                            // and the whole search is run again. The recursive call uses the
                            // two-argument overload, so isAttributeType is false on that pass.
                            uniqueName = SuggestCorrectedCirSnippetHelper.GenerateUniqueName(uniqueName);
                            uniqueName = SuggestCorrectedCirSnippetHelper.GetUniqueName(uniqueName, codeElement);
                        }
                    }

                    return uniqueName;
                }

                throw new ArgumentNullException(CodeElementNotFoundMessage, "codeElement");
            }

            // A null code element yields an empty string rather than an exception.
            return string.Empty;
        }

        /// <summary>
        /// Determines whether the given base name is a unique name for a given code element. This method also checks the
        /// element's parents to see if there is any conflict e.g. nested namespace or class name conflicts.
        /// </summary>
        /// <param name="baseName">Base name of the element.</param>
        /// <param name="codeElement">Code element</param>
        /// <returns>
        /// 	<c>true</c> if the given base name is unique; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsUniqueName(string baseName, object codeElement)
        {
            object codeElementObject = null;

            return SuggestCorrectedCirSnippetHelper.IsUniqueName(baseName, codeElement, ref codeElementObject);
        }

        /// <summary>
        /// Determines whether the given base name is a unique name for a given code element.
        /// </summary>
        /// <param name="baseName">Base name of the element.</param>
        /// <param name="codeElement">Code element</param>
        /// <param name="conflictedCodeElement">The conflicted code element.</param>
        /// <returns>
        /// <c>true</c> if the given base name is a unique name for a given code element; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsUniqueName(string baseName, object codeElement, ref object conflictedCodeElement)
        {
            bool    isCaseSensitive = false;
            INamespace            namespaceObject;
            INamespaceDeclaration namespaceDeclarationObject;
            IClassBase            classBaseObject;
            IMember               member;
            IParameter            parameter;
            ITypeParameter        typeParameter;
            ITypeParameters       typeParameterOwner;
            IMemberChild          memberChild;

            namespaceObject = codeElement as INamespace;
            if (namespaceObject != null)
            {
                // Namespaces use the first project's case rule, or a case-insensitive comparison
                // when the namespace has no project list.
                isCaseSensitive = namespaceObject.Projects != null ? namespaceObject.Projects[0].CaseSensitive : false;

                return IsUniqueNameFromNamespace(baseName, namespaceObject.FullyQualifiedName, isCaseSensitive, ref conflictedCodeElement);
            }

            namespaceDeclarationObject = codeElement as INamespaceDeclaration;
            if (namespaceDeclarationObject != null)
            {
                if (namespaceDeclarationObject.ProjectFile != null)
                {
                    if (namespaceDeclarationObject.ProjectFile.Project != null)
                    {
                        // check for Keywords first
                        ICompilationUnit unit = namespaceDeclarationObject.Unit;
                        if (unit != null)
                        {
                            // A language keyword is never unique, whatever else exists. That is
                            // why this check comes before the scope search.
                            if (unit.IsKeyword(baseName))
                            {
                                return false;
                            }
                        }

                        isCaseSensitive = namespaceDeclarationObject.ProjectFile.Project.CaseSensitive;
                        return IsUniqueNameFromNamespace(baseName, namespaceDeclarationObject.FullyQualifiedName, isCaseSensitive, ref conflictedCodeElement);
                    }
                }
            }

            classBaseObject = codeElement as IClassBase;
            if (classBaseObject != null)
            {
                if (classBaseObject.TypeDeclarations != null)
                {
                    ITypeDeclaration typeDeclarationObject = classBaseObject.TypeDeclarations.FirstDeclaration;

                    if (typeDeclarationObject != null)
                    {
                        if (typeDeclarationObject.ProjectFile != null)
                        {
                            if (typeDeclarationObject.ProjectFile.Project != null)
                            {
                                // check for Keywords first
                                ICompilationUnit unit = typeDeclarationObject.Unit;
                                if (unit != null)
                                {
                                    if (unit.IsKeyword(baseName))
                                    {
                                        return false;
                                    }
                                }

                                isCaseSensitive = typeDeclarationObject.ProjectFile.Project.CaseSensitive;
                                // For a type, inner type members are included in the check (the
                                // last argument is true).
                                return IsUniqueNameFromClass(baseName, typeDeclarationObject, classBaseObject, isCaseSensitive, ref conflictedCodeElement, true);
                            }
                        }
                    }
                }
            }

            member = codeElement as IMember;
            if (member != null)
            {
                if (member.ProjectFile != null)
                {
                    if (member.ProjectFile.Project != null)
                    {
                        // check for Keywords first
                        ICompilationUnit unit = member.Unit;
                        if (unit != null)
                        {
                            if (unit.IsKeyword(baseName))
                            {
                                return false;
                            }
                        }

                        isCaseSensitive = member.ProjectFile.Project.CaseSensitive;
                        return IsUniqueNameFromMember(baseName, member, isCaseSensitive, ref conflictedCodeElement);
                    }
                }
            }

            parameter = codeElement as IParameter;
            if (parameter != null)
            {
                if (parameter.Parent != null)
                {
                    if (parameter.Parent.ProjectFile != null)
                    {
                        if (parameter.Parent.ProjectFile.Project != null)
                        {
                            // check for Keywords first
                            ICompilationUnit unit = parameter.Parent.Unit;
                            if (unit != null)
                            {
                                if (unit.IsKeyword(baseName))
                                {
                                    return false;
                                }
                            }

                            isCaseSensitive = parameter.Parent.ProjectFile.Project.CaseSensitive;
                            return IsUniqueParameterName(baseName, parameter.Parent, parameter, isCaseSensitive, ref conflictedCodeElement);
                        }
                    }
                }
            }

            if (codeElement != null)
            {
                typeParameter = codeElement as ITypeParameter;
                if (typeParameter != null)
                {
                    // Type parameters are checked even without a project. If the owner is neither
                    // a method nor a type declaration, the comparison stays case-insensitive.
                    typeParameterOwner = typeParameter.Owner;

                    try
                    {
                        if (typeParameterOwner is IMethod)
                        {
                            isCaseSensitive = ((IMethod)typeParameterOwner).ProjectFile.Project.CaseSensitive;
                        }
                        else if (typeParameterOwner is ITypeDeclaration)
                        {
                            isCaseSensitive = ((ITypeDeclaration)typeParameterOwner).ProjectFile.Project.CaseSensitive;
                        }
                    }
                    catch (Exception ex)
                    {
                        IHandledExceptionService exceptionHandler = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                        exceptionHandler.LogExceptionHandler(ex);
                    }

                    return IsUniqueTypeParameterName(baseName, typeParameterOwner, isCaseSensitive, ref conflictedCodeElement);
                }
            }

            memberChild = codeElement as IMemberChild;
            if (memberChild != null)
            {
                if (memberChild.Parent != null)
                {
                    if (memberChild.Parent.ProjectFile != null)
                    {
                        if (memberChild.Parent.ProjectFile.Project != null)
                        {
                            // check for Keywords first
                            ICompilationUnit unit = memberChild.Parent.Unit;
                            if (unit != null)
                            {
                                if (unit.IsKeyword(baseName))
                                {
                                    return false;
                                }
                            }

                            isCaseSensitive = memberChild.Parent.ProjectFile.Project.CaseSensitive;
                            return IsUniqueNameFromMemberChild(baseName, memberChild, isCaseSensitive, ref conflictedCodeElement);
                        }
                    }
                }
            }

            // Reached when no branch returned, either because the kind is unknown or because a
            // required parent, file or project is null. The message records which link was
            // missing.
            string details = string.Empty;

            if (namespaceObject != null)
            {
                details = "CodeElement: Namespace:" + namespaceObject.FullyQualifiedName;
            }
            else if (namespaceDeclarationObject != null)
            {
                details = "CodeElement: NamespaceDeclaration:" + namespaceDeclarationObject.FullyQualifiedName;

                if (namespaceDeclarationObject.ProjectFile == null)
                {
                    details += ", namespaceDeclarationObject.ProjectFile == null";
                }
                else if (namespaceDeclarationObject.ProjectFile.Project == null)
                {
                    details += ", namespaceDeclarationObject.ProjectFile.Project == null, file:" + namespaceDeclarationObject.ProjectFile.FullName;
                }
            }
            else if (classBaseObject != null)
            {
                details = "CodeElement: Type:" + classBaseObject.FullyQualifiedName;

                if (classBaseObject.TypeDeclarations == null)
                {
                    details += ", classBase.TypeDeclarations == null";
                }
                else
                {
                    ITypeDeclaration typeDeclarationObject = classBaseObject.TypeDeclarations.FirstDeclaration;
                    if (typeDeclarationObject == null)
                    {
                        details += ", typeDeclaration == null";
                    }
                    else if (typeDeclarationObject.ProjectFile == null)
                    {
                        details += ", typeDeclaration.ProjectFile == null";
                    }
                    else if (typeDeclarationObject.ProjectFile.Project == null)
                    {
                        details += ", typeDeclaration.ProjectFile.Project == null, file:" + typeDeclarationObject.ProjectFile.FullName;
                    }
                }
            }
            else if (member != null)
            {
                details = "CodeElement: Member:" + member.FullyQualifiedName;

                if (member.ProjectFile == null)
                {
                    details += ", member.ProjectFile == null";
                }
                else if (member.ProjectFile.Project == null)
                {
                    details += ", member.ProjectFile.Project == null, file:" + member.ProjectFile.FullName;
                }
            }
            else if (parameter != null)
            {
                details = "CodeElement: Parameter:" + parameter.FullyQualifiedName;

                if (parameter.Parent == null)
                {
                    details += ", param.Parent == null";
                }
                else if (parameter.Parent.ProjectFile == null)
                {
                    details += ", param.Parent.ProjectFile == null, parent:" + parameter.Parent.FullyQualifiedName;
                }
                else if (parameter.Parent.ProjectFile.Project == null)
                {
                    details += ", param.Parent.ProjectFile.Project == null, file:" + parameter.Parent.ProjectFile.FullName;
                }
            }
            else if (memberChild != null)
            {
                details = "CodeElement: Variable or Parameter:" + memberChild.FullyQualifiedName;

                if (memberChild.Parent == null)
                {
                    details += ", memberChild.Parent == null";
                }
                else if (memberChild.Parent.ProjectFile == null)
                {
                    details += ", memberChild.Parent.ProjectFile == null, parent:" + memberChild.Parent.FullyQualifiedName;
                }
                else if (memberChild.Parent.ProjectFile.Project == null)
                {
                    details += ", memberChild.Parent.ProjectFile.Project == null, file:" + memberChild.Parent.ProjectFile.FullName;
                }
            }
            // This is thrown even though codeElement itself may be non-null. The message names the
            // missing link found above.
            throw new ArgumentNullException("Code Element not found. Details: " + details);
        }

        /// <summary>
        /// Generate a new unique name based on the base name.
        /// </summary>
        /// <param name="baseName">Base name of the code element.</param>
        /// <returns>Returns a unique name.</returns>
        public static string GenerateUniqueName(string baseName)
        {
            if (baseName != null)
            {
                // look at the end of the name and try determine if it contains a number
                StringBuilder sb = new StringBuilder(baseName, baseName.Length);

                int i = sb.Length - 1;

                // Walks back over the trailing run of characters that Char.IsNumber accepts. This
                // can include Unicode numerals that int.Parse rejects.
                while ((i >= 0) && Char.IsNumber(sb[i]))
                {
                    i--;
                }

                int number = 1;
                // i now points at the first trailing digit, or equals the length when there are
                // none. In that case the whole name is kept and 1 is appended.
                i += 1;

                if (i < sb.Length)
                {
                    string uniqueNumber = baseName.Substring(i);

                    try
                    {
                        // If the digits overflow int or are not parseable, the failure is handled,
                        // number stays 1, and the digits are dropped. For example, "x99999999999"
                        // becomes "x1".
                        number = int.Parse(uniqueNumber, CultureInfo.CurrentCulture);
                        ++number;
                    }
                    catch (Exception ex)
                    {
                        IHandledExceptionService exceptionHandler = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                        exceptionHandler.HandledExceptionHandler(ex);
                    }
                }

                return string.Format(
                    CultureInfo.CurrentCulture,
                    "{0}{1}",
                    baseName.Substring(0, i),
                    number.ToString(CultureInfo.CurrentCulture));
            }

            // A null base name yields null.
            return null;
        }

        /// <summary>
        /// Gets the name of the unique parameter for new parameter.
        /// </summary>
        /// <param name="baseName">Base name of the parameter.</param>
        /// <param name="member">The member.</param>
        /// <returns>Returns the unique parameter name.</returns>
        public static string GetMemberParameterUniqueName(string baseName, IMember member)
        {
            string parameterNewName = baseName;

            if (member != null)
            {
                bool isCaseSensitive = member.ProjectFile.Project.CaseSensitive;
                while (!SuggestCorrectedCirSnippetHelper.IsUniqueParameterName(parameterNewName, member, isCaseSensitive))
                {
                    parameterNewName = SuggestCorrectedCirSnippetHelper.GenerateUniqueName(parameterNewName);
                }
            }

            return parameterNewName;
        }

        /// <summary>
        /// Determines whether the given name is unique parameter name for given member.
        /// </summary>
        /// <param name="baseName">Name of the parameter.</param>
        /// <param name="member">Parent member.</param>
        /// <param name="isCaseSensitive">if set to <c>true</c> comparison of strings is case sensitive.</param>
        /// <returns>
        /// 	<c>true</c> if the name is unique for the given member; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsUniqueParameterName(string baseName, IMember member, bool isCaseSensitive)
        {
            object conflicted = null;

            return SuggestCorrectedCirSnippetHelper.IsUniqueParameterName(baseName, member, null, isCaseSensitive, ref conflicted);
        }

        /// <summary>
        /// Determines whether the given name is unique parameter name for given member.
        /// </summary>
        /// <param name="baseName">Name of the parameter.</param>
        /// <param name="member">Parent member.</param>
        /// <param name="currentParameter">The current parameter.</param>
        /// <param name="isCaseSensitive">if set to <c>true</c> comparison of strings is case sensitive.</param>
        /// <param name="conflictedCodeElement">The conflicted code element.</param>
        /// <returns>
        /// <c>true</c> if the name is unique for the given member; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsUniqueParameterName(string baseName, IMember member, IMemberChild currentParameter, bool isCaseSensitive, ref object conflictedCodeElement)
        {
            IMethod method = member as IMethod;
            if (method != null)
            {
                ParameterCollection parameters = method.Parameters;

                for (int i = 0, c = parameters.Count; i < c; i++)
                {
                    IParameter parameter = parameters[i];

                    if (currentParameter != null)
                    {
                        // The parameter being renamed is skipped, so keeping its current name is
                        // allowed.
                        if (currentParameter.Equals(parameter))
                        {
                            continue;
                        }
                    }

                    // Comparison is ordinal, ignoring case only when the project is
                    // case-insensitive.
                    if (String.Compare(parameter.Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        conflictedCodeElement = parameter;
                        return false;
                    }
                }
            }

            IIndexer indexer = member as IIndexer;
            if (indexer != null)
            {
                ParameterCollection parameters = indexer.Parameters;

                for (int i = 0, c = parameters.Count; i < c; i++)
                {
                    IParameter parameter = parameters[i];

                    if (currentParameter != null)
                    {
                        if (currentParameter.Equals(parameter))
                        {
                            continue;
                        }
                    }

                    if (String.Compare(parameter.Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        conflictedCodeElement = parameter;
                        return false;
                    }
                }
            }

            // Locals and local constants of the routine share the parameter namespace, so they
            // also block the name.
            IRoutine routine = member as IRoutine;

            if (routine != null)
            {
                VariableCollection variables = routine.Variables;

                for (int i = 0, variablesCount = variables.Count; i < variablesCount; i++)
                {
                    IVariable variable = variables[i];

                    if (variable != null)
                    {
                        // Variables are matched to the current element by source region, because a
                        // member child is not compared by reference here.
                        if (variable.Region != null && currentParameter != null)
                        {
                            if (currentParameter.Region != null)
                            {
                                if (variable.Region.CompareTo(currentParameter.Region) == 0)
                                {
                                    continue;
                                }
                            }
                        }
                    }

                    if (String.Compare(variable.Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        conflictedCodeElement = variable;
                        return false;
                    }
                }

                LocalConstantCollection constants = routine.Constants;

                for (int i = 0, constantsCount = constants.Count; i < constantsCount; i++)
                {
                    ILocalConstant constant = constants[i];

                    if (constant != null)
                    {
                        if (constant.Region != null && currentParameter != null)
                        {
                            if (currentParameter.Region != null)
                            {
                                if (constant.Region.CompareTo(currentParameter.Region) == 0)
                                {
                                    continue;
                                }
                            }
                        }
                    }

                    if (String.Compare(constant.Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        conflictedCodeElement = constant;
                        return false;
                    }
                }
            }

            IAnonymousMethod anonymousMethod = member as IAnonymousMethod;
            if (anonymousMethod != null)
            {
                if (anonymousMethod.ParentMember != null)
                {
                    // An anonymous method's parameters may not reuse names from its enclosing
                    // member. The check climbs through nested parents recursively.
                    if (!IsUniqueParameterName(baseName, anonymousMethod.ParentMember, currentParameter, isCaseSensitive, ref conflictedCodeElement))
                    {
                        return false;
                    }
                }
            }


            // The ref result is cleared on success, so a stale conflict from an earlier call is
            // not returned.
            conflictedCodeElement = null;
            return true;
        }

        /// <summary>
        /// Gets the method unique name for get accessor.
        /// </summary>
        /// <param name="property">The property.</param>
        /// <returns>Return suggested method name for get accessor.</returns>
        public static string GetMethodUniqueNameForGetAccessor(IClassContent property)
        {
            string suggestedMethodName = string.Empty;
            if (property != null)
            {
                // A "Get" prefix is added unless the name already starts with "get" in any case.
                // For example, "Name" becomes "GetName", while "Getter" is kept as is.
                if (!property.Name.StartsWith("get", StringComparison.OrdinalIgnoreCase))
                {
                    suggestedMethodName = "Get" + property.Name;
                }
                else
                {
                    suggestedMethodName = property.Name;
                }

                // Uniqueness is checked against the property itself as the code element, so the
                // new method must be free within the property's scope.
                while (!SuggestCorrectedCirSnippetHelper.IsUniqueName(suggestedMethodName, property))
                {
                    suggestedMethodName = SuggestCorrectedCirSnippetHelper.GenerateUniqueName(suggestedMethodName);
                }
            }

            return suggestedMethodName;
        }

        /// <summary>
        /// Gets the method unique name for set accessor.
        /// </summary>
        /// <param name="property">The property.</param>
        /// <returns>Return suggested method name for set accessor.</returns>
        public static string GetMethodUniqueNameForSetAccessor(IClassContent property)
        {
            string suggestedMethodName = string.Empty;
            if (property != null)
            {
                // Same rule with "Set". For example, "Value" becomes "SetValue".
                if (!property.Name.StartsWith("set", StringComparison.OrdinalIgnoreCase))
                {
                    suggestedMethodName = "Set" + property.Name;
                }
                else
                {
                    suggestedMethodName = property.Name;
                }

                while (!SuggestCorrectedCirSnippetHelper.IsUniqueName(suggestedMethodName, property))
                {
                    suggestedMethodName = SuggestCorrectedCirSnippetHelper.GenerateUniqueName(suggestedMethodName);
                }
            }

            return suggestedMethodName;
        }

        /// <summary>
        /// Determines whether the given full name is unique name for namespace or a type.
        /// </summary>
        /// <param name="projectName">Name of the project used to look for conflicting name.</param>
        /// <param name="fullQualifiedName">The full qualified name.</param>
        /// <param name="isCaseSensitive">if set to <c>true</c> check is case sensitive.</param>
        /// <returns>
        /// <c>true</c> if the given full name is unique; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsUniqueTypeName(string projectName, string fullQualifiedName, bool isCaseSensitive)
        {
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

            // don't need act on result since we only want to know if the namespace exists
            if (parserService.NamespaceExists(fullQualifiedName, null, isCaseSensitive))
            {
                return false;
            }

            if (parserService.GetClass(projectName, fullQualifiedName, isCaseSensitive) != null)
            {
                return false;
            }

            if (parserService.GetEnum(projectName, fullQualifiedName, isCaseSensitive) != null)
            {
                return false;
            }

            if (parserService.GetTypeParameter(projectName, fullQualifiedName, isCaseSensitive) != null)
            {
                return false;
            }

            if (parserService.GetDelegate(projectName, fullQualifiedName, isCaseSensitive) != null)
            {
                return false;
            }

            // Framework classes are checked last and are not restricted to a project.
            if (parserService.GetSystemClass(fullQualifiedName, isCaseSensitive) != null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the name of the unique type parameter for new type parameter.
        /// </summary>
        /// <param name="baseName">Base name of the type parameter.</param>
        /// <param name="member">The member.</param>
        /// <returns>Returns the unique type parameter name.</returns>
        public static string GetTypeParameterUniqueName(string baseName, ITypeParameters member)
        {
            string parameterNewName = baseName;
            bool isCaseSensitive = true;

            // Case sensitivity defaults to true, but owners other than methods and type
            // declarations return the base name unchecked.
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

            // The loop ends at the first name not used by another type parameter of the same
            // owner. For example, "T" becomes "T1" when "T" is already taken.
            while (!SuggestCorrectedCirSnippetHelper.IsUniqueTypeParameterName(parameterNewName, member, isCaseSensitive))
            {
                parameterNewName = SuggestCorrectedCirSnippetHelper.GenerateUniqueName(parameterNewName);
            }

            return parameterNewName;
        }

        /// <summary>
        /// Determines whether the given name is unique type parameter name for a given type parameter owner.
        /// </summary>
        /// <param name="baseName">Name of the type parameter.</param>
        /// <param name="member">Parent owner of the type.</param>
        /// <param name="isCaseSensitive">if set to <c>true</c> comparison of strings is case sensitive.</param>
        /// <returns>
        /// 	<c>true</c> if the name is unique for the given member; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsUniqueTypeParameterName(string baseName, ITypeParameters member, bool isCaseSensitive)
        {
            object conflicted = null;

            return SuggestCorrectedCirSnippetHelper.IsUniqueTypeParameterName(baseName, member, isCaseSensitive, ref conflicted);
        }

        /// <summary>
        /// Determines whether the given name is unique type parameter name for a given type parameter owner.
        /// </summary>
        /// <param name="baseName">Name of the type parameter.</param>
        /// <param name="member">Parent owner of the type.</param>
        /// <param name="isCaseSensitive">if set to <c>true</c> comparison of strings is case sensitive.</param>
        /// <param name="conflictedCodeElement">The conflicted code element.</param>
        /// <returns>
        /// <c>true</c> if the name is unique for the given member; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsUniqueTypeParameterName(string baseName, ITypeParameters member, bool isCaseSensitive, ref object conflictedCodeElement)
        {
            if (member != null)
            {
                // A null owner has no type parameters to collide with, so any name is unique.
                ClassBaseCollection typeParameters = member.TypeParameters;

                for (int i = 0, c = typeParameters.Count; i < c; i++)
                {
                    IClassBase typeParameter = typeParameters[i];

                    if (String.Compare(typeParameter.Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        conflictedCodeElement = typeParameter;
                        return false;
                    }
                }
            }

            conflictedCodeElement = null;
            return true;
        }

        #endregion

        #region Private helper methods

        /// <summary>
        /// Gets the name of the unique name from namespace.
        /// </summary>
        /// <param name="baseName">Base name of the code element.</param>
        /// <param name="namespaceObject">The namespace object.</param>
        /// <returns>Returns a unique name for the namespace or type.</returns>
        private static string GetUniqueNameFromNamespace(string baseName, INamespace namespaceObject)
        {
            string uniqueName = baseName;
            
            // Case sensitivity comes from the first project the namespace belongs to. It is false
            // when no project list exists.
            bool isCaseSensitive = namespaceObject.Projects != null ? namespaceObject.Projects[0].CaseSensitive : false;
            while (!SuggestCorrectedCirSnippetHelper.IsUniqueNameFromNamespace(uniqueName, namespaceObject.FullyQualifiedName, isCaseSensitive))
            {
                uniqueName = SuggestCorrectedCirSnippetHelper.GenerateUniqueName(uniqueName);
            }

            return uniqueName;
        }

        /// <summary>
        /// Gets the name of the unique name from namespace declaration.
        /// </summary>
        /// <param name="baseName">Base name of the code element.</param>
        /// <param name="namespaceDeclarationObject">The namespace declaration object.</param>
        /// <returns>Returns a unique name for the namespace or type.</returns>
        private static string GetUniqueNameFromNamespace(string baseName, INamespaceDeclaration namespaceDeclarationObject)
        {
            string uniqueName = baseName;
            bool isCaseSensitive = namespaceDeclarationObject.ProjectFile.Project.CaseSensitive;
            while (!SuggestCorrectedCirSnippetHelper.IsUniqueNameFromNamespace(uniqueName, namespaceDeclarationObject.FullyQualifiedName, isCaseSensitive))
            {
                uniqueName = SuggestCorrectedCirSnippetHelper.GenerateUniqueName(uniqueName);
            }

            return uniqueName;
        }

        /// <summary>
        /// Determines whether the given name is unique namespace.
        /// </summary>
        /// <param name="baseName">Name of the base.</param>
        /// <param name="fullQualifiedName">Full name of the qualified.</param>
        /// <param name="isCaseSensitive">if set to <c>true</c> comparison of strings is case sensitive.</param>
        /// <returns>
        /// 	<c>true</c> if the given name is a unique namespace; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsUniqueNameFromNamespace(string baseName, string fullQualifiedName, bool isCaseSensitive)
        {
            object codeElement = null;

            return SuggestCorrectedCirSnippetHelper.IsUniqueNameFromNamespace(baseName, fullQualifiedName, isCaseSensitive, ref codeElement);
        }

        /// <summary>
        /// Determines whether the given name is unique namespace.
        /// </summary>
        /// <param name="baseName">Name of the base.</param>
        /// <param name="fullQualifiedName">Full name of the qualified.</param>
        /// <param name="isCaseSensitive">if set to <c>true</c> comparison of strings is case sensitive.</param>
        /// <param name="codeElement">The code element.</param>
        /// <returns>
        /// 	<c>true</c> if the given name is a unique namespace; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsUniqueNameFromNamespace(string baseName, string fullQualifiedName, bool isCaseSensitive, ref object codeElement)
        {
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            
            int indexOf = fullQualifiedName.LastIndexOf('.');
            // The candidate is placed as a sibling of the namespace. For example, "A.B.C" with
            // baseName "D" is checked as "A.B.D", and a top-level "A" with "D" is checked as just
            // "D".
            string parentNamespaceScopeName = (indexOf < 0) ? baseName : fullQualifiedName.Substring(0, indexOf) + "." + baseName;
            
            // The lookup passes no project, so a namespace of that name anywhere blocks the
            // candidate.
            codeElement = parserService.GetNamespace(parentNamespaceScopeName, null, isCaseSensitive);
            return codeElement == null;
        }

        /// <summary>
        /// Get a unique name for the class.
        /// </summary>
        /// <param name="baseName">Base name of the class.</param>
        /// <param name="classObject">Class base.</param>
        /// <returns>Returns a unique name for the class.</returns>
        private static string GetUniqueNameFromClass(string baseName, IClassBase classObject)
        {
            return SuggestCorrectedCirSnippetHelper.GetUniqueNameFromClass(baseName, classObject, false);
        }

        /// <summary>
        /// Get a unique name for the class.
        /// </summary>
        /// <param name="baseName">Base name of the class.</param>
        /// <param name="classObject">Class base.</param>
        /// <param name="isAttributeType">Value indicating whether the element is parent of an attribute type.</param>
        /// <returns>Returns a unique name for the class.</returns>
        private static string GetUniqueNameFromClass(string baseName, IClassBase classObject, bool isAttributeType)
        {
            string uniqueName = baseName;

            ITypeDeclaration typeDeclarationObject = classObject.TypeDeclarations.FirstDeclaration;

            // When the declaration has no project file, comparison defaults to case-sensitive.
            bool isCaseSensitive = typeDeclarationObject.ProjectFile != null ? typeDeclarationObject.ProjectFile.Project.CaseSensitive : true;

            // check if the classObject is a generic type
            IClassInterface classInterface = classObject as IClassInterface;
            // The type counts as generic only when it declares at least one type parameter. A
            // generic delegate is detected separately from its Invoke method below.
            bool isGenericType = classInterface != null && classInterface.TypeParameters != null && classInterface.TypeParameters.Count > 0;

            // check if the classObject is generic delegate
            bool isGenericDelegate = false;
            if (classObject is IDelegate)
            {
                IMethod method = ((IDelegate)classObject).InvokeMethod;
                if (method != null)
                {
                    isGenericDelegate = method.TypeParameters != null && method.TypeParameters.Count > 0;
                }
            }

            string attributeSuffix = string.Empty;
            if (isAttributeType)
            {
                // The suffix is split off only when something precedes "Attribute" (length greater
                // than 9), so a base name of exactly "Attribute" is incremented as a whole. The
                // ordinal EndsWith is used for case-sensitive projects and an upper-case
                // comparison otherwise.
                if ((baseName.Length > "Attribute".Length) && 
                     ((isCaseSensitive && baseName.EndsWith("Attribute")) || 
                     (!isCaseSensitive && baseName.ToUpper(CultureInfo.CurrentCulture).EndsWith("Attribute".ToUpper(CultureInfo.CurrentCulture)))))
                {
                    // The suffix keeps the caller's casing. For example, "MyATTRIBUTE" in a
                    // case-insensitive project keeps "ATTRIBUTE".
                    attributeSuffix = uniqueName.Substring(uniqueName.Length - "Attribute".Length);
                    uniqueName = uniqueName.Substring(0, uniqueName.Length - "Attribute".Length);
                }
            }

            if (attributeSuffix != null)
            {
                if (attributeSuffix.Length > 0)
                {
                    // this is the name with the attribute suffix
                    string nameWithAttributeSuffix = uniqueName + attributeSuffix;

                    // The number goes before the suffix. For example, "MyAttribute" is tried as
                    // "My1Attribute", then "My2Attribute", rather than "MyAttribute1".
                    while (!SuggestCorrectedCirSnippetHelper.IsUniqueNameFromClass(nameWithAttributeSuffix, typeDeclarationObject, classObject, isCaseSensitive))
                    {
                        // generate new attribute for usage if we have a class, type or namespace
                        uniqueName = SuggestCorrectedCirSnippetHelper.GenerateUniqueName(uniqueName);
                        nameWithAttributeSuffix = uniqueName + attributeSuffix;
                    }
                }
                else
                {
                    if (isGenericType)
                    {
                        if (classInterface.TypeParameters.Count > 0) 
                        {
                            // Generic types are compared by their arity-qualified name; for
                            // example, "Map" with two type parameters is checked as "Map`2".
                            // Without this, a lookup would not find an existing generic type of
                            // the same name.
                            uniqueName += "`" + classInterface.TypeParameters.Count.ToString(CultureInfo.CurrentCulture);
                        }
                    }
                    else if (isGenericDelegate) 
                    {
                        uniqueName += "`" + ((IDelegate)classObject).InvokeMethod.TypeParameters.Count.ToString(CultureInfo.CurrentCulture);
                    }

                    while (!SuggestCorrectedCirSnippetHelper.IsUniqueNameFromClass(uniqueName, typeDeclarationObject, classObject, isCaseSensitive))
                    {
                        // generate new base name for usage if we have a class, type or namespace
                        if (isGenericType || isGenericDelegate) 
                        {
                            // Before incrementing, the arity suffix is stripped so the digit
                            // search works on the plain name. For example, "List`1" becomes
                            // "List", then "List1", then "List1`1" is checked again.
                            uniqueName = uniqueName.Substring(0, uniqueName.IndexOf('`'));
                        }

                        uniqueName = SuggestCorrectedCirSnippetHelper.GenerateUniqueName(uniqueName);

                        if (isGenericType) 
                        {
                            if (classInterface.TypeParameters.Count > 0)
                            {
                                uniqueName += "`" + classInterface.TypeParameters.Count.ToString(CultureInfo.CurrentCulture);
                            }
                        }
                        else if (isGenericDelegate)
                        {
                            uniqueName += "`" + ((IDelegate)classObject).InvokeMethod.TypeParameters.Count.ToString(CultureInfo.CurrentCulture);
                        }
                    }

                    if (isGenericType || isGenericDelegate)
                    {
                        // The returned name never carries the arity suffix. The caller gets
                        // "List1", not "List1`1".
                        uniqueName = uniqueName.Substring(0, uniqueName.IndexOf('`'));
                    }
                }
            }

            if (attributeSuffix != null)
            {
                if (attributeSuffix.Length > 0)
                {
                    return uniqueName + attributeSuffix;
                }
            }

            return uniqueName;
        }

        /// <summary>
        /// Determines whether the given name is unique name for class base code element.
        /// </summary>
        /// <param name="baseName">Name of the base.</param>
        /// <param name="typeDeclaration">The type declaration.</param>
        /// <param name="classBase">The class base.</param>
        /// <param name="isCaseSensitive">if set to <c>true</c> comparison of strings is case sensitive.</param>
        /// <returns>
        /// 	<c>true</c> if the given name is unique name for class base code element; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsUniqueNameFromClass(string baseName, ITypeDeclaration typeDeclaration, IClassBase classBase, bool isCaseSensitive)
        {
            object conflictedCodeElement = null;

            return SuggestCorrectedCirSnippetHelper.IsUniqueNameFromClass(baseName, typeDeclaration, classBase, isCaseSensitive, ref conflictedCodeElement, true);
        }

        /// <summary>
        /// Determines whether the given name is unique name for class base code element.
        /// </summary>
        /// <param name="baseName">Name of the base.</param>
        /// <param name="typeDeclaration">The type declaration.</param>
        /// <param name="classBase">The class base.</param>
        /// <param name="isCaseSensitive">if set to <c>true</c> comparison of strings is case sensitive.</param>
        /// <param name="conflictedCodeElement">The conflicted code element.</param>
        /// <param name="checkInnerTypeMembers">Check inner member also.</param>
        /// <returns>
        /// 	<c>true</c> if the given name is unique name for class base code element; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsUniqueNameFromClass(string baseName, ITypeDeclaration typeDeclaration, IClassBase classBase, bool isCaseSensitive, ref object conflictedCodeElement, bool checkInnerTypeMembers)
        {
            string namespaceName = typeDeclaration.NamespaceDeclaration.FullyQualifiedName;

            string innerTypeName = string.Empty;
            IType typeType = classBase.Parent;
            while (typeType != null)
            {
                // Builds the nesting path from the outermost type inward. For a type nested in
                // Inner inside Outer, this gives "Outer.Inner." and the lookup name becomes
                // "Ns.Outer.Inner.Name".
                innerTypeName = typeType.Name + "." + innerTypeName;
                typeType = typeType.Parent;
            }

            if (classBase.InnerTypeMembers != null)
            {
                if (classBase.InnerTypeMembers.Count > 0)
                {
                    IClassInterface classInterface = classBase as IClassInterface;
                    if (classInterface != null)
                    {
                        // A nested type of the class with the candidate name is a conflict, unless
                        // it is the class being renamed.
                        conflictedCodeElement = classInterface.SearchInnerType(baseName, isCaseSensitive);
                        if (conflictedCodeElement != null)
                        {
                            if (!conflictedCodeElement.Equals(classBase))
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            // Any other member of the enclosing namespace declaration with this name blocks it.
            // The class's own entry is excluded by the Equals check.
            conflictedCodeElement = typeDeclaration.NamespaceDeclaration.SearchNamespaceMember(baseName, isCaseSensitive, false);
            if (conflictedCodeElement != null)
            {
                if (!conflictedCodeElement.Equals(classBase))
                {
                    return false;
                }
            }

            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            if (typeDeclaration.ProjectFile != null)
            {
                // A namespace with the same simple name in the project also blocks the name,
                // regardless of where that namespace sits.
                if (parserService.NamespaceExists(baseName, typeDeclaration.ProjectFile.Project, isCaseSensitive))
                {
                    return false;
                }
            }

            string fullQualifiedName = namespaceName + "." + innerTypeName + baseName;

            // Each kind of type is looked up by the full nested name, and in each case a match on
            // the class itself is ignored, so the current name of the element counts as unique for
            // it.
            conflictedCodeElement = parserService.GetClass(classBase.Project != null ? classBase.Project.Name : null, fullQualifiedName, isCaseSensitive);
            if (conflictedCodeElement != null)
            {
                if (!conflictedCodeElement.Equals(classBase))
                {
                    return false;
                }
            }

            conflictedCodeElement = parserService.GetEnum(classBase.Project != null ? classBase.Project.Name : null, fullQualifiedName, isCaseSensitive);
            if (conflictedCodeElement != null)
            {
                if (!conflictedCodeElement.Equals(classBase))
                {
                    return false;
                }
            }

            conflictedCodeElement = parserService.GetTypeParameter(classBase.Project != null ? classBase.Project.Name : null, fullQualifiedName, isCaseSensitive);
            if (conflictedCodeElement != null)
            {
                if (!conflictedCodeElement.Equals(classBase))
                {
                    return false;
                }
            }

            conflictedCodeElement = parserService.GetDelegate(classBase.Project != null ? classBase.Project.Name : null, fullQualifiedName, isCaseSensitive);
            if (conflictedCodeElement != null)
            {
                if (!conflictedCodeElement.Equals(classBase))
                {
                    return false;
                }
            }

            // System (referenced framework) classes are checked by the same full name.
            conflictedCodeElement = parserService.GetSystemClass(fullQualifiedName, isCaseSensitive);
            if (conflictedCodeElement != null)
            {
                if (!conflictedCodeElement.Equals(classBase))
                {
                    return false;
                }
            }

            // check parent
            typeType = classBase.Parent;
            if (typeType != null)
            {
                IClassInterface classInterface = typeType as IClassInterface;
                if (classInterface != null)
                {
                    // For a nested type, any member of the containing type with the same name is a
                    // conflict. This lookup takes no case flag.
                    if (classInterface.SearchMember(baseName) != null)
                    {
                        return false;
                    }
                }
            }

            if (checkInnerTypeMembers)
            {
                IClassInterface classInterface = classBase as IClassInterface;
                if (classInterface != null)
                {
                    MemberCollection members = classInterface.SearchMembers(baseName);
                    if (members != null)
                    {
                        for (int i = 0, c = members.Count; i < c; i++)
                        {
                            IMember member = members[i];

                            if (string.Compare(member.Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                IMethod method = member as IMethod;
                                if (method != null)
                                {
                                    // Constructors and destructors carry the class name, so they
                                    // are skipped. Otherwise a class could never keep or reuse its
                                    // own name.
                                    if (method.IsConstructor)
                                    {
                                        continue;
                                    }
                                    else if (method.IsDestructor)
                                    {
                                        continue;
                                    }
                                }

                                conflictedCodeElement = member;
                                return false;
                            }
                        }
                    }
                }
            }

            conflictedCodeElement = null;
            return true;
        }

        /// <summary>
        /// Gets the name of the unique name from member.
        /// </summary>
        /// <param name="baseName">Base name of the code element.</param>
        /// <param name="member">The member.</param>
        /// <returns>Returns a unique name for the namespace or type.</returns>
        private static string GetUniqueNameFromMember(string baseName, IMember member)
        {
            string uniqueName = baseName;

            // The member must have a project file and project, since case sensitivity is read from
            // them.
            bool isCaseSensitive = member.ProjectFile.Project.CaseSensitive;
            while (!SuggestCorrectedCirSnippetHelper.IsUniqueNameFromMember(uniqueName, member, isCaseSensitive))
            {
                uniqueName = SuggestCorrectedCirSnippetHelper.GenerateUniqueName(uniqueName);
            }

            return uniqueName;
        }

        /// <summary>
        /// Determines whether the given name is unique name for member.
        /// </summary>
        /// <param name="baseName">Name of the member.</param>
        /// <param name="member">The member.</param>
        /// <param name="isCaseSensitive">if set to <c>true</c> comparison of strings is case sensitive.</param>
        /// <returns>
        /// 	<c>true</c> if the given name is unique name for member; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsUniqueNameFromMember(string baseName, IMember member, bool isCaseSensitive)
        {
            object conflictedCodeElement = null;

            return SuggestCorrectedCirSnippetHelper.IsUniqueNameFromMember(baseName, member, isCaseSensitive, ref conflictedCodeElement);
        }

        /// <summary>
        /// Determines whether the given name is unique name for member.
        /// </summary>
        /// <param name="baseName">Name of the member.</param>
        /// <param name="member">The member.</param>
        /// <param name="isCaseSensitive">if set to <c>true</c> comparison of strings is case sensitive.</param>
        /// <param name="conflictedCodeElement">The conflicted code element.</param>
        /// <returns>
        /// 	<c>true</c> if the given name is unique name for member; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsUniqueNameFromMember(string baseName, IMember member, bool isCaseSensitive, ref object conflictedCodeElement)
        {
            if (member.Parent is IClassInterface)
            {
                IClassInterface classObject = (IClassInterface)member.Parent;
                IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                // The base class list is refreshed first, because the recursive check below walks
                // BaseClasses and would otherwise miss inherited members.
                parserService.UpdateBaseClasses(classObject, isCaseSensitive);

                // The type declaration is chosen by the member's file, since a partial type can
                // have several declarations.
                ITypeDeclaration typeDeclaration = classObject.TypeDeclarations[member.ProjectFile.FullName];

                return IsUniqueNameFromClass(baseName, member, typeDeclaration, classObject, isCaseSensitive, out conflictedCodeElement);
            }
            else if (member.Parent is IEnum)
            {
                IEnum enumObject = (IEnum)member.Parent;

                EnumMemberCollection enumMembers = enumObject.Members;

                // we are only interested in members in side a enum block
                for (int i = 0, c = enumMembers.Count; i < c; i++)
                {
                    IEnumMember enumMember = enumMembers[i];

                    // Only sibling enum members are compared; the member being renamed is excluded
                    // by reference.
                    if (enumMember != member)
                    {
                        if (String.Compare(enumMember.Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            conflictedCodeElement = enumMember;
                            return false;
                        }
                    }
                }
            }
            else if (member.Parent is IDelegate)
            {
                // Members of a delegate never conflict, so any name is accepted.
                conflictedCodeElement = null;
                return true;
            }

            conflictedCodeElement = null;
            return true;
        }

        /// <summary>
        /// Determines whether the given name is unique name for a class.
        /// </summary>
        /// <param name="baseName">Name of the base.</param>
        /// <param name="member">The member.</param>
        /// <param name="typeDeclaration">The type declaration.</param>
        /// <param name="classBase">The class base.</param>
        /// <param name="isCaseSensitive">if set to <c>true</c> comparison of strings is case sensitive.</param>
        /// <param name="conflictedCodeElement">The conflicted code element.</param>
        /// <returns>
        /// 	<c>true</c> if the given name is unique name for class; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsUniqueNameFromClass(string baseName, IMember member, ITypeDeclaration typeDeclaration, IClassInterface classBase, bool isCaseSensitive, out object conflictedCodeElement)
        {
            ConstantCollection constants = classBase.Constants;

            for (int i = 0, c = constants.Count; i < c; i++)
            {
                IConstant constant = constants[i];

                // Every member kind skips the element being renamed by reference, so its existing
                // name is not a conflict with itself.
                if (constant != member)
                {
                    if (String.Compare(constant.Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        conflictedCodeElement = constant;
                        return false;
                    }
                }
            }

            FieldCollection fields = classBase.Fields;

            for (int i = 0, c = fields.Count; i < c; i++)
            {
                IField field = fields[i];

                if (field != member)
                {
                    if (String.Compare(field.Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        conflictedCodeElement = field;
                        return false;
                    }
                }
            }

            MethodCollection methods = classBase.Methods;

            for (int i = 0, c = methods.Count; i < c; i++)
            {
                IMethod method = methods[i];

                if (method != member)
                {
                    // Methods are compared by DisplayName rather than Name, unlike the other
                    // member kinds here.
                    if (String.Compare(method.DisplayName, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        conflictedCodeElement = method;
                        return false;
                    }
                }
            }

            IndexerCollection indexers = classBase.Indexers;

            for (int i = 0, c = indexers.Count; i < c; i++)
            {
                IIndexer indexer = indexers[i];

                if (indexer != member)
                {
                    if (String.Compare(indexer.Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        conflictedCodeElement = indexer;
                        return false;
                    }
                }
            }

            PropertyCollection properties = classBase.Properties;

            for (int i = 0, c = properties.Count; i < c; i++)
            {
                IProperty property = properties[i];

                if (property != member)
                {
                    if (String.Compare(property.Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        conflictedCodeElement = property;
                        return false;
                    }
                }
            }

            OperatorCollection operators = classBase.Operators;

            for (int i = 0, c = operators.Count; i < c; i++)
            {
                IOperator opt = operators[i];

                if (opt != member)
                {
                    if (String.Compare(opt.Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        conflictedCodeElement = opt;
                        return false;
                    }
                }
            }

            EventCollection events = classBase.Events;

            for (int i = 0, c = events.Count; i < c; i++)
            {
                IEvent eventObject = events[i];

                if (eventObject != member)
                {
                    if (String.Compare(eventObject.Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        conflictedCodeElement = eventObject;
                        return false;
                    }
                }
            }

            if (classBase.BaseClasses.Count > 0)
            {
                ClassCollection baseClasses = classBase.BaseClasses;

                for (int i = 0, c = baseClasses.Count; i < c; i++)
                {
                    // Inherited members also conflict. The same check runs recursively on each
                    // base class and stops at the first conflict, which is passed back out.
                    if (!SuggestCorrectedCirSnippetHelper.IsUniqueNameFromClass(baseName, member, typeDeclaration, baseClasses[i], isCaseSensitive, out conflictedCodeElement))
                    {
                        // there is a non unique name
                        return false;
                    }
                }
            }

            conflictedCodeElement = null;
            return true;
        }

        /// <summary>
        /// Get a unique name for the given member child.
        /// </summary>
        /// <param name="baseName">Base name of the member child.</param>
        /// <param name="memberChild">Member child (variable or parameter).</param>
        /// <returns>Returns a unique name for the variable or parameter.</returns>
        private static string GetUniqueNameFromMemberChild(string baseName, IMemberChild memberChild)
        {
            string uniqueName = baseName;

            // Case sensitivity comes from the project of the member that owns the variable or
            // parameter.
            bool isCaseSensitive = memberChild.Parent.ProjectFile.Project.CaseSensitive;
            while (!SuggestCorrectedCirSnippetHelper.IsUniqueNameFromMemberChild(uniqueName, memberChild, isCaseSensitive))
            {
                uniqueName = SuggestCorrectedCirSnippetHelper.GenerateUniqueName(uniqueName);
            }

            return uniqueName;
        }

        /// <summary>
        /// Determines whether the given name is unique name for the given member child (variable or parameter) code element.
        /// </summary>
        /// <param name="baseName">Name of the base.</param>
        /// <param name="memberChild">Member child (variable or parameter).</param>
        /// <param name="isCaseSensitive">if set to <c>true</c> comparison of strings is case sensitive.</param>
        /// <returns>
        /// 	<c>true</c> if the given name is unique name for the given member child (variable or parameter) code element; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsUniqueNameFromMemberChild(string baseName, IMemberChild memberChild, bool isCaseSensitive)
        {
            object conflictedCodeElement = null;
            return SuggestCorrectedCirSnippetHelper.IsUniqueNameFromMemberChild(baseName, memberChild, isCaseSensitive, ref conflictedCodeElement);
        }

        /// <summary>
        /// Determines whether the given name is unique name for variable or parameter.
        /// </summary>
        /// <param name="baseName">Name of the text.</param>
        /// <param name="memberChild">The member child.</param>
        /// <param name="isCaseSensitive">if set to <c>true</c> comparison of strings is case sensitive.</param>
        /// <param name="conflictedCodeElement">The conflicted code element.</param>
        /// <returns>
        /// 	<c>true</c> if the given name is unique name for a variable or parameter; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsUniqueNameFromMemberChild(string baseName, IMemberChild memberChild, bool isCaseSensitive, ref object conflictedCodeElement)
        {
            // Only local variables are checked. Any other member child is reported as unique.
            ILocalVariable localVariable = memberChild as ILocalVariable;

            if (localVariable != null)
            {
                IMethod method = localVariable.Parent as IMethod;

                if (method != null)
                {
                    // A local variable may not reuse the name of a parameter of its method,
                    // whatever scope the local is declared in.
                    ParameterCollection parameters = method.Parameters;

                    for (int i = 0, c = parameters.Count; i < c; i++)
                    {
                        IParameter parameter = parameters[i];

                        if (String.Compare(parameter.Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            conflictedCodeElement = parameter;
                            return false;
                        }
                    }
                }

                ILocalVariable lv = memberChild as ILocalVariable;
                if (lv != null)
                {
                    IStatement lvStatement = lv.Statement;
                    StatementCollection parentStatement = new StatementCollection();
                    bool isBasicProject = false;

                    // get all code elements in the current scope
                    if (lvStatement != null)
                    {
                        if (lvStatement.Member != null)
                        {
                            if (lvStatement.Member.ProjectFile != null)
                            {
                                if (lvStatement.Member.ProjectFile.Project != null)
                                {
                                    // only Visual Basic
                                    if (lvStatement.Member.ProjectFile.Project.Language == ProjectLanguage.VisualBasic)
                                    {
                                        isBasicProject = true;

                                        // a block can contain statements so search at the parent
                                        if (lvStatement.StatementType == StatementType.Block && lvStatement.Parent != null)
                                        {
                                            SuggestCorrectedCirSnippetHelper.GetParentStatement(lvStatement.Parent, parentStatement);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Every non-Basic project, and any local whose member, file or project is
                    // missing, searches from the variable's own statement when it has one.
                    if (!isBasicProject && lvStatement != null)
                    {
                        SuggestCorrectedCirSnippetHelper.GetParentStatement(lvStatement, parentStatement);
                    }

                    IRoutine routine = localVariable.Parent as IRoutine;
                    if (routine != null)
                    {
                        // Check the constants first
                        LocalConstantCollection constants = routine.Constants;

                        for (int i = 0, constantsCount = constants.Count; i < constantsCount; i++)
                        {
                            ILocalVariable constant = constants[i];

                            if (constant != null)
                            {
                                if (constant.Region != null)
                                {
                                    if (memberChild.Region != null)
                                    {
                                        // The element being renamed is matched by source region,
                                        // not by reference, so its current name never conflicts
                                        // with itself.
                                        if (constant.Region.CompareTo(memberChild.Region) == 0)
                                        {
                                            continue;
                                        }
                                    }
                                }
                            }

                            if (String.Compare(constant.Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                // A same-named constant conflicts only when its declaring
                                // statement is inside the collected scope. A constant with the
                                // same name in an unrelated block is allowed.
                                if (parentStatement.IndexOf(constant.Statement) >= 0)
                                {
                                    conflictedCodeElement = constant;
                                    return false;
                                }
                            }
                        }

                        VariableCollection variables = routine.Variables;

                        for (int i = 0, c = variables.Count; i < c; i++)
                        {
                            ILocalVariable variable = variables[i];

                            if (variable != null)
                            {
                                if (variable.Region != null)
                                {
                                    if (memberChild.Region != null)
                                    {
                                        if (variable.Region.CompareTo(memberChild.Region) == 0)
                                        {
                                            continue;
                                        }
                                    }
                                }
                            }

                            if (String.Compare(variable.Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                // As with constants, a same-named variable blocks the name only
                                // when its statement lies in the scope collected above.
                                if (parentStatement.IndexOf(variable.Statement) >= 0)
                                {
                                    conflictedCodeElement = variable;
                                    return false;
                                }
                            }
                        }
                    }
                }

                if (method != null)
                {
                    // Parameters of anonymous methods declared inside the method also block the
                    // name, so a local cannot take a lambda parameter's name.
                    if (!SuggestCorrectedCirSnippetHelper.IsUniqueNameFromAnonymousMethods(baseName, memberChild, method.AnonymousMethods, isCaseSensitive))
                    {
                        return false;
                    }
                }
            }

            conflictedCodeElement = null;
            return true;
        }

        /// <summary>
        /// Gets the parent statement.
        /// </summary>
        /// <param name="statement">The statement.</param>
        /// <param name="statements">The statements.</param>
        private static void GetParentStatement(IStatement statement, StatementCollection statements)
        {
            // neglect rendering statements
            if (statement.StatementType == StatementType.SetArgumentByValueStatement || statement.StatementType == StatementType.SetArgumentByReferenceStatement)
            {
                statement = statement.Parent;
            }

            // The statement itself is always part of its own scope, even when it has no following
            // siblings.
            statements.Add(statement);

            StatementCollection statementCollection = new StatementCollection();
            int index = 0;

            if (statement.Parent != null)
            {
                statementCollection = statement.Parent.Statements;
                // Only the siblings after the statement are collected (IndexOf + 1). A name
                // declared earlier in the same list is not treated as being in scope of this
                // statement.
                index = statementCollection.IndexOf(statement) + 1;
            }
            else if (statement.Member is IMethod)
            {
                // A top-level statement of a method has no parent statement. The index stays 0, so
                // the whole method body, including everything nested in it, becomes the scope.
                statementCollection = ((IMethod)statement.Member).Block.Statements;
            }
            else if (statement.Member is IPropertyBase)
            {
                IPropertyBase property = (IPropertyBase)statement.Member;
                if (property.CanGet)
                {
                    // For properties, the get and set bodies are merged into one list, so a name
                    // in either accessor counts as in scope.
                    statementCollection.AddRange(property.GetBlock.Statements);
                }

                if (property.CanSet)
                {
                    statementCollection.AddRange(property.SetBlock.Statements);
                }
            }
            else if (statement.Member is IEvent)
            {
                IEvent eventObject = (IEvent)statement.Member;
                // Event accessor blocks are optional. Each one is added only when present, to
                // avoid dereferencing a missing block.
                if (eventObject.AddBlock != null)
                {
                    statementCollection.AddRange(((IEvent)statement.Member).AddBlock.Statements);
                }

                if (eventObject.RemoveBlock != null)
                {
                    statementCollection.AddRange(((IEvent)statement.Member).RemoveBlock.Statements);
                }

                if (eventObject.RaiseEventBlock != null)
                {
                    statementCollection.AddRange(((IEvent)statement.Member).RaiseEventBlock.Statements);
                }
            }

            // If the member is none of the kinds above, the collection stays empty and only the
            // statement added above forms the scope.
            SuggestCorrectedCirSnippetHelper.GetParentStatement(index, statementCollection, statements);
        }

        /// <summary>
        /// Collects statements[index..] in order and, depth first, every nested statement under
        /// each of them into statementCollection. Starting at index 0 takes a whole list; a larger
        /// index takes only the siblings that follow a given statement.
        /// </summary>
        private static void GetParentStatement(int index, StatementCollection statements, StatementCollection statementCollection)
        {
            // move the statements to the insert snippet
            for (int count = statements.Count, i = index; i < count; i++)
            {
                IStatement subStatement = statements[i];

                statementCollection.Add(subStatement);

                if (subStatement.Statements.Count > 0)
                {
                    SuggestCorrectedCirSnippetHelper.GetParentStatement(0, subStatement.Statements, statementCollection);
                }
            }
        }

        /// <summary>
        /// Determines whether the given name is unique name for anonymous methods.
        /// </summary>
        /// <param name="baseName">Base name.</param>
        /// <param name="currentParameter">The current parameter.</param>
        /// <param name="anonymousMethods">The anonymous methods.</param>
        /// <param name="isCaseSensitive">if set to <c>true</c> comparison of strings is case sensitive.</param>
        /// <returns>
        /// 	<c>true</c> if the given name is unique for anonymous methods; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsUniqueNameFromAnonymousMethods(string baseName, IMemberChild currentParameter, MethodCollection anonymousMethods, bool isCaseSensitive)
        {
            if (anonymousMethods != null)
            {
                for (int c = anonymousMethods.Count, i = 0; i < c; i++)
                {
                    IMethod anonymousMethod = anonymousMethods[i];

                    object conflictedCodeElement = null;
                    // Each anonymous method is checked with the current element excluded, so a
                    // lambda parameter can keep its own name.
                    if (!SuggestCorrectedCirSnippetHelper.IsUniqueParameterName(baseName, anonymousMethod, currentParameter, isCaseSensitive, ref conflictedCodeElement))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        #endregion
    }
}
