/*
 * Builds declaration objects for TypeScript statements from a parsed syntax tree. A shared base
 * class reads a statement's name, qualified name, decorators, source range, identifier,
 * heritage-clause base types, JSDoc comments and members. Sealed subclasses for interfaces, enums
 * and functions add their own data and then delegate to it. Interface and function declarations
 * first turn the statement's type parameters into TypeParameterDeclaration objects, which read
 * only a name and a range. Member statements are handed back to the compilation unit, with the
 * current declaration passed along.
 */
using System.Collections.Generic;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Parser.TypeScript.TSObjectModel;
using MemoryIdentifier = CodeParsing.MemoryIdentifier;
using SimpleRegion = CodeParsing.SimpleRegion;

namespace Parsing
{
    /// <summary>
    /// Interface declaration that keeps its type parameters in TypeParameters, in source order.
    /// </summary>
    sealed class InterfaceDeclaration2 : TypeScriptDeclaration, ITypeScriptInterface, ITypeScriptType, IScope
    {
        public InterfaceDeclaration2(ITypeScriptCompilationUnit compilationUnit,
                ITypeScriptNamespace codeNamespace,
                ITypeScriptType parentType)
            : base(compilationUnit, codeNamespace, parentType)
        {
        }

        public TypeScriptTypeCollection TypeParameters { get; } = new TypeScriptTypeCollection();

        /// <summary>
        /// Type parameters are created before base.LoadFromStatement runs. They get this
        /// declaration's Namespace and Parent rather than the declaration itself, and they are
        /// built before this declaration's own name is read.
        /// </summary>
        public override void LoadFromStatement(Statement ctx)
        {
            if (ctx.typeparameters != null)
            {
                foreach (TypeParameter typeCtx in ctx.typeparameters)
                {
                    TypeParameterDeclaration type = new TypeParameterDeclaration(Unit, Namespace, Parent);
                    type.LoadFromTypeParameter(typeCtx);
                    TypeParameters.Add(type);
                }
            }

            base.LoadFromStatement(ctx);
        }
    }
}
namespace Parsing
{
    /// <summary>
    /// Enum declaration that adds nothing to the base loading; its override only delegates.
    /// </summary>
    sealed class EnumDeclaration3 : TypeScriptDeclaration, ITypeScriptEnum, ITypeScriptType, IScope
    {
        public EnumDeclaration3(ITypeScriptCompilationUnit compilationUnit,
                ITypeScriptNamespace codeNamespace,
                ITypeScriptType parentType)
            : base(compilationUnit, codeNamespace, parentType)
        {
        }

        public override void LoadFromStatement(Statement ctx)
        {
            base.LoadFromStatement(ctx);
        }
    }
}
namespace Parsing
{
    /// <summary>
    /// Function declaration that implements ITypeScriptClass. Its Variables and Statements
    /// collections start empty, and LoadFromStatement does not fill them: it only loads type
    /// parameters and then the base data.
    /// </summary>
    sealed class FunctionDeclaration2 : TypeScriptDeclaration, ITypeScriptClass, ITypeScriptType, IScope
    {
        public FunctionDeclaration2(ITypeScriptCompilationUnit compilationUnit,
                ITypeScriptNamespace codeNamespace,
                ITypeScriptType parentType)
            : base(compilationUnit, codeNamespace, parentType)
        {
        }

        public TypeScriptTypeCollection TypeParameters { get; } = new TypeScriptTypeCollection();

        public TypeScriptVariableCollection Variables { get; } = new TypeScriptVariableCollection();

        public TypeScriptStatementCollection Statements { get; } = new TypeScriptStatementCollection();

        public override void LoadFromStatement(Statement ctx)
        {
            if (ctx.typeparameters != null)
            {
                foreach (TypeParameter typeCtx in ctx.typeparameters)
                {
                    TypeParameterDeclaration type = new TypeParameterDeclaration(Unit, Namespace, Parent);
                    type.LoadFromTypeParameter(typeCtx);
                    TypeParameters.Add(type);
                }
            }

            base.LoadFromStatement(ctx);
        }
    }
}
namespace Parsing
{
    /// <summary>
    /// Base declaration shared by all the declaration kinds. Name, FullyQualifiedName, Region,
    /// DeclarationIdentifier and Decorators stay null until LoadFromStatement sets them, while
    /// BaseTypes and Members start as empty collections.
    /// </summary>
    class TypeScriptDeclaration : ITypeScriptType, IScope
    {
        private ITypeScriptCompilationUnit fileUnit;

        private ITypeScriptType parent;

        private ITypeScriptNamespace codeNamespace;

        /// <summary>
        /// Stays null unless the statement has decorators, so Decorators can return null. When
        /// decorators are present, a fresh list replaces any earlier one.
        /// </summary>
        private List<IRegion> decoratorDeclarations = null;

        private List<string> baseTypes = new List<string>();

        private TypeScriptMemberCollection members = new TypeScriptMemberCollection();

        /// <summary>
        /// Leaves the compilation unit, namespace and parent null. LoadFromStatement needs a unit
        /// once the statement carries JSDoc or members.
        /// </summary>
        public TypeScriptDeclaration()
        {
        }

        public TypeScriptDeclaration(ITypeScriptCompilationUnit compilationUnit,
                ITypeScriptNamespace codeNamespace,
                ITypeScriptType parentType)
            : this()
        {
            fileUnit = compilationUnit;
            this.codeNamespace = codeNamespace;
            parent = parentType;
        }

        public ITypeScriptCompilationUnit Unit
        {
            get { return fileUnit; }
        }

        public ITypeScriptNamespace Namespace
        {
            get { return codeNamespace; }
        }

        /// <summary>
        /// Parent can be changed after loading, but FullyQualifiedName is computed only inside
        /// LoadFromStatement, so a later change does not alter it.
        /// </summary>
        public ITypeScriptType Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
            }
        }

        protected internal string declaredName;

        public string Name
        {
            get { return declaredName; }
        }

        protected internal string qualifiedName;

        public string FullyQualifiedName
        {
            get { return qualifiedName; }
        }

        protected internal IRegion regionValue;

        public IRegion Region
        {
            get
            {
                return regionValue;
            }
            set
            {
                regionValue = value;
            }
        }

        private IIdentifier identifier;

        public IIdentifier DeclarationIdentifier
        {
            get
            {
                return identifier;
            }
            set
            {
                identifier = value;
            }
        }

        public List<IRegion> Decorators => decoratorDeclarations;

        public List<string> BaseTypes => baseTypes;

        public TypeScriptMemberCollection Members => members;

        public virtual void LoadFromStatement(Statement ctx)
        {
            // escapedText is preferred over text, and a statement with no name node leaves
            // declaredName null.
            declaredName = ctx.name?.escapedText ?? ctx.name?.text;

            // The parent takes precedence over the namespace, and the bare name is used when there
            // is neither. A parent with full name "A.B" and a declaration named "C" give "A.B.C".
            if (parent != null)
            {
                qualifiedName = $"{parent.FullyQualifiedName}.{declaredName}";
            }
            else if (codeNamespace != null)
            {
                qualifiedName = $"{codeNamespace.FullyQualifiedName}.{declaredName}";
            }
            else
            {
                qualifiedName = declaredName;
            }

            // A decorator's range starts at its expression's pos when it has an expression,
            // otherwise at the decorator's own pos, and always ends at the decorator's end. For
            // pos 10 and end 20 the stored values are 11 and 21.
            if (ctx.decorators != null)
            {
                decoratorDeclarations = new List<IRegion>();

                foreach (Statement decoratorCtx in ctx.decorators)
                {
                    if (decoratorCtx.expression != null)
                    {
                        decoratorDeclarations.Add(new SimpleRegion(-1, -1, decoratorCtx.expression.pos + 1, -1, -1, decoratorCtx.end + 1));
                    }
                    else
                    {
                        decoratorDeclarations.Add(new SimpleRegion(-1, -1, decoratorCtx.pos + 1, -1, -1, decoratorCtx.end + 1));
                    }
                }
            }

            // The whole declaration range uses the same +1 shift on pos and end, stored in the
            // third and sixth SimpleRegion slots. The other slots are -1.
            regionValue = new SimpleRegion(-1, -1, ctx.pos + 1, -1, -1, ctx.end + 1);
            // The identifier range comes from ctx.name with the same +1 shift; a declaration
            // without a name has no identifier.
            if (ctx.name != null)
            {
                DeclarationIdentifier = new MemoryIdentifier(declaredName,
                                                       new SimpleRegion(-1, -1, ctx.name.pos + 1, -1, -1, ctx.name.end + 1),
                                                       this,
                                                       IdentifierType.Declaration);
            }

            // Names from every heritage clause go into one BaseTypes list without recording which
            // clause they came from. A type whose expression has neither escapedText nor text is
            // skipped.
            if (ctx.heritageClauses != null)
            {
                foreach (HeritageClause heritageClauseCtx in ctx.heritageClauses)
                {
                    if (heritageClauseCtx.types != null)
                    {
                        foreach (HeritageClauseType heritageClauseTypeCtx in heritageClauseCtx.types)
                        {
                            if (heritageClauseTypeCtx.expression != null)
                            {
                                if (heritageClauseTypeCtx.expression.escapedText != null
                                    || heritageClauseTypeCtx.expression.text != null)
                                {
                                    BaseTypes.Add(heritageClauseTypeCtx.expression.escapedText
                                                  ?? heritageClauseTypeCtx.expression.text);
                                }
                            }
                        }
                    }
                }
            }

            // Each JSDoc node becomes a JsDocComment owned by this declaration. It is added to the
            // compilation unit's comment list rather than kept on the declaration.
            if (ctx.jsDoc != null)
            {
                if (ctx.jsDoc.Count > 0)
                {
                    foreach (var jsDocCtx in ctx.jsDoc)
                    {
                        JsDocComment comment = new JsDocComment(jsDocCtx, this);
                        fileUnit.Comments.Add(comment);
                    }
                }
            }

            // Members are built last, after qualifiedName is set, and this declaration is passed
            // as their parent. The cast requires the unit to be a TypeScriptCompilationUnit,
            // otherwise an InvalidCastException is thrown.
            if (ctx.members != null)
            {
                if (ctx.members.Count > 0)
                {
                    ((TypeScriptCompilationUnit) fileUnit).BuildMembers(ctx.members, Namespace, this);
                }
            }
        }
    }
}
namespace Parsing
{
    sealed class TypeParameterDeclaration : TypeScriptDeclaration, ITypeScriptTypeParameter, ITypeScriptType, IScope
    {
        public TypeParameterDeclaration(ITypeScriptCompilationUnit compilationUnit,
                ITypeScriptNamespace codeNamespace,
                ITypeScriptType parentType)
            : base(compilationUnit, codeNamespace, parentType)
        {
        }

        /// <summary>
        /// Sets only the name and the range, in the same +1 offset layout as LoadFromStatement.
        /// </summary>
        public void LoadFromTypeParameter(TypeParameter ctx)
        {
            // Because LoadFromStatement is not run, a type parameter's FullyQualifiedName stays
            // null.
            declaredName = ctx.name?.escapedText ?? ctx.name?.text;
            regionValue = new SimpleRegion(-1, -1, ctx.pos + 1, -1, -1, ctx.end + 1);
        }
    }
}
