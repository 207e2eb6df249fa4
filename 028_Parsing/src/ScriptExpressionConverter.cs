/*
 * Turns a parsed source expression tree of Checkpoint nodes into a tree of
 * ScriptExpressionConverter nodes. Each node records an expression type, an operator, an optional
 * value or identifier, a source region and its child nodes. Build checks the runtime type of the
 * node and, for each sub-expression, creates a child converter whose Parent is this node and which
 * shares the same script, then recurses into it. A function definition does not become a child
 * node. It is parsed into a ScriptFunctionBuilder and attached to the nearest enclosing function,
 * found by walking the Parent chain, or else to the script itself.
 */
using System;
using System.Collections.Generic;

using TalreLio.CodeObjectModel.Reflection;

namespace Parsing
{
    /// <summary>
    /// One node of the converted expression tree. Only Build and the private helpers write its
    /// fields, and only Region and Parent have public setters.
    /// </summary>
    internal sealed class ScriptExpressionConverter : IScriptExpression, IScope
    {
        private IScript projectFile;
        private IIdentifier identifier;
        /// <summary>
        /// Children are added in source order, and consumers rely on their positions: a binary node
        /// holds left then right, and a conditional node holds condition, then left, then right.
        /// </summary>
        private ScriptExpressionCollection innerExpressions = new ScriptExpressionCollection();
        private ScriptExpressionType expressionType;
        private object value;
        private ScriptExpressionOperation operation;
        /// <summary>
        /// Set to empty for an object literal and to the root expression text for a variable
        /// reference.
        /// </summary>
        private string identifierPrefix;
        private IRegion region;
        /// <summary>
        /// Either another converter or the outer scope object (a ScriptNodeBinder or
        /// SourceProgramScope); GetScopeFunction walks this chain.
        /// </summary>
        private object parent;

        #region Constructor

        public ScriptExpressionConverter()
        {
        }

        /// <summary>
        /// Every child node is created through this constructor, so Parent is set before Build runs
        /// and GetScopeFunction can climb from any depth.
        /// </summary>
        public ScriptExpressionConverter(IScript projectFile, object parent)
            : this()
        {
            this.projectFile = projectFile;
            Parent = parent;
        }

        #endregion

        #region IScriptExpression Properties

        public IIdentifier Identifier
        {
            get { return identifier; }
        }

        public IRegion Region
        {
            get { return region; }
            set { region = value; }
        }

        public IScript ProjectFileScript
        {
            get { return projectFile; }
        }

        public object Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        public ScriptExpressionCollection InnerExpressions
        {
            get { return innerExpressions; }
        }

        public ScriptExpressionType ExpressionType
        {
            get { return expressionType; }
        }

        public object Value
        {
            get { return value; }
        }

        public ScriptExpressionOperation Operation
        {
            get { return operation; }
        }

        #endregion

        #region Interface

        /// <summary>
        /// A null expression returns at once and leaves every field at its default. The branches
        /// are tested in order, so a node that passes more than one type check is handled by the
        /// first one it matches.
        /// </summary>
        public void Build(Checkpoint expression, BuildContext scope)
        {
            if (expression == null)
                return;

            if (expression is SourceBinaryExpression)
            {
                expressionType = ScriptExpressionType.BinaryOperator;
                UpdateRegion(expression);

                SourceBinaryExpression exp = (SourceBinaryExpression)expression;
                operation = exp.OperatorType;

                ScriptExpressionConverter leftExp = new ScriptExpressionConverter(projectFile, this);
                leftExp.Build(exp.LeftSideExpression, scope);
                innerExpressions.Add(leftExp);

                ScriptExpressionConverter rightExp = new ScriptExpressionConverter(projectFile, this);
                rightExp.Build(exp.RightSideExpression, scope);
                innerExpressions.Add(rightExp);
            }
            else if (expression is SourceArrayLiteral)
            {
                // An array literal is recorded as a FunctionCall, with one child per parameter
                // value. Its region comes only from the UpdateRegion call at the end of Build.
                expressionType = ScriptExpressionType.FunctionCall;
                SourceArrayLiteral exp = (SourceArrayLiteral)expression;
                operation = exp.OperatorType;

                foreach (ParamItem parameter in exp.Parameters)
                {
                    ScriptExpressionConverter expr = new ScriptExpressionConverter(projectFile, this);
                    expr.Build(parameter.Value, scope);

                    innerExpressions.Add(expr);
                }
            }
            else if (expression is SourceUnaryExpression)
            {
                // A unary node gets exactly two children: the converted inner expression, then a
                // FunctionParameter node that groups the argument list.
                expressionType = ScriptExpressionType.InnerExpression;
                UpdateRegion(expression);

                SourceUnaryExpression exp = (SourceUnaryExpression)expression;
                operation = exp.OperatorType;

                ScriptExpressionConverter innerExp = new ScriptExpressionConverter(projectFile, this);
                innerExp.Build(exp.InnerExpression, scope);
                innerExpressions.Add(innerExp);

                ScriptExpressionConverter concatExp = new ScriptExpressionConverter(projectFile, this);
                concatExp.BuildParameters(exp.Arguments.Arguments, scope);
                innerExpressions.Add(concatExp);
            }
            else if (expression is ExpressionWrapper)
            {
                expressionType = ScriptExpressionType.Reference;
                UpdateRegion(expression);

                ExpressionWrapper exp = (ExpressionWrapper)expression;
                operation = expression.OperatorType;

                ScriptExpressionConverter innerExp = new ScriptExpressionConverter(projectFile, this);
                innerExp.Build(exp.Expression, scope);
                innerExpressions.Add(innerExp);
            }
            else if (expression is SourceFunctionDefinition)
            {
                // This branch sets neither expressionType nor operation, so both keep their
                // defaults. Only the region is filled in, by the final UpdateRegion call.
                SourceFunctionDefinition exp = (SourceFunctionDefinition)expression;

                // The enclosing function must be looked up before parsing, because it is passed to
                // the builder and also decides where the new function is stored.
                IScriptFunction delegatedFunc = GetScopeFunction();
                ScriptFunctionBuilder func = new ScriptFunctionBuilder(projectFile, delegatedFunc);
                func.Parse(exp.MethodDefinition, scope);

                //If this function is an anonymous being created within another function, then add it to the inner functions of its scope
                //otherwise, add it to the list of functions of this script
                if (delegatedFunc != null)
                    delegatedFunc.InnerFunctions.Add(func);
                else
                    projectFile.Functions.Add(func);
            }
            else if (expression is SourceObjectLiteral)
            {
                // An object literal gets a single PropertyList child, and each of that child's
                // children is a Property node holding a name and a value.
                expressionType = ScriptExpressionType.Object;
                UpdateRegion(expression);

                SourceObjectLiteral exp = (SourceObjectLiteral)expression;
                operation = expression.OperatorType;
                identifierPrefix = string.Empty;

                ScriptExpressionConverter spExp = new ScriptExpressionConverter(projectFile, this);
                spExp.BuildProperties(exp.Properties, scope);
                innerExpressions.Add(spExp);
            }
            else if (expression is SourceVariableReference)
            {
                // Typed New. The identifier is built from the root expression text, which is null
                // when there is no root expression.
                expressionType = ScriptExpressionType.New;
                UpdateRegion(expression);

                SourceVariableReference exp = (SourceVariableReference)expression;
                operation = exp.OperatorType;
                identifierPrefix = (exp.RootExpression != null) ? exp.RootExpression.Expression : null;
                // Region is passed in here, so the UpdateRegion call above must run first;
                // otherwise the identifier would get the region this node had before.
                identifier = new NamedIdentifier(identifierPrefix, Region, this, IdentifierType.Default);

                ScriptExpressionConverter innerExp = new ScriptExpressionConverter(projectFile, this);
                innerExp.Build(exp.NewExpression, scope);
                innerExpressions.Add(innerExp);
            }
            else if (expression is SourceNamedValue)
            {
                expressionType = ScriptExpressionType.Identifier;
                UpdateRegion(expression);

                SourceNamedValue exp = (SourceNamedValue)expression;
                operation = expression.OperatorType;
                // The identifier text is stored both as the value and as the name of the new
                // identifier.
                value = exp.Identifier.Expression;
                identifier = new NamedIdentifier(
                    exp.Identifier.Expression,
                    Region,
                    this,
                    IdentifierType.Default);
            }
            else if (expression is SourceLiteral)
            {
                // SourceLiteral nodes map to Number, while SourceConstant nodes below map to
                // String and keep their Expression text as the value.
                expressionType = ScriptExpressionType.Number;
                UpdateRegion(expression);
                operation = expression.OperatorType;
                value = ((SourceLiteral)expression).Value;
            }
            else if (expression is SourceConstant)
            {
                expressionType = ScriptExpressionType.String;
                UpdateRegion(expression);
                operation = expression.OperatorType;
                value = ((SourceConstant)expression).Expression;
            }
            else if (expression is SourceRangeExpression)
            {
                // Left and right bounds become two children, in that order.
                expressionType = ScriptExpressionType.Range;
                UpdateRegion(expression);

                SourceRangeExpression exp = (SourceRangeExpression)expression;
                operation = expression.OperatorType;

                ScriptExpressionConverter innerExp = new ScriptExpressionConverter(projectFile, this);
                innerExp.Build(exp.LeftSideExpression, scope);
                innerExpressions.Add(innerExp);

                ScriptExpressionConverter innerExp2 = new ScriptExpressionConverter(projectFile, this);
                innerExp2.Build(exp.RightSideExpression, scope);
                innerExpressions.Add(innerExp2);
            }
            else if (expression is SourceConditionalExpression)
            {
                expressionType = ScriptExpressionType.ConditionalExpression;
                UpdateRegion(expression);

                SourceConditionalExpression exp = (SourceConditionalExpression)expression;
                operation = exp.OperatorType;

                ScriptExpressionConverter condExp = new ScriptExpressionConverter(projectFile, this);
                condExp.Build(exp.Condition, scope);
                innerExpressions.Add(condExp);

                ScriptExpressionConverter leftExp = new ScriptExpressionConverter(projectFile, this);
                leftExp.Build(exp.LeftSideExpression, scope);
                innerExpressions.Add(leftExp);

                ScriptExpressionConverter rightExp = new ScriptExpressionConverter(projectFile, this);
                rightExp.Build(exp.RightSideExpression, scope);
                innerExpressions.Add(rightExp);
            }
            else
            {
                //Note: sets the operation/expression type for any node not handled above
                expressionType = ScriptExpressionType.Expression;
                // Any node type not matched above is marked as a plain Expression and gets no
                // children.
                operation = expression.OperatorType;
            }

            // Runs for every non-null node. It gives a region to the array literal, function
            // definition and fallback cases, and recomputes the same region for branches that
            // already set it.
            UpdateRegion(expression);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Copies the token position into a SourceRegion. The begin column and begin offset are
        /// shifted by one and the end column is not; for example, begin column 0 and offset 10
        /// become column 1 and offset 11. With no token, Region keeps its previous value, which is
        /// null on a new node.
        /// </summary>
        private void UpdateRegion(Checkpoint expression)
        {
            if (expression.Token != null)
                Region = new SourceRegion(
                    expression.Token.GetBeginLine(),
                    expression.Token.GetBeginColumn() + 1,
                    expression.Token.GetEndLine(),
                    expression.Token.GetEndColumn(),
                    expression.Token.GetBeginOffset() + 1,
                    expression.Token.GetLength());
        }

        /// <summary>
        /// Gets the first function in the scope anchestry of this expression
        /// </summary>
        private IScriptFunction GetScopeFunction()
        {
            //Find the topmost scope
            object currScope = Parent;
            // Skips over every converter ancestor until it reaches a non-converter parent. If that
            // parent is a binder or program scope, its ParentFunction is returned; anything else,
            // including null, gives null, which sends the new function to the script's Functions
            // list.
            while (currScope is ScriptExpressionConverter)
            {
                currScope = ((ScriptExpressionConverter)currScope).Parent;
            }

            if (currScope is ScriptNodeBinder)
            {
                return ((ScriptNodeBinder)currScope).ParentFunction;
            }

            if (currScope is SourceProgramScope)
            {
                return ((SourceProgramScope)currScope).ParentFunction;
            }
            return null;
        }

        /// <summary>
        /// Turns this node into a FunctionParameter group with one child per parameter. Build is
        /// never called on the group node itself, so its Region stays null.
        /// </summary>
        private void BuildParameters(List<ParamItem> parameters, BuildContext scope)
        {
            expressionType = ScriptExpressionType.FunctionParameter;

            foreach (ParamItem expr in parameters)
            {
                ScriptExpressionConverter exp = new ScriptExpressionConverter(projectFile, this);
                exp.Build(expr.Value, scope);
                innerExpressions.Add(exp);
            }
        }

        /// <summary>
        /// Turns this node into a PropertyList with one Property child per entry. Like the
        /// parameter group, it has no region of its own.
        /// </summary>
        private void BuildProperties(List<Argument2> properties, BuildContext scope)
        {
            expressionType = ScriptExpressionType.PropertyList;

            foreach (Argument2 expr in properties)
            {
                ScriptExpressionConverter exp = new ScriptExpressionConverter(projectFile, this);
                exp.BuildProperty(expr, scope);
                innerExpressions.Add(exp);
            }
        }

        /// <summary>
        /// Each property gets exactly two children, name then value. The name goes through Build,
        /// so it is converted like any other expression node.
        /// </summary>
        private void BuildProperty(Argument2 property, BuildContext scope)
        {
            expressionType = ScriptExpressionType.Property;

            ScriptExpressionConverter nameExp = new ScriptExpressionConverter(projectFile, this);
            nameExp.Build(property.Name, scope);
            innerExpressions.Add(nameExp);

            ScriptExpressionConverter valueExp = new ScriptExpressionConverter(projectFile, this);
            valueExp.Build(property.Value, scope);
            innerExpressions.Add(valueExp);
        }

        #endregion
    }
}
