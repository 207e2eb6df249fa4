/*
 * Proposes and checks identifiers for code-model elements (namespaces, namespace declarations,
 * types, members, parameters, type parameters and locals) so that a generated or renamed name does
 * not clash with anything already visible in its scope. Each GetUnique* method starts from a base
 * name and loops. It asks the matching IsUnique* check and, on a clash, passes the name through
 * GenerateUniqueName, which bumps or appends a trailing number. The checks read case sensitivity
 * from the owning project, query the parser service obtained from ServiceManager together with the
 * element's own collections, and report the first clashing element through a ref parameter. The
 * object-typed GetUniqueName and IsUniqueName overloads pick a path from the element's runtime
 * interface.
 */
using System;
using System.IO;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;

namespace TalreLio.Core.Utils
{
    /// <summary>
    /// Suggest corrected code snippet.
    /// </summary>
    public sealed class SuggestCorrectedCirSnippetHelper
    {
        /// <summary>
        /// Message for the ArgumentException thrown when an element matches no supported kind;
        /// IsUniqueName appends diagnostic details to it.
        /// </summary>
        private const string ERROR_CODE_ELEMENT_NOT_FOUND = "Code Element not found.";

        /// <summary>
        /// Private constructor: every member is static, so no instance is created.
        /// </summary>
        private SuggestCorrectedCirSnippetHelper()
        {
        }

        /// <summary>
        /// Gets unique file type name.
        /// </summary>
        /// <param name="projectFilePath">The path of the file next to which the new file is placed.</param>
        /// <param name="baseName">The base name.</param>
        /// <param name="classObject">The type that should get the name.</param>
        /// <returns>The unique name.</returns>
        public static string GetUniqueFileTypeName(string projectFilePath, string baseName, IClassBase classObject)
        {
            // The new file takes the extension and directory of the given project file, so a path
            // ending in .cs yields candidates such as Widget.cs placed next to it.
            string extension = Path.GetExtension(projectFilePath);
            string directory = Path.GetDirectoryName(projectFilePath);
            // The first candidate is already unique as a type name; the loop below adds only the
            // file-system test.
            string name = GetUniqueName(baseName, classObject);
            // Each round must satisfy both constraints. When a file with the candidate name
            // exists, the number is bumped and the result goes through the type-name check again.
            // Example: base Widget is free as a type, but Widget.cs exists on disk, so it becomes
            // Widget1, is rechecked against types, then tested as Widget1.cs. The loop ends only
            // when both tests pass.
            while (File.Exists(Path.Combine(directory, name + extension)))
            {
                name = GetUniqueName(GenerateUniqueName(name), classObject);
            }
            return name;
        }

        /// <summary>
        /// Gets a unique Name
        /// </summary>
        /// <param name="baseName"> </param>
        /// <param name="codeElement">
        /// The code element can be an <see cref="INamespace"/>, <see cref="IClassBase"/>, <see cref="IMember"/>, <see cref="IParameter"/>, <see cref="IMemberChild"/> : CodeElement.Kind == vsCMElement.LOCAL_VARIABLE. 
        /// If codeElement is null, an empty string is returned.
        /// </param>
        /// <returns>
        /// Return the unique name of the <paramref name="codeElement"/>, the name itself for a comment, else empty string.
        /// </returns>
        public static string GetUniqueName(string baseName, object codeElement)
        {
            // Delegates with isAttributeType false, so a type name keeps any Attribute suffix as
            // part of the stem that gets numbered.
            return GetUniqueName(baseName, codeElement, false);
        }

        /// <summary>
        /// Gets a unique Name
        /// </summary>
        /// <param name="baseName"> </param>
        /// <param name="codeElement">
        /// The code element can be an <see cref="INamespace"/>, <see cref="IClassBase"/>, <see cref="IMember"/>, <see cref="IParameter"/>, <see cref="IMemberChild"/> : CodeElement.Kind == vsCMElement.LOCAL_VARIABLE. 
        /// If codeElement is null, an empty string is returned.
        /// </param>
        /// <param name="isAttributeType">Indicates if the code element is an attribute type.</param>
        /// <returns>
        /// Return the unique name of the <paramref name="codeElement"/>, the name itself for a comment, else empty string.
        /// </returns>
        public static string GetUniqueName(string baseName, object codeElement, bool isAttributeType)
        {
            // Stays empty unless one of the branches below produces a name; an empty result later
            // ends in an exception.
            string uniqueName = string.Empty;

            // Declared outside the ladder so that the keyword step below can tell which branch
            // matched and pick the compilation unit from it.
            INamespace namespaceObject = null;
            INamespaceDeclaration namespaceDeclarationObject = null;
            IClassBase classObject = null;
            IMember member = null;
            IParameter paramObject = null;
            IMemberChild chilObject = null;
            // Comments need no uniqueness, so the base name is returned unchanged; this happens
            // even before the null check.
            if (codeElement is IComment)
            {
                return baseName;
            }
            if (codeElement != null)
            {
                // The casts run in a fixed order: namespace, namespace declaration, type, member,
                // parameter, member child. The first interface the element implements decides the
                // path.
                namespaceObject = codeElement as INamespace;
                if (namespaceObject != null)
                {
                    uniqueName = GetUniqueName(baseName, namespaceObject);
                }
                else
                {
                    namespaceDeclarationObject = codeElement as INamespaceDeclaration;
                    if (namespaceDeclarationObject != null)
                    {
                        uniqueName = GetUniqueName(baseName, namespaceDeclarationObject);
                    }
                    else
                    {
                        classObject = codeElement as IClassBase;
                        if (classObject != null)
                        {
                            // Passes isAttributeType on; the flag only matters for types.
                            uniqueName = GetUniqueName(baseName, classObject, isAttributeType);
                        }
                        else
                        {
                            member = codeElement as IMember;
                            if (member != null)
                            {
                                uniqueName = GetUniqueName(baseName, member);
                            }
                            else
                            {
                                paramObject = codeElement as IParameter;
                                if (paramObject != null)
                                {
                                    // A parameter is made unique against its owning member. That
                                    // covers the member's parameters, its local variables and
                                    // constants and, for anonymous methods, the enclosing member.
                                    uniqueName = GetMemberParameterUniqueName(baseName, paramObject.Parent);
                                }
                                else
                                {
                                    chilObject = codeElement as IMemberChild;
                                    if (chilObject != null)
                                    {
                                        uniqueName = GetUniqueVariableOrConstantName(baseName, chilObject);
                                    }
                                }
                            }
                        }
                    }
                }

                // A recognised element normally yields a non-empty name. An empty one comes from
                // an unrecognised element, or from an empty base name that was already unique, and
                // both cases reach the ArgumentException below.
                if (uniqueName.Length > 0)
                {
                    // Picks the compilation unit whose IsKeyword decides reserved words. The tests
                    // follow the variable order, so a member wins over a type, and a namespace
                    // leaves unit null.
                    ICompilationUnit unit = null;
                    if (member != null)
                    {
                        unit = member.Unit;
                    }
                    else if (paramObject != null)
                    {
                        unit = paramObject.Parent.Unit;
                    }
                    else if (chilObject != null)
                    {
                        unit = chilObject.Parent.Unit;
                    }
                    else if (classObject != null)
                    {
                        // A type can be split over several declarations; the unit of the first
                        // declaration is used.
                        unit = classObject.TypeDeclarations.FirstDeclaration.Unit;
                    }
                    else if (namespaceDeclarationObject != null)
                    {
                        unit = namespaceDeclarationObject.Unit;
                    }

                    // A unique name can still be a reserved word. Example: if unit.IsKeyword
                    // reports true for class, the name becomes class1 and the whole dispatch runs
                    // again on it, which repeats the keyword test as well. The rerun goes through
                    // the two-argument overload, so isAttributeType is false there.
                    if (unit != null && !(codeElement is INamespace))
                    {
                        if (unit.IsKeyword(uniqueName))
                        {
                            uniqueName = GenerateUniqueName(uniqueName);
                            uniqueName = GetUniqueName(uniqueName, codeElement);
                        }
                    }

                    return uniqueName;
                }
                // Reached when a non-null element matched none of the supported interfaces or
                // produced an empty name.
                throw new ArgumentException(ERROR_CODE_ELEMENT_NOT_FOUND, "codeElement");
            }
            // A null element yields an empty string rather than an exception.
            return string.Empty;
        }

        /// <summary>
        /// Determines whether a codemodel name is valid.
        /// </summary>
        /// <param name="baseName">The codemodel name to validate.</param>
        /// <param name="codeElement">The code element that should contain the new name.</param>
        /// <returns>
        /// 	<b>true</b> if the name is unique and therefore is valid; otherwise, <b>false</b>.
        /// </returns>
        public static bool IsUniqueName(string baseName, object codeElement)
        {
            // The conflicting element is discarded; only the yes or no answer is wanted.
            object dummy = null;
            return IsUniqueName(baseName, codeElement, ref dummy);
        }

        /// <summary>
        /// Determines whether a codemodel name is valid.
        /// </summary>
        /// <param name="baseName">The codemodel name to validate.</param>
        /// <param name="codeElement">The code element that should contain the new name.</param>
        /// <param name="conflictedCodeElement">If the name is not unique, the code element that contains a member with the same name.</param>
        /// <returns>
        /// 	<b>true</b> if the name is unique and therefore is valid; otherwise, <b>false</b>.
        /// </returns>
        public static bool IsUniqueName(string baseName, object codeElement, ref object conflictedCodeElement)
        {
            // Stays false, meaning case-insensitive comparison, in any branch that does not set
            // it.
            bool isCaseSensitive = false;

            // Each branch below returns only when the element has the data it needs, usually a
            // project file and its project. Otherwise control falls through to the next kind and,
            // if none returns, to the diagnostic exception at the end.
            INamespace namespaceObject = codeElement as INamespace;
            if (namespaceObject != null)
            {
                // A namespace can span projects. The first project's setting decides case
                // sensitivity, and without a project list the comparison is case-insensitive.
                isCaseSensitive = namespaceObject.Projects != null ? namespaceObject.Projects[0].CaseSensitive : false;
                return IsUniqueNamespaceName(baseName, namespaceObject.FullyQualifiedName, isCaseSensitive, ref conflictedCodeElement);
            }

            INamespaceDeclaration namespaceDeclarationObject = codeElement as INamespaceDeclaration;
            if (namespaceDeclarationObject != null)
            {
                if (namespaceDeclarationObject.ProjectFile != null && namespaceDeclarationObject.ProjectFile.Project != null)
                {
                    ICompilationUnit compilationUnit = namespaceDeclarationObject.Unit;
                    if (compilationUnit != null)
                    {
                        // Keywords are rejected before the scope lookup, so a reserved word is
                        // refused even when nothing else uses it.
                        if (compilationUnit.IsKeyword(baseName))
                        {
                            return false;
                        }
                    }
                    isCaseSensitive = namespaceDeclarationObject.ProjectFile.Project.CaseSensitive;
                    return IsUniqueNamespaceName(baseName, namespaceDeclarationObject.FullyQualifiedName, isCaseSensitive, ref conflictedCodeElement);
                }
            }

            IClassBase classObject = codeElement as IClassBase;
            if (classObject != null)
            {
                if (classObject.TypeDeclarations != null)
                {
                    ITypeDeclaration inDeclaration = classObject.TypeDeclarations.FirstDeclaration;
                    if (inDeclaration != null)
                    {
                        if (inDeclaration.ProjectFile != null && inDeclaration.ProjectFile.Project != null)
                        {
                            ICompilationUnit compilationUnit = inDeclaration.Unit;
                            if (compilationUnit != null)
                            {
                                if (compilationUnit.IsKeyword(baseName))
                                {
                                    return false;
                                }
                            }
                            isCaseSensitive = inDeclaration.ProjectFile.Project.CaseSensitive;
                            // The final argument true makes the check compare the name against the
                            // type's own members as well.
                            return IsUniqueTypeName(baseName, inDeclaration, classObject, isCaseSensitive, ref conflictedCodeElement, true);
                        }
                    }
                }
            }

            IMember member = codeElement as IMember;
            if (member != null)
            {
                if (member.ProjectFile != null && member.ProjectFile.Project != null)
                {
                    ICompilationUnit compilationUnit = member.Unit;
                    if (compilationUnit != null)
                    {
                        if (compilationUnit.IsKeyword(baseName))
                        {
                            return false;
                        }
                    }
                    isCaseSensitive = member.ProjectFile.Project.CaseSensitive;
                    // The member itself is excluded by reference inside IsUniqueMemberName, so
                    // keeping its current name is accepted.
                    return IsUniqueMemberName(baseName, member, isCaseSensitive, ref conflictedCodeElement);
                }
            }

            IParameter paramObject = codeElement as IParameter;
            if (paramObject != null)
            {
                if (paramObject.Parent != null)
                {
                    if (paramObject.Parent.ProjectFile != null)
                    {
                        if (paramObject.Parent.ProjectFile.Project != null)
                        {
                            ICompilationUnit compilationUnit = paramObject.Parent.Unit;
                            if (compilationUnit != null)
                            {
                                if (compilationUnit.IsKeyword(baseName))
                                {
                                    return false;
                                }
                            }
                            isCaseSensitive = paramObject.Parent.ProjectFile.Project.CaseSensitive;
                            // The parameter is passed as currentParameter, so it is not reported
                            // as its own conflict.
                            return IsUniqueParameterName(baseName, paramObject.Parent, paramObject, isCaseSensitive, ref conflictedCodeElement);
                        }
                    }
                }
            }


            // Type parameters are handled after parameters and before member children, without the
            // null-guard chain used by the other branches.
            if (codeElement != null)
            {
                ITypeParameter typeParameter = codeElement as ITypeParameter;
                if (typeParameter != null)
                {
                    ITypeParameters owner = typeParameter.Owner;
                    // Case sensitivity comes from the owning method or type declaration. If the
                    // project file or project is missing, the resulting exception is logged
                    // through the handled-exception service and the check continues
                    // case-insensitively.
                    try
                    {
                        if (owner is IMethod)
                        {
                            isCaseSensitive = ((IMethod)owner).ProjectFile.Project.CaseSensitive;
                        }
                        else if (owner is ITypeDeclaration)
                        {
                            isCaseSensitive = ((ITypeDeclaration)owner).ProjectFile.Project.CaseSensitive;
                        }
                    }
                    catch (Exception e)
                    {
                        ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(e);
                    }
                    // An owner that is neither a method nor a type declaration is still checked,
                    // using case-insensitive comparison.
                    return IsUniqueTypeParameterName(baseName, owner, isCaseSensitive, ref conflictedCodeElement);
                }
            }

            // IsUniqueVariableOrConstantName answers true for any member child that is not an
            // ILocalVariable.
            IMemberChild memberChild = codeElement as IMemberChild;
            if (memberChild != null)
            {
                if (memberChild.Parent != null)
                {
                    if (memberChild.Parent.ProjectFile != null)
                    {
                        if (memberChild.Parent.ProjectFile.Project != null)
                        {
                            ICompilationUnit compilationUnit = memberChild.Parent.Unit;
                            if (compilationUnit != null)
                            {
                                if (compilationUnit.IsKeyword(baseName))
                                {
                                    return false;
                                }
                            }
                            isCaseSensitive = memberChild.Parent.ProjectFile.Project.CaseSensitive;
                            return IsUniqueVariableOrConstantName(baseName, memberChild, isCaseSensitive, ref conflictedCodeElement);
                        }
                    }
                }
            }

            // Builds a diagnostic for the kind whose guard chain stopped it, naming the first
            // missing link (project file, project or declaration), so the exception shows why no
            // check could run.
            string message = string.Empty;
            if (namespaceObject != null)
            {
                message = "CodeElement: Namespace:" + namespaceObject.FullyQualifiedName;
            }
            else if (namespaceDeclarationObject != null)
            {
                message = "CodeElement: NamespaceDeclaration:" + namespaceDeclarationObject.FullyQualifiedName;
                if (namespaceDeclarationObject.ProjectFile == null)
                {
                    message += ", namespaceDeclarationObject.ProjectFile == null";
                }
                else if (namespaceDeclarationObject.ProjectFile.Project == null)
                {
                    message += ", namespaceDeclarationObject.ProjectFile.Project == null, file:" + namespaceDeclarationObject.ProjectFile.FullName;
                }
            }
            else if (classObject != null)
            {
                message = "CodeElement: Type:" + classObject.FullyQualifiedName;
                if (classObject.TypeDeclarations == null)
                {
                    message += ", classBase.TypeDeclarations == null";
                }
                else
                {
                    ITypeDeclaration inDeclaration = classObject.TypeDeclarations.FirstDeclaration;
                    if (inDeclaration == null)
                    {
                        message += ", typeDeclaration == null";
                    }
                    else if (inDeclaration.ProjectFile == null)
                    {
                        message += ", typeDeclaration.ProjectFile == null";
                    }
                    else if (inDeclaration.ProjectFile.Project == null)
                    {
                        message += ", typeDeclaration.ProjectFile.Project == null, file:" + inDeclaration.ProjectFile.FullName;
                    }
                }
            }
            else if (member != null)
            {
                message = "CodeElement: Member:" + member.FullyQualifiedName;
                if (member.ProjectFile == null)
                {
                    message += ", member.ProjectFile == null";
                }
                else if (member.ProjectFile.Project == null)
                {
                    message += ", member.ProjectFile.Project == null, file:" + member.ProjectFile.FullName;
                }
            }
            else if (paramObject != null)
            {
                message = "CodeElement: Parameter:" + paramObject.FullyQualifiedName;
                if (paramObject.Parent == null)
                {
                    message += ", param.Parent == null";
                }
                else if (paramObject.Parent.ProjectFile == null)
                {
                    message += ", param.Parent.ProjectFile == null, parent:" + paramObject.Parent.FullyQualifiedName;
                }
                else if (paramObject.Parent.ProjectFile.Project == null)
                {
                    message += ", param.Parent.ProjectFile.Project == null, file:" + paramObject.Parent.ProjectFile.FullName;
                }
            }
            else if (memberChild != null)
            {
                message = "CodeElement: Variable or Parameter:" + memberChild.FullyQualifiedName;
                if (memberChild.Parent == null)
                {
                    message += ", memberChild.Parent == null";
                }
                else if (memberChild.Parent.ProjectFile == null)
                {
                    message += ", memberChild.Parent.ProjectFile == null, parent:" + memberChild.Parent.FullyQualifiedName;
                }
                else if (memberChild.Parent.ProjectFile.Project == null)
                {
                    message += ", memberChild.Parent.ProjectFile.Project == null, file:" + memberChild.Parent.ProjectFile.FullName;
                }
            }
            // The message stays empty for an element of no supported kind; this overload passes no
            // parameter name to the exception.
            throw new ArgumentException(string.Concat(ERROR_CODE_ELEMENT_NOT_FOUND," Details: ", message));
        }

        /// <summary>
        /// Generate a unique name.
        /// </summary>
        /// <param name="baseName">
        /// The base Name.
        /// </param>
        /// <returns>
        /// The name with its trailing number incremented, or with 1 appended if it has none; <b>null</b> if the name is null.
        /// </returns>
        public static string GenerateUniqueName(string baseName)
        {            
            // Null input gives null.
            if (baseName != null)
            {
                System.Text.StringBuilder text = new System.Text.StringBuilder(baseName);
                // Walks back from the end over the run of trailing digits. Afterwards index sits
                // just before that run, or at -1 when the whole string is digits.
                int index = text.Length - 1;
                while ((index >= 0) && char.IsDigit(text[index]))
                {
                    index--;
                }
                // Default when there is no trailing number: 1 is appended. Examples: Item becomes
                // Item1, Item9 becomes Item10, and an empty string becomes 1.
                int newValue = 1;
                index++;
                if (index < text.Length)
                {
                    // The digit run is parsed and incremented, so leading zeros disappear: Item007
                    // becomes Item8, and an all-digit 007 becomes 8.
                    string nstring = baseName.Substring(index);
                    // A digit run that Int32.Parse rejects, for instance one too large for Int32,
                    // goes to the handled-exception service. newValue then stays 1, so
                    // x99999999999 becomes x1.
                    try
                    {
                        newValue = Int32.Parse(nstring);
                        newValue++;
                    }
                    catch (Exception e)
                    {
                        ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).HandledExceptionHandler(e);
                    }
                }
                // Keeps everything before the digit run and appends the new number.
                return string.Concat(string.Empty, baseName.Substring(0, index), newValue.ToString());
            }
            return null;
        }

        /// <summary>
        /// Gets a unique member name.
        /// </summary>
        /// <param name="baseName">The base name.</param>
        /// <param name="member">The member.</param>
        /// <returns>
        /// The unique parameter name.
        /// </returns>
        public static string GetMemberParameterUniqueName(string baseName, IMember member)
        {
            // Returned unchanged when member is null.
            string uniqueName = baseName;

            if (member != null)
            {
                // Reads the project through the member's project file; both must be set at this
                // point.
                bool isCaseSensitive = member.ProjectFile.Project.CaseSensitive;

                // Loops until no parameter, local variable or local constant of the member (or of
                // an enclosing member, for anonymous methods) carries the name under the project's
                // comparison rule.
                while (!IsUniqueParameterName(uniqueName, member, isCaseSensitive))
                {
                    uniqueName = GenerateUniqueName(uniqueName);
                }
            }

            return uniqueName;
        }

        /// <summary>
        /// Determines whether a codemodel member param full qualified name is valid.
        /// </summary>
        /// <param name="baseName">The codemodel name to validate.</param>
        /// <param name="member">The code element that should contain the new name.</param>
        /// <returns>
        /// 	<b>true</b> if the name is unique and therefore is valid; otherwise, <b>false</b>.
        /// </returns>
        public static bool IsUniqueParameterName(string baseName, IMember member, bool isCaseSensitive)
        {
            object dummy = null;
            // Passing null as currentParameter excludes nothing, so every existing parameter
            // counts.
            return IsUniqueParameterName(baseName, member, null, isCaseSensitive, ref dummy);
        }

        /// <summary>
        /// Determines whether a codemodel member param full qualified name is valid.
        /// </summary>
        /// <param name="baseName">The codemodel name to validate.</param>
        /// <param name="member">The codemodel element that should contain the new name.</param>
        /// <param name="currentParameter">The codemodel element that contained the conflicted param.</param>
        /// <param name="conflictedCodeElement">If the name is not unique, the code element that contains a parameter with the same name.</param>
        /// <returns>
        /// 	<b>true</b> if the name is unique and therefore is valid; otherwise, <b>false</b>.
        /// </returns>
        public static bool IsUniqueParameterName(string baseName, IMember member, IMemberChild currentParameter, bool isCaseSensitive, ref object conflictedCodeElement)
        {
            // For Method element
            IMethod methodObject = member as IMethod;
            // A member can match several of the interfaces below. Every check that applies runs,
            // and the first match anywhere returns false.
            if (methodObject != null)
            {
                ParameterCollection childs = methodObject.Parameters;
                for (int i = childs.Count, n = 0; n < i; n++ )
                {
                    IParameter childObject = childs[n];
                    // exclude the current param
                    if (currentParameter != null)
                    {
                        // Skips the element being renamed by reference identity, so keeping its
                        // current name is not a clash.
                        if (ReferenceEquals(currentParameter, childObject)) continue;
                    }
                    // Ordinal comparison, ignoring case unless the project is case-sensitive; the
                    // same rule recurs in the name comparisons throughout this class.
                    if (string.Compare(childObject.Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        conflictedCodeElement = childObject;
                        return false;
                    }
                }
            }

            // For indexer element
            IIndexer indexer = member as IIndexer;
            if (indexer != null)
            {
                ParameterCollection childs = indexer.Parameters;
                for (int i = childs.Count, n = 0; n < i; n++)
                {
                    IParameter childObject = childs[n];
                    // exclude the current param
                    if (currentParameter != null)
                    {
                        if (ReferenceEquals(currentParameter, childObject)) continue;
                    }
                    if (string.Compare(childObject.Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        conflictedCodeElement = childObject;
                        return false;
                    }
                }
            }

            // For Property, Indexer,... element
            IRoutine routine = member as IRoutine;
            if (routine != null)
            {
                // Locals and local constants declared in the routine body also count as clashes
                // for a parameter name.
                VariableCollection variables = routine.Variables;
                for (int i = variables.Count, n = 0; n < i; n++)
                {
                    IVariable variable = variables[n];
                    // An entry is skipped when both regions exist and variable.Region.Precedes
                    // against the current parameter's region returns 0. With no currentParameter,
                    // nothing is skipped.
                    if (variable != null)
                        if (variable.Region != null && currentParameter != null) if (currentParameter.Region != null) if (variable.Region.Precedes(currentParameter.Region) == 0) continue;
                    if (string.Compare(variable.Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        conflictedCodeElement = variable;
                        return false;
                    }
                }
                LocalConstantCollection constants = routine.Constants;
                for (int i = constants.Count, n = 0; n < i; n++)
                {
                    ILocalConstant constant = constants[n];
                    if (constant != null)
                        if (constant.Region != null && currentParameter != null) if (currentParameter.Region != null) if (constant.Region.Precedes(currentParameter.Region) == 0) continue;
                    if (string.Compare(constant.Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        conflictedCodeElement = constant;
                        return false;
                    }
                }
            }

            // parent's method block
            IAnonymousMethod anonymousMethod = member as IAnonymousMethod;
            // An anonymous method also checks its enclosing member recursively, so a name used by
            // the outer member's parameters or locals is rejected too; nested anonymous methods
            // recurse further outward.
            if (anonymousMethod != null)
            {
                if (anonymousMethod.ParentMember != null)
                {
                    if (!IsUniqueParameterName(baseName, anonymousMethod.ParentMember, currentParameter, isCaseSensitive, ref conflictedCodeElement))
                    {
                        return false;
                    }
                }
            }

            // Cleared on success, so a true result comes with a null conflict.
            conflictedCodeElement = null;
            return true;
        }

        /// <summary>
        /// Gets a unique method name for a get accessor with context.
        /// </summary>
        /// <param name="property">The code element containing the method.</param>
        /// <returns>A unique method name.</returns>
        public static string GetMethodUniqueNameForGetAccessor(IClassContent property)
        {
            // Stays empty for a null property, so the caller receives an empty string.
            string uniqueName = string.Empty;
            if (property != null)
            {
                // Adds the Get prefix unless the name already starts with get in any case.
                // Example: Count gives GetCount, or GetCount1 if that is taken, while getter is
                // used as it stands.
                if (!property.Name.StartsWith("get", StringComparison.OrdinalIgnoreCase))
                {
                    uniqueName = string.Concat("Get", property.Name);
                }
                else
                {
                    uniqueName = property.Name;
                }

                // Uniqueness is judged through the object-based IsUniqueName with the property as
                // context. That call throws ArgumentException when none of its branches can run
                // for the property.
                while (!IsUniqueName(uniqueName, property))
                {
                    uniqueName = GenerateUniqueName(uniqueName);
                }
            }
            return uniqueName;
        }

        /// <summary>
        /// Gets a unique method name for a set accessor with context.
        /// </summary>
        /// <param name="property">The code element containing the method.</param>
        /// <returns>A unique method name.</returns>
        public static string GetMethodUniqueNameForSetAccessor(IClassContent property)
        {
            string uniqueName = string.Empty;
            if (property != null)
            {
                // Same pattern as the get accessor, with the Set prefix. Count gives SetCount, a
                // name already starting with set in any case is kept, and the number is bumped
                // until IsUniqueName accepts the name.
                if (!property.Name.StartsWith("set", StringComparison.OrdinalIgnoreCase))
                {
                    uniqueName = string.Concat("Set", property.Name);
                }
                else
                {
                    uniqueName = property.Name;
                }
                while (!IsUniqueName(uniqueName, property))
                {
                    uniqueName = GenerateUniqueName(uniqueName);
                }
            }
            return uniqueName;
        }

        /// <summary>
        /// Determines whether a type full qualified name is valid.
        /// </summary>
        /// <param name="fullQualifiedName">Full qualified name of type</param>
        /// <param name="isCaseSensitive">Is case sensitive or not</param>
        /// <returns>
        /// 	<b>true</b> if the name bases on full qualified name is unique and therefore is valid; otherwise, <b>false</b>.
        /// </returns>
        public static bool IsUniqueTypeName(string projectName, string fullQualifiedName, bool isCaseSensitive)
        {
            // Checks only a fully qualified name against the parser, with no declaration context
            // and no self-exclusion. The namespace lookup gets no project. Classes, enums, type
            // parameters and delegates are looked up in the named project, and system classes by
            // name alone.
            IParserService parser = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            if (parser.NamespaceExists(fullQualifiedName, null, isCaseSensitive))
            {
                return false;
            }
            if (parser.GetClass(projectName, fullQualifiedName, isCaseSensitive) != null)
            {
                return false;
            }
            if (parser.GetEnum(projectName, fullQualifiedName, isCaseSensitive) != null)
            {
                return false;
            }
            if (parser.GetTypeParameter(projectName, fullQualifiedName, isCaseSensitive) != null)
            {
                return false;
            }
            if (parser.GetDelegate(projectName, fullQualifiedName, isCaseSensitive) != null)
            {
                return false;
            }
            if (parser.GetSystemClass(fullQualifiedName, isCaseSensitive) != null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gets a unique type parameter name.
        /// </summary>
        /// <param name="baseName">The base name.</param>
        /// <param name="member">The member.</param>
        /// <returns>
        /// The unique type parameter name.
        /// </returns>
        public static string GetTypeParameterUniqueName(string baseName, ITypeParameters member)
        {
            // Starts as case-sensitive, but every path that reaches the loop overwrites it from
            // the owner's project.
            string uniqueName = baseName;
            bool isCaseSensitive = true;

            // Only methods and type declarations offer a project to read; any other owner gets its
            // base name back unchecked.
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

            // Bumps the trailing number until no type parameter of the owner has the name, for
            // example T, then T1, then T2.
            while (!IsUniqueTypeParameterName(uniqueName, member, isCaseSensitive))
            {
                uniqueName = GenerateUniqueName(uniqueName);
            }

            return uniqueName;
        }

        /// <summary>
        /// Determines whether a codemodel type parameter name is valid.
        /// </summary>
        /// <param name="baseName">The codemodel name to validate.</param>
        /// <param name="member">The code element that should contain the new name.</param>
        /// <returns>
        /// 	<b>true</b> if the name is unique and therefore is valid; otherwise, <b>false</b>.
        /// </returns>
        public static bool IsUniqueTypeParameterName(string baseName, ITypeParameters member, bool isCaseSensitive)
        {
            object dummy = null;
            return IsUniqueTypeParameterName(baseName, member, isCaseSensitive, ref dummy);
        }

        /// <summary>
        /// Determines whether a codemodel member name is valid.
        /// </summary>
        /// <param name="baseName">The codemodel name to validate.</param>
        /// <param name="member">The codemodel element that should contain the new name.</param>
        /// <param name="conflictedCodeElement">If the name is not unique, the code element that contains a type parameter with the same name.</param>
        /// <returns>
        /// 	<b>true</b> if the name is unique and therefore is valid; otherwise, <b>false</b>.
        /// </returns>
        public static bool IsUniqueTypeParameterName(string baseName, ITypeParameters member, bool isCaseSensitive, ref object conflictedCodeElement)
        {
            // A null owner has nothing to clash with, so the name is accepted. Otherwise every
            // listed type parameter is compared, with no self-exclusion.
            if (member != null)
            {
                ClassBaseCollection childs = member.TypeParameters;
                for (int i = childs.Count, n = 0; n < i; n++)
                {
                    IClassBase childObject = childs[n];
                    if (string.Compare(childObject.Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        conflictedCodeElement = childObject;
                        return false;
                    }
                }
            }

            conflictedCodeElement = null;
            return true;
        }

        #region private static methods

        /// <summary>
        /// A namespace is renamed among its siblings: IsUniqueNamespaceName replaces the last
        /// segment of its full name with each candidate.
        /// </summary>
        private static string GetUniqueName(string baseName, INamespace namespaceObject)
        {
            string uniqueName = baseName;
            // Same first-project rule as in IsUniqueName; without a project list the comparison is
            // case-insensitive.
            bool isCaseSensitive = (namespaceObject.Projects != null ? namespaceObject.Projects[0].CaseSensitive : false);

            while (!IsUniqueNamespaceName(uniqueName, namespaceObject.FullyQualifiedName, isCaseSensitive))
            {
                uniqueName = GenerateUniqueName(uniqueName);
            }

            return uniqueName;
        }

        private static string GetUniqueName(string baseName, INamespaceDeclaration namespaceDeclarationObject)
        {
            string uniqueName = baseName;
            // Requires the declaration's project file and project to be set.
            bool isCaseSensitive = namespaceDeclarationObject.ProjectFile.Project.CaseSensitive;

            while (!IsUniqueNamespaceName(uniqueName, namespaceDeclarationObject.FullyQualifiedName, isCaseSensitive))
            {
                uniqueName = GenerateUniqueName(uniqueName);
            }

            return uniqueName;
        }

        private static bool IsUniqueNamespaceName(string baseName, string fullyQualifiedName, bool isCaseSensitive)
        {
            object dummy = null;
            return IsUniqueNamespaceName(baseName, fullyQualifiedName, isCaseSensitive, ref dummy);
        }

        private static bool IsUniqueNamespaceName(string baseName, string fullyQualifiedName, bool isCaseSensitive, ref object conflictedCodeElement)
        {
            IParserService parser = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            // Builds the candidate full name by replacing the last dotted segment. Example: A.B.C
            // with base D gives A.B.D, and a full name without dots gives just D. Any namespace
            // the parser finds under that name, with no project passed, becomes the conflict.
            int index = fullyQualifiedName.LastIndexOf('.');
            string newFullyQualifiedName = (index < 0) ? baseName : (fullyQualifiedName.Substring(0, index) + '.' + baseName);
            conflictedCodeElement = (parser.GetNamespace(newFullyQualifiedName, null, isCaseSensitive));
            return conflictedCodeElement == null;
        }

        private static string GetUniqueName(string baseName, IClassBase classObject)
        {
            return GetUniqueName(baseName, classObject, false);
        }

        /// <summary>
        /// Numbers a type name until IsUniqueTypeName accepts it. It keeps an Attribute suffix
        /// after the number, and for generic interfaces and delegates it checks the name with a
        /// backtick arity suffix.
        /// </summary>
        private static string GetUniqueName(string baseName, IClassBase classObject, bool isAttributeType)
        {
            ITypeDeclaration inDeclaration = classObject.TypeDeclarations.FirstDeclaration;
            // Without a project file the comparison is case-sensitive.
            bool isCaseSensitive = inDeclaration.ProjectFile != null ? inDeclaration.ProjectFile.Project.CaseSensitive : true;
            IClassInterface classTypeInterface = classObject as IClassInterface;
            // Generic interfaces and generic delegates are looked up with their arity appended
            // after a backtick, such as IFoo`1 for one type parameter.
            bool isInterfaceWithTypeParameters = (classTypeInterface != null && classTypeInterface.TypeParameters != null) ? classTypeInterface.TypeParameters.Count > 0 : false;
            bool isDelegateWithTypeParameters = false;
            if (classObject is IDelegate)
            {
                IMethod invokeMethod = ((IDelegate)classObject).InvokeMethod;
                if (invokeMethod != null)
                {
                    isDelegateWithTypeParameters = invokeMethod.TypeParameters != null && invokeMethod.TypeParameters.Count > 0;
                }
            }
            string attributeName = string.Empty;
            if (isAttributeType)
            {
                // Splits an Attribute suffix off so that the number goes before it. Example:
                // MyAttribute gives stem My and suffix Attribute; if MyAttribute is taken, the
                // candidates are My1Attribute, My2Attribute and so on. The length test leaves a
                // name that is exactly Attribute unsplit.
                if (baseName.Length > "Attribute".Length)
                {
                    if ((isCaseSensitive && baseName.EndsWith("Attribute")) || (!isCaseSensitive && baseName.ToLower().EndsWith("Attribute".ToLower())))
                    {
                        // The suffix is cut from the original name, so its casing is kept when the
                        // match was case-insensitive.
                        attributeName = baseName.Substring(baseName.Length - "Attribute".Length);
                        baseName = baseName.Substring(0, baseName.Length - "Attribute".Length);
                    }
                }
            }
            string uniqueName = baseName;
            if (attributeName != null)
            {
                if (attributeName.Length > 0)
                {
                    // Each round numbers the stem and re-adds the suffix. This path returns the
                    // full suffixed name and skips the arity handling below.
                    string uniqueName2 = baseName + attributeName;
                    while (!IsUniqueTypeName(uniqueName2, inDeclaration, classObject, isCaseSensitive))
                    {
                        uniqueName = GenerateUniqueName(uniqueName);
                        uniqueName2 = uniqueName + attributeName;
                    }
                    return uniqueName2;
                }
            }
            // Example for an interface IFoo with one type parameter: IFoo`1 is checked. On a clash
            // the suffix is removed, IFoo becomes IFoo1, and IFoo1`1 is checked. The suffix is
            // stripped again before IFoo1 is returned.
            if (isInterfaceWithTypeParameters && classTypeInterface.TypeParameters.Count > 0)
            {
                uniqueName = uniqueName + '`' + classTypeInterface.TypeParameters.Count;
            }
            else if (isDelegateWithTypeParameters)
            {
                uniqueName = uniqueName + '`' + ((IDelegate)classObject).InvokeMethod.TypeParameters.Count;
            }
            while (!IsUniqueTypeName(uniqueName, inDeclaration, classObject, isCaseSensitive))
            {
                if (isInterfaceWithTypeParameters || isDelegateWithTypeParameters)
                {
                    // Removes the arity suffix so GenerateUniqueName bumps the name rather than
                    // the arity digit; otherwise IFoo`1 would turn into IFoo`2.
                    uniqueName = uniqueName.Substring(0, uniqueName.IndexOf('`'));
                }
                uniqueName = GenerateUniqueName(uniqueName);
                if (isInterfaceWithTypeParameters && classTypeInterface.TypeParameters.Count > 0)
                {
                    uniqueName = uniqueName + '`' + classTypeInterface.TypeParameters.Count;
                }
                else if (isDelegateWithTypeParameters)
                {
                    uniqueName = uniqueName + '`' + ((IDelegate)classObject).InvokeMethod.TypeParameters.Count;
                }
            }

            // The caller gets the plain name; the arity suffix served only the lookups.
            if (isInterfaceWithTypeParameters || isDelegateWithTypeParameters)
            {
                uniqueName = uniqueName.Substring(0, uniqueName.IndexOf('`'));
            }
            return uniqueName;
        }

        private static bool IsUniqueTypeName(string baseName, ITypeDeclaration inDeclaration, IClassBase classObject, bool isCaseSensitive)
        {
            object dummy = null;
            return IsUniqueTypeName(baseName, inDeclaration, classObject, isCaseSensitive, ref dummy, true);
        }

        private static bool IsUniqueTypeName(string baseName, ITypeDeclaration inDeclaration, IClassBase classObject, bool isCaseSensitive, ref object conflictedCodeElement, bool checkInnerType)
        {
            // The loop below collects the enclosing types' names outward, each followed by a dot.
            // A type nested in Outer, itself nested in Top, gets parentFullName Top.Outer. and the
            // candidate Ns.Top.Outer.Name.
            string namespaceFullName = inDeclaration.NamespaceDeclaration.FullyQualifiedName;
            string parentFullName = string.Empty;
            IType typeBase = classObject.Parent;

            while (typeBase != null)
            {
                parentFullName = typeBase.Name + "." + parentFullName;
                typeBase = typeBase.Parent;
            }
            
            // An inner type of the type itself with the candidate name counts as a clash, but
            // finding the type itself does not. The same self-exclusion by reference applies to
            // each lookup below.
            if (classObject.InnerTypeMembers != null)
            {
                if (classObject.InnerTypeMembers.Count > 0)
                {
                    IClassInterface classBaseInterface = classObject as IClassInterface;
                    if (classBaseInterface != null)
                    {
                        conflictedCodeElement = classBaseInterface.SearchInnerType(baseName, isCaseSensitive);
                        if (conflictedCodeElement != null)
                        {
                            if (!ReferenceEquals(conflictedCodeElement, classObject))
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            // Checks the members of the enclosing namespace declaration.
            conflictedCodeElement = inDeclaration.NamespaceDeclaration.SearchNamespaceMember(baseName, isCaseSensitive, false);
            if (conflictedCodeElement != null)
            {
                if (!ReferenceEquals(conflictedCodeElement, classObject))
                {
                    return false;
                }
            }

            IParserService parser = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            // A namespace with the candidate's simple name in the same project also blocks the
            // name; this step is skipped when there is no project file.
            if (inDeclaration.ProjectFile != null)
            {
                if (parser.NamespaceExists(baseName, inDeclaration.ProjectFile.Project, isCaseSensitive))
                {
                    return false;
                }
            }
            // Project-scoped lookups use the full name built above, with a null project name when
            // the type has no project.
            string fullQualifiedName = namespaceFullName + "." + parentFullName + baseName;
            conflictedCodeElement = parser.GetClass(classObject.Project != null ? classObject.Project.Name : null, fullQualifiedName, isCaseSensitive);
            if (conflictedCodeElement != null)
            {
                if (!ReferenceEquals(conflictedCodeElement, classObject))
                {
                    return false;
                }
            }
            conflictedCodeElement = parser.GetEnum(classObject.Project != null ? classObject.Project.Name : null, fullQualifiedName, isCaseSensitive);
            if (conflictedCodeElement != null)
            {
                if (!ReferenceEquals(conflictedCodeElement, classObject))
                {
                    return false;
                }
            }
            conflictedCodeElement = parser.GetTypeParameter(classObject.Project != null ? classObject.Project.Name : null, fullQualifiedName, isCaseSensitive);
            if (conflictedCodeElement != null)
            {
                if (!ReferenceEquals(conflictedCodeElement, classObject))
                {
                    return false;
                }
            }
            conflictedCodeElement = parser.GetDelegate(classObject.Project != null ? classObject.Project.Name : null, fullQualifiedName, isCaseSensitive);
            if (conflictedCodeElement != null)
            {
                if (!ReferenceEquals(conflictedCodeElement, classObject))
                {
                    return false;
                }
            }
            conflictedCodeElement = parser.GetSystemClass(fullQualifiedName, isCaseSensitive);
            if (conflictedCodeElement != null)
            {
                if (!ReferenceEquals(conflictedCodeElement, classObject))
                {
                    return false;
                }
            }

            // Any member of the enclosing type found by SearchMember under the candidate name
            // blocks it, with no self-exclusion.
            typeBase = classObject.Parent;
            if (typeBase != null)
            {
                IClassInterface parent = typeBase as IClassInterface;
                if (parent != null)
                {
                    if (parent.SearchMember(baseName) != null)
                    {
                        return false;
                    }
                }
            }

            // With checkInnerType set, members of the type itself are compared too. Constructors
            // and destructors are skipped because in languages such as C# they carry the type's
            // own name.
            if (checkInnerType)
            {
                IClassInterface classInterface = classObject as IClassInterface;
                if (classInterface != null)
                {
                    // SearchMembers supplies candidates by its own matching; each one is compared
                    // again under the project's case rule before it counts.
                    MemberCollection members = classInterface.SearchMembers(baseName);
                    if (members != null)
                    {
                        for (int i = members.Count, n = 0; n < i; n++)
                        {
                            IMember conflicted = members[n];
                            if (string.Compare(conflicted.Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                IMethod method = (conflicted as IMethod);
                                if (method != null)
                                {
                                    if (method.IsConstructor)
                                    {
                                        continue;
                                    }
                                    if (method.IsDestructor)
                                    {
                                        continue;
                                    }
                                }
                                conflictedCodeElement = conflicted;
                                return false;
                            }
                        }
                    }
                }
            }

            // Also clears a self-match that the lookups above may have left, so a true result
            // comes with a null conflict.
            conflictedCodeElement = null;
            return true;
        }

        private static string GetUniqueName(string baseName, IMember memberObject)
        {
            string uniqueName = baseName;
            // Requires the member's project file and project to be set.
            bool isCaseSensitive = memberObject.ProjectFile.Project.CaseSensitive;

            while (!IsUniqueMemberName(uniqueName, memberObject, isCaseSensitive))
            {
                uniqueName = GenerateUniqueName(uniqueName);
            }

            return uniqueName;
        }

        private static bool IsUniqueMemberName(string baseName, IMember memberObject, bool isCaseSensitive)
        {
            object dummy = null;
            return IsUniqueMemberName(baseName, memberObject, isCaseSensitive, ref dummy);
        }

        private static bool IsUniqueMemberName(string baseName, IMember memberObject, bool isCaseSensitive, ref object conflictedCodeElement)
        {
            // Members of classes and interfaces are checked against the whole type, including its
            // base classes. Enum members are checked only against their sibling enum members, and
            // any other parent accepts every name.
            if ((memberObject.Parent != null) && (memberObject.Parent is IClassInterface))
            {
                IClassInterface inInterface = (IClassInterface)memberObject.Parent;
                ((IParserService)ServiceManager.Services.GetService(typeof(IParserService))).UpdateBaseClasses(inInterface, isCaseSensitive);
                // Picks the type declaration that lives in the member's own file.
                ITypeDeclaration inDeclaration = inInterface.TypeDeclarations[memberObject.ProjectFile.FullName];
                return IsUniqueMemberName(baseName, memberObject, inDeclaration, inInterface, isCaseSensitive, ref conflictedCodeElement);
            }
            else if ((memberObject.Parent != null) && (memberObject.Parent is IEnum))
            {
                IEnum inEnum = (IEnum)memberObject.Parent;
                // Every sibling enum member except the member itself is compared.
                EnumMemberCollection members = inEnum.Members;
                for (int i = members.Count, n = 0; n < i; n++)
                {
                    IEnumMember childObject = members[n];
                    if (!ReferenceEquals(childObject, memberObject))
                    {
                        if (string.Compare(childObject.Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            conflictedCodeElement = childObject;
                            return false;
                        }
                    }
                }
            }

            conflictedCodeElement = null;
            return true;
        }

        private static bool IsUniqueMemberName(string baseName, IMember memberObject, ITypeDeclaration inDeclaration, IClassInterface classObject, bool isCaseSensitive, ref object conflictedCodeElement)
        {
            // Checks constants, fields, methods, indexers, properties, operators and events in
            // that order, then base classes, excluding memberObject by reference throughout.
            ConstantCollection constants = classObject.Constants;
            for (int i = constants.Count, n = 0; n < i; n++)
            {
                IConstant childObject = constants[n];
                if (!ReferenceEquals(childObject, memberObject))
                {
                    if (string.Compare(childObject.Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        conflictedCodeElement = childObject;
                        return false;
                    }
                }
            }

            FieldCollection fields = classObject.Fields;
            for (int i = fields.Count, n = 0; n < i; n++)
            {
                IField childObject = fields[n];
                if (!ReferenceEquals(childObject, memberObject))
                {
                    if (string.Compare(childObject.Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        conflictedCodeElement = childObject;
                        return false;
                    }
                }
            }
            MethodCollection methods = classObject.Methods;
            for (int i = methods.Count, n = 0; n < i; n++)
            {
                IMethod childObject = methods[n];
                if (!ReferenceEquals(childObject, memberObject))
                {
                    // Methods are compared by DisplayName, every other member kind here by Name.
                    if (string.Compare(childObject.DisplayName, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        conflictedCodeElement = childObject;
                        return false;
                    }
                }
            }
            IndexerCollection indexers = classObject.Indexers;
            for (int i = indexers.Count, n = 0; n < i; n++)
            {
                IIndexer childObject = indexers[n];
                if (!ReferenceEquals(childObject, memberObject))
                {
                    if (string.Compare(childObject.Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        conflictedCodeElement = childObject;
                        return false;
                    }
                }
            }
            PropertyCollection properties = classObject.Properties;
            for (int i = properties.Count, n = 0; n < i; n++)
            {
                IProperty childObject = properties[n];
                if (!ReferenceEquals(childObject, memberObject))
                {
                    if (string.Compare(childObject.Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        conflictedCodeElement = childObject;
                        return false;
                    }
                }
            }
            OperatorCollection oprators = classObject.Operators;
            for (int i = oprators.Count, n = 0; n < i; n++)
            {
                IOperator childObject = oprators[n];
                if (!ReferenceEquals(childObject, memberObject))
                {
                    if (string.Compare(childObject.Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        conflictedCodeElement = childObject;
                        return false;
                    }
                }
            }
            EventCollection events = classObject.Events;
            for (int i = events.Count, n = 0; n < i; n++)
            {
                IEvent childObject = events[n];
                if (!ReferenceEquals(childObject, memberObject))
                {
                    if (string.Compare(childObject.Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        conflictedCodeElement = childObject;
                        return false;
                    }
                }
            }

            // Inherited members count as clashes; the recursion through each base class also
            // reaches that class's own bases.
            if (classObject.BaseClasses.Count > 0)
            {
                ClassCollection baseClasses = classObject.BaseClasses;
                for (int i = baseClasses.Count, n = 0; n < i; n++)
                {
                    if (!IsUniqueMemberName(baseName, memberObject, inDeclaration, baseClasses[n], isCaseSensitive, ref conflictedCodeElement))
                    {
                        return false;
                    }
                }
            }

            conflictedCodeElement = null;
            return true;
        }

        private static string GetUniqueVariableOrConstantName(string baseName, IMemberChild member)
        {
            string uniqueName = baseName;
            // Requires the parent member's project file and project to be set.
            bool isCaseSensitive = member.Parent.ProjectFile.Project.CaseSensitive;

            while (!IsUniqueVariableOrConstantName(uniqueName, member, isCaseSensitive))
            {
                uniqueName = GenerateUniqueName(uniqueName);
            }

            return uniqueName;
        }

        private static bool IsUniqueVariableOrConstantName(string baseName, IMemberChild memberObject, bool isCaseSensitive)
        {
            object dummy = null;
            return IsUniqueVariableOrConstantName(baseName, memberObject, isCaseSensitive, ref dummy);
        }

        private static bool IsUniqueVariableOrConstantName(string baseName, IMemberChild memberObject, bool isCaseSensitive, ref object conflictedCodeElement)
        {
            // Only local variables are checked; for any other member child the name is accepted.
            ILocalVariable memberLocal = memberObject as ILocalVariable;
            if (memberLocal != null)
            {
                // Parameters of the enclosing method always clash with a local, wherever the local
                // is declared.
                IMethod method = memberLocal.Parent as IMethod;
                if (method != null)
                {
                    ParameterCollection parameters = method.Parameters;
                    for (int i = parameters.Count, n = 0; n < i; n++)
                    {
                        IParameter childObject = parameters[n];
                        if (string.Compare(childObject.Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            conflictedCodeElement = childObject;
                            return false;
                        }
                    }
                }
                
                ILocalVariable memberVariable = memberObject as ILocalVariable;
                if (memberVariable != null)
                {
                    // Collects the statements that form the local's visible scope. Only same-named
                    // locals declared in one of these statements count as clashes.
                    IStatement statementObject = memberVariable.Statement;
                    StatementCollection statements = new StatementCollection();

                    // If the statement is within a switch case statement,
                    // switch to using the parent of the case statement.
                    // Otherwise, the switch case gets confused for some reason
                    // and reports the variable name at the parent level
                    // as a conflict.
                    if (statementObject != null)
                        if (statementObject.Member != null)
                            if (statementObject.Member.ProjectFile != null)
                                if (statementObject.Member.ProjectFile.Project != null)
                                    if (statementObject.Member.ProjectFile.Project.Language.Equals(ProjectLanguage.VisualBasic))
                                        if (statementObject.StatementType == StatementType.Case && statementObject.Parent != null)
                                            GetSiblingStatementsIncludingOptionalSubStatements(statementObject.Parent, statements);
                                        else
                                            GetSiblingStatementsIncludingOptionalSubStatements(statementObject, statements);
                                    else
                                        GetSiblingStatementsIncludingOptionalSubStatements(statementObject, statements);
                                else
                                    GetSiblingStatementsIncludingOptionalSubStatements(statementObject, statements);
                            else
                                GetSiblingStatementsIncludingOptionalSubStatements(statementObject, statements);
                        else
                            GetSiblingStatementsIncludingOptionalSubStatements(statementObject, statements);
                    else
                        GetSiblingStatementsIncludingOptionalSubStatements(statementObject, statements);

                    // The declaring routine's constants and then its variables are scanned against
                    // that scope.
                    IRoutine routine = memberLocal.Parent as IRoutine;
                    if (routine != null)
                    {
                        LocalConstantCollection constants = routine.Constants;
                        for (int i = constants.Count, n = 0; n < i; n++)
                        {
                            ILocalVariable childObject = constants[n];
                            // Same skip rule as for parameters: an entry whose region Precedes
                            // reports 0 against the local's region is not compared.
                            if (childObject != null)
                                if (childObject.Region != null && memberObject.Region != null) if (childObject.Region.Precedes(memberObject.Region) == 0) continue;
                            if (string.Compare(childObject.Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                // A name match counts only when the other declaration's statement
                                // is in the collected scope, so the same name in an unrelated
                                // block is allowed.
                                if (statements.IndexOf(childObject.Statement) >= 0) 
                                {
                                    conflictedCodeElement = childObject;
                                    return false;
                                }
                            }
                        }
                        // Variables get the same region skip and scope test as constants.
                        VariableCollection variables = routine.Variables;
                        for (int i = variables.Count, n = 0; n < i; n++)
                        {
                            ILocalVariable childObject = variables[n];
                            if (childObject != null)
                                if (childObject.Region != null && memberObject.Region != null) if (childObject.Region.Precedes(memberObject.Region) == 0) continue;
                            if (string.Compare(childObject.Name, baseName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                if (statements.IndexOf(childObject.Statement) >= 0)
                                {
                                    conflictedCodeElement = childObject;
                                    return false;
                                }
                            }
                        }
                    }
                }

                // anonymous methods.
                if (method != null)
                {
                    // Finally the name is checked in every anonymous method of the enclosing
                    // method. A conflict found there is not reported through
                    // conflictedCodeElement.
                    if (!IsUniqueAnonymousMethodVariableOrConstantName(baseName, memberObject, method.AnonymousMethods, isCaseSensitive))
                    {
                        return false;
                    }
                }
            }
            conflictedCodeElement = null;
            return true;
        }

        private static void GetSiblingStatementsIncludingOptionalSubStatements(IStatement statementObject, StatementCollection statements)
        {
            // A null statement leaves the collection empty, so no local or constant can pass the
            // scope test.
            if (statementObject == null)
                return;
            // Allow an or Else (but not a Case) statement to use the Try Case or the
            // Switch statement because the scope includes all within the Try Case or
            // Select Case statement.
            if (statementObject.StatementType == StatementType.Try || statementObject.StatementType == StatementType.Default)
                statementObject = statementObject.Parent;
            // The scope starts at the declaring statement, or the parent chosen above, and
            // continues with the following siblings and everything nested in them.
            statements.Add(statementObject);
            StatementCollection statementSiblings = new StatementCollection();
            int start = 0;
            // With a parent, only siblings after the statement are added. Example: a declaration
            // in the second of five statements collects statements two to five along with their
            // nested statements.
            if (statementObject.Parent != null)
            {
                statementSiblings = statementObject.Parent.Statements;
                // When the statement is not found in its parent's list, IndexOf gives -1 and start
                // becomes 0.
                start = statementSiblings.IndexOf(statementObject) + 1;
            }
            else if (statementObject.Member is IMethod)
            {
                // A statement without a parent takes the member's whole body as its sibling list,
                // starting at index 0. The statement itself may then appear twice, which does not
                // change the IndexOf test.
                statementSiblings = ((IMethod)statementObject.Member).Block.Statements;
            }
            else if (statementObject.Member is IPropertyBase)
            {
                IPropertyBase mPropertyBase = ((IPropertyBase)statementObject.Member);
                if (mPropertyBase.CanGet)
                {
                    // For a top-level statement the get and set bodies are combined into one list,
                    // so either accessor's statements fall into the scope.
                    statementSiblings.AddRange(mPropertyBase.GetBlock.Statements);
                }
                if (mPropertyBase.CanSet)
                {
                    statementSiblings.AddRange(mPropertyBase.SetBlock.Statements);
                }
            }
            else if (statementObject.Member is IEvent)
            {
                // An event combines its add, remove and raise bodies, skipping any that is null.
                IEvent mEvent = ((IEvent)statementObject.Member);
                if (mEvent.AddBlock != null)
                {
                    statementSiblings.AddRange(((IEvent)statementObject.Member).AddBlock.Statements);
                }
                if (mEvent.RemoveBlock != null)
                {
                    statementSiblings.AddRange(((IEvent)statementObject.Member).RemoveBlock.Statements);
                }
                if (mEvent.RaiseEventBlock != null)
                {
                    statementSiblings.AddRange(((IEvent)statementObject.Member).RaiseEventBlock.Statements);
                }
            }

            AddSiblingStatements(start, statementSiblings, statements);
        }
        
        private static void AddSiblingStatements(int start, StatementCollection current, StatementCollection statements)
        {
            // Depth-first: each statement from start onward is added, followed by its nested
            // statements from index 0.
            for (int i = current.Count, n = start; n < i; n++)
            {
                IStatement statementObject = current[n];
                statements.Add(statementObject);
                if (statementObject.Statements.Count > 0)
                {
                    AddSiblingStatements(0, statementObject.Statements, statements);
                }
            }
        }

        private static bool IsUniqueAnonymousMethodVariableOrConstantName(string baseName, IMemberChild memberObject, MethodCollection methods, bool isCaseSensitive)
        {
            if (methods != null)
            {
                for (int i = methods.Count, n = 0; n < i; n++)
                {
                    IMethod amethod = methods[n];
                    // Checks the anonymous method's own parameters, locals and constants, and its
                    // enclosing member, with the local passed as the element to skip; the conflict
                    // found is discarded.
                    object conflictedCodeElement = null;
                    // check the method's block
                    if (!IsUniqueParameterName(baseName, amethod, memberObject, isCaseSensitive, ref conflictedCodeElement))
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
