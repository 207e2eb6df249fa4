/*
 * Turns a parsed token tree into a tree of ExpressionNode objects, one node per token. Build
 * checks the token's runtime type in a fixed order, then records a ScriptExpressionType, the
 * token's kind and its source region, and recursively builds child nodes, each created with the
 * current node as parent. Function literals are not kept as children; they become
 * FunctionDeclaration objects registered on the nearest enclosing function, found by walking the
 * Parent chain, or on the script itself. Indexer arguments and call parameters go through private
 * helpers that add one extra grouping level of nodes.
 */
namespace CodeParsing {
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using TalreLio.CodeObjectModel.Reflection;
    
    
    internal sealed class ExpressionNode : IScriptExpression, IScope {
        
        private IScript script;
        
        private IIdentifier identifier;
        
        /// <summary>
        /// Children in the order Build adds them, e.g. left before right, or the three ternary
        /// parts in order; consumers can rely on that position.
        /// </summary>
        private ScriptExpressionCollection innerExpressions;
        
        private ScriptExpressionType expressionType;

        /// <summary>
        /// Set only for ReferenceValue, KeyValueNode and TextNode tokens; stays null for every
        /// other kind.
        /// </summary>
        private object value;

        private Token3.TokenKind operation;

        /// <summary>
        /// Assigned only in the SpanListNode branch, where it is empty, and in the BindingNode
        /// branch, where it may be null.
        /// </summary>
        private string memberName;
        
        private IRegion region;
        
        /// <summary>
        /// Either another ExpressionNode or the owning object; FindParentFunction walks up through
        /// ExpressionNode parents until it reaches something else.
        /// </summary>
        private object parent;
        
        /// <summary>
        /// Both constructors create the child collection, since the second chains to this one, so
        /// InnerExpressions is never null.
        /// </summary>
        public ExpressionNode() {
            this.innerExpressions = new ScriptExpressionCollection();
        }
        
        public ExpressionNode(IScript script, object parent) : 
                this() {
            this.script = script;
            this.Parent = parent;
        }
        
        /// <summary>
        /// Non-null only after Build has handled a BindingNode or ReferenceValue token.
        /// </summary>
        public IIdentifier Identifier {
            get {
                return this.identifier;
            }
        }
        
        public IRegion Region {
            get {
                return this.region;
            }
            set {
                this.region = value;
            }
        }
        
        public IScript ProjectFileScript {
            get {
                return this.script;
            }
        }
        
        public object Parent {
            get {
                return this.parent;
            }
            set {
                this.parent = value;
            }
        }
        
        public ScriptExpressionCollection InnerExpressions {
            get {
                return this.innerExpressions;
            }
        }
        
        public ScriptExpressionType ExpressionType {
            get {
                return this.expressionType;
            }
        }
        
        public object Value {
            get {
               return this.value;
            }
        }
        
        public Token3.TokenKind Operation {
            get {
                return this.operation;
            }
        }
        
        /// <summary>
        /// Fills this node from one token and recurses into its sub-tokens; each child is built
        /// fully before being added, so the whole subtree exists when the top call returns. A null
        /// token returns at once and leaves the node with its default field values.
        /// </summary>
        public void Build(Token3 token, ParseContext context) {
            if ((token == null)) {
                return;
            }
            if ((token is BinaryToken)) {
                this.expressionType = ScriptExpressionType.Increment;
                this.SetRegion(token);
                BinaryToken binary = ((BinaryToken)(token));
                this.operation = binary.Kind;
                // A null Left or Right still adds a child; that child's Build returns immediately,
                // so the node always has exactly two children.
                ExpressionNode left = new ExpressionNode(this.script, this);
                left.Build(binary.Left, context);
                this.innerExpressions.Add(left);
                ExpressionNode right = new ExpressionNode(this.script, this);
                right.Build(binary.Right, context);
                this.innerExpressions.Add(right);
                return;
            }
            // This branch never calls SetRegion, so Region keeps whatever value it already had,
            // normally null for a new node.
            if ((token is SequenceToken)) {
                this.expressionType = ScriptExpressionType.ArrayInit;
                SequenceToken sequence = ((SequenceToken)(token));
                this.operation = sequence.Kind;
                // One child per slot, built from the slot's Value; an empty Items list gives a
                // node with no children.
                foreach (ValueSlot slot in sequence.Items) {
                    ExpressionNode item = new ExpressionNode(this.script, this);
                    item.Build(slot.Value, context);
                    this.innerExpressions.Add(item);
                    }
                    return;
                }
                if ((token is UnaryValue)) {
                    this.expressionType = ScriptExpressionType.ArrayIndexer;
                    this.SetRegion(token);
                    UnaryValue unaryValue = ((UnaryValue)(token));
                    this.operation = unaryValue.Kind;
                    // Always two children: the operand first, then a grouping node holding one
                    // child per indexer item.
                    ExpressionNode operand = new ExpressionNode(this.script, this);
                    operand.Build(unaryValue.Operand, context);
                    this.innerExpressions.Add(operand);
                    ExpressionNode indexer = new ExpressionNode(this.script, this);
                    indexer.BuildIndexerData(unaryValue.Operator.Items, context);
                    this.innerExpressions.Add(indexer);
                    return;
                }
                if ((token is UnaryNode)) {
                    this.expressionType = ScriptExpressionType.InnerExpression;
                    this.SetRegion(token);
                    UnaryNode unaryNode = ((UnaryNode)(token));
                    this.operation = unaryNode.Kind;
                    ExpressionNode inner = new ExpressionNode(this.script, this);
                    inner.Build(unaryNode.Operand, context);
                    this.innerExpressions.Add(inner);
                    return;
                }
                // No expression type, region or operation is set here and no child is added, so
                // this node keeps its defaults; the function is stored outside the expression
                // tree.
                if ((token is FunctionValue)) {
                    FunctionValue functionValue = ((FunctionValue)(token));
                    IScriptFunction parentFunction = this.FindParentFunction();
                    FunctionDeclaration function = new FunctionDeclaration(this.script, parentFunction);
                    function.LoadFromNode(functionValue.Definition, context);
                    // With no enclosing function found, the declaration becomes a top-level
                    // function of the script.
                    if ((parentFunction != null)) {
                        parentFunction.InnerFunctions.Add(function);
                        }
                        else {
                            this.script.Functions.Add(function);
                        }
                        return;
                    }
                    // Produces a single child, a parameter-group node, rather than one child per
                    // parameter.
                    if ((token is SpanListNode)) {
                        this.expressionType = ScriptExpressionType.FunctionCall;
                        this.SetRegion(token);
                        SpanListNode spanList = ((SpanListNode)(token));
                        this.operation = token.Kind;
                        this.memberName = string.Empty;
                        ExpressionNode parameters = new ExpressionNode(this.script, this);
                        parameters.BuildParameters(spanList.Spans, context);
                        this.innerExpressions.Add(parameters);
                        return;
                    }
                    if ((token is BindingNode)) {
                        this.expressionType = ScriptExpressionType.MemberIdentifier;
                        this.SetRegion(token);
                        BindingNode binding = ((BindingNode)(token));
                        this.operation = binding.Kind;
                        // Falls back to null when either the Mode token or its text is missing, so
                        // the identifier below may carry a null name.
                        this.memberName = ((binding.Mode != null) 
                                    && (binding.Mode.Text != null)) 
                                    ? binding.Mode.Text : null;
                        // SetRegion has already run, so the identifier receives this node's region
                        // instead of null.
                        this.identifier = new MemoryIdentifier(this.memberName, this.Region, this, IdentifierType.Undefined);
                        ExpressionNode target = new ExpressionNode(this.script, this);
                        target.Build(binding.Target, context);
                        this.innerExpressions.Add(target);
                        return;
                    }
                    if ((token is ReferenceValue)) {
                        this.expressionType = ScriptExpressionType.Boolean;
                        this.SetRegion(token);
                        ReferenceValue reference = ((ReferenceValue)(token));
                        this.operation = reference.Kind;
                        // The variable's text is stored both as Value and as the identifier name.
                        this.value = reference.Variable.Text;
                        this.identifier = new MemoryIdentifier(reference.Variable.Text, 
                                    this.Region, this, IdentifierType.Undefined);
                        return;
                    }
                    if ((token is KeyValueNode)) {
                        this.expressionType = ScriptExpressionType.String;
                        this.SetRegion(token);
                        KeyValueNode keyValue = ((KeyValueNode)(token));
                        this.operation = keyValue.Kind;
                        // Only the Key is kept; the entry's value part is not turned into a child
                        // node.
                        this.value = keyValue.Key;
                        return;
                    }
                    if ((token is TextNode)) {
                        this.expressionType = ScriptExpressionType.Number;
                        this.SetRegion(token);
                        TextNode textNode = ((TextNode)(token));
                        this.operation = textNode.Kind;
                        this.value = textNode.Text;
                        return;
                    }
                    if ((token is BinaryNode2)) {
                        this.expressionType = ScriptExpressionType.UnaryOperator;
                        this.SetRegion(token);
                        BinaryNode2 binaryNode = ((BinaryNode2)(token));
                        this.operation = binaryNode.Kind;
                        // Same two-child layout as the BinaryToken branch, left child first.
                        ExpressionNode leftNode = new ExpressionNode(this.script, this);
                        leftNode.Build(binaryNode.Left, context);
                        this.innerExpressions.Add(leftNode);
                        ExpressionNode rightNode = new ExpressionNode(this.script, this);
                        rightNode.Build(binaryNode.Right, context);
                        this.innerExpressions.Add(rightNode);
                        return;
                    }
                    if ((token is TernaryNode)) {
                        this.expressionType = ScriptExpressionType.ConditionalExpression;
                        this.SetRegion(token);
                        TernaryNode ternary = ((TernaryNode)(token));
                        this.operation = ternary.Kind;
                        ExpressionNode first = new ExpressionNode(this.script, this);
                        first.Build(ternary.First, context);
                        this.innerExpressions.Add(first);
                        ExpressionNode second = new ExpressionNode(this.script, this);
                        second.Build(ternary.Second, context);
                        this.innerExpressions.Add(second);
                        ExpressionNode third = new ExpressionNode(this.script, this);
                        third.Build(ternary.Third, context);
                        this.innerExpressions.Add(third);
                        return;
                    }
                    // Any token type not matched above still gets a region and its kind, with
                    // NotSpecified as the type and no children.
                    this.SetRegion(token);
                    this.expressionType = ScriptExpressionType.NotSpecified;
                    this.operation = token.Kind;
                }
                
                /// <summary>
                /// A null Span leaves Region unchanged. The two row values are shifted up by one
                /// while the columns, padding and size pass through unchanged, e.g. StartY 4 and
                /// EndY 6 become rows 5 and 7.
                /// </summary>
                private void SetRegion(Token3 token) {
                    if ((token.Span != null)) {
                        this.Region = new SimpleRegion(token.Span.StartX(), token.Span.StartY() + 1, token.Span.Padding(), token.Span.EndX(), token.Span.EndY() + 1, token.Span.Size());
                        }
                    }
                    
                    /// <summary>
                    /// Skips every ExpressionNode ancestor, then asks the first other owner for its
                    /// ParentFunction; only ScriptStatementBuilder and VariableDeclaration2 owners
                    /// are recognised, and any other owner, or a null parent, yields null.
                    /// </summary>
                    private IScriptFunction FindParentFunction() {
                        object current = Parent;
                        while (current is ExpressionNode)
                            current = (current as ExpressionNode).Parent;

                        ScriptStatementBuilder builder = current as ScriptStatementBuilder;
                        if (builder != null)
                            return builder.ParentFunction as IScriptFunction;

                        VariableDeclaration2 declaration = current as VariableDeclaration2;
                        if (declaration != null)
                            return declaration.ParentFunction as IScriptFunction;

                        return null;
                    }
                    
                    /// <summary>
                    /// Used as the second child of an indexer node; each slot's Value becomes one
                    /// child built by the normal Build path.
                    /// </summary>
                    private void BuildIndexerData(System.Collections.Generic.List<ValueSlot> slots, ParseContext context) {
                        this.expressionType = ScriptExpressionType.ArrayIndexerData;
                        foreach (ValueSlot slot in slots) {
                            ExpressionNode item = new ExpressionNode(this.script, this);
                            item.Build(slot.Value, context);
                            this.innerExpressions.Add(item);
                        }
                    }
                    
                    /// <summary>
                    /// Groups all call parameters under one node, one child per span, keeping the
                    /// spans' order.
                    /// </summary>
                    private void BuildParameters(System.Collections.Generic.List<Span> spans, ParseContext context) {
                        expressionType = ScriptExpressionType.FunctionParamsQueue;
                        foreach (Span span in spans) {
                            ExpressionNode parameter = new ExpressionNode(this.script, this);
                            parameter.BuildParameter(span, context);
                            this.innerExpressions.Add(parameter);
                            }
                        }
                        
                        /// <summary>
                        /// Each parameter node holds exactly two children, built from the span's
                        /// Start and End tokens in that order; a null Start or End still produces a
                        /// default child.
                        /// </summary>
                        private void BuildParameter(Span span, ParseContext context) {
                            this.expressionType = ScriptExpressionType.ConditionalExpression;
                            ExpressionNode start = new ExpressionNode(this.script, this);
                            start.Build(span.Start, context);
                            this.innerExpressions.Add(start);
                            ExpressionNode end = new ExpressionNode(this.script, this);
                            end.Build(span.End, context);
                            this.innerExpressions.Add(end);
                        }
                    }
            }
