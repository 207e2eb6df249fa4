/*
 * Turns a parsed FunctionDefinition node into a script function object that holds its name, source
 * regions, declaration identifier, parameters and statements. The constructors only create empty
 * collections and store the owning script and parent function. LoadFromNode does all the filling,
 * so Name, Region and the collections stay empty until it runs. It works in this order: regions
 * and identifier, then parameters, then one statement builder per child node. Last, it registers
 * itself with the ParseContext as the parent over its symbol's span.
 */
namespace CodeParsing
{
    using TalreLio.CodeObjectModel.Reflection;
    using System.Collections.Generic;
    
    internal sealed class FunctionDeclaration : IScriptFunction, IScope
    {
        private IScript script;
        private string name;
        private IRegion region;

        public FunctionDeclaration()
        {
            this.Statements = new ScriptStatementCollection();
            this.Parameters = new ScriptParameterCollection();
            this.Variables = new ScriptVariableCollection();
            this.InnerFunctions = new ScriptFunctionCollection();
        }

        public FunctionDeclaration(IScript script, IScriptFunction parentFunction) : this()
        {
            this.script = script;
            this.ParentFunction = parentFunction;
        }

        public IScript ProjectFileScript
        {
            get
            {
                return this.script;
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public IRegion Region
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

        public IIdentifier DeclarationIdentifier { get; set; }

        public IScriptFunction ParentFunction { get; set; }

        public ScriptFunctionCollection InnerFunctions { get; private set; }

        public ScriptParameterCollection Parameters { get; private set; }

        public ScriptVariableCollection Variables { get; private set; }

        public ScriptStatementCollection Statements { get; private set; }

        public void LoadFromNode(FunctionDefinition node, ParseContext visitor)
        {
            // A missing Origin gives an empty name, so the declaration region built below spans
            // zero characters past its start.
            this.name = ((node.Origin == null) ? string.Empty : node.Origin.Name);
            if (node.Symbol != null)
            {
                // Both Y values are stored one higher than the symbol reports, so a StartY of 4 is
                // kept as 5; the X, padding and size values are kept unchanged.
                this.region = new SimpleRegion(node.Symbol.StartX(), node.Symbol.StartY() + 1, node.Symbol.Padding(), node.Symbol.EndX(), node.Symbol.EndY() + 1, node.Symbol.Size());
            }
            IRegion declarationRegion = null;
            if (node.Label != null)
            {
                Handle depth = node.Depth;
                // The declaration region is built only for a positive depth; otherwise the
                // identifier gets a null region.
                if (depth.Value() > 0)
                {
                    // Worked example: with Depth 120, label Padding 20 and name "run" (length 3),
                    // the start values are 101 and 120 and the end values are 104 and 123, so each
                    // end lies past its start by the name length.
                    declarationRegion = new SimpleRegion(node.Label.StartX(), node.Depth.Value() - node.Label.Padding() + 1, node.Depth.Value(), node.Label.EndX(), node.Depth.Value() - node.Label.Padding() + this.name.Length + 1, node.Depth.Value() + this.name.Length);
                }
            }
            // The identifier is created even when the declaration region stayed null.
            this.DeclarationIdentifier = new MemoryIdentifier(this.name, declarationRegion, this, IdentifierType.Function);
            var parameters = node.Parameters;
            if (parameters != null)
            {
                // Each parameter node becomes a ParameterDeclaration2 owned by this function, in
                // the node's order; a null or empty list leaves Parameters empty.
                if (parameters.Count > 0)
                {
                    for (var index = 0; index < parameters.Count; index++)
                    {
                        var parameterNode = parameters[index];
                        this.Parameters.Add(new ParameterDeclaration2(this.script, this, parameterNode));
                    }
                }
            }
            // Statements come from enumerating node.Root.Owner, and each child gets its own fresh
            // builder whose Build runs before it is added.
            IEnumerator<Node> enumerator = node.Root.Owner.Enumerate().GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    var child = enumerator.Current;
                    var builder = new ScriptStatementBuilder(this.script, this, null);
                    builder.Build<Node>(child, visitor);
                    this.Statements.Add(builder);
                }
            }
            finally
            {
                // Disposal sits in the finally block, so the enumerator is released even when a
                // Build call throws.
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
            if (node.Symbol != null)
            {
                // The last argument is true only when the symbol's StartX equals its EndX.
                visitor.AssignParent(node.Symbol.StartX(), node.Symbol.EndX(), this, node.Symbol.StartX() == node.Symbol.EndX());
            }
        }
    }
}
