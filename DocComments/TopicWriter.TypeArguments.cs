/*
 * Turns code-model elements and type references into the text pieces of type signatures: array
 * rank and pointer markers, comma-joined parameter lists, and the type-argument names of generic
 * classes, interfaces, structs and functions. Type arguments come either from an ITypeParameters
 * element or by parsing a full name. The name is sliced between its outermost brackets (angle
 * brackets for C#, parentheses otherwise, with a leading "Of" dropped for Basic) and split on
 * top-level commas by a few scanners that each take and return a string index. NormalizeTypeName
 * rewrites generic or C++ style names into dotted form. ResolveProject maps a code element to its
 * project in the open solution when no project is supplied.
 */
namespace DocComments
{
    using EnvDTE;
    using EnvDTE80;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;
    using TalreLio.GhostDoc;
    using System;
    using System.Collections.Generic;
    using System.Text;

    internal static partial class TopicWriter
    {
        /// <summary>
        /// Puts array markers at the front of the builder and, for one language GUID, appends an
        /// implicit-dereference modifier at the end. A rank-1 array gets ArraySuffix. A higher rank
        /// gets a bracket group holding rank-1 CommaSeparator copies.
        /// </summary>
        private static void AppendTypeRefDetails(StringBuilder builder, CodeTypeRef typeRef, string language)
        {
            if (typeRef.TypeKind == vsCMTypeRef.vsCMTypeRefArray)
            {
                // Reading Rank can throw from the code model; the catch falls back to the
                // single-dimension ArraySuffix so an array is still marked.
                try
                {
                    int rank = typeRef.Rank;
                    if (rank == 1)
                    {
                        builder.Insert(0, ArraySuffix);
                    }
                    else
                    {
                        // Each Insert(0, ...) lands before the previous one, so the chain reads
                        // backwards. For rank 3 the front becomes '[', two CommaSeparator copies,
                        // ClosingBracket, then ']'.
                        builder.Insert(0, ']').Insert(0, ClosingBracket).Insert(0, CommaSeparator, rank - 1).Insert(0, '[');
                    }
                }
                catch (Exception)
                {
                    builder.Insert(0, ArraySuffix);
                }
            }
            // Only for this language identifier, and only when ElementType is set and TypeKind
            // carries the pointer, code-type and variant bits together. AsString must also be
            // longer than one character and end in "&".
            if (language == "{B5E9BD32-6D3E-4B5D-925E-8A43B79820B4}")
            {
                if (typeRef.ElementType != null)
                {
                    if ((typeRef.TypeKind & vsCMTypeRef.vsCMTypeRefPointer) == vsCMTypeRef.vsCMTypeRefPointer)
                    {
                        if ((typeRef.TypeKind & vsCMTypeRef.vsCMTypeRefCodeType) == vsCMTypeRef.vsCMTypeRefCodeType)
                        {
                            if ((typeRef.TypeKind & vsCMTypeRef.vsCMTypeRefVariant) == vsCMTypeRef.vsCMTypeRefVariant)
                            {
                                string typeText = typeRef.AsString;
                                if (typeText != null)
                                {
                                    if (typeText.Length > 1)
                                    {
                                        if (typeText.EndsWith("&"))
                                        {
                                            // Appended after whatever type text the builder
                                            // already holds, so the modifier follows the type
                                            // rather than preceding it.
                                            builder.Append("*!System.Runtime.CompilerServices.IsImplicitlyDereferenced");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each parameter, writes its type through WriteType with both the class and the method
        /// type arguments. Out parameters get '@'. Array markers follow ArrayCount the same way as
        /// in AppendTypeRefDetails, and a positive PointerNestingLevel adds '*'. Array and pointer
        /// markers are inserted at index 0 of the whole builder, while '@' and the comma are
        /// appended. Each parameter is followed by a comma.
        /// </summary>
        private static StringBuilder AppendParameterList(StringBuilder builder, ParameterCollection parameters, string[] typeArguments, string[] methodTypeArguments, CodeLanguage language)
        {
            if (parameters != null)
            {
                // Count is read once before the loop, so the collection is indexed from 0 to
                // Count-1.
                for (int count = parameters.Count, index = 0; index < count; index++)
                {
                    IParameter parameter = parameters[index];
                    builder.Append(WriteType(parameter.ReturnType, typeArguments, methodTypeArguments, language));
                    if (parameter.IsOut)
                    {
                        builder.Append('@');
                    }
                    if (parameter.ReturnType != null)
                    {
                        if (parameter.ReturnType.ArrayCount > 0)
                        {
                            int rank = parameter.ReturnType.ArrayCount;
                            if (rank == 1)
                            {
                                builder.Insert(0, ArraySuffix);
                            }
                            else
                            {
                                builder.Insert(0, ']').Insert(0, ClosingBracket).Insert(0, CommaSeparator, rank - 1).Insert(0, '[');
                            }
                        }
                    }
                    if (parameter.ReturnType.PointerNestingLevel > 0)
                    {
                        builder.Insert(0, '*');
                    }
                    builder.Append(',');
                }
            }
            // Drops the last character, which is the trailing comma from the loop. The builder
            // must hold at least one character, or setting Length to -1 throws.
            builder.Length = builder.Length - 1;
            return builder;
        }

        /// <summary>
        /// Slices from the first open bracket to the last close bracket so nested generics stay
        /// inside. It returns null when either bracket is absent. For "Dictionary&lt;string,
        /// List&lt;int&gt;&gt;" the slice is "string, List&lt;int&gt;", which splits into "string"
        /// and "List&lt;int&gt;".
        /// </summary>
        private static string[] ExtractTypeArguments(string typeName, CodeLanguage language)
        {
            char openBracket = (language == CodeLanguage.CSharp) ? '<' : '(';
            char closeBracket = (language == CodeLanguage.CSharp) ? '>' : ')';
            int openIndex = typeName.IndexOf(openBracket);
            if (openIndex == -1)
            {
                return null;
            }
            int closeIndex = typeName.LastIndexOf(closeBracket);
            if (closeIndex == -1)
            {
                return null;
            }
            string arguments = typeName.Substring(openIndex + 1, closeIndex - openIndex - 1);
            // Basic arguments read "Of T, U". The keyword is removed only when whitespace follows
            // it, so an argument such as "Offset" is kept whole.
            if (language == CodeLanguage.Basic)
            {
                arguments = arguments.Trim();
                if (arguments.StartsWith("Of", StringComparison.OrdinalIgnoreCase))
                {
                    if (arguments.Length > 2)
                    {
                        if (char.IsWhiteSpace(arguments[2]))
                        {
                            arguments = arguments.Substring(2).Trim();
                        }
                    }
                }
            }
            return SplitTypeArguments(arguments, language);
        }

        /// <summary>
        /// Splits on commas at nesting depth zero. A name runs to the next delimiter through
        /// SkipToDelimiter, and a bracket group after it is skipped whole by SkipNestedArguments,
        /// so inner commas never split. Null or empty input yields an empty array.
        /// </summary>
        private static string[] SplitTypeArguments(string arguments, CodeLanguage language)
        {
            char openBracket = (language == CodeLanguage.CSharp) ? '<' : '(';
            char closeBracket = (language == CodeLanguage.CSharp) ? '>' : ')';
            int start = 0;
            List<string> result = new List<string>();
            if (arguments != null)
            {
                if (arguments.Length > 0)
                {
                    int index = 0;
                    while (index < arguments.Length)
                    {
                        char current = arguments[index];
                        // Only one whitespace character is stepped over here. A second one matches
                        // no branch and is consumed by the increment at the bottom of the loop.
                        if (char.IsWhiteSpace(current))
                        {
                            current = arguments[++index];
                        }
                        // A bracket group opening a piece is skipped entirely. If that reaches the
                        // end of the text the loop stops and the final piece is taken below.
                        if (current == openBracket)
                        {
                            if (language == CodeLanguage.Basic)
                            {
                                index = SkipOfPrefix(arguments, index);
                            }
                            index = SkipNestedArguments(openBracket, closeBracket, arguments, index, language);
                            if (index >= arguments.Length)
                            {
                                break;
                            }
                            current = arguments[index];
                        }
                        // A top-level comma closes the current piece, trimmed. The start then
                        // moves to the character after the comma.
                        if (current == ',')
                        {
                            result.Add(arguments.Substring(start, index - start).Trim());
                            current = arguments[++index];
                            start = index;
                        }
                        // A letter begins a name: scan to the next bracket or comma. Returning to
                        // the loop top on a comma lets the comma branch record the piece.
                        if (char.IsLetter(current))
                        {
                            index = SkipToDelimiter(arguments, index, openBracket, closeBracket);
                            if (index >= arguments.Length)
                            {
                                break;
                            }
                            current = arguments[index];
                            while (char.IsWhiteSpace(current))
                            {
                                current = arguments[++index];
                            }
                            if (current != openBracket)
                            {
                                continue;
                            }
                            if (language == CodeLanguage.Basic)
                            {
                                index = SkipOfPrefix(arguments, index);
                            }
                            index = SkipNestedArguments(openBracket, closeBracket, arguments, index, language);
                            if (index < arguments.Length)
                            {
                                continue;
                            }
                            break;
                        }
                        current = arguments[++index];
                    }
                    // Adds the last piece, from the last start to where scanning stopped. For
                    // "string, List<int>" this is "List<int>", reached when SkipNestedArguments
                    // returns the length 17.
                    result.Add(arguments.Substring(start, index - start).Trim());
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Prefers names from ITypeParameters. Otherwise it parses the full name of generic
        /// CodeClass2, CodeInterface2 or CodeStruct2 elements. Any other element, including a
        /// function, yields null.
        /// </summary>
        private static string[] GetTypeArguments(object codeElement, CodeLanguage language)
        {
            ITypeParameters typeParameters = codeElement as ITypeParameters;
            if (typeParameters != null)
            {
                return GetTypeParameterNames(typeParameters);
            }
            CodeClass2 codeClass = codeElement as CodeClass2;
            if (codeClass != null)
            {
                return ExtractTypeArguments(codeClass, language);
            }
            CodeInterface2 codeInterface = codeElement as CodeInterface2;
            if (codeInterface != null)
            {
                return ExtractTypeArguments(codeInterface, language);
            }
            CodeStruct2 codeStruct = codeElement as CodeStruct2;
            if (codeStruct != null)
            {
                return ExtractTypeArguments(codeStruct, language);
            }
            return null;
        }

        /// <summary>
        /// Non-generic functions give null; generic ones are parsed from the whole FullName.
        /// </summary>
        private static string[] ExtractTypeArguments(CodeFunction2 function, CodeLanguage language)
        {
            if (!function.IsGeneric)
            {
                return null;
            }
            return ExtractTypeArguments(function.FullName, language);
        }

        private static string[] ExtractTypeArguments(CodeClass2 codeClass, CodeLanguage language)
        {
            if (!codeClass.IsGeneric)
            {
                return null;
            }
            // Cuts FullName from the first occurrence of Name so the brackets of a containing type
            // are not picked up. For FullName "N.Outer<T>.Inner<U>" and Name "Inner" the parsed
            // text is "Inner<U>".
            string name = codeClass.FullName.Substring(codeClass.FullName.IndexOf(codeClass.Name));
            return ExtractTypeArguments(name, language);
        }

        private static string[] ExtractTypeArguments(CodeInterface2 codeInterface, CodeLanguage language)
        {
            if (!codeInterface.IsGeneric)
            {
                return null;
            }
            string name = codeInterface.FullName.Substring(codeInterface.FullName.IndexOf(codeInterface.Name));
            return ExtractTypeArguments(name, language);
        }

        private static string[] ExtractTypeArguments(CodeStruct2 codeStruct, CodeLanguage language)
        {
            if (!codeStruct.IsGeneric)
            {
                return null;
            }
            string name = codeStruct.FullName.Substring(codeStruct.FullName.IndexOf(codeStruct.Name));
            return ExtractTypeArguments(name, language);
        }

        /// <summary>
        /// Delegates entirely to GetTypeParameterNames.
        /// </summary>
        private static string[] ExtractTypeArguments(IMethod method, CodeLanguage language)
        {
            return GetTypeParameterNames(method);
        }

        /// <summary>
        /// For a known language and a '&lt;' after the first character, the name is reparsed
        /// through ParseReturnType: C# and C++ use the C# grammar, others Xml. It returns
        /// FullyQualifiedName, or the input when parsing gives null. Other C++ names are rewritten
        /// to dotted form. C++ names with '&lt;' take the first branch and skip those rewrites.
        /// </summary>
        private static string NormalizeTypeName(string typeName, CodeLanguage language)
        {
            if (language != CodeLanguage.Unknown)
            {
                if (typeName.Length > 0)
                {
                    // Requiring an index above zero means a name starting with '<' is not treated
                    // as generic.
                    if (typeName.IndexOf('<') > 0)
                    {
                        ProjectLanguage projectLanguage;
                        switch (language)
                        {
                            case CodeLanguage.CSharp:
                            case CodeLanguage.CPlusPlus:
                                projectLanguage = ProjectLanguage.CSharp;
                                break;
                            default:
                                projectLanguage = ProjectLanguage.Xml;
                                break;
                        }
                        IReturnType returnType = ParseReturnType(typeName, projectLanguage);
                        if (returnType != null)
                        {
                            return returnType.FullyQualifiedName;
                        }
                        return typeName;
                    }
                }
            }
            if (language == CodeLanguage.CPlusPlus)
            {
                // Turns C++ scope and handle syntax into dotted form. For example
                // "System::Collections::ArrayList^" becomes "System.Collections.ArrayList".
                typeName = typeName.Replace("::", ".");
                typeName = typeName.Replace("^", "").Trim();
                typeName = typeName.Replace("&", "").Trim();
                typeName = typeName.Replace("`", string.Empty);
                typeName = typeName.Replace("'", string.Empty);
                IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                // Anonymous-namespace prefixes take the GlobalNamespaceAlias property, defaulting
                // to "global", followed by a dot.
                typeName = typeName.Replace("anonymous-namespace.", propertyService.GetProperty("GlobalNamespaceAlias", "global") + ".");
                return typeName;
            }
            return typeName;
        }

        /// <summary>
        /// Returns the index of the first open bracket, close bracket or comma at or after index,
        /// or text.Length if none follows.
        /// </summary>
        private static int SkipToDelimiter(string text, int index, char openBracket, char closeBracket)
        {
            while ((index < text.Length) && (text[index] != openBracket) && (text[index] != closeBracket) && (text[index] != ','))
            {
                index++;
            }
            return index;
        }

        /// <summary>
        /// Expects index on an open bracket. It steps past the bracket, consumes names, commas and
        /// nested groups recursively until the matching close, and returns the index after it. From
        /// the '&lt;' in "List&lt;int&gt;" it returns 9. Unbalanced text runs past the end and
        /// throws IndexOutOfRangeException.
        /// </summary>
        private static int SkipNestedArguments(char openBracket, char closeBracket, string text, int index, CodeLanguage language)
        {
            index++;
            while (text[index] != closeBracket)
            {
                char current = text[index];
                while (char.IsWhiteSpace(current))
                {
                    current = text[++index];
                }
                if (current == openBracket)
                {
                    if (language == CodeLanguage.Basic)
                    {
                        index = SkipOfPrefix(text, index);
                    }
                    index = SkipNestedArguments(openBracket, closeBracket, text, index, language);
                    current = text[index];
                }
                if (char.IsLetter(current))
                {
                    index = SkipToDelimiter(text, index, openBracket, closeBracket);
                    current = text[index];
                    while (char.IsWhiteSpace(current))
                    {
                        current = text[++index];
                    }
                    if (current == openBracket)
                    {
                        if (language == CodeLanguage.Basic)
                        {
                            index = SkipOfPrefix(text, index);
                        }
                        index = SkipNestedArguments(openBracket, closeBracket, text, index, language);
                        current = text[index];
                    }
                }
                // Steps over a comma between arguments so the loop condition sees the next
                // character.
                if (current == ',')
                {
                    index++;
                    current = text[index];
                }
            }
            return ++index;
        }

        /// <summary>
        /// Skips whitespace, then an uppercase 'O' and a lowercase 'f' each independently and
        /// case-sensitively. It returns the index after whatever was skipped, unchanged if neither
        /// letter is there.
        /// </summary>
        private static int SkipOfPrefix(string text, int index)
        {
            char current = text[index];
            while (char.IsWhiteSpace(current))
            {
                current = text[++index];
            }
            if (text[index] == 'O')
            {
                index++;
            }
            if (text[index] == 'f')
            {
                index++;
            }
            return index;
        }

        /// <summary>
        /// A supplied project is returned unchanged. Otherwise the code model's ContainingProject
        /// is read for classes, interfaces, structs, enums, functions and variables, and that
        /// project's name is looked up in the open solution.
        /// </summary>
        internal static IProject ResolveProject(object codeElement, IProject project)
        {
            if (project == null)
            {
                Project containingProject = null;
                try
                {
                    if (codeElement is CodeClass)
                    {
                        containingProject = ((CodeClass) codeElement).ProjectItem.ContainingProject;
                    }
                    else if (codeElement is CodeInterface)
                    {
                        containingProject = ((CodeInterface) codeElement).ProjectItem.ContainingProject;
                    }
                    else if (codeElement is CodeStruct)
                    {
                        containingProject = ((CodeStruct) codeElement).ProjectItem.ContainingProject;
                    }
                    else if (codeElement is CodeEnum)
                    {
                        containingProject = ((CodeEnum) codeElement).ProjectItem.ContainingProject;
                    }
                    else if (codeElement is CodeFunction)
                    {
                        containingProject = ((CodeFunction) codeElement).ProjectItem.ContainingProject;
                    }
                    else if (codeElement is CodeVariable)
                    {
                        containingProject = ((CodeVariable) codeElement).ProjectItem.ContainingProject;
                    }
                }
                catch (Exception)
                {
                }
                if (containingProject != null)
                {
                    IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                    // Without an open solution the lookup is skipped and the null project passed
                    // in is returned.
                    if (projectService.CurrentOpenSolution != null)
                    {
                        return projectService.CurrentOpenSolution.GetProjectByProjectName(containingProject.Name);
                    }
                }
            }
            return project;
        }
    }
}
