/*
 * Produces documentation comment IDs, the kind letter (N:, T:, F:, E:, P: or M:) followed by
 * BuildFullName, for Roslyn symbols and for C# or Visual Basic syntax nodes, working only through
 * reflection accessors. GetReflectionName takes a ready symbol from the context when there is one;
 * otherwise it matches the node's runtime type against the declaration syntax types and asks the
 * semantic model for the declared symbol. GetMemberPrefix does the symbol half for members only,
 * and GetShortenedName cuts the containing type's name off the front of a full name. FirstNonNull
 * walks a node's descendants through the same reflection layer.
 */
using System;
using System.Collections;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
namespace DocumentationMaintenance
{
    internal partial class ApiTopicWriter : AbstractService
    {
        #region Public Methods

        /// <summary>
        ///     Finds the first non-null descendant node.
        /// </summary>
        /// <param name="node">
        ///     The syntax node to search.
        /// </param>
        /// <returns>
        ///     The first descendant node if found; otherwise, <c>null</c>.
        /// </returns>
        public object FirstNonNull(object node)
        {
            // The two arguments fill the reflected DescendantNodes parameters with no descent
            // filter and no descent into trivia; if the result is not an IEnumerable, the method
            // falls through and returns null.
            var descendants = SyntaxNodeAccessor.DescendantNodesMethod().Invoke(node, new object[] { null, false }) as IEnumerable;

            if (descendants != null)
            {
                // Enumeration stops at the first non-null item, so a lazily produced sequence is
                // only walked as far as needed.
                foreach (var descendant in descendants)
                {
                    if (descendant != null)
                    {
                        return descendant;
                    }
                }
            }

            return null;
        }

        /// <summary>
        ///     Gets the reflection name.
        /// </summary>
        /// <param name="node">
        ///     The syntax node.
        /// </param>
        /// <param name="context">
        ///     Optional search context.
        /// </param>
        /// <returns>
        ///     The reflection name if successful; otherwise, <c>null</c>.
        /// </returns>
        public string GetReflectionName(object node, MemberSource context)
        {
            if (node == null)
            {
                return null;
            }

            // A symbol already in the context wins over the node, so the node's type is then
            // ignored; a context with only a semantic model takes the syntax branch below.
            if (context != null && context.Symbol != null)
            {
                object symbol = context.Symbol;

                var symbolType = symbol.GetType();

                // Checks use IsAssignableFrom because the symbol is a concrete implementation of
                // the symbol interfaces; a symbol matching none of the six kinds falls through to
                // the log and returns null.
                if (NamespaceReflection.NamespaceType().IsAssignableFrom(symbolType))
                {
                    return string.Concat("N:", BuildFullName(symbol));
                }

                if (TypeSymbolAccessor.TypeSymbolType().IsAssignableFrom(symbolType))
                {
                    return string.Concat("T:", BuildFullName(symbol));
                }

                if (FieldSymbolAccessor.FieldSymbolType().IsAssignableFrom(symbolType))
                {
                    return string.Concat("F:", BuildFullName(symbol));
                }

                if (EventSymbolAccessor.EventSymbolType().IsAssignableFrom(symbolType))
                {
                    return string.Concat("E:", BuildFullName(symbol));
                }

                if (PropertySymbolAccessor.PropertySymbolType().IsAssignableFrom(symbolType))
                {
                    return string.Concat("P:", BuildFullName(symbol));
                }

                if (MethodSymbolAccessor.MethodSymbolType().IsAssignableFrom(symbolType))
                {
                    return string.Concat("M:", BuildFullName(symbol));
                }
            }
            else
            {
                // With no context the semantic model comes from ResolveMember; with a context that
                // has no symbol, the context's model is used.
                var semanticModel = context != null ? context.SemanticModel : ResolveMember(node);
                var type = node.GetType();

                if (type == NamespaceDeclarationCache.NodeType() ||
                    type == NamespaceBlockReflector.SyntaxType() ||
                    type == NamespaceStatementReflector.SyntaxType())
                {
                    // Every declared-symbol call passes null as the third argument of the
                    // reflected static extension method; if no symbol comes back, control drops to
                    // the log line at the end.
                    var namespaceSymbol = ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(
                        null, new object[] { semanticModel, node, null });

                    if (namespaceSymbol != null)
                    {
                        return string.Concat("N:", BuildFullName(namespaceSymbol));
                    }
                }
                else if (type == DelegateDeclarationCache.NodeType() ||
                         type.IsSubclassOf(CSharpBaseTypeDeclarationSyntaxReflection.NodeType()) ||
                         type.IsSubclassOf(TypeStatementReflector.SyntaxType()) ||
                         type == EnumStatementReflector.SyntaxType() ||
                         type == DelegateStatementReflector.SyntaxType())
                {
                    var typeSymbol = ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(
                        null, new object[] { semanticModel, node, null });

                    if (typeSymbol != null)
                    {
                        return string.Concat("T:", BuildFullName(typeSymbol));
                    }
                }
                else if (type.IsSubclassOf(TypeBlockReflector.SyntaxType()))
                {
                    // A Visual Basic type block is named through its opening statement, read from
                    // the reflected begin property; the same context goes down with it, so the
                    // recursion takes this syntax branch again.
                    return GetReflectionName(TypeBlockReflector.Begin().GetValue(node, null), context);
                }
                else if (type == EnumBlockSyntaxAccessor.EnumBlockSyntaxType())
                {
                    // An enum block is likewise named through its enum statement, so block and
                    // statement yield the same ID.
                    return GetReflectionName(EnumBlockSyntaxAccessor.EnumStatementProperty().GetValue(node, null), context);
                }

                // Enum fields
                else if (type == CSharpEnumMemberDeclarationSyntaxReflection.NodeType() ||
                         type == EnumMemberDeclarationReflector.SyntaxType())
                {
                    var enumMemberSymbol = ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(
                        null, new object[] { semanticModel, node, null });

                    if (enumMemberSymbol != null)
                    {
                        return string.Concat("F:", BuildFullName(enumMemberSymbol));
                    }
                }
                else if (type == CSharpFieldDeclarationSyntaxReflection.NodeType() ||
                         type == FieldDeclarationReflector.SyntaxType())
                {
                    // A field declaration is not asked for a symbol directly; the node from
                    // GetFieldVariable is, and the result is an F: ID for that one variable.
                    var fieldSymbol = ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(
                        null, new object[] { semanticModel, GetFieldVariable(node), null });

                    if (fieldSymbol != null)
                    {
                        return string.Concat("F:", BuildFullName(fieldSymbol));
                    }
                }
                else if (type == CSharpEventDeclarationSyntaxReflection.NodeType())
                {
                    var eventSymbol = ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(
                        null, new object[] { semanticModel, node, null });

                    if (eventSymbol != null)
                    {
                        return string.Concat("E:", BuildFullName(eventSymbol));
                    }
                }
                else if (type == EventFieldDeclarationCache.NodeType())
                {
                    // An event field declaration is resolved the same way as a field, through the
                    // node from GetFieldVariable, but gets the E: prefix.
                    var eventSymbol = ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(
                        null, new object[] { semanticModel, GetFieldVariable(node), null });

                    if (eventSymbol != null)
                    {
                        return string.Concat("E:", BuildFullName(eventSymbol));
                    }
                }
                else if (type == VbEventStatementSyntaxReflection.NodeType())
                {
                    object eventSymbol = null;
                    var parent = VbEventStatementSyntaxReflection.ParentProperty().GetValue(node, null);

                    // When a Visual Basic event statement sits inside an event block, the symbol
                    // is asked of the block; otherwise the statement itself is used.
                    if (parent.GetType() == EventBlockReflector.SyntaxType())
                    {
                        eventSymbol = ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(
                            null, new object[] { semanticModel, parent, null });
                    }
                    else
                    {
                        eventSymbol = ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(
                            null, new object[] { semanticModel, node, null });
                    }

                    if (eventSymbol != null)
                    {
                        return string.Concat("E:", BuildFullName(eventSymbol));
                    }
                }
                else if (type.IsSubclassOf(BasePropertyDeclarationCache.NodeType()))
                {
                    var propertySymbol = ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(
                        null, new object[] { semanticModel, node, null });

                    if (propertySymbol != null)
                    {
                        return string.Concat("P:", BuildFullName(propertySymbol));
                    }
                }
                else if (type == VbPropertyStatementSyntaxReflection.NodeType() ||
                         type.IsSubclassOf(VbPropertyStatementSyntaxReflection.NodeType()))
                {
                    object propertySymbol = null;
                    var parent = VbPropertyStatementSyntaxReflection.ParentProperty().GetValue(node, null);

                    if (parent.GetType() == VbPropertyBlockSyntaxReflection.NodeType())
                    {
                        propertySymbol = ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(
                            null, new object[] { semanticModel, parent, null });
                    }
                    else
                    {
                        propertySymbol = ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(
                            null, new object[] { semanticModel, node, null });
                    }

                    if (propertySymbol != null)
                    {
                        return string.Concat("P:", BuildFullName(propertySymbol));
                    }
                }
                else if (type.IsSubclassOf(CSharpBaseMethodDeclarationSyntaxReflection.NodeType()) ||
                         type.IsSubclassOf(VbMethodBaseSyntaxReflection.NodeType()))
                {
                    var methodSymbol = ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(
                        null, new object[] { semanticModel, node, null });

                    if (methodSymbol != null)
                    {
                        return string.Concat("M:", BuildFullName(methodSymbol));
                    }
                }
            }

            // Reached when no branch matched or the symbol lookup returned null; the failure is
            // logged with the node's type name and the caller gets null.
            UnhandledExceptionManager.LogHandler(string.Concat("RoslynService.GetReflectionName: cannot resolve syntax node \"", node.GetType().Name, "\"."));

            return null;
        }

        /// <summary>
        ///     Gets the member reflection name with its kind prefix.
        /// </summary>
        /// <param name="node">
        ///     The member symbol.
        /// </param>
        /// <returns>
        ///     The member reflection name; otherwise, an empty string.
        /// </returns>
        public string GetMemberPrefix(object node)
        {
            // Unlike the symbol branch of GetReflectionName, only member kinds are tested, so a
            // namespace or type symbol gets an empty string rather than an ID.
            var nodeType = node.GetType();

            if (FieldSymbolAccessor.FieldSymbolType().IsAssignableFrom(nodeType))
            {
                return string.Concat("F:", BuildFullName(node));
            }
            if (EventSymbolAccessor.EventSymbolType().IsAssignableFrom(nodeType))
            {
                return string.Concat("E:", BuildFullName(node));
            }
            if (PropertySymbolAccessor.PropertySymbolType().IsAssignableFrom(nodeType))
            {
                return string.Concat("P:", BuildFullName(node));
            }
            if (MethodSymbolAccessor.MethodSymbolType().IsAssignableFrom(nodeType))
            {
                return string.Concat("M:", BuildFullName(node));
            }

            return string.Empty;
        }

        /// <summary>
        ///     Gets the symbol name without its containing type.
        /// </summary>
        /// <param name="context">
        ///     The symbol.
        /// </param>
        /// <returns>
        ///     The shortened name.
        /// </returns>
        public string GetShortenedName(object context)
        {
            // An empty or null full name is returned as is without looking up a containing type.
            string result = BuildFullName(context);

            if (!string.IsNullOrEmpty(result))
            {
                // A top-level type or a namespace has no containing type, so its full name is
                // returned unchanged.
                var containingType = SymbolReflection.ContainingTypeProperty().GetValue(context, null);

                if (containingType != null)
                {
                    string containingTypeName = BuildFullName(containingType);

                    // The length test keeps Substring in range; the extra one skips the separator,
                    // so "Ns.Outer.Method" with container "Ns.Outer" (length 8) becomes
                    // Substring(9), which is "Method".
                    if (containingTypeName.Length < result.Length)
                    {
                        result = result.Substring(containingTypeName.Length + 1);
                    }
                }
            }

            return result;
        }

        #endregion
    }
}
