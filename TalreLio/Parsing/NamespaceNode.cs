/*
 * Represents a TypeScript namespace in the code object model. It holds its name, its dotted full
 * name and its source region, plus child collections for namespaces, types, members and variables.
 * InitializeFromStatement fills these from a parsed statement. It then passes the statement's body
 * back to the owning compilation unit, which builds the nested declarations with this node as
 * their scope. The parent namespace must be set first, either through the constructor or
 * SetParentNamespace, because the full name is derived from it at that point.
 */
using System.Linq;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Parser.TypeScript.TSObjectModel;
using System.Xml.Serialization;
using SimpleRegion = CodeParsing.SimpleRegion;

namespace Parsing
{
    sealed class NamespaceNode : ITypeScriptNamespace, IScope
    {
        ITypeScriptCompilationUnit compilationUnit;
        string name;
        string fullyQualifiedName;
        IRegion region;
        ITypeScriptNamespace parentNamespace;
        TypeScriptNamespaceCollection namespaces;
        TypeScriptTypeCollection types;
        TypeScriptMemberCollection members;
        TypeScriptVariableCollection variables;
        IIdentifier declarationIdentifier;

        public NamespaceNode()
        {
        }

        /// <summary>
        /// The parameterless constructor leaves the unit and parent null. A node built that way
        /// gets a full name equal to its bare name and cannot build child statements.
        /// </summary>
        public NamespaceNode(ITypeScriptCompilationUnit ts_parsed_unit, ITypeScriptNamespace ns)
            :this()
        {
            this.compilationUnit = ts_parsed_unit;
            this.parentNamespace = ns;
        }

        public TalreLio.CodeObjectModel.Reflection.ITypeScriptCompilationUnit Unit
        {
            get { return this.compilationUnit; }
        }

        public string Name
        {
            get { return this.name; }
        }

        public string FullyQualifiedName
        {
            get { return this.fullyQualifiedName; }
        }

        public TalreLio.CodeObjectModel.Reflection.IRegion Region
        {
            get
            {
                return this.region;
            }
            set
            {
                this.region = value;
            }
        }

        public TalreLio.CodeObjectModel.Reflection.IIdentifier DeclarationIdentifier
        {
            get
            {
                return this.declarationIdentifier;
            }
            set
            {
                this.declarationIdentifier = value;
            }
        }

        public ITypeScriptNamespace ParentNamespace
        {
            get { return this.parentNamespace; }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetParentNamespace(ITypeScriptNamespace value) { parentNamespace = value; }

        /// <summary>
        /// Each collection is created on first access, so a namespace that never receives children
        /// allocates nothing.
        /// </summary>
        public TypeScriptNamespaceCollection Namespaces
        {
            get
            {
                if (this.namespaces == null)
                {
                    this.namespaces = new TypeScriptNamespaceCollection();
                }
                return this.namespaces;
            }
        }

        public TypeScriptTypeCollection Types
        {
            get
            {
                if (this.types == null)
                {
                    this.types = new TypeScriptTypeCollection();
                }
                return this.types;
            }
        }

        public TypeScriptMemberCollection Members
        {
            get
            {
                if (this.members == null)
                {
                    this.members = new TypeScriptMemberCollection();
                }
                return this.members;
            }
        }

        public TypeScriptVariableCollection Variables
        {
            get
            {
                if (this.variables == null)
                {
                    this.variables = new TypeScriptVariableCollection();
                }
                return this.variables;
            }
        }

        public void InitializeFromStatement(Statement n)
        {
            // Prefers escapedText and falls back to text. If the statement has no name node, the
            // name stays null.
            this.name = n.name != null ? n.name.escapedText ?? n.name.text : null;
            if(this.ParentNamespace != null)
            {
                // For example, a parent named "A.B" and a name "C" give "A.B.C". If the parent's
                // full name is null, string.Concat treats it as empty, so the result is ".C".
                this.fullyQualifiedName = string.Concat(this.ParentNamespace.FullyQualifiedName, ".", this.name);
            }
            else
            {
                this.fullyQualifiedName = this.name;
            }
            // Both parsed offsets are shifted up by one. For example, a statement with pos 0 and
            // end 20 gets a region from 1 to 21. The other four fields are set to -1.
            this.region = new SimpleRegion(-1, -1, n.pos + 1, -1, -1, n.end + 1);
            if (n.body != null && n.body.statements != null)
            {
                if (n.body.statements.Count > 0)
                {
                    ((TypeScriptCompilationUnit)this.Unit).BuildStatements(n.body.statements, this, null, null);
                }
            }
        }
    }
}
