/*
 * Builds a statement tree for a parsed script from syntax nodes. Build picks a handler by the
 * node's runtime type. Each handler sets the statement kind, records the source region, and fills
 * three lists: condition or operand expressions, nested child statements, and declared variables.
 * Child statements are new builders that share the same script and enclosing function and take
 * this builder as their parent. Function declarations are not kept here; they go to the enclosing
 * function or to the script, and some variable declarations are also copied there.
 */
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    internal sealed class ScriptStatementBuilder : IScriptStatement, IScriptBlock, IScope
    {
        /// <summary>
        /// Creates the three collections, so they are never null on any builder. The script,
        /// function and parent fields stay null unless the three-argument constructor is used.
        /// </summary>
        public ScriptStatementBuilder()
        {
            expressions = new ScriptExpressionCollection();
            statements = new ScriptStatementCollection();
            variableCollection = new ScriptVariableCollection();
        }

        /// <summary>
        /// Every nested builder is created through this constructor. It passes on the same script
        /// and enclosing function, with the creating builder as the parent, and chains to the
        /// parameterless constructor so the collections exist before Build runs.
        /// </summary>
        public ScriptStatementBuilder(IScript csharpscript, IScriptFunction parentfunction,
            IScriptStatement parentstatement)
            : this()
        {
            this.csharpscript = csharpscript;
            this.parentfunction = parentfunction;
            this.parentstatement = parentstatement;
        }

        /// <summary>
        /// Stays null until a handler finds a node with a non-null Symbol. The public setter lets
        /// code outside this class replace it.
        /// </summary>
        public IRegion Region
        {
            get => region;
            set => region = value;
        }

        public ScriptStatementCollection Statements => statements;

        public ScriptStatementType StatementType => statementtype;

        public IScriptFunction ParentFunction => parentfunction;

        public IScriptStatement ParentStatement => parentstatement;

        public ScriptVariableCollection Variables => variableCollection;

        public ScriptExpressionCollection Expressions => expressions;

        /// <summary>
        /// The type tests run in order and the first match wins, so a node type that derives from a
        /// type tested later is handled by the earlier branch. A null node, or a node of an
        /// unlisted type, leaves the builder untouched: the statement type keeps its default value,
        /// there is no region, and all lists are empty. The cast through object is needed because T
        /// is an unconstrained generic.
        /// </summary>
        public void Build<T>(T node, ParseContext context)
        {
            if (node == null) return;

            if (node is LiteralNode) parseliteralnode((LiteralNode)(object)node, context);
            else if (node is FunctionNode) parsefunctionnode((FunctionNode)(object)node, context);
            else if (node is ArgumentListNode) parseargumentlistnode((ArgumentListNode)(object)node, context);
            else if (node is ValueNode) parsevaluenode((ValueNode)(object)node, context);
            else if (node is ConstantNode) parseconstantnode((ConstantNode)(object)node, context);
            else if (node is IfNode) parseifnode((IfNode)(object)node, context);
            else if (node is RootNode) parserootnode((RootNode)(object)node, context);
            else if (node is LambdaNode) parselambdanode((LambdaNode)(object)node, context);
            else if (node is ContainerNode) parsecontainernode((ContainerNode)(object)node, context);
            else if (node is JoinNode) parsejoinnode((JoinNode)(object)node, context);
            else if (node is OrderNode) parseordernode((OrderNode)(object)node, context);
            else if (node is AssignNode) parseassignnode((AssignNode)(object)node, context);
            else if (node is SequenceNode) parsesequencenode((SequenceNode)(object)node, context);
            else if (node is WrapperNode) parsewrappernode((WrapperNode)(object)node, context);
            else if (node is GuardNode) parseguardnode((GuardNode)(object)node, context);
            else if (node is BlockNode) parseblocknode((BlockNode)(object)node, context);
            else if (node is NamedNode) parsenamednode((NamedNode)(object)node, context);
            else if (node is LocalNode) parselocalnode((LocalNode)(object)node, context);
        }

        /// <summary>
        /// A literal becomes an Expression statement with exactly one expression, built from
        /// node.Constant, and no children.
        /// </summary>
        void parseliteralnode(LiteralNode node, ParseContext context)
        {
            statementtype = ScriptStatementType.Expression;

            parsecsharpstatementregion(node);

            ExpressionNode expression = new ExpressionNode(csharpscript, this);
            expression.Build(node.Constant, context);

            expressions.Add(expression);
        }

        /// <summary>
        /// Each child of the root becomes its own nested statement, in enumeration order.
        /// Statements[i] matches the i-th child. An empty root gives a Block with no children.
        /// </summary>
        void parserootnode(RootNode node, ParseContext context)
        {
            statementtype = ScriptStatementType.Block;

            parsecsharpstatementregion(node);

            foreach (Node child in node.Owner.Enumerate())
            {
                ScriptStatementBuilder statement = new ScriptStatementBuilder(csharpscript, parentfunction, this);
                statement.Build(child, context);

                statements.Add(statement);
            }
        }

        /// <summary>
        /// The function is stored in the enclosing function's InnerFunctions when there is one, and
        /// in the script's Functions otherwise. It is not stored in this statement's lists. The
        /// statement gets only a Function type and a region, so the declaration can only be reached
        /// through the function or the script.
        /// </summary>
        void parsefunctionnode(FunctionNode node, ParseContext context)
        {
            statementtype = ScriptStatementType.Function;

            parsecsharpstatementregion(node);

            FunctionDeclaration function = new FunctionDeclaration(csharpscript, parentfunction);
            function.LoadFromNode(node.Definition, context);

            if (parentfunction != null) parentfunction.InnerFunctions.Add(function);
            else csharpscript.Functions.Add(function);
        }

        /// <summary>
        /// Each argument becomes a declaration that is added to this statement's Variables and also
        /// to the enclosing function's Variables, or to the script's Variables at top level. At top
        /// level the declaration gets a null parent statement; inside a function it gets this
        /// builder as its parent.
        /// </summary>
        void parseargumentlistnode(ArgumentListNode node, ParseContext context)
        {
            statementtype = ScriptStatementType.Variable;

            parsecsharpstatementregion(node);

            foreach (ArgumentEntry entry in node.Arguments)
            {
                VariableDeclaration2 declaration = new VariableDeclaration2(csharpscript, parentfunction,
                    parentfunction != null ? this : null);
                declaration.LoadFromNode(entry.Argument, context);

                variableCollection.Add(declaration);

                if (parentfunction != null) parentfunction.Variables.Add(declaration);
                else csharpscript.Variables.Add(declaration);
            }
        }

        /// <summary>
        /// Only the statement type and region are set. No expressions or children are created.
        /// </summary>
        void parseconstantnode(ConstantNode node, ParseContext context)
        {
            statementtype = ScriptStatementType.Break;

            parsecsharpstatementregion(node);
        }

        /// <summary>
        /// The single expression comes from node.Value.
        /// </summary>
        void parsevaluenode(ValueNode node, ParseContext context)
        {
            statementtype = ScriptStatementType.Return;

            parsecsharpstatementregion(node);

            ExpressionNode expression = new ExpressionNode(csharpscript, this);
            expression.Build(node.Value, context);

            expressions.Add(expression);
        }

        /// <summary>
        /// The parameters come first, then node.Body.Root, each as its own child statement. If both
        /// exist, index 0 holds the parameters and index 1 the body. If only one exists, it is at
        /// index 0.
        /// </summary>
        void parselambdanode(LambdaNode node, ParseContext context)
        {
            statementtype = ScriptStatementType.Try;

            parsecsharpstatementregion(node);

            if (node.Parameters != null)
            {
                ScriptStatementBuilder statement = new ScriptStatementBuilder(csharpscript, parentfunction, this);
                statement.Build(node.Parameters, context);

                statements.Add(statement);
            }

            if (node.Body != null)
            {
                ScriptStatementBuilder statement = new ScriptStatementBuilder(csharpscript, parentfunction, this);
                statement.Build(node.Body.Root, context);

                statements.Add(statement);
            }
        }

        /// <summary>
        /// Expressions[0] is always the condition, even when both branches are null.
        /// </summary>
        void parseifnode(IfNode node, ParseContext context)
        {
            statementtype = ScriptStatementType.If;

            parsecsharpstatementregion(node);

            ExpressionNode expression = new ExpressionNode(csharpscript, this);
            expression.Build(node.Condition, context);

            expressions.Add(expression);

            // The then branch is added before the else branch, in source order. With both present,
            // index 0 is the then branch and index 1 is the else branch. With only one present,
            // that branch is at index 0.
            if (node.ThenBranch != null)
            {
                ScriptStatementBuilder statement = new ScriptStatementBuilder(csharpscript, parentfunction, this);
                statement.Build(node.ThenBranch, context);

                statements.Add(statement);
            }

            if (node.ElseBranch != null)
            {
                ScriptStatementBuilder statement = new ScriptStatementBuilder(csharpscript, parentfunction, this);
                statement.Build(node.ElseBranch, context);

                statements.Add(statement);
            }
        }

        /// <summary>
        /// Expressions[0] is built from node.Parent. Statements from all sections are placed in one
        /// flat list, section by section and child by child. Section boundaries are lost: two
        /// sections with two and three statements give five entries, indices 0 to 4.
        /// </summary>
        void parsecontainernode(ContainerNode node, ParseContext context)
        {
            statementtype = ScriptStatementType.Switch;

            parsecsharpstatementregion(node);

            ExpressionNode expression = new ExpressionNode(csharpscript, this);
            expression.Build(node.Parent, context);

            expressions.Add(expression);

            foreach (ChildNode section in node.Items.Enumerate())
            {
                foreach (Node child in section.Owner.Enumerate())
                {
                    ScriptStatementBuilder statement = new ScriptStatementBuilder(csharpscript, parentfunction, this);
                    statement.Build(child, context);

                    statements.Add(statement);
                }
            }
        }

        /// <summary>
        /// The source expression is optional. The child statement is always added, and it is built
        /// from node.Child through parsetypednode. If node.Child is null, that child stays empty
        /// with its default type.
        /// </summary>
        void parsejoinnode(JoinNode node, ParseContext context)
        {
            statementtype = ScriptStatementType.With;

            parsecsharpstatementregion(node);

            if (node.Source != null)
            {
                ExpressionNode expression = new ExpressionNode(csharpscript, this);
                expression.Build(node.Source, context);

                expressions.Add(expression);
            }

            ScriptStatementBuilder statement = new ScriptStatementBuilder(csharpscript, parentfunction, this);
            statement.parsetypednode(node, context);

            statements.Add(statement);
        }

        /// <summary>
        /// Only the key expression is optional. node.Inner always becomes Statements[0]; if Inner
        /// is null, that statement is an empty builder.
        /// </summary>
        void parseordernode(OrderNode node, ParseContext context)
        {
            statementtype = ScriptStatementType.DoWhile;

            parsecsharpstatementregion(node);

            if (node.Key != null)
            {
                ExpressionNode expression = new ExpressionNode(csharpscript, this);
                expression.Build(node.Key, context);

                expressions.Add(expression);
            }

            ScriptStatementBuilder statement = new ScriptStatementBuilder(csharpscript, parentfunction, this);
            statement.Build(node.Inner, context);

            statements.Add(statement);
        }

        void parseassignnode(AssignNode node, ParseContext context)
        {
            statementtype = ScriptStatementType.Labeled;

            parsecsharpstatementregion(node);

            ScriptStatementBuilder statement = new ScriptStatementBuilder(csharpscript, parentfunction, this);
            statement.Build(node.Source, context);

            statements.Add(statement);
        }

        /// <summary>
        /// The expressions are added in the order Parts, Left, Right, and each one is skipped when
        /// null, so their indices shift. For example, if Parts is null and Left and Right exist,
        /// Left is at index 0 and Right at index 1. The body statement is always added last,
        /// through parsebinarynode.
        /// </summary>
        void parsesequencenode(SequenceNode node, ParseContext context)
        {
            statementtype = ScriptStatementType.For;

            parsecsharpstatementregion(node);

            if (node.Parts != null)
            {
                ExpressionNode expression = new ExpressionNode(csharpscript, this);
                expression.Build(node.Parts, context);

                expressions.Add(expression);
            }

            parsebinarynode(node, context);
        }

        /// <summary>
        /// The Inner expression is added first when present. Value follows when present, then one
        /// body statement. With both present, Inner is at index 0 and Value at index 1.
        /// </summary>
        void parsewrappernode(WrapperNode node, ParseContext context)
        {
            statementtype = ScriptStatementType.ForIn;

            parsecsharpstatementregion(node);

            if (node.Inner != null)
            {
                ExpressionNode expression = new ExpressionNode(csharpscript, this);
                expression.Build(node.Inner, context);

                expressions.Add(expression);
            }

            parseexpressionbodynode(node, context);
        }

        /// <summary>
        /// Same shape as the join handler: an optional condition expression, then one child
        /// statement built from node.Child.
        /// </summary>
        void parseguardnode(GuardNode node, ParseContext context)
        {
            statementtype = ScriptStatementType.While;

            parsecsharpstatementregion(node);

            if (node.Condition != null)
            {
                ExpressionNode expression = new ExpressionNode(csharpscript, this);
                expression.Build(node.Condition, context);

                expressions.Add(expression);
            }

            ScriptStatementBuilder statement = new ScriptStatementBuilder(csharpscript, parentfunction, this);
            statement.parsetypednode(node, context);

            statements.Add(statement);
        }

        /// <summary>
        /// Unlike the argument-list handler, these declarations go only to this statement's
        /// Variables and always take this builder as their parent. The function and script lists
        /// are not changed. Left, Right and the body are then handled by parsebinarynode.
        /// </summary>
        void parseblocknode(BlockNode node, ParseContext context)
        {
            statementtype = ScriptStatementType.ForVariable;

            parsecsharpstatementregion(node);

            foreach (ArgumentEntry entry in node.Statements)
            {
                VariableDeclaration2 declaration = new VariableDeclaration2(csharpscript, parentfunction, this);
                declaration.LoadFromNode(entry.Argument, context);

                variableCollection.Add(declaration);
            }

            parsebinarynode(node, context);
        }

        /// <summary>
        /// At most one variable is declared, from node.Item. The Value expression and the body
        /// follow through parseexpressionbodynode.
        /// </summary>
        void parsenamednode(NamedNode node, ParseContext context)
        {
            statementtype = ScriptStatementType.ForInVariable;

            parsecsharpstatementregion(node);

            if (node.Item != null)
            {
                VariableDeclaration2 declaration = new VariableDeclaration2(csharpscript, parentfunction, this);
                declaration.LoadFromNode(node.Item, context);

                variableCollection.Add(declaration);
            }

            parseexpressionbodynode(node, context);
        }

        /// <summary>
        /// Only the statement type is set. No region is recorded and no expressions or children are
        /// created, so Region keeps its previous value.
        /// </summary>
        void parselocalnode(LocalNode node, ParseContext context)
        {
            statementtype = ScriptStatementType.While;
        }

        /// <summary>
        /// Builds this builder from the node's Child. Callers use it on a new child builder, so the
        /// wrapped node's body becomes that child's content.
        /// </summary>
        void parsetypednode(TypedNode node, ParseContext context)
        {
            Build(node.Child, context);
        }

        /// <summary>
        /// Shared by the sequence and block handlers. It adds the Left and Right expressions when
        /// present, then always adds one child built from node.Child.
        /// </summary>
        void parsebinarynode(BinaryNode node, ParseContext context)
        {
            if (node.Left != null)
            {
                ExpressionNode expression = new ExpressionNode(csharpscript, this);
                expression.Build(node.Left, context);

                expressions.Add(expression);
            }

            if (node.Right != null)
            {
                ExpressionNode expression = new ExpressionNode(csharpscript, this);
                expression.Build(node.Right, context);

                expressions.Add(expression);
            }

            ScriptStatementBuilder statement = new ScriptStatementBuilder(csharpscript, parentfunction, this);
            statement.parsetypednode(node, context);

            statements.Add(statement);
        }

        /// <summary>
        /// Shared by the wrapper and named handlers. It adds the Value expression when present,
        /// then always adds one child built from node.Child.
        /// </summary>
        void parseexpressionbodynode(ExpressionNode4 node, ParseContext context)
        {
            if (node.Value != null)
            {
                ExpressionNode expression = new ExpressionNode(csharpscript, this);
                expression.Build(node.Value, context);

                expressions.Add(expression);
            }

            ScriptStatementBuilder statement = new ScriptStatementBuilder(csharpscript, parentfunction, this);
            statement.parsetypednode(node, context);

            statements.Add(statement);
        }

        /// <summary>
        /// Adds one to the start and end Y values but not to the X, Padding or Size values. For
        /// example, a symbol with StartY 4 and EndY 6 gives a region with start Y 5 and end Y 7.
        /// When Symbol is null, Region is left as it was.
        /// </summary>
        void parsecsharpstatementregion(Node node)
        {
            if (node.Symbol != null)
            {
                Region = new SimpleRegion(node.Symbol.StartX(), node.Symbol.StartY() + 1, node.Symbol.Padding(), node.Symbol.EndX(),
                    node.Symbol.EndY() + 1, node.Symbol.Size());
            }
        }

        /// <summary>
        /// Shared by the whole tree. Every nested builder gets the same script reference.
        /// </summary>
        private IScript csharpscript;
        /// <summary>
        /// This is null at top level. It decides whether functions and argument-list variables go
        /// to a function or to the script.
        /// </summary>
        private IScriptFunction parentfunction;
        private IScriptStatement parentstatement;
        /// <summary>
        /// Holds only the declarations made directly by this statement, not those made by nested
        /// statements.
        /// </summary>
        private ScriptVariableCollection variableCollection;
        private ScriptExpressionCollection expressions;
        private ScriptStatementCollection statements;
        /// <summary>
        /// Keeps its default value until a handler runs. Unlisted node types never change it.
        /// </summary>
        private ScriptStatementType statementtype;
        private IRegion region;
    }
}
