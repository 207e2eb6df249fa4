/*
 * Looks up documentation comments that a type or member can inherit from its base type, an
 * overridden member or an implemented interface member. There are three routes. Roslyn symbols are
 * read through reflection: the code finds the base symbol, confirms it has a source location,
 * takes its first declaring syntax and asks ApiTopicWriter for the comment text. In the EnvDTE
 * code model, the code finds the element at a declaration's position, asks CodeDomHelper for its
 * base and reads DocComment. In the parser model, system classes are read from their referenced
 * assembly through DocCommentProvider. Most results pass through NormalizeDocComment, which wraps
 * the text in a doc element and strips line prefixes, and the only shared state is the assemblies
 * dictionary handed to every DocCommentProvider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.GhostDoc;
using TalreLio.Refactoring.Utils;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Every member is static, so callers need no setup; the assemblies dictionary is the only
    /// state kept between calls.
    /// </summary>
    static class InheritedDocCommentHelper
    {
        /// <summary>
        /// IsDeclaredInSource compares this value with the byte Kind of a symbol's first location;
        /// any other Kind counts as declared in source.
        /// </summary>
        const byte MetadataFileLocationKind = 2;

        /// <summary>
        /// The same dictionary instance is passed to each DocCommentProvider built in this class.
        /// Nothing here ever clears it, so whatever the providers store in it lasts as long as the
        /// process.
        /// </summary>
        static readonly Dictionary<string, XmlDocument> assemblies = new Dictionary<string, XmlDocument>();

        /// <summary>
        /// Returns an empty string, never null, when the SkipInheritedComments property is true
        /// (its default here is false). Otherwise it defers to the code-model lookup.
        /// </summary>
        public static string GetInheritedMemberComment(IMember member, CodeLanguage language)
        {
            if (((IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService))).GetProperty(
                "SkipInheritedComments", false))
            {
                return string.Empty;
            }

            // Because member is typed IMember, overload resolution picks the private IMember
            // overload, which first finds the base element. It does not pick the object overload,
            // which would read the member's own comment.
            return GetBaseMemberDocComment(member, language);
        }

        /// <summary>
        /// Gated by the same SkipInheritedComments property as GetInheritedMemberComment, with the
        /// same empty-string result when it is set.
        /// </summary>
        public static string GetInheritedClassComment(
            IClass type, ICompilationUnit unit, CodeLanguage language)
        {
            if (((IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService))).GetProperty(
                "SkipInheritedComments", false))
            {
                return string.Empty;
            }

            // An IClass argument binds to the IClass overload, which locates the type in the
            // unit's file before reading the base comment; the object overload is not used here.
            return GetBaseTypeDocComment(type, unit, language);
        }

        /// <summary>
        /// Reads the doc comment of the symbol's base type, but only when that base type has
        /// source. The result is null when the symbol has no base type, the base exists only as
        /// metadata, or no declaring syntax can be enumerated.
        /// </summary>
        public static string GetDocCommentByReflection(object symbol, object member, CodeLanguage language)
        {
            object baseType = GetBaseTypeSymbol(symbol);
            if (baseType != null)
            {
                if (IsDeclaredInSource(baseType))
                {
                    object baseDeclaration = null;
                    var syntaxReferences = SymbolReflection.DeclaringSyntaxReferencesProperty()
                        .GetValue(baseType, null) as IEnumerable;
                    if (syntaxReferences != null)
                    {
                        var enumerator = syntaxReferences.GetEnumerator();
                        if (enumerator != null)
                        {
                            if (enumerator.MoveNext())
                            {
                                object syntaxReference = enumerator.Current;
                                if (syntaxReference != null)
                                {
                                    // The one-element array passes a single null argument; for a
                                    // value-type parameter, reflection substitutes that
                                    // parameter's default value.
                                    baseDeclaration = SyntaxReferenceReflection.GetGetSyntax()
                                        .Invoke(syntaxReference, new object[1]);
                                    IRegion region;
                                    // Only the first declaring syntax reference is used. If the
                                    // base type is declared in several partial parts, the comment
                                    // comes from whichever part is listed first.
                                    return NormalizeDocComment(
                                        ((ApiTopicWriter)ServiceManager.Services.GetService(typeof(ApiTopicWriter)))
                                            .GetCommentText(baseDeclaration, language, true, out region), language);
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the member that symbol overrides or implements and returns its normalized doc
        /// comment from source. When that base member has no source location, it falls back to the
        /// code-model route via GetWithDom. It returns null when no base member is found or no
        /// syntax reference is available.
        /// </summary>
        public static string GetWithRoslyn(object symbol, object member, CodeLanguage language)
        {
            object baseSymbol = FindOverriddenSymbol(symbol);
            if (baseSymbol != null)
            {
                if (IsDeclaredInSource(baseSymbol))
                {
                    object baseDeclaration = null;
                    var syntaxReferences = SymbolReflection.DeclaringSyntaxReferencesProperty()
                        .GetValue(baseSymbol, null) as IEnumerable;
                    if (syntaxReferences != null)
                    {
                        var enumerator = syntaxReferences.GetEnumerator();
                        if (enumerator != null)
                        {
                            if (enumerator.MoveNext())
                            {
                                object syntaxReference = enumerator.Current;
                                if (syntaxReference != null)
                                {
                                    baseDeclaration = SyntaxReferenceReflection.GetGetSyntax()
                                        .Invoke(syntaxReference, new object[1]);
                                    Type declarationType = baseDeclaration.GetType();
                                    if (baseDeclaration != null)
                                    {
                                        // Fields and field-like events are declared through a
                                        // VariableDeclaratorSyntax, but the documentation trivia
                                        // belongs to the enclosing declaration, so the code climbs
                                        // to the parent. declarationType is captured once, before
                                        // any climbing, so every check below compares against the
                                        // original node type.
                                        if (declarationType.FullName == "Microsoft.CodeAnalysis.CSharp.Syntax.VariableDeclaratorSyntax")
                                        {
                                            baseDeclaration = SyntaxNodeAccessor.ParentProperty().GetValue(baseDeclaration, null);
                                        }
                                        // Starting from a declarator of an event symbol, the node
                                        // climbs a second time. The path is declarator to
                                        // VariableDeclarationSyntax, then to that declaration's
                                        // own parent. A non-event field climbs only once.
                                        if (EventSymbolAccessor.EventSymbolType().IsAssignableFrom(symbol.GetType()))
                                        {
                                            if (declarationType.FullName == "Microsoft.CodeAnalysis.CSharp.Syntax.VariableDeclaratorSyntax")
                                            {
                                                baseDeclaration = SyntaxNodeAccessor.ParentProperty().GetValue(baseDeclaration, null);
                                            }
                                        }
                                        // Reached only when the first declaring node is itself a
                                        // VariableDeclarationSyntax; it then moves up one level to
                                        // the node that carries the comment.
                                        if (declarationType.FullName == "Microsoft.CodeAnalysis.CSharp.Syntax.VariableDeclarationSyntax")
                                        {
                                            baseDeclaration = SyntaxNodeAccessor.ParentProperty().GetValue(baseDeclaration, null);
                                        }
                                    }
                                    IRegion region;
                                    return NormalizeDocComment(
                                        ((ApiTopicWriter)ServiceManager.Services.GetService(typeof(ApiTopicWriter)))
                                            .GetCommentText(baseDeclaration, language, true, out region), language);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The base member lives only in compiled metadata, so there is no syntax to
                    // read. The event is logged, and the EnvDTE code-model lookup for member
                    // supplies the result instead.
                    UnhandledExceptionManager.LogHandler(
                        "InheritedDocCommentHelper.GetWithRoslyn get base member using DOM.");
                    return GetWithDom(member, language);
                }
            }
            return null;
        }

        private static object GetBaseTypeSymbol(object symbol)
        {
            return TypeSymbolAccessor.BaseTypeProperty().GetValue(symbol, null);
        }

        /// <summary>
        /// Searches first along the containing type's base-type chain, then through each of its
        /// Interfaces, and returns the first match found. The result is null when neither search
        /// finds a member with the same name, kind, type-parameter count, parameter types and
        /// member type.
        /// </summary>
        private static object FindOverriddenSymbol(object symbol)
        {
            object containingType = SymbolReflection.ContainingTypeProperty().GetValue(symbol, null);
            if (containingType != null)
            {
                // Members can be requested only through a namespace-or-type symbol, so the
                // base-chain search runs only for containing types of that kind.
                if (NamespaceOrTypeReflection.NamespaceOrTypeType().IsAssignableFrom(containingType.GetType()))
                {
                    object baseMember = FindMatchingMember(
                        TypeSymbolAccessor.BaseTypeProperty().GetValue(containingType, null), symbol);
                    if (baseMember != null)
                    {
                        return baseMember;
                    }
                }
            }

            var interfaces = TypeSymbolAccessor.InterfacesProperty().GetValue(containingType, null) as IEnumerable;
            if (interfaces != null)
            {
                var enumerator = interfaces.GetEnumerator();
                if (enumerator != null)
                {
                    while (enumerator.MoveNext())
                    {
                        object interfaceType = enumerator.Current;
                        // Entries that are not named types are skipped instead of being searched.
                        if (NamedTypeReflection.NamedTypeType().IsAssignableFrom(interfaceType.GetType()))
                        {
                            object interfaceMember = FindMatchingMember(interfaceType, symbol);
                            if (interfaceMember != null)
                            {
                                return interfaceMember;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Walks from type up through each BaseType. At each level it requests the members that
        /// share symbol's Name and returns the first candidate of the same Kind that passes all
        /// three match checks. For example, an override of ToString in C : B checks B's ToString
        /// members first, then those of B's base, and so on. The result is null once BaseType runs
        /// out.
        /// </summary>
        private static object FindMatchingMember(object type, object symbol)
        {
            while (type != null)
            {
                object name = SymbolReflection.NameProperty().GetValue(symbol, null);
                var members = NamespaceOrTypeReflection.GetMembersMethod()
                    .Invoke(type, new object[] { name }) as IEnumerable;
                if (members != null)
                {
                    int kind = (int)SymbolReflection.KindProperty().GetValue(symbol, null);
                    var enumerator = members.GetEnumerator();
                    if (enumerator != null)
                    {
                        while (enumerator.MoveNext())
                        {
                            object candidate = enumerator.Current;
                            // Kind is an enum read through reflection and compared as an int, so a
                            // method never matches a property of the same name.
                            if ((int)SymbolReflection.KindProperty().GetValue(candidate, null) == kind)
                            {
                                if (TypeParameterCountsMatch(symbol, candidate) &&
                                    ParametersMatch(symbol, candidate) &&
                                    MemberTypesMatch(symbol, candidate))
                                {
                                    return candidate;
                                }
                            }
                        }
                    }
                }
                // Climbing continues even after a level returned candidates that failed the
                // checks.
                type = TypeSymbolAccessor.BaseTypeProperty().GetValue(type, null);
            }
            return null;
        }

        /// <summary>
        /// Both null gives true and one null gives false. Two named types match only when their
        /// TypeParameters collections are non-null and have equal Length; for example,
        /// List&lt;T&gt; against a non-generic List gives 1 against 0, so false. When neither
        /// symbol is a named type, the result is true without any further comparison.
        /// </summary>
        private static bool TypeParameterCountsMatch(object symbol, object candidate)
        {
            if (symbol == null && candidate == null)
            {
                return true;
            }
            if (symbol != null && candidate == null || symbol == null && candidate != null)
            {
                return false;
            }

            bool symbolIsNamedType = NamedTypeReflection.NamedTypeType().IsAssignableFrom(symbol.GetType());
            bool candidateIsNamedType = NamedTypeReflection.NamedTypeType().IsAssignableFrom(candidate.GetType());
            if (symbolIsNamedType && !candidateIsNamedType)
            {
                return false;
            }
            if (!symbolIsNamedType && candidateIsNamedType)
            {
                return false;
            }
            if (symbolIsNamedType && candidateIsNamedType)
            {
                object symbolTypeParameters = NamedTypeReflection.TypeParametersProperty().GetValue(symbol, null);
                object candidateTypeParameters = NamedTypeReflection.TypeParametersProperty().GetValue(candidate, null);
                if (symbolTypeParameters != null && candidateTypeParameters != null)
                {
                    // Length is read by name through reflection, so the TypeParameters value must
                    // expose an int Length property or the cast fails.
                    int symbolCount = (int)ReflectionUtility.GetProperty("Length", symbolTypeParameters);
                    int candidateCount = (int)ReflectionUtility.GetProperty("Length", candidateTypeParameters);
                    if (symbolCount == candidateCount)
                    {
                        return true;
                    }
                }
            }
            else
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Parameters are compared by position. Each pair must be either the same type object or
        /// two types with equal MetadataName. MetadataName carries no namespace, so List&lt;T&gt;
        /// and List&lt;string&gt; both give "List`1" and match, and so do two types with the same
        /// simple name in different namespaces.
        /// </summary>
        private static bool ParametersMatch(object symbol, object candidate)
        {
            List<object> symbolParameters = GetParameters(symbol);
            List<object> candidateParameters = GetParameters(candidate);
            if (symbolParameters == null && candidateParameters == null)
            {
                return true;
            }
            if (symbolParameters != null && candidateParameters == null ||
                symbolParameters == null && candidateParameters != null)
            {
                return false;
            }
            // A count mismatch rules out overloads early, for example Foo(int) against Foo(int,
            // string).
            if (symbolParameters.Count != candidateParameters.Count)
            {
                return false;
            }

            for (int count = symbolParameters.Count, index = 0; index < count; index++)
            {
                object symbolParameterType = ParameterSymbolReflection.GetSymbolType()
                    .GetValue(symbolParameters[index], null);
                object candidateParameterType = ParameterSymbolReflection.GetSymbolType()
                    .GetValue(candidateParameters[index], null);
                // The != test compares object references, so two distinct symbol instances for one
                // type fall through to the name comparison instead of failing.
                if (symbolParameterType != candidateParameterType)
                {
                    string symbolTypeName = SymbolReflection.MetadataNameProperty()
                        .GetValue(symbolParameterType, null).ToString();
                    string candidateTypeName = SymbolReflection.MetadataNameProperty()
                        .GetValue(candidateParameterType, null).ToString();
                    if (symbolTypeName != candidateTypeName)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns an empty list, never null, for symbols that are neither methods nor properties.
        /// Events and fields therefore have zero parameters and always pass ParametersMatch.
        /// Indexer parameters come through the property branch.
        /// </summary>
        private static List<object> GetParameters(object symbol)
        {
            var parameters = new List<object>();
            IEnumerable symbolParameters = null;
            Type symbolType = symbol.GetType();
            if (MethodSymbolAccessor.MethodSymbolType().IsAssignableFrom(symbolType))
            {
                symbolParameters = MethodSymbolAccessor.ParametersProperty().GetValue(symbol, null) as IEnumerable;
            }
            else if (PropertySymbolAccessor.PropertySymbolType().IsAssignableFrom(symbolType))
            {
                symbolParameters = PropertySymbolAccessor.ParametersProperty().GetValue(symbol, null) as IEnumerable;
            }

            if (symbolParameters != null)
            {
                var enumerator = symbolParameters.GetEnumerator();
                if (enumerator != null)
                {
                    while (enumerator.MoveNext())
                    {
                        parameters.Add(enumerator.Current);
                    }
                }
            }
            return parameters;
        }

        /// <summary>
        /// True only when both symbols are methods with the same return type object, both are
        /// properties with the same property type object, or both are events with the same event
        /// type object. The types are compared by reference, with no MetadataName fallback. Any
        /// other symbol kind, such as a field, gives false, so such members never match in
        /// FindMatchingMember.
        /// </summary>
        private static bool MemberTypesMatch(object symbol, object candidate)
        {
            Type symbolType = symbol.GetType();
            Type candidateType = candidate.GetType();
            if (MethodSymbolAccessor.MethodSymbolType().IsAssignableFrom(symbolType))
            {
                if (MethodSymbolAccessor.MethodSymbolType().IsAssignableFrom(candidateType))
                {
                    object symbolReturnType = MethodSymbolAccessor.ReturnTypeProperty().GetValue(symbol, null);
                    object candidateReturnType = MethodSymbolAccessor.ReturnTypeProperty().GetValue(candidate, null);
                    if (symbolReturnType == candidateReturnType)
                    {
                        return true;
                    }
                }
            }
            if (PropertySymbolAccessor.PropertySymbolType().IsAssignableFrom(symbolType))
            {
                if (PropertySymbolAccessor.PropertySymbolType().IsAssignableFrom(candidateType))
                {
                    object symbolPropertyType = PropertySymbolAccessor.PropertyTypeProperty().GetValue(symbol, null);
                    object candidatePropertyType = PropertySymbolAccessor.PropertyTypeProperty().GetValue(candidate, null);
                    if (symbolPropertyType == candidatePropertyType)
                    {
                        return true;
                    }
                }
            }
            if (EventSymbolAccessor.EventSymbolType().IsAssignableFrom(symbolType))
            {
                if (EventSymbolAccessor.EventSymbolType().IsAssignableFrom(candidateType))
                {
                    object symbolEventType = EventSymbolAccessor.EventTypeProperty().GetValue(symbol, null);
                    object candidateEventType = EventSymbolAccessor.EventTypeProperty().GetValue(candidate, null);
                    if (symbolEventType == candidateEventType)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True only when the symbol has at least one location and the first one's Kind differs
        /// from MetadataFileLocationKind. Missing or empty Locations give false, which sends
        /// GetWithRoslyn to its EnvDTE fallback.
        /// </summary>
        private static bool IsDeclaredInSource(object symbol)
        {
            var locations = SymbolReflection.LocationsProperty().GetValue(symbol, null) as IEnumerable;
            if (locations != null)
            {
                if ((int)ReflectionUtility.GetProperty("Length", locations) > 0)
                {
                    var enumerator = locations.GetEnumerator();
                    if (enumerator != null)
                    {
                        if (enumerator.MoveNext())
                        {
                            object location = enumerator.Current;
                            if (location != null)
                            {
                                // Unboxing with (byte) works only if the boxed Kind value's
                                // underlying type is byte; any other underlying type throws
                                // InvalidCastException.
                                if ((byte)LocationAccessor.KindProperty().GetValue(location, null) != MetadataFileLocationKind)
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

        public static string GetWithDom(object member, CodeLanguage language)
        {
            // The base element of member is looked up in the code model and its comment is read.
            return GetCodeElementComment(member, language);
        }

        /// <summary>
        /// The result is an empty string when no base element is found or anything throws. The
        /// EnvDTE element binds to the object overload of GetBaseMemberDocComment, and
        /// NormalizeDocComment turns an empty base comment into null. Callers can therefore receive
        /// an empty string, null or a doc-wrapped comment.
        /// </summary>
        public static string GetCodeElementComment(object member, CodeLanguage language)
        {
            string comment = null;
            try
            {
                EnvDTE.CodeElement baseElement = CodeDomHelper.FindBaseMember(member, language);
                if (baseElement == null)
                {
                    comment = string.Empty;
                }
                else
                {
                    comment = NormalizeDocComment(GetBaseMemberDocComment(baseElement, language), language);
                }
            }
            catch
            {
                comment = string.Empty;
            }
            return comment;
        }

        /// <summary>
        /// Only a result of FindBaseMember that is a CodeEvent is used. Anything else, or any
        /// exception, gives an empty string.
        /// </summary>
        public static string GetCodeEventComment(object member, CodeLanguage language)
        {
            string comment = null;
            try
            {
                var baseEvent = CodeDomHelper.FindBaseMember(member, language) as EnvDTE80.CodeEvent;
                if (baseEvent == null)
                {
                    comment = string.Empty;
                }
                else
                {
                    // baseEvent is typed CodeEvent, so this binds to the object overload, whose
                    // CodeEvent branch reads DocComment.
                    comment = NormalizeDocComment(GetBaseMemberDocComment(baseEvent, language), language);
                }
            }
            catch
            {
                comment = string.Empty;
            }
            return comment;
        }

        /// <summary>
        /// Joins the trimmed Text of every XML comment the unit holds for scope, putting a newline
        /// between entries; for example, texts " a " and "b" become "a", newline, "b". The region
        /// starts at the first comment that has a region and ends where the last comment ends. With
        /// a null unit or no comments, the result is an empty string and region stays null.
        /// </summary>
        public static string GetXmlCommentText(ICompilationUnit unit, object scope, out IRegion region)
        {
            region = null;

            var commentBuilder = new StringBuilder();

            if (unit != null)
            {
                CommentCollection comments = unit.GetXmlComment(scope);
                if (comments != null)
                {
                    for (int i = 0; i < comments.Count; i++)
                    {
                        var comment = comments[i];
                        string text = comment.Text;
                        // A comment with null Text is skipped entirely. If that comment is the
                        // last one, the end position keeps whatever the start region held.
                        if (text != null)
                        {
                            // set the start region for the comment
                            if (region == null)
                            {
                                if (comment.Region != null)
                                {
                                    region = comment.Region.Clone();
                                }
                            }

                            // set the end region for the comment
                            if (i == comments.Count - 1)
                            {
                                if (comment.Region != null)
                                {
                                    region.EndLine = comment.Region.EndLine;
                                    region.EndColumn = comment.Region.EndColumn;
                                    region.EndOffset = comment.Region.EndOffset;
                                }
                            }
                            // The separator is added only between entries, so the result never
                            // starts or ends with an added newline.
                            if (commentBuilder.Length > 0)
                            {
                                commentBuilder.AppendLine();
                            }
                            commentBuilder.Append(text.Trim());
                        }
                    }
                }
            }

            return commentBuilder.ToString();
        }

        /// <summary>
        /// Null or empty input gives null. Otherwise the text is trimmed, wrapped in a doc element
        /// unless already wrapped, and stripped of comment prefixes: "///" for C#, "'''" for any
        /// other non-F# language, and nothing for F#. For example, the C# text "///
        /// &lt;summary&gt;x&lt;/summary&gt;" becomes "&lt;doc&gt;", newline,
        /// "&lt;summary&gt;x&lt;/summary&gt;", newline, "&lt;/doc&gt;".
        /// </summary>
        internal static string NormalizeDocComment(string comment, CodeLanguage language)
        {
            if (comment == null || comment.Length == 0)
            {
                return null;
            }

            string newComment = comment.Trim();

            // wrap everything into one <doc> element
            if (!newComment.StartsWith("<doc>", StringComparison.InvariantCultureIgnoreCase))
            {
                newComment = string.Concat("<doc>", Environment.NewLine, newComment);
            }
            if (!newComment.EndsWith("</doc>"))
            {
                newComment = string.Concat(newComment, Environment.NewLine, "</doc>");
            }

            if (language != CodeLanguage.FSharp)
            {
                // Because \s* also matches line breaks, "///" followed directly by a newline
                // removes that newline as well, joining the lines around it.
                newComment = Regex.Replace(
                    newComment, language == CodeLanguage.CSharp ? "///\\s*" : "'''\\s*", string.Empty);
            }

            return newComment;
        }

        /// <summary>
        /// Finds the declaration of the class in the unit's own file, locates the EnvDTE element at
        /// its identifier, and asks CodeDomHelper for the parent element. That element's comment is
        /// then read through GetBaseTypeDocComment and normalized. Every step that finds nothing
        /// leaves the empty string; exceptions in the last step are logged and also give an empty
        /// string. unit must be non-null whenever the class has declarations.
        /// </summary>
        static string GetBaseTypeDocComment(IClass @class, ICompilationUnit unit, CodeLanguage language)
        {
            string comment = string.Empty;

            if (@class != null)
            {
                ITypeDeclaration typeDeclaration = null;
                if (@class.TypeDeclarations != null && @class.TypeDeclarations.Count > 0 &&
                    @class.TypeDeclarations.Contains(unit.ProjectFile.FullName))
                {
                    typeDeclaration = @class.TypeDeclarations[unit.ProjectFile.FullName];
                }

                if (typeDeclaration != null)
                {
                    var region = typeDeclaration.Region;
                    // Nothing happens without a DeclarationIdentifier, because the EnvDTE element
                    // is located from the identifier's start, not from the whole declaration.
                    if (typeDeclaration != null && typeDeclaration.DeclarationIdentifier != null)
                    {
                        region = typeDeclaration.DeclarationIdentifier.Region;
                        var element = GetCodeElementForRegion(unit.ProjectFile, region);
                        if (element != null)
                        {
                            var parentElement = CodeDomHelper.GetAllMemberElements(element, language);
                            if (parentElement != null)
                            {
                                try
                                {
                                    var parentComment = GetBaseTypeDocComment(parentElement, unit, language);
                                    if (!string.IsNullOrEmpty(parentComment))
                                    {
                                        comment = NormalizeDocComment(parentComment, language);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    UnhandledExceptionManager.LogExceptionHandler("GetBaseTypeDocComment error: ", ex);
                                }
                            }
                        }
                    }
                }
            }

            return comment;
        }

        /// <summary>
        /// Tries three sources in order. A parsed system class is read from its referenced assembly
        /// through DocCommentProvider. Any other parsed class with a unit is read with
        /// GetXmlCommentText. EnvDTE classes and structs are read from DocComment. Anything else
        /// gives an empty string.
        /// </summary>
        internal static string GetBaseTypeDocComment(object type, ICompilationUnit unit,
                                                     CodeLanguage language)
        {
            var commentType = type as IClassInterface;
            if (commentType != null && commentType is ISystemClass)
            {
                var referenceService =
                    (IReferenceService)ServiceManager.Services.GetService(typeof(IReferenceService));
                if (referenceService != null)
                {
                    var assemblyLocation = referenceService.GetSystemClassAssembly(commentType);
                    if (assemblyLocation != null)
                    {
                        return new DocCommentProvider(assemblyLocation, assemblies).GetDocComment(
                            commentType, language);
                    }
                }
            }
            else if (commentType != null && unit != null)
            {
                // The comment is returned as raw joined text, without NormalizeDocComment, so
                // callers normalize it.
                IRegion region; // is not needed in this context but must be passed
                return GetXmlCommentText(unit, commentType, out region);
            }

            var codeClass = type as EnvDTE80.CodeClass2;
            if (codeClass != null)
            {
                try
                {
                    return codeClass.DocComment;
                }
                catch (Exception ex)
                {
                    UnhandledExceptionManager.LogExceptionHandler("GetBaseTypeDocComment function", ex);
                    // When DocComment throws, the fallback provider is built from the assembly
                    // that defines the runtime type of the code-model object, and the shared cache
                    // is passed along.
                    return new DocCommentProvider(codeClass.GetType().Assembly, assemblies).
                        GetDocComment(codeClass, language);
                }
            }
            var codeStruct = type as EnvDTE80.CodeStruct2;
            if (codeStruct != null)
            {
                try
                {
                    return codeStruct.DocComment;
                }
                catch (Exception ex)
                {
                    UnhandledExceptionManager.LogExceptionHandler(
                        "GetBaseMemberDocComment event", ex);
                    return new DocCommentProvider(codeStruct.GetType().Assembly, assemblies).
                        GetDocComment(codeStruct, language);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Same three-stage order as the type overload. A parsed member of a system class is read
        /// from its assembly, and a parsed member with a unit is read with GetXmlCommentText.
        /// EnvDTE functions, events and properties are read from DocComment, with a
        /// DocCommentProvider fallback when reading throws. Any other value gives an empty string.
        /// </summary>
        internal static string GetBaseMemberDocComment(object member, CodeLanguage language)
        {
            var commentMember = member as IMember;
            if (commentMember != null && commentMember.Parent != null && commentMember.Parent is ISystemClass)
            {
                var referenceService =
                    (IReferenceService)ServiceManager.Services.GetService(typeof(IReferenceService));
                if (referenceService != null)
                {
                    var assemblyLocation = referenceService.GetSystemClassAssembly(commentMember.Parent);
                    if (assemblyLocation != null)
                    {
                        return new DocCommentProvider(assemblyLocation, assemblies).GetDocComment(
                            commentMember, language);
                    }
                }
            }
            else if (commentMember != null && commentMember.Unit != null)
            {
                IRegion region; // is not needed in this context but must be passed
                return GetXmlCommentText(commentMember.Unit, commentMember, out region);
            }

            // The order of these casts matters only for an object that implements several of these
            // interfaces; the first successful cast wins.
            var codeFunction = member as EnvDTE.CodeFunction;
            if (codeFunction != null)
            {
                try
                {
                    return codeFunction.DocComment;
                }
                catch (Exception ex)
                {
                    UnhandledExceptionManager.LogExceptionHandler("GetBaseMemberDocComment function", ex);
                    return new DocCommentProvider(codeFunction.GetType().Assembly, assemblies).
                        GetDocComment(codeFunction, language);
                }
            }
            var codeEvent = member as EnvDTE80.CodeEvent;
            if (codeEvent != null)
            {
                try
                {
                    return codeEvent.DocComment;
                }
                catch (Exception ex)
                {
                    UnhandledExceptionManager.LogExceptionHandler("GetBaseMemberDocComment event", ex);
                    return new DocCommentProvider(codeEvent.GetType().Assembly, assemblies).
                        GetDocComment(codeEvent, language);
                }
            }
            var codeProperty = member as EnvDTE.CodeProperty;
            if (codeProperty != null)
            {
                try
                {
                    return codeProperty.DocComment;
                }
                catch (Exception ex)
                {
                    UnhandledExceptionManager.LogExceptionHandler("GetBaseMemberDocComment property", ex);
                    return new DocCommentProvider(codeProperty.GetType().Assembly, assemblies).
                        GetDocComment(codeProperty, language);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Works only for members of a class or interface. It finds the EnvDTE element at the
        /// member's identifier, asks CodeDomHelper for its base member and returns that member's
        /// normalized comment. A base comment that is null, rather than empty, triggers a second
        /// lookup by parsed name. Exceptions are logged and leave whatever comment has been set so
        /// far.
        /// </summary>
        static string GetBaseMemberDocComment(IMember member, CodeLanguage language)
        {
            string comment = string.Empty;
            if (member.Parent is IClassInterface)
            {
                var region = member.Region;
                // The identifier's start is preferred because GetCodeElementForRegion uses only
                // the start line and column of the region.
                if (member != null && member.DeclarationIdentifier != null)
                {
                    region = member.DeclarationIdentifier.Region;
                }
                var element = GetCodeElementForRegion(member.ProjectFile, region);
                if (element != null)
                {
                    var baseElement = CodeDomHelper.FindBaseMember(element, null, language);
                    if (baseElement != null)
                    {
                        try
                        {
                            string baseComment = GetBaseMemberDocComment(baseElement, language);
                            if (!string.IsNullOrEmpty(baseComment))
                            {
                                // Inherited exception constructor summaries mention the base
                                // exception type. For example, a see element with cref
                                // "T:System.Exception" is rewritten to hold the derived class's
                                // own name, which is passed without the "T:" prefix.
                                if (member is IMethod && ((IMethod)member).IsConstructor)
                                {
                                    if (IsExceptionBased(member.Parent))
                                    {
                                        UpdateCrefTypeForConstructor(
                                            ref baseComment, ((IClassContent)((IMember)member).Parent).Name);
                                    }
                                }
                                comment = NormalizeDocComment(baseComment, language);
                                if (!string.IsNullOrEmpty(comment))
                                {
                                    // The member is passed as the first argument and the base
                                    // element as the second. For properties, the inherited comment
                                    // is discarded when SameType finds the accessors incompatible.
                                    // Non-properties make one argument null, so SameType returns
                                    // true and the comment is kept.
                                    if (!SameType(member as IPropertyBase, baseElement as EnvDTE.CodeProperty))
                                    {
                                        comment = string.Empty;
                                    }
                                }
                            }
                            else if (baseComment == null)
                            {
                                // Reached only when the base element gave null. Its FullName, with
                                // a trailing space added, is parsed as a return type, and the
                                // result yields a qualified prefix, a last segment and a simple
                                // name for a second search across the solution.
                                var parser = (SolutionLoader)ServiceManager.Services
                                    .GetService(typeof(TalreLio.Parser.Services.ParserService));
                                var returnType = parser.ParseReturnType(
                                    string.Concat(baseElement.FullName, " "), member.ProjectFile.Project.Language);
                                if (returnType != null)
                                {
                                    string name = returnType.Name;
                                    // Generic arity is cut off at the backtick; for example,
                                    // "Dictionary`2" becomes "Dictionary".
                                    if (name.IndexOf('`') >= 0)
                                    {
                                        name = name.Substring(0, name.IndexOf('`'));
                                    }
                                    // Drops the text after the last dot; for example, "A.B.C.M"
                                    // becomes "A.B.C". A value with no dot, or with its only dot
                                    // at index 0, is kept as it is.
                                    string fqn =
                                        string.IsNullOrEmpty(returnType.FullyQualifiedName) ||
                                        returnType.FullyQualifiedName.LastIndexOf('.') <= 0
                                            ? returnType.FullyQualifiedName
                                            : returnType.FullyQualifiedName.Substring(0,
                                                                                      returnType.FullyQualifiedName.
                                                                                          LastIndexOf('.'));
                                    // Keeps only the segment after the last dot of fqn; "A.B.C"
                                    // gives "C".
                                    string ns = string.IsNullOrEmpty(fqn) || fqn.LastIndexOf('.') <= 0
                                                    ? fqn
                                                    : fqn.Substring(fqn.LastIndexOf('.') + 1);
                                    // parent return type could be a generic type:
                                    if (returnType.ParentReturnType != null)
                                    {
                                        fqn = returnType.ParentReturnType.FullyQualifiedName;
                                        ns = returnType.ParentReturnType.Name;
                                    }
                                    if (ns.IndexOf('`') >= 0)
                                    {
                                        ns = ns.Substring(0, ns.IndexOf('`'));
                                    }
                                    baseElement = CodeDomHelper.FindMemberInSolution(
                                        element.ProjectItem.ContainingProject, fqn, ns, name,
                                        member.ProjectFile.Project.Language);
                                    if (baseElement != null)
                                    {
                                        baseComment = GetBaseMemberDocComment(baseElement, language);
                                        if (!string.IsNullOrEmpty(baseComment))
                                        {
                                            if (member is IMethod && ((IMethod)member).IsConstructor)
                                            {
                                                if (IsExceptionBased(member.Parent))
                                                {
                                                    UpdateCrefTypeForConstructor(
                                                        ref baseComment, ((IClassContent)((IMember)member).Parent).Name);
                                                }
                                            }
                                            comment = NormalizeDocComment(baseComment, language);
                                            // Returns at once, so this path skips the SameType
                                            // property check applied to the first result.
                                            return comment;
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            UnhandledExceptionManager.LogExceptionHandler("GetBaseMemberDocComment error: ", ex);
                        }
                    }
                }
            }
            return comment;
        }

        /// <summary>
        /// A null region gives null. Otherwise only the start line and column are used to find the
        /// element under that position.
        /// </summary>
        static EnvDTE.CodeElement GetCodeElementForRegion(IProjectFile file, IRegion region)
        {
            if (region != null)
            {
                return CodeDomHelper.GetCodeElementAtSelection(file,
                                                               region.StartLine,
                                                               region.StartColumn);
            }

            return null;
        }

        /// <summary>
        /// True only for a parsed class or interface that inherits from System.Exception as found
        /// by the parser service. A missing System.Exception class, or any other kind of type,
        /// gives false.
        /// </summary>
        static bool IsExceptionBased(IType type)
        {
            var cType = type as IClassInterface;
            if (cType != null)
            {
                var baseType = ((IParserService)ServiceManager.Services.GetService(typeof(IParserService)))
                    .GetSystemClass("System.Exception", true);
                if (baseType != null)
                {
                    var helper = new ClassHelper();
                    if (helper.IsInheritedFrom(cType, baseType))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Parses the comment as XML and sets every see cref under a summary that starts with "T:"
        /// to typeName. The comment is replaced only if at least one cref changed. Input that
        /// cannot be parsed, such as a summary followed by a remarks element with no single root,
        /// is logged and left unchanged.
        /// </summary>
        static void UpdateCrefTypeForConstructor(ref string comment, string typeName)
        {
            try
            {
                const string XPath = "//summary/see[@cref]";

                var document = new XmlDocument();
                // With no resolver, LoadXml does not fetch external DTDs or entities.
                document.XmlResolver = null;
                document.LoadXml(comment);
                var updated = false;
                var nodes = document.SelectNodes(XPath);
                if (nodes != null)
                {
                    foreach (XmlNode node in nodes)
                    {
                        if (node.Attributes["cref"] != null)
                        {
                            string cref = node.Attributes["cref"].Value;
                            // A cref of just "T:" has length 2 and is left alone.
                            if (cref != null && cref.Length > 2)
                            {
                                if (cref.StartsWith("T:"))
                                {
                                    node.Attributes["cref"].Value = typeName;
                                    updated = true;
                                }
                            }
                        }
                    }
                }
                if (updated)
                {
                    // OuterXml reserializes the document. Because PreserveWhitespace keeps its
                    // default of false, whitespace-only text between elements is not kept in the
                    // rewritten comment.
                    comment = document.OuterXml;
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("UpdateCrefTypeForConstructor: ", ex);
            }
        }

        /// <summary>
        /// Returns false when localProperty has a getter but baseProperty cannot get, or can get
        /// with a get modifier other than None or Public. The same rules apply to the setter. For
        /// example, a getter and setter on localProperty against a baseProperty whose CanSet is
        /// false gives false. A null argument or an exception gives true.
        /// </summary>
        static bool SameType(IPropertyBase baseProperty, EnvDTE.CodeProperty localProperty)
        {
            var valid = true;

            if (baseProperty != null && localProperty != null)
            {
                try
                {
                    var localGetter = localProperty.Getter;
                    var localSetter = localProperty.Setter;

                    var canGet = baseProperty.CanGet;
                    var canSet = baseProperty.CanSet;

                    if (localGetter != null && !canGet)
                    {
                        return false;
                    }

                    if (localGetter != null && canGet)
                    {
                        if (!(baseProperty.GetModifiers == MemberModifiers.None ||
                              baseProperty.GetModifiers == MemberModifiers.Public))
                        {
                            return false;
                        }
                    }

                    if (localSetter != null && !canSet)
                    {
                        return false;
                    }

                    if (localSetter != null && canSet)
                    {
                        if (!(baseProperty.SetModifiers == MemberModifiers.None ||
                              baseProperty.SetModifiers == MemberModifiers.Public))
                        {
                            return false;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            return valid;
        }
    }
}
