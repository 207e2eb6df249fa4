/*
 * Turns symbol objects, read only through reflection accessors, into dotted name strings.
 * BuildFullName picks a branch by the symbol's runtime type (namespace, type, field or event,
 * property, method). Each branch that finds a containing type calls BuildFullName on it, so every
 * name is prefixed by its parent's full name. BuildReturnTypeName does the same for type
 * references, but writes out type arguments and type-parameter positions instead of arity counts.
 * CollectUniqueMembers gathers a symbol's members, drops some method kinds, keeps one member per
 * shortened name and passes the set to CollectMembers. Symbols that no branch handles are logged
 * and yield null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;

namespace DocumentationMaintenance
{
    internal partial class ApiTopicWriter : AbstractService
    {
        /// <summary>
        /// Recursion depth follows nesting depth, since each containing type is named by a
        /// recursive call before its own prefix is appended.
        /// </summary>
        public string BuildFullName(object symbol)
        {
            // The runtime type is captured before the array unwrapping, so the branch tests below
            // still see the array's type while property reads use the element symbol.
            var type = symbol.GetType();
            if (ArrayTypeSymbolReflection.ArrayTypeSymbolType.IsAssignableFrom(type))
            {
                symbol = ArrayTypeSymbolReflection.ElementTypeProperty.GetValue(symbol, null);
            }

            if (NamespaceReflection.NamespaceType().IsAssignableFrom(type))
            {
                // A namespace returns its text unchanged, e.g. "N.Sub". The placeholder text for
                // the root namespace maps to "global".
                if (symbol.ToString() != "<global namespace>")
                {
                    return symbol.ToString();
                }
                return "global";
            }
            if (TypeSymbolAccessor.TypeSymbolType().IsAssignableFrom(type))
            {
                var sb = new StringBuilder();

                // The prefix comes from the containing type when the type is nested, otherwise
                // from the namespace. A root-namespace type, or one with blank namespace text,
                // gets "global.". Example: Inner nested in Outer in N gets the prefix "N.Outer.".
                var containingType = SymbolReflection.ContainingTypeProperty().GetValue(symbol, null);
                if (containingType != null)
                {
                    sb.Append(BuildFullName(containingType) + ".");
                }
                else
                {
                    var containingNamespace = SymbolReflection.ContainingNamespaceProperty().GetValue(symbol, null);
                    if (containingNamespace != null)
                    {
                        var namespaceName = containingNamespace.ToString();

                        if (!StringUtility.IsNullOrWhiteSpace(namespaceName) &&
                            string.CompareOrdinal(namespaceName, "<global namespace>") != 0)
                        {
                            sb.Append(containingNamespace.ToString() + ".");
                        }
                        else
                        {
                            sb.Append("global.");
                        }
                    }
                }

                // An empty Name falls back to MetadataName, cut at the first backtick, so "Box`1"
                // becomes "Box". A backtick at position 0 is left in place.
                var name = (string)SymbolReflection.NameProperty().GetValue(symbol, null);

                if (StringUtility.IsNullOrWhiteSpace(name))
                {
                    name = (string)SymbolReflection.MetadataNameProperty().GetValue(symbol, null);
                    if (!StringUtility.IsNullOrWhiteSpace(name) && (name.IndexOf('`') > 0))
                    {
                        name = name.Substring(0, name.IndexOf('`'));
                    }
                }

                sb.Append(name);

                // Arity comes from the Length of the type parameters, so Box in N with two
                // parameters becomes "N.Box`2". Zero parameters add nothing.
                if (NamedTypeReflection.NamedTypeType().IsAssignableFrom(symbol.GetType()))
                {
                    var typeParameters = NamedTypeReflection.TypeParametersProperty().GetValue(symbol, null) as IEnumerable;
                    if (typeParameters != null)
                    {
                        var count = (int)ReflectionUtility.GetProperty("Length", typeParameters);
                        if (count > 0)
                        {
                            sb.Append("`" + count.ToString());
                        }
                    }
                }

                return sb.ToString();
            }
            // Fields and events take no parameter text. The result is the parent prefix plus the
            // name, or the bare name when there is no containing type.
            if (FieldSymbolAccessor.FieldSymbolType().IsAssignableFrom(type) || EventSymbolAccessor.EventSymbolType().IsAssignableFrom(type))
            {
                var sb = new StringBuilder();
                var parentType = SymbolReflection.ContainingTypeProperty().GetValue(symbol, null);
                if (parentType != null)
                {
                    sb.Append(BuildFullName(parentType) + ".");
                }

                sb.Append((string)SymbolReflection.NameProperty().GetValue(symbol, null));

                return sb.ToString();
            }
            if (PropertySymbolAccessor.PropertySymbolType().IsAssignableFrom(type))
            {
                var sb = new StringBuilder();
                var parentType = SymbolReflection.ContainingTypeProperty().GetValue(symbol, null);
                if (parentType != null)
                {
                    sb.Append(BuildFullName(parentType) + ".");
                }

                // Indexers are named "Item" whatever their Name. The parameter text from
                // BuildParameterList is appended only when it is not blank.
                if ((bool)PropertySymbolAccessor.IsIndexerProperty().GetValue(symbol, null))
                {
                    sb.Append("Item");
                }
                else
                {
                    sb.Append((string)SymbolReflection.NameProperty().GetValue(symbol, null));
                }

                var indexerVariables = BuildParameterList(symbol);
                if (!StringUtility.IsNullOrWhiteSpace(indexerVariables))
                {
                    sb.Append(indexerVariables);
                }

                return sb.ToString();
            }
            if (MethodSymbolAccessor.MethodSymbolType().IsAssignableFrom(type))
            {
                var sb = new StringBuilder();
                // numeric is set only for kind 2. Such a method later gets "~" and its return
                // type's full name after the parameter text.
                var numeric = false;
                var operatorType = (int)MethodSymbolAccessor.MethodKindProperty().GetValue(symbol, null);
                // Kind 1 always becomes "#ctor", whatever its Name.
                if (operatorType == 1)
                {
                    sb.Append("#ctor");
                }
                else if (operatorType == 2)
                {
                    numeric = true;
                    sb.Append((string)SymbolReflection.NameProperty().GetValue(symbol, null));
                }
                else if (operatorType == 8)
                {
                    // For kind 8 the name is cut after its last dot when the first dot is past
                    // position 0, so "A.B.Name" becomes "Name". A name starting with a dot is kept
                    // whole.
                    var operatorName = (string)SymbolReflection.NameProperty().GetValue(symbol, null);
                    if (operatorName.IndexOf('.') > 0)
                    {
                        operatorName = operatorName.Substring(operatorName.LastIndexOf('.') + 1);
                    }
                    sb.Append(operatorName);
                }
                else if (operatorType == 9)
                {
                    sb.Append((string)SymbolReflection.NameProperty().GetValue(symbol, null));
                }
                else
                {
                    sb.Append((string)SymbolReflection.NameProperty().GetValue(symbol, null));
                }

                var indexerVariables = string.Empty;
                IEnumerable indexerVariableDeclarations;
                // Only the first item HasItems reports is used, because the loop breaks after it
                // either way. If that item has a null containing type, nothing is inserted.
                if (HasItems(symbol, out indexerVariableDeclarations))
                {
                    if (indexerVariableDeclarations != null)
                    {
                        foreach (var indexerVariableMember in indexerVariableDeclarations)
                        {
                            var reference = SymbolReflection.ContainingTypeProperty().GetValue(indexerVariableMember, null);
                            if (reference == null)
                            {
                                break;
                            }

                            indexerVariables = BuildFullName(reference);
                            if (indexerVariables != null)
                            {
                                if (indexerVariables.Length > 0)
                                {
                                    // The containing type's dots become '#' and a trailing '#' is
                                    // added. The result goes in front of the method name, so "N.I"
                                    // and "M" give "N#I#M".
                                    indexerVariables = indexerVariables.Replace(".", "#") + "#";
                                }
                            }

                            sb.Insert(0, indexerVariables);
                            break;
                        }
                    }
                }

                // Method type parameters use a double backtick, so one type parameter adds "``1".
                // Type arity uses a single backtick.
                var typeParameters = MethodSymbolAccessor.TypeParametersProperty().GetValue(symbol, null) as IEnumerable;
                if (typeParameters != null)
                {
                    var length = (int)ReflectionUtility.GetProperty("Length", typeParameters);
                    if (length > 0)
                    {
                        sb.Append("``" + length.ToString());
                    }
                }

                var parameterVariables = BuildParameterList(symbol);
                if (!StringUtility.IsNullOrWhiteSpace(parameterVariables))
                {
                    sb.Append(parameterVariables);
                }

                if (numeric)
                {
                    var reference = MethodSymbolAccessor.ReturnTypeProperty().GetValue(symbol, null);
                    if (reference != null)
                    {
                        sb.Append("~");
                        sb.Append(BuildFullName(reference));
                    }
                }

                // The parent prefix is inserted last so that it lands ahead of any '#' prefix
                // inserted earlier. With parent N.C, the example above becomes "N.C.N#I#M".
                var parentType = SymbolReflection.ContainingTypeProperty().GetValue(symbol, null);
                if (parentType != null)
                {
                    sb.Insert(0, BuildFullName(parentType) + ".");
                }

                return sb.ToString();
            }
            // Symbols whose runtime type matches none of the branches end here. The type name is
            // logged and the result is null.
            UnhandledExceptionManager.LogHandler("GetMetadata returns NULL for \"" + symbol.GetType().FullName + "\" symbol.");
            return null;
        }

        /// <summary>
        /// Arrays return their own ToString text. Type parameters become positional references, and
        /// named types get a dotted name followed by their type arguments.
        /// </summary>
        public string BuildReturnTypeName(object symbol)
        {
            var type = symbol.GetType();
            if (ArrayTypeSymbolReflection.ArrayTypeSymbolType.IsAssignableFrom(type))
            {
                return symbol.ToString();
            }
            else if (TypeSymbolAccessor.TypeSymbolType().IsAssignableFrom(type))
            {
                if (TypeParameterReflection.TypeParameterType().IsAssignableFrom(type))
                {
                    // Kind 1 gives a double-backtick ordinal and any other kind a single backtick,
                    // e.g. "``0" or "`1". A null ordinal leaves only the backticks.
                    var kind = (int)TypeParameterReflection.TypeParameterKindProperty().GetValue(symbol, null);
                    if (kind == 1)
                    {
                        var method = "``";
                        var ordinal = TypeParameterReflection.OrdinalProperty().GetValue(symbol, null);
                        return method + (ordinal == null ? null : ordinal.ToString());
                    }
                    else
                    {
                        var method = "`";
                        var ordinal = TypeParameterReflection.OrdinalProperty().GetValue(symbol, null);
                        return method + (ordinal == null ? null : ordinal.ToString());
                    }
                }
                else
                {
                    var sb = new StringBuilder();
                    // Unlike BuildFullName, a root-namespace type gets no "global." prefix here.
                    // The containing type is named through BuildFullName, so it carries an arity
                    // suffix rather than arguments.
                    var parentType = SymbolReflection.ContainingTypeProperty().GetValue(symbol, null);
                    if (parentType != null)
                    {
                        sb.Append(BuildFullName(parentType) + ".");
                    }
                    else
                    {
                        var containingNamespace = SymbolReflection.ContainingNamespaceProperty().GetValue(symbol, null);
                        if (containingNamespace != null)
                        {
                            var namespaceName = containingNamespace.ToString();
                            if (!StringUtility.IsNullOrWhiteSpace(namespaceName) &&
                                string.CompareOrdinal(namespaceName, "<global namespace>") != 0)
                            {
                                sb.Append(containingNamespace.ToString() + ".");
                            }
                        }
                    }

                    sb.Append((string)SymbolReflection.NameProperty().GetValue(symbol, null));
                    if (NamedTypeReflection.NamedTypeType().IsAssignableFrom(symbol.GetType()))
                    {
                        var typeArguments = NamedTypeReflection.TypeArgumentsProperty().GetValue(symbol, null) as IEnumerable;
                        if (typeArguments != null)
                        {
                            if ((int)ReflectionUtility.GetProperty("Length", typeArguments) > 0)
                            {
                                // The UseCurlyForGenerics setting is read on every call, with a
                                // default of true. It chooses braces or escaped angle brackets,
                                // e.g. "N.Box{N.Item}" versus "N.Box&lt;N.Item&gt;".
                                var generateCurly = ((XmlUserSettingsService)ServiceManager.Services.GetService(typeof(XmlUserSettingsService))).GetProperty("UseCurlyForGenerics", true);
                                if (generateCurly)
                                {
                                    sb.Append("{");
                                }
                                else
                                {
                                    sb.Append("&lt;");
                                }
                                var i = 0;
                                // Arguments are joined by commas with no space. Each argument is
                                // rendered recursively, so nested generics and type parameters
                                // nest the same way.
                                foreach (var genericType in typeArguments)
                                {
                                    if (i > 0)
                                    {
                                        sb.Append(",");
                                    }
                                    sb.Append(BuildReturnTypeName(genericType));
                                    i++;
                                }
                                if (generateCurly)
                                {
                                    sb.Append("}");
                                }
                                else
                                {
                                    sb.Append("&gt;");
                                }
                            }
                        }
                    }

                    return sb.ToString();
                }
            }

            // Reached for symbols that are neither arrays nor type symbols. The type name is
            // logged and the result is null.
            UnhandledExceptionManager.LogHandler("GetReturnTypeMetadata returns NULL for \"" + symbol.GetType().FullName + "\" symbol.");
            return null;
        }

        /// <summary>
        /// Members are keyed by shortened name, so when several share a name only the first one
        /// enumerated is kept. The capacity of 1000 only presizes the dictionary. Both flags pass
        /// unchanged to CollectMembers.
        /// </summary>
        public List<object> CollectUniqueMembers(object symbol, bool firstFlag, bool secondFlag)
        {
            var members = new Dictionary<string, object>(1000);
            var membersEnum = NamespaceOrTypeReflection.GetMembersMethod().Invoke(symbol, null) as IEnumerable;
            // If GetMembers does not return an enumerable, CollectMembers still receives the empty
            // dictionary.
            if (membersEnum != null)
            {
                foreach (var item in membersEnum)
                {
                    if (MethodSymbolAccessor.MethodSymbolType().IsAssignableFrom(item.GetType()))
                    {
                        var methodKind = (int)MethodSymbolAccessor.MethodKindProperty().GetValue(item, null);
                        // Methods of kinds 11, 12, 5, 6 and 7 are skipped before naming, so they
                        // never claim a name in the dictionary.
                        if ((methodKind == 11) || (methodKind == 12) || (methodKind == 5) || (methodKind == 6) || (methodKind == 7))
                        {
                            continue;
                        }
                    }

                    var name = GetShortenedName(item);
                    if (!members.ContainsKey(name))
                    {
                        members.Add(name, item);
                    }
                }
            }
            return CollectMembers(symbol, members, firstFlag, secondFlag);
        }
    }
}
