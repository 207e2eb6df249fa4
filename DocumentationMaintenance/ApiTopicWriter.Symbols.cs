/*
 * Turns syntax nodes and symbols, all reached through reflection accessors, into declared symbols
 * and help topics. ResolveValue and WriteHelpElement share one dispatch on node type. Callable
 * nodes, data members and property-like nodes each map to a declared-symbol lookup against a
 * semantic model. Some node types are first swapped for their enum statement, their field variable
 * or their enclosing block. CollectMembers walks the base-type chain recursively, gathering
 * inherited instance members not already recorded under their shortened name, while HasElements
 * and the HasItems overloads test whether reflected arrays are non-empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace DocumentationMaintenance
{
    internal partial class ApiTopicWriter : AbstractService
    {
        /// <summary>
        /// Returns inherited members of aType's base types, recursing up the chain. aMembers serves
        /// as the dedup set keyed by shortened name and also grows as members are added, so seeding
        /// it with the type's own members keeps base members of the same name out. With
        /// aIncludeInherited false or aType null the result is empty.
        /// </summary>
        private List<object> CollectMembers(object aType, Dictionary<string, object> aMembers, bool aIncludeInherited, bool aIncludeExternal)
        {
            List<object> members = new List<object>();
            if (aIncludeInherited)
            {
                if (aType != null)
                {
                    // A type kind of 7 stops the walk with no members. The unboxing cast requires
                    // the reflected kind value to be stored as a byte.
                    if ((byte)TypeSymbolAccessor.TypeKindProperty().GetValue(aType, null) == 7)
                    {
                        return members;
                    }
                    // Unless external symbols are wanted, a type with no declaring syntax (see
                    // HasElements) is not walked, so the chain stops at the first type without
                    // source.
                    if (!aIncludeExternal)
                    {
                        if (!this.HasElements(aType))
                        {
                            return members;
                        }
                    }
                    object baseType = TypeSymbolAccessor.BaseTypeProperty().GetValue(aType, null);
                    if (baseType != null)
                    {
                        // Only namespace-or-type base values are walked; any other value ends the
                        // walk with the empty list.
                        if (NamespaceOrTypeReflection.NamespaceOrTypeType().IsAssignableFrom(baseType.GetType()))
                        {
                            if (!aIncludeExternal)
                            {
                                // The same source check is applied to the base type, so with
                                // aIncludeExternal false a base outside source contributes nothing
                                // and the recursion stops there.
                                if (!this.HasElements(baseType))
                                {
                                    return members;
                                }
                            }
                            // For a named type, members come from its ConstructedFrom definition
                            // when present, so a constructed generic base such as List<int> is
                            // enumerated through its definition, and the recursion below also
                            // continues from that definition.
                            if (NamedTypeReflection.NamedTypeType().IsAssignableFrom(baseType.GetType()))
                            {
                                object constructedFrom = NamedTypeReflection.ConstructedFromProperty().GetValue(baseType, null);
                                if (constructedFrom != null)
                                {
                                    baseType = constructedFrom;
                                }
                            }
                            IEnumerable baseMembers = NamespaceOrTypeReflection.GetMembersMethod().Invoke(baseType, null) as IEnumerable;
                            if (baseMembers != null)
                            {
                                foreach (object member in baseMembers)
                                {
                                    // Methods of kind 11, 12, 5, 6 or 7 are skipped before the
                                    // dedup and modifier tests, so they are never recorded in
                                    // aMembers.
                                    if (MethodSymbolAccessor.MethodSymbolType().IsAssignableFrom(member.GetType()))
                                    {
                                        int accessorKind = (int)MethodSymbolAccessor.MethodKindProperty().GetValue(member, null);
                                        if (accessorKind == 11 || accessorKind == 12 || accessorKind == 5 || accessorKind == 6 || accessorKind == 7)
                                        {
                                            continue;
                                        }
                                    }
                                    // The first member seen for a shortened name wins. Each level
                                    // is processed before recursing upward, so a member from a
                                    // nearer base hides one with the same key from a farther base.
                                    string key = this.GetShortenedName(member);
                                    if (aMembers.ContainsKey(key))
                                    {
                                        continue;
                                    }
                                    Type memberType = member.GetType();
                                    // The flags are tested bitwise: a member qualifies if bit 2 is
                                    // set, or if bit 4 is set without bit 8. For example, flags 4
                                    // pass, 12 (4|8) fail, and 14 pass through bit 2.
                                    MemberModifiers modifiers = this.GetMemberModifiers(member, (int)SymbolReflection.DeclaredAccessibilityProperty().GetValue(member, null));
                                    if (((int)modifiers & 2) == 2 || (((int)modifiers & 4) == 4 && ((int)modifiers & 8) != 8))
                                    {
                                        // Static members are never collected as inherited.
                                        if (!(bool)SymbolReflection.IsStaticProperty().GetValue(member, null))
                                        {
                                            if (MethodSymbolAccessor.MethodSymbolType().IsAssignableFrom(memberType))
                                            {
                                                int methodKind = (int)MethodSymbolAccessor.MethodKindProperty().GetValue(member, null);
                                                // Methods of kind 1 are always dropped, and kind-4
                                                // methods are dropped only when they have declaring
                                                // syntax.
                                                if (methodKind == 1)
                                                {
                                                    continue;
                                                }
                                                if (methodKind == 4 && this.HasElements(member))
                                                {
                                                    continue;
                                                }
                                            }
                                            else if (FieldSymbolAccessor.FieldSymbolType().IsAssignableFrom(memberType))
                                            {
                                                // Instance fields are excluded. Any other qualifying
                                                // member is added to both the result and aMembers,
                                                // so later levels treat its key as taken.
                                                continue;
                                            }
                                            members.Add(member);
                                            aMembers[key] = member;
                                        }
                                    }
                                }
                            }
                            // The recursion runs after this level's members are added, so the
                            // returned list is ordered from the nearest base to the farthest.
                            members.AddRange(this.CollectMembers(baseType, aMembers, aIncludeInherited, aIncludeExternal));
                        }
                    }
                }
            }
            return members;
        }

        /// <summary>
        /// True when the symbol's declaring syntax references have a Length above zero, meaning at
        /// least one syntax declaration exists. A null or non-enumerable property value gives
        /// false. Length is read by name, so the value must expose such a property.
        /// </summary>
        public bool HasElements(object aSymbol)
        {
            IEnumerable references = SymbolReflection.DeclaringSyntaxReferencesProperty().GetValue(aSymbol, null) as IEnumerable;
            if (references != null)
            {
                return (int)TalreLio.Core.Utils.ReflectionUtility.GetProperty("Length", references) > 0;
            }
            return false;
        }

        /// <summary>
        /// Applies the same Length test to the explicit interface implementations property, read
        /// through the method accessor, so aSymbol must be an object that property can be read
        /// from.
        /// </summary>
        public bool HasItems(object aSymbol)
        {
            IEnumerable implementations = MethodSymbolAccessor.ExplicitInterfaceImplementationsProperty().GetValue(aSymbol, null) as IEnumerable;
            if (implementations != null)
            {
                return (int)TalreLio.Core.Utils.ReflectionUtility.GetProperty("Length", implementations) > 0;
            }
            return false;
        }

        /// <summary>
        /// Also hands back the implementations collection through aList, so the caller can
        /// enumerate it without a second reflective read. aList is null when the property value is
        /// null or not enumerable, and then the result is false.
        /// </summary>
        public bool HasItems(object aSymbol, out IEnumerable aList)
        {
            aList = MethodSymbolAccessor.ExplicitInterfaceImplementationsProperty().GetValue(aSymbol, null) as IEnumerable;
            if (aList != null)
            {
                return (int)TalreLio.Core.Utils.ReflectionUtility.GetProperty("Length", aList) > 0;
            }
            return false;
        }

        /// <summary>
        /// Works in two steps: the node's location goes to ResolveDocumentation to obtain a
        /// semantic model, and the two-argument ResolveValue then performs the lookup. Null comes
        /// back when the node, its location or the model is null.
        /// </summary>
        public object ResolveValue(object aNode)
        {
            object result = null;
            if (aNode != null)
            {
                object location = SyntaxNodeAccessor.GetLocationMethod().Invoke(aNode, new object[0]);
                if (location != null)
                {
                    object semanticModel = this.ResolveDocumentation(location);
                    if (semanticModel != null)
                    {
                        result = this.ResolveValue(aNode, semanticModel);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Finds the open solution through the service registry and resolves the project file's
        /// full path against it with ResolveTarget. Returns null when the lookup service is not
        /// registered or no solution is open.
        /// </summary>
        public object LocateProjectHelp(IProjectFile aProjectFile)
        {
            ProjectLookupService lookupService = (ProjectLookupService)ServiceManager.Services.GetService(typeof(ProjectLookupService));
            if (lookupService != null)
            {
                if (lookupService.GetOpenSolution() != null)
                {
                    return ResolveTarget(lookupService.GetOpenSolution(), aProjectFile.FullName);
                }
            }
            return null;
        }

        /// <summary>
        /// Tries three classifications in order: callable, data member, property-like. Each lookup
        /// passes the semantic model, the node or a substitute, and a null third argument. A node
        /// that matches none of them, or a property-like node of an unlisted type, yields null.
        /// </summary>
        public object ResolveValue(object aNode, object aSemanticModel)
        {
            if (this.IsCallable(aNode))
            {
                return ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(null, new object[] { aSemanticModel, aNode, null });
            }
            if (this.IsDataMember(aNode))
            {
                // An enum block is looked up through its enum statement rather than through the
                // block itself.
                if (aNode.GetType() == EnumBlockSyntaxAccessor.EnumBlockSyntaxType())
                {
                    return ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(null, new object[] { aSemanticModel, EnumBlockSyntaxAccessor.EnumStatementProperty().GetValue(aNode, null), null });
                }
                return ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(null, new object[] { aSemanticModel, aNode, null });
            }
            if (this.IsPropertyLike(aNode))
            {
                Type nodeType = aNode.GetType();
                // Exact type matches come before the IsSubclassOf tests, and a type matching no
                // branch falls through to null.
                if (nodeType == CSharpEnumMemberDeclarationSyntaxReflection.NodeType() || nodeType == EnumMemberDeclarationReflector.SyntaxType())
                {
                    return ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(null, new object[] { aSemanticModel, aNode, null });
                }
                if (nodeType == CSharpFieldDeclarationSyntaxReflection.NodeType() || nodeType == FieldDeclarationReflector.SyntaxType())
                {
                    // A field declaration can declare several variables, so the lookup uses the
                    // node from GetFieldVariable, and the resulting symbol describes only that
                    // variable.
                    return ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(null, new object[] { aSemanticModel, this.GetFieldVariable(aNode), null });
                }
                if (nodeType == CSharpEventDeclarationSyntaxReflection.NodeType())
                {
                    return ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(null, new object[] { aSemanticModel, aNode, null });
                }
                if (nodeType == EventFieldDeclarationCache.NodeType())
                {
                    return ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(null, new object[] { aSemanticModel, this.GetFieldVariable(aNode), null });
                }
                if (nodeType == VbEventStatementSyntaxReflection.NodeType())
                {
                    // An event statement inside an event block is looked up through the enclosing
                    // block, and a standalone statement is looked up directly; the property and
                    // method branches below follow the same pattern.
                    object eventParent = VbEventStatementSyntaxReflection.ParentProperty().GetValue(aNode, null);
                    if (eventParent.GetType() == EventBlockReflector.SyntaxType())
                    {
                        return ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(null, new object[] { aSemanticModel, eventParent, null });
                    }
                    return ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(null, new object[] { aSemanticModel, aNode, null });
                }
                if (nodeType.IsSubclassOf(BasePropertyDeclarationCache.NodeType()))
                {
                    return ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(null, new object[] { aSemanticModel, aNode, null });
                }
                // Matches the property statement type exactly or any subclass of it.
                if (nodeType == VbPropertyStatementSyntaxReflection.NodeType() || nodeType.IsSubclassOf(VbPropertyStatementSyntaxReflection.NodeType()))
                {
                    object propertyParent = VbPropertyStatementSyntaxReflection.ParentProperty().GetValue(aNode, null);
                    if (propertyParent.GetType() == VbPropertyBlockSyntaxReflection.NodeType())
                    {
                        return ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(null, new object[] { aSemanticModel, propertyParent, null });
                    }
                    return ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(null, new object[] { aSemanticModel, aNode, null });
                }
                if (nodeType.IsSubclassOf(CSharpBaseMethodDeclarationSyntaxReflection.NodeType()))
                {
                    return ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(null, new object[] { aSemanticModel, aNode, null });
                }
                if (nodeType.IsSubclassOf(VbMethodBaseSyntaxReflection.NodeType()))
                {
                    object methodParent = VbMethodBaseSyntaxReflection.ParentProperty().GetValue(aNode, null);
                    if (methodParent.GetType() == VbMethodBlockSyntaxReflection.NodeType())
                    {
                        return ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(null, new object[] { aSemanticModel, methodParent, null });
                    }
                    return ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(null, new object[] { aSemanticModel, aNode, null });
                }
            }
            return null;
        }

        /// <summary>
        /// Resolves aElement to a symbol with the same dispatch as ResolveValue and passes it to
        /// WriteTopic, with the other arguments unchanged. aMemberSource is used only to supply the
        /// semantic model.
        /// </summary>
        public void WriteHelpElement(
            Hashtable aHash,
            IProject aProject,
            HelpFileNamingMethod aHelpFileNamingMethod,
            object aElement,
            XmlWriter aOut,
            bool aUpdateHelpFileVersion,
            MemberSource aMemberSource
            )
        {
            // The model comes from aMemberSource when one is given, otherwise from ResolveMember.
            // It is resolved before the element is classified, even when the element turns out to
            // be a namespace that needs none.
            object semanticModel = aMemberSource != null ? aMemberSource.SemanticModel : this.ResolveMember(aElement);
            if (this.IsCallable(aElement))
            {
                // Callable elements are written whatever the lookup returns, including null. The
                // data-member and property-like branches, by contrast, write only when a symbol
                // was found.
                object callableSymbol = ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(null, new object[] { semanticModel, aElement, null });
                this.WriteTopic(aHash, aProject, aHelpFileNamingMethod, callableSymbol, aOut, aUpdateHelpFileVersion);
                return;
            }
            // Namespaces are written as they are, with no lookup. The check is by assignability to
            // the reflected namespace type, so here aElement is a namespace object rather than a
            // syntax node.
            if (NamespaceReflection.NamespaceType().IsAssignableFrom(aElement.GetType()))
            {
                this.WriteTopic(aHash, aProject, aHelpFileNamingMethod, aElement, aOut, aUpdateHelpFileVersion);
                return;
            }
            // Data members are checked before property-like nodes, and the two branches exclude
            // each other. A data member whose lookup returns null writes nothing and does not fall
            // through to the property-like checks.
            if (this.IsDataMember(aElement))
            {
                object dataSymbol = null;
                if (aElement.GetType() == EnumBlockSyntaxAccessor.EnumBlockSyntaxType())
                {
                    dataSymbol = ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(null, new object[] { semanticModel, EnumBlockSyntaxAccessor.EnumStatementProperty().GetValue(aElement, null), null });
                }
                else
                {
                    dataSymbol = ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(null, new object[] { semanticModel, aElement, null });
                }
                if (dataSymbol != null)
                {
                    this.WriteTopic(aHash, aProject, aHelpFileNamingMethod, dataSymbol, aOut, aUpdateHelpFileVersion);
                    return;
                }
            }
            else if (this.IsPropertyLike(aElement))
            {
                // Mirrors the property-like dispatch in ResolveValue branch for branch, so a
                // change to either list of node types should be made in both to keep symbol
                // resolution and topic writing in step.
                object memberSymbol = null;
                Type elementType = aElement.GetType();
                if (elementType == CSharpEnumMemberDeclarationSyntaxReflection.NodeType() || elementType == EnumMemberDeclarationReflector.SyntaxType())
                {
                    memberSymbol = ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(null, new object[] { semanticModel, aElement, null });
                }
                else if (elementType == CSharpFieldDeclarationSyntaxReflection.NodeType() || elementType == FieldDeclarationReflector.SyntaxType())
                {
                    memberSymbol = ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(null, new object[] { semanticModel, this.GetFieldVariable(aElement), null });
                }
                else if (elementType == CSharpEventDeclarationSyntaxReflection.NodeType())
                {
                    memberSymbol = ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(null, new object[] { semanticModel, aElement, null });
                }
                else if (elementType == EventFieldDeclarationCache.NodeType())
                {
                    memberSymbol = ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(null, new object[] { semanticModel, this.GetFieldVariable(aElement), null });
                }
                else if (elementType == VbEventStatementSyntaxReflection.NodeType())
                {
                    object eventParent = VbEventStatementSyntaxReflection.ParentProperty().GetValue(aElement, null);
                    if (eventParent.GetType() == EventBlockReflector.SyntaxType())
                    {
                        memberSymbol = ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(null, new object[] { semanticModel, eventParent, null });
                    }
                    else
                    {
                        memberSymbol = ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(null, new object[] { semanticModel, aElement, null });
                    }
                }
                else if (elementType.IsSubclassOf(BasePropertyDeclarationCache.NodeType()))
                {
                    memberSymbol = ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(null, new object[] { semanticModel, aElement, null });
                }
                else if (elementType == VbPropertyStatementSyntaxReflection.NodeType() || elementType.IsSubclassOf(VbPropertyStatementSyntaxReflection.NodeType()))
                {
                    object propertyParent = VbPropertyStatementSyntaxReflection.ParentProperty().GetValue(aElement, null);
                    if (propertyParent.GetType() == VbPropertyBlockSyntaxReflection.NodeType())
                    {
                        memberSymbol = ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(null, new object[] { semanticModel, propertyParent, null });
                    }
                    else
                    {
                        memberSymbol = ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(null, new object[] { semanticModel, aElement, null });
                    }
                }
                else if (elementType.IsSubclassOf(CSharpBaseMethodDeclarationSyntaxReflection.NodeType()))
                {
                    memberSymbol = ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(null, new object[] { semanticModel, aElement, null });
                }
                else if (elementType.IsSubclassOf(VbMethodBaseSyntaxReflection.NodeType()))
                {
                    object methodParent = VbMethodBaseSyntaxReflection.ParentProperty().GetValue(aElement, null);
                    if (methodParent.GetType() == VbMethodBlockSyntaxReflection.NodeType())
                    {
                        memberSymbol = ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(null, new object[] { semanticModel, methodParent, null });
                    }
                    else
                    {
                        memberSymbol = ModelExtensionsReflection.GetGetDeclaredSymbol().Invoke(null, new object[] { semanticModel, aElement, null });
                    }
                }
                // An element of an unlisted type leaves memberSymbol null, so no topic is written
                // for it.
                if (memberSymbol != null)
                {
                    this.WriteTopic(aHash, aProject, aHelpFileNamingMethod, memberSymbol, aOut, aUpdateHelpFileVersion);
                }
            }
        }
    }
}
