/*
 * Represents a declared variable, either local to a function or at class level, depending on
 * whether a parent function was supplied. The constructor stores only the owning script, function
 * and statement. LoadFromNode must run afterwards to set the name, regions, identifier and
 * optional initializer. Class-level variables also register themselves with the ParseContext
 * there.
 */
namespace CodeParsing
{
    using TalreLio.CodeObjectModel.Reflection;
    using System;
    
    internal sealed class VariableDeclaration2 : IScriptVariable, IScope, IComparable
    {
        private IScript script;
        private string name;
        private IScriptStatement parentStatement;
        private IScriptFunction parentFunction;
        private IRegion region;

        public VariableDeclaration2()
        {
        }

        public VariableDeclaration2(IScript script, IScriptFunction parentFunction, IScriptStatement parentStatement)
        {
            this.script = script;
            this.parentFunction = parentFunction;
            this.parentStatement = parentStatement;
        }

        public IScript ProjectFileScript
        {
            get
            {
                return this.script;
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

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public IIdentifier DeclarationIdentifier { get; set; }

        public IScriptExpression InitExpression { get; set; }

        public IScriptStatement ParentStatement
        {
            get
            {
                return this.parentStatement;
            }
        }

        public IScriptFunction ParentFunction
        {
            get
            {
                return this.parentFunction;
            }
        }

        int IComparable.CompareTo(object obj)
        {
            // Always throws, so these objects cannot be sorted through IComparable.
            throw new NotSupportedException();
        }

        public void LoadFromNode(NamedItem node, ParseContext visitor)
        {
            TypedItem localVariableNode;
            // Only TypedItem nodes get an InitExpression, built from their ItemType; for other
            // nodes the property keeps whatever value it already had.
            if (node is TypedItem)
            {
                localVariableNode = (TypedItem)node;
                this.InitExpression = new ExpressionNode(this.script, this);
                ((ExpressionNode)this.InitExpression).Build(localVariableNode.ItemType, visitor);
            }
            // A missing Declared gives the name "?", so the declaration region below is one
            // character wide.
            this.name = (node.Declared == null) ? "?" : node.Declared.Name;
            IRegion declarationRegion = null;
            if (node.Symbol != null)
            {
                this.Region = new SimpleRegion(node.Symbol.StartX(), node.Symbol.StartY() + 1, node.Symbol.Padding(), node.Symbol.EndX(), node.Symbol.EndY() + 1, node.Symbol.Size());
                // Worked example: with StartY 2, Padding 10 and name "total", the declaration
                // region runs from 3 and 10 to 8 and 15; StartX is used for both ends.
                declarationRegion = new SimpleRegion(node.Symbol.StartX(), node.Symbol.StartY() + 1, node.Symbol.Padding(), node.Symbol.StartX(), node.Symbol.StartY() + this.name.Length + 1, node.Symbol.Padding() + this.name.Length);
            }
            // A null parent function marks the identifier as ClassVariable; otherwise it is
            // Variable.
            this.DeclarationIdentifier = new MemoryIdentifier(this.name, declarationRegion, this, (this.parentFunction == null) ? IdentifierType.ClassVariable : IdentifierType.Variable);
            if (node.Symbol != null)
            {
                // Only class-level variables are registered as parent over their span here, with
                // the flag always true.
                if (this.ParentFunction == null)
                {
                    visitor.AssignParent(node.Symbol.StartX(), node.Symbol.EndX(), this, true);
                }
            }
        }
    }
}
