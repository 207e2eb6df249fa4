/*
 * Builds the cref-style name strings used in help topics for types, members and parameter lists,
 * working from both the reflection model (IType, IMember, IParameter) and the EnvDTE code model
 * (CodeClass2, CodeParameter2 and the like). Callers first collect generic parameter names with
 * GetTypeArguments, GetFunctionTypeArguments or GetMethodTypeArguments. They pass those arrays
 * into GetCrefTypeName and the parameter appenders, which replace a generic parameter's name with
 * its positional "`n" or "``n" form. ParseTypeArguments and SplitArguments pull argument names out
 * of a full name's bracketed list. ToCrefName is the last step for every name, normalising
 * C++-style separators and, for generic names, reparsing through ParseReturnTypeSafe.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using EnvDTE;
using EnvDTE80;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.GhostDoc;

namespace DocumentationMaintenance
{
    static partial class HelpTopicWriter
    {
        #region Private methods

        /// <summary>
        /// Resolves one parameter or return type to its cref text. Code-model classes, interfaces
        /// and structs take their FullName through the C++ normalisation. Any other type is checked
        /// against the method's and then the type's generic parameter names before its fully
        /// qualified name is used.
        /// </summary>
        static string GetCrefTypeName(IReturnType returnType, string[] typeArguments, string[] methodTypeArguments, CodeLanguage language)
        {
            CodeClass2 codeClass = returnType as CodeClass2;
            if (codeClass != null)
            {
                return ToCrefName(codeClass.FullName, CodeLanguage.CPlusPlus);
            }
            else
            {
                CodeInterface2 codeInterface = returnType as CodeInterface2;
                if (codeInterface != null)
                {
                    return ToCrefName(codeInterface.FullName, CodeLanguage.CPlusPlus);
                }
                else
                {
                    CodeStruct2 codeStruct = returnType as CodeStruct2;
                    if (codeStruct != null)
                    {
                        return ToCrefName(codeStruct.FullName, CodeLanguage.CPlusPlus);
                    }
                }
            }
            // For an array type, the trailing array suffix is removed so that an element type such
            // as "T" can still match a generic parameter name. When the name ends with
            // ArraySuffix, its last two characters are dropped.
            string name = returnType != null ? returnType.Name : string.Empty;
            if (returnType.ArrayCount > 0)
            {
                if (name.Length > 0)
                {
                    if (name.EndsWith(ArraySuffix))
                    {
                        name = name.Substring(0, name.Length - (2));
                    }
                }
            }
            int position = -1;
            if (methodTypeArguments != null)
            {
                // Method type parameters are searched before the type's own, so a name present in
                // both lists resolves to its method position. With methodTypeArguments {"TKey",
                // "TValue"}, "TValue" becomes "``1".
                if ((position = System.Array.IndexOf(methodTypeArguments, name)) >= 0)
                {
                    return "``" + position;
                }
            }
            if (typeArguments != null)
            {
                if ((position = System.Array.IndexOf(typeArguments, name)) >= 0)
                {
                    // A type-level parameter gets a single backtick plus its zero-based index, so
                    // with typeArguments {"T"} the name "T" becomes "`0".
                    return "`" + position;
                }
            }
            return ToCrefName(returnType.FullyQualifiedName, language);
        }

        /// <summary>
        /// Appends the cref name of whichever supported kind the target is, testing IType, IMember,
        /// CodeEnum, CodeClass2, CodeDelegate2, CodeInterface2, CodeStruct2 and then a plain string
        /// in that order. A target of any other kind, or null, leaves the builder unchanged. The
        /// builder is returned so calls can be chained.
        /// </summary>
        static StringBuilder AppendCrefTarget(StringBuilder builder, object target, CodeLanguage language)
        {
            IType type = target as IType;
            if (type != null)
            {
                string typeName = ToCrefName(type.FullyQualifiedName, language);
                return builder.Append(typeName);
            }
            else
            {
                IMember member = target as IMember;
                if (member != null)
                {
                    string memberName = ToCrefName(member.FullyQualifiedName, language);
                    return builder.Append(memberName);
                }
                else
                {
                    CodeEnum codeEnum = target as CodeEnum;
                    if (codeEnum != null)
                    {
                        // Code-model names are always normalised as C++ whatever the caller's
                        // language, so "::", "^", "&" and quote characters are stripped from them.
                        string enumName = ToCrefName(codeEnum.FullName, CodeLanguage.CPlusPlus);
                        return builder.Append(enumName);
                    }
                    else
                    {
                        CodeClass2 codeClass = target as CodeClass2;
                        if (codeClass != null)
                        {
                            string fullName = codeClass.FullName;
                            // The generic argument list is cut off at the first '<', so
                            // "N.List<T>" is appended as "N.List". The check is greater than zero,
                            // so a name starting with '<' is left whole.
                            if (fullName.IndexOf('<') > 0)
                            {
                                fullName = fullName.Substring(0, fullName.IndexOf('<'));
                            }
                            string className = ToCrefName(fullName, CodeLanguage.CPlusPlus);
                            return builder.Append(className);
                        }
                        else
                        {
                            CodeDelegate2 codeDelegate = target as CodeDelegate2;
                            if (codeDelegate != null)
                            {
                                string delegateName = ToCrefName(codeDelegate.FullName, CodeLanguage.CPlusPlus);
                                return builder.Append(delegateName);
                            }
                            else
                            {
                                CodeInterface2 codeInterface = target as CodeInterface2;
                                if (codeInterface != null)
                                {
                                    string interfaceName = ToCrefName(codeInterface.FullName, CodeLanguage.CPlusPlus);
                                    return builder.Append(interfaceName);
                                }
                                else
                                {
                                    CodeStruct2 codeStruct = target as CodeStruct2;
                                    if (codeStruct != null)
                                    {
                                        string structName = ToCrefName(codeStruct.FullName, CodeLanguage.CPlusPlus);
                                        return builder.Append(structName);
                                    }
                                    else
                                    {
                                        string text = target as string;
                                        if (text != null)
                                        {
                                            string textName = ToCrefName(text, language);
                                            return builder.Append(textName);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return builder;
        }

        static StringBuilder AppendTypeRef(StringBuilder builder, CodeTypeRef typeRef)
        {
            // Reflection-style full names separate nested types with '+'. Replacing it gives
            // "Outer+Inner" as "Outer.Inner".
            return builder.Append(typeRef.AsFullName.Replace('+', '.'));
        }

        /// <summary>
        /// Appends a comma-separated list of code-model parameter types, each resolved through
        /// GetTypeRefName with the same generic name arrays.
        /// </summary>
        static StringBuilder AppendElementParameters(StringBuilder builder, CodeElements parameters, string[] typeArguments, string[] methodTypeArguments, CodeLanguage language)
        {
            // The enumerator is walked by hand and disposed in the finally block when it
            // implements IDisposable, matching what a foreach loop does.
            IEnumerator enumerator = parameters.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    CodeParameter2 parameter = (CodeParameter2)enumerator.Current;
                    builder.Append(GetTypeRefName(parameter.Type, typeArguments, methodTypeArguments, language));
                    try
                    {
                        // The out marker '@' is appended only for parameters whose Language equals
                        // this GUID. Reading Language or ParameterKind can throw
                        // NotImplementedException. It is swallowed so the parameter still gets its
                        // modifiers and trailing comma.
                        if (parameter.Language == "{B5E9BD32-6D3E-4B5D-925E-8A43B79820B4}")
                        {
                            switch (parameter.ParameterKind)
                            {
                                case vsCMParameterKind.vsCMParameterKindOut:
                                {
                                    builder.Append('@');
                                    break;
                                }
                            }
                        }
                    }
                    catch (NotImplementedException)
                    {
                    }
                    AppendParameterModifiers(builder, parameter.Type, parameter.Language);
                    builder.Append(',');
                }
            }
            finally
            {
                System.IDisposable disposable = enumerator as System.IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            // Drops the comma appended after the last parameter.
            builder.Length = builder.Length - (1);
            return builder;
        }

        /// <summary>
        /// Adds array and by-reference markers for one code-model parameter type. Array markers are
        /// inserted at position 0 of the whole builder, not next to the parameter just appended.
        /// </summary>
        static void AppendParameterModifiers(StringBuilder builder, CodeTypeRef typeRef, string languageGuid)
        {
            if (typeRef.TypeKind == vsCMTypeRef.vsCMTypeRefArray)
            {
                try
                {
                    int rank = typeRef.Rank;
                    if (rank == 1)
                    {
                        // A single-dimension array gets ArraySuffix. For a higher rank the chain
                        // inserts in reverse, producing '[', then ArrayRankMarker repeated rank -
                        // 1 times, then ArrayCloseBracket and ']'. Rank 3 puts two rank markers
                        // between the brackets.
                        builder.Insert(0, ArraySuffix);
                    }
                    else
                    {
                        builder.Insert(0, ']').Insert(0, ArrayCloseBracket).Insert(0, ArrayRankMarker, rank - (1)).Insert(0, '[');
                    }
                }
                catch (System.Exception)
                {
                    // When reading Rank throws, the parameter is treated as a one-dimensional
                    // array.
                    builder.Insert(0, ArraySuffix);
                }
            }
            // For parameters of the language with this GUID, a type whose TypeKind has the
            // pointer, code-type, other and variant bits all set, and whose full name is longer
            // than one character and ends in '&', gets the IsImplicitlyDereferenced modifier
            // appended after it.
            if (string.Equals(languageGuid, "{B5E9BD32-6D3E-4B5D-925E-8A43B79820B4}"))
            {
                if (typeRef.CodeType != null)
                {
                    if (((int)(typeRef.TypeKind & (vsCMTypeRef.vsCMTypeRefPointer))) == (int)vsCMTypeRef.vsCMTypeRefPointer)
                    {
                        if (((int)(typeRef.TypeKind & (vsCMTypeRef.vsCMTypeRefCodeType))) == (int)vsCMTypeRef.vsCMTypeRefCodeType)
                        {
                            if (((typeRef.TypeKind & (vsCMTypeRef.vsCMTypeRefOther))) == (int)vsCMTypeRef.vsCMTypeRefOther)
                            {
                                if (((int)(typeRef.TypeKind & (vsCMTypeRef.vsCMTypeRefVariant))) == (int)vsCMTypeRef.vsCMTypeRefVariant)
                                {
                                    string typeName = typeRef.AsFullName;
                                    if (typeName != null)
                                    {
                                        if (typeName.Length > 1)
                                        {
                                            if (typeName.EndsWith("&"))
                                            {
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
        }

        /// <summary>
        /// Builds the same comma-separated list from reflection-model parameters. A null collection
        /// appends nothing before the final trim.
        /// </summary>
        static StringBuilder AppendParameterCollection(StringBuilder builder, ParameterCollection parameters, string[] typeArguments, string[] methodTypeArguments, CodeLanguage language)
        {
            if (parameters != null)
            {
                for (int count = parameters.Count, index = 0; index < count; index++)
                {
                    IParameter parameter = parameters[index];
                    builder.Append(GetCrefTypeName(parameter.ReturnType, typeArguments, methodTypeArguments, language));
                    if (parameter.IsOut)
                    {
                        // Out parameters are marked with '@' directly after their type name.
                        builder.Append('@');
                    }
                    if (parameter.ReturnType != null)
                    {
                        if (parameter.ReturnType.ArrayCount > 0)
                        {
                            int arrayCount = parameter.ReturnType.ArrayCount;
                            if (arrayCount == 1)
                            {
                                // ArrayCount selects the marker the same way Rank does in
                                // AppendParameterModifiers. A count of 1 inserts ArraySuffix, and
                                // higher counts insert the bracketed form with ArrayCount - 1 rank
                                // markers, again at the start of the builder.
                                builder.Insert(0, ArraySuffix);
                            }
                            else
                            {
                                builder.Insert(0, ']').Insert(0, ArrayCloseBracket).Insert(0, ArrayRankMarker, arrayCount - 1).Insert(0, '[');
                            }
                        }
                    }
                    // Any pointer nesting level above zero inserts a single '*' at position 0,
                    // whatever the depth.
                    if (parameter.ReturnType.PointerNestingLevel > 0)
                    {
                        builder.Insert(0, '*');
                    }
                    builder.Append(',');
                }
            }
            builder.Length = builder.Length - (1);
            return builder;
        }

        /// <summary>
        /// Extracts generic argument names from a full name. C# uses angle brackets and every other
        /// language uses parentheses. The text between the first opener and the first closer is
        /// taken. For example, "Dictionary&lt;TKey, TValue&gt;" gives "TKey, TValue", which
        /// SplitArguments turns into {"TKey", "TValue"}. A name with no opener or closer returns
        /// null.
        /// </summary>
        static string[] ParseTypeArguments(string text, CodeLanguage language)
        {
            char open = language == CodeLanguage.CSharp ? '<' : '(';
            char close = language == CodeLanguage.CSharp ? '>' : ')';
            int openIndex = text.IndexOf(open);
            if (openIndex == -1)
            {
                return null;
            }
            int closeIndex = text.IndexOf(close);
            if (closeIndex == -1)
            {
                return null;
            }
            string arguments = text.Substring(openIndex + (1), closeIndex - (openIndex + (1)));
            // For Basic names the leading "Of" keyword is removed, case-insensitively, when it is
            // followed by whitespace. "Foo(Of T, U)" gives "Of T, U" and then "T, U". An argument
            // that merely begins with those letters, such as "Offset", keeps them because no
            // whitespace follows.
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
            return SplitArguments(arguments, language);
        }

        /// <summary>
        /// Splits argument text at top-level commas, skipping bracketed sections so that commas
        /// inside nested generic arguments do not split. Each piece is trimmed. Null or empty text
        /// returns an empty array.
        /// </summary>
        static string[] SplitArguments(string text, CodeLanguage language)
        {
            char open = language == CodeLanguage.CSharp ? '<' : '(';
            char close = language == CodeLanguage.CSharp ? '>' : ')';
            int start = 0;
            List<string> arguments = new List<string>();
            if (text != null)
            {
                if (text.Length > 0)
                {
                    int index = 0;
                    for (; index < text.Length; )
                    {
                        // Trace for "TKey, TValue". 'T' is a letter, so SkipToDelimiter stops at
                        // the comma at index 4. The comma adds "TKey" and sets start to 5. The
                        // scan moves on to 'T' at index 6, and SkipToDelimiter then runs to the
                        // end (12), breaking the loop. The final Add takes Substring(5, 7).Trim(),
                        // giving "TValue".
                        char current = text[index];
                        if (char.IsWhiteSpace(current))
                        {
                            current = text[index = index + 1];
                        }
                        if (current == open)
                        {
                            if (language == CodeLanguage.Basic)
                            {
                                index = SkipOptionalOfKeyword(text, index);
                            }
                            // An opener starts a nested argument list, which SkipDelimitedSection
                            // passes over. If it returns an index at or past the end, the loop
                            // stops and the rest becomes the last argument.
                            index = SkipDelimitedSection(open, close, text, index, language);
                            if (index >= text.Length)
                            {
                                break;
                            }
                            current = text[index];
                        }
                        // A top-level comma closes the current argument. Start then moves to the
                        // character after the comma, and the Trim on the stored piece removes the
                        // space that usually follows.
                        if (current == ',')
                        {
                            arguments.Add(text.Substring(start, index - start).Trim());
                            current = text[index = index + 1];
                            start = index;
                        }
                        if (char.IsLetterOrDigit(current))
                        {
                            // An identifier is skipped up to the next opener, closer or comma.
                            // Whitespace after it is passed over so that a following opener, such
                            // as Basic's "List (Of T)", is still recognised as belonging to this
                            // argument.
                            index = SkipToDelimiter(text, index, open, close);
                            if (index >= text.Length)
                            {
                                break;
                            }
                            current = text[index];
                            while (char.IsWhiteSpace(current))
                            {
                                current = text[index = index + 1];
                            }
                            if (current != open)
                            {
                                continue;
                            }
                            if (language == CodeLanguage.Basic)
                            {
                                index = SkipOptionalOfKeyword(text, index);
                            }
                            index = SkipDelimitedSection(open, close, text, index, language);
                            if (index < text.Length)
                            {
                                continue;
                            }
                            break;
                        }
                        current = text[index = index + 1];
                    }
                    // Whatever remains after the last comma, from start to the stop index, is
                    // added as the final argument.
                    arguments.Add(text.Substring(start, index - start).Trim());
                }
            }
            return arguments.ToArray();
        }

        /// <summary>
        /// Returns the generic parameter names of a reflection type or of a code-model class,
        /// interface or struct. Any other element yields null, and callers pass that null on to
        /// GetCrefTypeName, which then skips the type-parameter lookup.
        /// </summary>
        static string[] GetTypeArguments(object element, CodeLanguage language)
        {
            ITypeParameters typeParameters = element as ITypeParameters;
            if (typeParameters != null)
            {
                return GetTypeParameterNames(typeParameters);
            }
            else
            {
                CodeClass2 codeClass = element as CodeClass2;
                if (codeClass != null)
                {
                    return GetClassTypeArguments(codeClass, language);
                }
                else
                {
                    CodeInterface2 codeInterface = element as CodeInterface2;
                    if (codeInterface != null)
                    {
                        return GetInterfaceTypeArguments(codeInterface, language);
                    }
                    else
                    {
                        CodeStruct2 codeStruct = element as CodeStruct2;
                        if (codeStruct != null)
                        {
                            return GetStructTypeArguments(codeStruct, language);
                        }
                    }
                }
            }
            return null;
        }

        static string[] GetFunctionTypeArguments(CodeFunction2 function, CodeLanguage language)
        {
            if (!function.IsGeneric)
            {
                return null;
            }
            // A non-generic function returns null. A generic one has its argument list parsed from
            // its full name.
            return ParseTypeArguments(function.FullName, language);
        }

        static string[] GetClassTypeArguments(CodeClass2 codeClass, CodeLanguage language)
        {
            if (!codeClass.IsGeneric)
            {
                return null;
            }
            // Parsing starts at the class's own Name within FullName, so brackets belonging to an
            // enclosing name before it are not read. For "Outer<X>.Inner<Y>" with Name "Inner",
            // the text parsed is "Inner<Y>", giving {"Y"}.
            return ParseTypeArguments(codeClass.FullName.Substring(codeClass.FullName.IndexOf(codeClass.Name)), language);
        }

        static string[] GetInterfaceTypeArguments(CodeInterface2 codeInterface, CodeLanguage language)
        {
            if (!codeInterface.IsGeneric)
            {
                return null;
            }
            return ParseTypeArguments(codeInterface.FullName.Substring(codeInterface.FullName.IndexOf(codeInterface.Name)), language);
        }

        static string[] GetStructTypeArguments(CodeStruct2 codeStruct, CodeLanguage language)
        {
            if (!codeStruct.IsGeneric)
            {
                return null;
            }
            return ParseTypeArguments(codeStruct.FullName.Substring(codeStruct.FullName.IndexOf(codeStruct.Name)), language);
        }

        static string[] GetMethodTypeArguments(IMethod method, CodeLanguage language)
        {
            // The language argument is not used. Method type parameter names come straight from
            // the reflection model.
            return GetTypeParameterNames(method);
        }

        /// <summary>
        /// Normalises a name for use in a cref. For a known language and a name with '&lt;' after
        /// its first character, the name is reparsed with ParseReturnTypeSafe and that result's
        /// FullyQualifiedName is returned. C# and Basic both parse as C#, and every other language
        /// parses as C++. If the parse returns null, the name falls through unchanged except for
        /// the C++ clean-up below.
        /// </summary>
        static string ToCrefName(string name, CodeLanguage language)
        {
            if (language != CodeLanguage.Unknown)
            {
                if (name.Length > 0)
                {
                    if (name.IndexOf('<') > 0)
                    {
                        string source = name;
                        switch (language)
                        {
                            case CodeLanguage.CSharp:
                            case CodeLanguage.Basic:
                            {
                                IReturnType parsed = ParseReturnTypeSafe(source, ProjectLanguage.CSharp);
                                if (parsed != null)
                                {
                                    return parsed.FullyQualifiedName;
                                }
                                break;
                            }
                            default:
                            {
                                IReturnType parsed = ParseReturnTypeSafe(source, ProjectLanguage.CPlusPlus);
                                if (parsed != null)
                                {
                                    return parsed.FullyQualifiedName;
                                }
                                break;
                            }
                        }
                    }
                }
            }
            if (language == CodeLanguage.CPlusPlus)
            {
                // C++ names turn "::" into "." and lose '^', '&', backticks and apostrophes, so
                // "N::C^" becomes "N.C".
                name = name.Replace("::", ".");
                name = name.Replace("^", "").Trim();
                name = name.Replace("&", "").Trim();
                name = name.Replace("`", string.Empty);
                name = name.Replace("'", string.Empty);
                IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                // An anonymous namespace is replaced by the GlobalNamespaceAlias property, with
                // "global" as the default, followed by a dot. This needs the property service to
                // be registered with ServiceManager.
                name = name.Replace("anonymous-namespace.", StringConcatenator.Concat(propertyService.GetProperty("GlobalNamespaceAlias", "global"), "."));
                return name;
            }
            return name;
        }

        /// <summary>
        /// Advances from index to the first opener, closer or comma. If none follows, it returns
        /// text.Length, which callers treat as the end of the text.
        /// </summary>
        static int SkipToDelimiter(string text, int index, char open, char close)
        {
            while (index < text.Length && (text[index] != open && (text[index] != close && text[index] != ',')))
            {
                index++;
            }
            return index;
        }

        #endregion
    }
}
