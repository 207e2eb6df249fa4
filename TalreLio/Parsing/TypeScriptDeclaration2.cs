/*
 * Builds the object model for one TypeScript declaration from a parser node. ReadStatement takes
 * statement nodes and ReadMember takes member nodes, and both run the same steps. A read sets the
 * simple name, qualifies it by the parent type or else the namespace, records the decorator,
 * whole-node and name regions, ORs access and static keywords into the modifier flags, wraps the
 * node's type as the return type, and adds any JSDoc blocks to the unit's comment list. Subclasses
 * override the reads to gather extra data and then call the base read.
 */
using System.Collections.Generic;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Parser.TypeScript;
using TalreLio.Parser.TypeScript.TSObjectModel;
using MemoryIdentifier = CodeParsing.MemoryIdentifier;
using SimpleRegion = CodeParsing.SimpleRegion;

namespace Parsing
{
    internal class TypeScriptDeclaration2 : ITypeScriptMember
    {
        private ITypeScriptCompilationUnit unit;
        private MemberModifiers modifiers;
        private ITypeScriptType parent;
        private ITypeScriptReturnType returnType;
        private ITypeScriptNamespace @namespace;
        /// <summary>
        /// Stays null until a read finds decorators on the node, so Decorators returns null for an
        /// undecorated declaration.
        /// </summary>
        private List<IRegion> decorators;

        /// <summary>
        /// These three are filled only by a read; before any read the name, region and qualified
        /// name are null.
        /// </summary>
        protected internal string declaredName;
        protected internal IRegion sourceRegion;
        protected internal string fullyQualifiedName;
        private IIdentifier declarationIdentifier;
        private TypeScriptVariableCollection variables;
        private TypeScriptStatementCollection statements;

        /// <summary>
        /// Creates the empty variable and statement collections but leaves unit, namespace and
        /// parent null, so a read that meets JSDoc would fail on Unit.Comments.
        /// </summary>
        public TypeScriptDeclaration2()
        {
            this.statements = new TypeScriptStatementCollection();
            this.variables = new TypeScriptVariableCollection();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the collections exist before the context is
        /// stored.
        /// </summary>
        public TypeScriptDeclaration2(ITypeScriptCompilationUnit unit, ITypeScriptNamespace nameSpace, ITypeScriptType parent)
            : this()
        {
            this.unit = unit;
            this.@namespace = nameSpace;
            this.parent = parent;
        }

        public ITypeScriptCompilationUnit Unit
        {
            get { return unit; }
        }

        public ITypeScriptNamespace Namespace
        {
            get { return @namespace; }
        }

        /// <summary>
        /// The qualified name is computed from Parent only during a read, so setting Parent
        /// afterwards does not change FullyQualifiedName.
        /// </summary>
        public ITypeScriptType Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        public ITypeScriptReturnType ReturnType
        {
            get { return returnType; }
            set { returnType = value; }
        }

        public string Name
        {
            get { return declaredName; }
        }

        public string FullyQualifiedName
        {
            get { return fullyQualifiedName; }
        }

        public List<IRegion> Decorators
        {
            get { return decorators; }
        }

        public IRegion Region
        {
            get { return sourceRegion; }
            set { sourceRegion = value; }
        }
        public IIdentifier DeclarationIdentifier
        {
            get { return declarationIdentifier; }
            set { declarationIdentifier = value; }
        }

        public TypeScriptVariableCollection Variables
        {
            get { return variables; }
        }

        public TypeScriptStatementCollection Statements
        {
            get { return statements; }
        }

        public MemberModifiers Modifiers
        {
            get { return modifiers; }
            set { modifiers = value; }
        }

        /// <summary>
        /// Fills this declaration from a statement node; ReadMember performs the same steps for
        /// member nodes, so a change to one usually belongs in both.
        /// </summary>
        public virtual void ReadStatement(Statement n)
        {
            // escapedText is preferred and text is the fallback; a node without a name gives a
            // null name.
            declaredName = n.name == null ? null : n.name.escapedText ?? n.name.text;

            // A parent type takes precedence over the namespace. For example, parent "A.B" and
            // name "f" give "A.B.f", namespace "N" alone gives "N.f", and neither gives "f". A
            // null name yields a trailing dot, such as "A.B.".
            if (parent != null)
                fullyQualifiedName = parent.FullyQualifiedName + "." + declaredName;
            else if (@namespace != null)
                fullyQualifiedName = @namespace.FullyQualifiedName + "." + declaredName;
            else
                fullyQualifiedName = declaredName;

            // Each read builds a new list, so decorators from an earlier read are dropped. A
            // decorator with an expression starts at the expression's position rather than the
            // decorator node's position, and both cases end at the node's end.
            if (n.decorators != null)
            {
                decorators = new List<IRegion>();
                foreach (var node in n.decorators)
                {
                    if (node.expression != null)
                        decorators.Add(new SimpleRegion(-1, -1,
                                                                node.expression.pos + 1, -1, -1,
                                                                node.end + 1));
                    else
                        decorators.Add(new SimpleRegion(-1, -1,
                                                                node.pos + 1, -1, -1,
                                                                node.end + 1));

                }
            }

            // Parser offsets are shifted by one and placed in the offset slots, with -1 in the
            // line and column slots; the same layout is used for every region built here.
            sourceRegion = new SimpleRegion(-1, -1,
                                              n.pos + 1, -1, -1,
                                              n.end + 1);

            // The identifier is created only when a name node exists; it spans just the name and
            // points back to this declaration as a Declaration.
            if (n.name != null)
            {
                DeclarationIdentifier = new MemoryIdentifier(declaredName,
                                                                      new SimpleRegion(-1, -1,
                                                                                               n.name.pos + 1, -1,
                                                                                               -1, n.name.end + 1),
                                                                      this, IdentifierType.Declaration);
            }
            // Flags are ORed into the existing value and never cleared, so a second read keeps
            // flags from the first. Keywords other than public, private, protected and static are
            // ignored.
            if (n.modifiers != null)
            {
                foreach (Modifier modifier in n.modifiers)
                {
                    if (modifier.kind == SyntaxKind.PublicKeyword)
                    {
                        modifiers |= MemberModifiers.Public;
                    }
                    else if (modifier.kind == SyntaxKind.PrivateKeyword)
                    {
                        modifiers |= MemberModifiers.Private;
                    }
                    else if (modifier.kind == SyntaxKind.ProtectedKeyword)
                    {
                        modifiers |= MemberModifiers.Protected;
                    }
                    else if (modifier.kind == SyntaxKind.StaticKeyword)
                    {
                        modifiers |= MemberModifiers.Static;
                    }
                }
            }

            // A ReturnTypeInfo is created on every read, whether or not the node has a type
            // annotation.
            returnType = new ReturnTypeInfo(n.type);

            // A null list and an empty list both add nothing. Each block becomes a JsDocComment
            // tied to this declaration and appended to the unit's shared comment list, which
            // requires Unit to be non-null.
            if (n.jsDoc != null)
            {

                if(n.jsDoc.Count>0)
                {
                    foreach (var doc in n.jsDoc)
                    {
                        var comment = new JsDocComment(doc, this);
                        Unit.Comments.Add(comment);
                    }
                }
            }
        }

        /// <summary>
        /// Member-node counterpart of ReadStatement, with the same name, qualification, region,
        /// modifier, type and JSDoc steps.
        /// </summary>
        public virtual void ReadMember(Member n)
        {
            declaredName = n.name == null ? null : n.name.escapedText ?? n.name.text;

            if (parent != null)
                fullyQualifiedName = parent.FullyQualifiedName + "." + declaredName;
            else if (@namespace != null)
                fullyQualifiedName = @namespace.FullyQualifiedName + "." + declaredName;
            else
                fullyQualifiedName = declaredName;

            // As in ReadStatement, the list is replaced on each read, and the start comes from the
            // expression when one is present.
            if (n.decorators != null)
            {
                decorators = new List<IRegion>();
                foreach (var node in n.decorators)
                {
                    if (node.expression != null)
                        decorators.Add(new SimpleRegion(-1, -1,
                                                                node.expression.pos + 1, -1, -1,
                                                                node.end + 1));
                    else
                        decorators.Add(new SimpleRegion(-1, -1,
                                                                node.pos + 1, -1, -1,
                                                                node.end + 1));

                }
            }

            sourceRegion = new SimpleRegion(-1, -1,
                                              n.pos + 1, -1, -1,
                                              n.end + 1);

            if (n.name != null)
            {
                DeclarationIdentifier = new MemoryIdentifier(declaredName,
                                                                      new SimpleRegion(-1, -1,
                                                                                               n.name.pos + 1, -1,
                                                                                               -1, n.name.end + 1),
                                                                      this, IdentifierType.Declaration);
            }
            // Modifier flags accumulate across reads here too.
            if (n.modifiers != null)
            {
                foreach (Modifier modifier in n.modifiers)
                {
                    if (modifier.kind == SyntaxKind.PublicKeyword)
                    {
                        modifiers |= MemberModifiers.Public;
                    }
                    else if (modifier.kind == SyntaxKind.PrivateKeyword)
                    {
                        modifiers |= MemberModifiers.Private;
                    }
                    else if (modifier.kind == SyntaxKind.ProtectedKeyword)
                    {
                        modifiers |= MemberModifiers.Protected;
                    }
                    else if (modifier.kind == SyntaxKind.StaticKeyword)
                    {
                        modifiers |= MemberModifiers.Static;
                    }
                }
            }

            returnType = new ReturnTypeInfo(n.type);

            // Appends to the unit's comments, so reading the same member twice adds its JSDoc
            // twice.
            if (n.jsDoc != null)
            {
                
                if (n.jsDoc.Count > 0)
                {
                    foreach (var doc in n.jsDoc)
                    {
                        var comment = new JsDocComment(doc, this);
                        Unit.Comments.Add(comment);
                    }
                }
            }
        }
    }
}
