/*
 * Finds declaration syntax nodes that fall inside a line and column region of a project file, and
 * classifies and walks those nodes. Every syntax type, property and method is reached through
 * reflection accessor classes, so C# and VB node types are tested side by side by comparing
 * runtime types. FindIntersectingElements resolves the file's syntax tree, walks every descendant
 * node, and keeps type, statement and member nodes whose relevant span meets the region. The Is...
 * predicates match a node's runtime type against the reflected types, and the two Find... methods
 * climb the Parent chain until a matching node turns up.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

#endregion

namespace DocumentationMaintenance
{
    internal partial class ApiTopicWriter : AbstractService
    {
        /// <summary>
        /// Returns the matching nodes in tree enumeration order, or null when the file has no tree,
        /// the root cannot be obtained, or nothing intersects; callers never get an empty array.
        /// The document out value is whatever LookupDocument sets.
        /// </summary>
        public object[] FindIntersectingElements(IProjectFile projectFile, int startLine, int startColumn,
            int endLine, int endColumn, out object document)
        {
            // The region is built from the caller's coordinates as given; the node positions below
            // are shifted to match them before each intersection test.
            IRegion region = ((IParserService) ServiceManager.Services.GetService(typeof (IParserService))).
                CreateRegion(startLine, startColumn, -1, endLine, endColumn, -1);
            object syntaxTree = LookupDocument(projectFile, out document);
            if (syntaxTree != null)
            {
                // One slot for the out parameter of TryGetRoot: MethodInfo.Invoke writes out
                // values back into the argument array, so the root is read from param[0] after the
                // call.
                object[] param = new object[1];
                if ((bool) SyntaxTreeAccessor.TryGetRootMethod().Invoke(syntaxTree, param))
                {
                    object root = param[0];
                    List<object> foundItems = new List<object>();
                    IEnumerable items;
                    // Invoke needs one argument per declared parameter, so both optional arguments
                    // of DescendantNodes are passed explicitly.
                    items = SyntaxNodeAccessor.DescendantNodesMethod().Invoke(root,
                        new object[] {null, false}) as IEnumerable;
                    if (items != null)
                    {
                        foreach (object node in items)
                        {
                            // IsSubclassOf excludes the type itself, which is why each test below
                            // pairs an equality check with a subclass check.
                            Type nodeType = node.GetType();
                            // Namespace nodes are skipped before the other tests so they can never
                            // be added.
                            if (nodeType == NamespaceDeclarationCache.NodeType() ||
                                nodeType == NamespaceStatementReflector.SyntaxType())
                            {
                                continue;
                            }
                            // For C# type declarations only the header is tested: the range runs
                            // from the node start to the start of its open brace. A selection
                            // inside the body therefore does not match the type itself. Example: a
                            // class starting at zero-based (3,0) with its brace at (4,4) is tested
                            // as (4,1)-(5,5).
                            if (nodeType == TypeDeclarationCache.NodeType() ||
                                nodeType.IsSubclassOf(TypeDeclarationCache.NodeType()))
                            {
                                object tree = SyntaxNodeAccessor.SyntaxTreeProperty().GetValue(root, null);
                                object nodeSpan = SyntaxNodeAccessor.SpanProperty().GetValue(node, null);
                                object nodeLineSpan = SyntaxTreeAccessor.GetLineSpanMethod().Invoke(tree,
                                    new object[] {nodeSpan, null});
                                object startPosition = FileLinePositionSpanAccessor.StartLinePositionProperty().
                                    GetValue(nodeLineSpan, null);
                                int beginLine = (int) LinePositionAccessor.LineProperty().GetValue(startPosition, null);
                                int beginColumn = (int) LinePositionAccessor.CharacterProperty().
                                    GetValue(startPosition, null);
                                object openBrace = CSharpBaseTypeDeclarationSyntaxReflection.OpenBraceTokenProperty().
                                    GetValue(node, null);
                                object braceSpan = SyntaxTokenAccessor.SpanProperty().GetValue(openBrace, null);
                                object braceLineSpan = SyntaxTreeAccessor.GetLineSpanMethod().Invoke(tree,
                                    new object[] {braceSpan, null});
                                object bracePosition = FileLinePositionSpanAccessor.StartLinePositionProperty().
                                    GetValue(braceLineSpan, null);
                                int line = (int) LinePositionAccessor.LineProperty().GetValue(bracePosition, null);
                                int column = (int) LinePositionAccessor.CharacterProperty().
                                    GetValue(bracePosition, null);
                                // LinePosition values are zero-based, so one is added to each
                                // before testing against the region.
                                if (region.IsIntersectRegion(beginLine + 1, beginColumn + 1, line + 1, column + 1))
                                {
                                    foundItems.Add(node);
                                }
                            }
                            else if (nodeType == TypeStatementReflector.SyntaxType() ||
                                     nodeType.IsSubclassOf(TypeStatementReflector.SyntaxType()) ||
                                     nodeType == EnumStatementReflector.SyntaxType())
                            {
                                object tree = SyntaxNodeAccessor.SyntaxTreeProperty().GetValue(root, null);
                                object nodeSpan = SyntaxNodeAccessor.SpanProperty().GetValue(node, null);
                                object nodeLineSpan = SyntaxTreeAccessor.GetLineSpanMethod().Invoke(tree,
                                    new object[] {nodeSpan, null});
                                object startPosition = FileLinePositionSpanAccessor.StartLinePositionProperty().
                                    GetValue(nodeLineSpan, null);
                                int beginLine = (int) LinePositionAccessor.LineProperty().GetValue(startPosition, null);
                                int beginColumn = (int) LinePositionAccessor.CharacterProperty().
                                    GetValue(startPosition, null);
                                object endPosition = FileLinePositionSpanAccessor.EndLinePositionProperty().
                                    GetValue(nodeLineSpan, null);
                                int line = (int) LinePositionAccessor.LineProperty().GetValue(endPosition, null);
                                int column = (int) LinePositionAccessor.CharacterProperty().
                                    GetValue(endPosition, null);
                                if (region.IsIntersectRegion(beginLine + 1, beginColumn + 1, line + 1, column + 1))
                                {
                                    foundItems.Add(node);
                                }
                            }
                            else if (nodeType == MemberDeclarationCache.NodeType() ||
                                     nodeType.IsSubclassOf(MemberDeclarationCache.NodeType()) ||
                                     nodeType == FieldDeclarationReflector.SyntaxType() ||
                                     nodeType == EnumMemberDeclarationReflector.SyntaxType() ||
                                     nodeType == VbMethodBaseSyntaxReflection.NodeType() ||
                                     nodeType.IsSubclassOf(VbMethodBaseSyntaxReflection.NodeType()))
                            {
                                // Accessor statements are excluded even though they satisfy the
                                // member test above.
                                if (nodeType != AccessorStatementReflector.SyntaxType())
                                {
                                    object tree = SyntaxNodeAccessor.SyntaxTreeProperty().GetValue(root, null);
                                    object nodeSpan = SyntaxNodeAccessor.SpanProperty().GetValue(node, null);
                                    object nodeLineSpan = SyntaxTreeAccessor.GetLineSpanMethod().Invoke(tree,
                                        new object[] {nodeSpan, null});
                                    object startPosition = FileLinePositionSpanAccessor.StartLinePositionProperty().
                                        GetValue(nodeLineSpan, null);
                                    int beginLine = (int) LinePositionAccessor.LineProperty().
                                        GetValue(startPosition, null);
                                    int beginColumn = (int) LinePositionAccessor.CharacterProperty().
                                        GetValue(startPosition, null);
                                    // Members are tested as a single point at their start
                                    // position, so a member matches only when the region covers
                                    // its first character, not any part of its body.
                                    if (region.IsIntersectRegion(beginLine + 1, beginColumn + 1,
                                        beginLine + 1, beginColumn + 1))
                                    {
                                        foundItems.Add(node);
                                    }
                                }
                            }
                        }
                    }
                    if (foundItems != null)
                    {
                        // A count of zero falls through to the final return null.
                        if (foundItems.Count > 0)
                        {
                            object[] allItems = new object[foundItems.Count];
                            foundItems.CopyTo(allItems);
                            return allItems;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// True for member declarations, VB type and enum statements, field and enum member
        /// declarations, VB method bases, and exact enum block or namespace block nodes, minus
        /// accessor statements. The item must not be null, since GetType is called on it directly.
        /// </summary>
        public bool IsSearchableElement(object item)
        {
            Type tType = item.GetType();
            if (tType == MemberDeclarationCache.NodeType() ||
                tType.IsSubclassOf(MemberDeclarationCache.NodeType()) ||
                tType == TypeStatementReflector.SyntaxType() ||
                tType.IsSubclassOf(TypeStatementReflector.SyntaxType()) ||
                tType == EnumStatementReflector.SyntaxType() ||
                tType.IsSubclassOf(EnumStatementReflector.SyntaxType()) ||
                tType == FieldDeclarationReflector.SyntaxType() ||
                tType.IsSubclassOf(FieldDeclarationReflector.SyntaxType()) ||
                tType == EnumMemberDeclarationReflector.SyntaxType() ||
                tType.IsSubclassOf(EnumMemberDeclarationReflector.SyntaxType()) ||
                tType == VbMethodBaseSyntaxReflection.NodeType() ||
                tType.IsSubclassOf(VbMethodBaseSyntaxReflection.NodeType()) ||
                tType == EnumBlockSyntaxAccessor.EnumBlockSyntaxType() ||
                tType == NamespaceBlockReflector.SyntaxType())
            {
                // Accessor statements can match the VB method base test, so they are rejected
                // after the main check.
                if (tType == AccessorStatementReflector.SyntaxType() ||
                    tType.IsSubclassOf(AccessorStatementReflector.SyntaxType()))
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only strict subclasses of the type block syntax match, plus the exact enum block type.
        /// </summary>
        public bool IsTypeLike(object item)
        {
            Type tType = item.GetType();
            return (tType.IsSubclassOf(TypeBlockReflector.SyntaxType()) ||
                    (tType == EnumBlockSyntaxAccessor.EnumBlockSyntaxType()));
        }

        /// <summary>
        /// Matches only the exact namespace declaration or namespace statement types.
        /// </summary>
        public bool IsCallable(object item)
        {
            Type tType = item.GetType();
            return ((tType == NamespaceDeclarationCache.NodeType()) ||
                    (tType == NamespaceStatementReflector.SyntaxType()));
        }

        /// <summary>
        /// Matches C# base type declarations and delegate declarations, and VB type, enum and
        /// delegate statements, each exactly or by subclass.
        /// </summary>
        public bool IsDataMember(object item)
        {
            Type tType = item.GetType();
            return ((tType == CSharpBaseTypeDeclarationSyntaxReflection.NodeType()) ||
                    tType.IsSubclassOf(CSharpBaseTypeDeclarationSyntaxReflection.NodeType()) ||
                    (tType == DelegateDeclarationCache.NodeType()) ||
                    tType.IsSubclassOf(DelegateDeclarationCache.NodeType()) ||
                    (tType == TypeStatementReflector.SyntaxType()) ||
                    tType.IsSubclassOf(TypeStatementReflector.SyntaxType()) ||
                    (tType == EnumStatementReflector.SyntaxType()) ||
                    tType.IsSubclassOf(EnumStatementReflector.SyntaxType()) ||
                    (tType == DelegateStatementReflector.SyntaxType()) ||
                    tType.IsSubclassOf(DelegateStatementReflector.SyntaxType()));
        }

        /// <summary>
        /// Member declarations count unless they are the exact namespace declaration type or a C#
        /// base type declaration, so types are never reported here. Fields, enum members and VB
        /// method bases count too, and accessor statements are then rejected.
        /// </summary>
        public bool IsPropertyLike(object item)
        {
            Type tType = item.GetType();
            if (tType == MemberDeclarationCache.NodeType() ||
                (tType.IsSubclassOf(MemberDeclarationCache.NodeType()) &&
                 tType != NamespaceDeclarationCache.NodeType() &&
                 !tType.IsSubclassOf(CSharpBaseTypeDeclarationSyntaxReflection.NodeType())) ||
                tType == FieldDeclarationReflector.SyntaxType() ||
                tType.IsSubclassOf(FieldDeclarationReflector.SyntaxType()) ||
                tType == EnumMemberDeclarationReflector.SyntaxType() ||
                tType.IsSubclassOf(EnumMemberDeclarationReflector.SyntaxType()) ||
                tType == VbMethodBaseSyntaxReflection.NodeType() ||
                tType.IsSubclassOf(VbMethodBaseSyntaxReflection.NodeType()))
            {
                if (tType == AccessorStatementReflector.SyntaxType() ||
                    tType.IsSubclassOf(AccessorStatementReflector.SyntaxType()))
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Starts with the item itself, so a type node returns itself. A VB block is mapped to its
        /// opening statement, so the result is always a node IsDataMember accepts. Returns null
        /// once the Parent chain runs out.
        /// </summary>
        public object FindEnclosingType(object item)
        {
            Type tType = item.GetType();
            while (tType != null)
            {
                if (IsDataMember(item))
                {
                    return item;
                }
                if (IsTypeLike(item))
                {
                    // Type blocks yield their Begin statement and enum blocks their enum
                    // statement, matching the statement forms that IsDataMember accepts.
                    if (tType.IsSubclassOf(TypeBlockReflector.SyntaxType()))
                    {
                        return TypeBlockReflector.Begin().GetValue(item, null);
                    }
                    if (tType == EnumBlockSyntaxAccessor.EnumBlockSyntaxType())
                    {
                        return EnumBlockSyntaxAccessor.EnumStatementProperty().GetValue(item, null);
                    }
                }
                // Climbing stops when Parent returns null, which ends the loop and yields null.
                item = SyntaxNodeAccessor.ParentProperty().GetValue(item, null);
                if (item == null)
                {
                    break;
                }
                tType = item.GetType();
            }
            return null;
        }

        /// <summary>
        /// Returns the nearest node, the item itself included, whose type is exactly the namespace
        /// declaration or namespace block, or null at the root.
        /// </summary>
        public object FindEnclosingMethod(object item)
        {
            Type tType = item.GetType();
            while (tType != null)
            {
                if (tType == NamespaceDeclarationCache.NodeType() ||
                    tType == NamespaceBlockReflector.SyntaxType())
                {
                    return item;
                }
                item = SyntaxNodeAccessor.ParentProperty().GetValue(item, null);
                if (item == null)
                {
                    break;
                }
                tType = item.GetType();
            }
            return null;
        }
    }
}
