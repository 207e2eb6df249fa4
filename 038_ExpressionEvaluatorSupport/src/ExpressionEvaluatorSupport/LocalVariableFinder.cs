namespace ExpressionEvaluatorSupport
{
    using System;
    using TalreLio.CodeObjectModel.Reflection;

    /// <summary>
    /// Provides functionality to get the local variable or local constant declaration for a variable reference that is
    /// traversable from a reference expression.
    /// </summary>
    internal sealed class LocalVariableFinder
    {
        public LocalVariableFinder()
        {
        }

        /// <summary>
        /// Returns null when the member has no variable scope, when the expression has no parent
        /// block, or when no candidate matches.
        /// </summary>
        internal static ILocalVariable FindLocalVariable(IExpression expression, string variableName, IMember member, bool ignoreCase)
        {
            VariableCollection matchingVariables;
            LocalConstantCollection matchingLocalConstants;

            // First get all variables and constants of the member.
            if (member is IMethod)
            {
                matchingVariables = ((IMethod)member).Variables;
                matchingLocalConstants = ((IMethod)member).Constants;
            }
            else if (member is IPropertyBase)
            {
                matchingVariables = ((IPropertyBase)member).Variables;
                matchingLocalConstants = ((IPropertyBase)member).Constants;
            }
            else if (member is IEvent)
            {
                matchingVariables = ((IEvent)member).Variables;
                matchingLocalConstants = ((IEvent)member).Constants;
            }
            else
            {
                // The member did not contain any viable variables. This might be a field, constructor or static constructor.
                return null;
            }
            
            VariableCollection variables = new VariableCollection();
            LocalConstantCollection localConstants = new LocalConstantCollection();

            // The hash is a cheap pre-filter, and names that share it are still compared in full.
            int stringHashCode = NameNormalizer.GetStringHashCode(variableName);
            int count = matchingVariables.Count;

            string name;

            for (int index = 0; index < count; ++index)
            {
                IVariable variable = matchingVariables[index];

                name = variable.DeclarationIdentifier.Name;

                // ReSharper disable ConditionIsAlwaysTrueOrFalse
                if (name != null)
                // ReSharper restore ConditionIsAlwaysTrueOrFalse
                {
                    if (NameNormalizer.GetStringHashCode(name) == stringHashCode)
                    {
                        // The comparison is ordinal when ignoreCase is true and case-insensitive
                        // when it is false.
                        if (StringCompare.Compare(variableName, name, ignoreCase ? StringComparison.Ordinal :
                            StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            variables.Add(variable);
                        }
                    }
                }
            }

            count = matchingLocalConstants.Count;

            for (int index = 0; index < count; ++index)
            {
                ILocalConstant localConstant = matchingLocalConstants[index];

                name = localConstant.DeclarationIdentifier.Name;

                // ReSharper disable ConditionIsAlwaysTrueOrFalse
                if (name != null)
                // ReSharper restore ConditionIsAlwaysTrueOrFalse
                {
                    if (NameNormalizer.GetStringHashCode(name) == stringHashCode)
                    {
                        if (StringCompare.Compare(variableName, name, ignoreCase ? StringComparison.Ordinal :
                                                               StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            localConstants.Add(localConstant);
                        }
                    }
                }
            }

            // Now find out how deep we have to traverse in order to find our expression. We traverse up from our current
            // expression.
            IBlock block = expression.ParentBlock;
            bool isInVariableBlock = false;

            // This WHILE is a special case for VB.Net, as only the highest block may declare variables.
            // If there is a block above the current block and this belongs to a VB.Net projectfile, find the variable declaration block above.
            if (member != null && member.ProjectFile != null && member.ProjectFile.Project != null &&
                member.ProjectFile.Project.Language == ProjectLanguage.VisualBasic)
            {
                // For VB.Net the search climbs over switch blocks until one declares variables,
                // and isInVariableBlock then stops the outer loop after a single pass.
                while (block != null && block.StatementType == StatementType.Switch)
                {
                    isInVariableBlock = true;

                    IStatement tempStatement = block as IStatement;

                    if (tempStatement != null && tempStatement.Variables != null &&
                        tempStatement.Variables.Count > 0)
                    {
                        break;
                    }

                    block = block.Parent;
                }
            }

            // ReSharper disable ConditionIsAlwaysTrueOrFalse
            if (block == null)
            // ReSharper restore ConditionIsAlwaysTrueOrFalse
            {
                return null;
            }

            // originBlock moves up one parent per pass, so an inner declaration is matched before
            // an outer one of the same name.
            IBlock originBlock = block;
            IStatement variableStatement = null;

            VariableCollection additionalVariables = new VariableCollection();

            do
            {
                count = variables.Count;

                // Now go thru all variables and evaluate if they are declared in the current block or one of its
                // child blocks.
                for (int index = 0; index < count; ++index)
                {
                    IVariable variable = variables[index];
                    variableStatement = variable.Statement;

                    // First check if our first variableStatement is a 'using' or a 'foreach' block, because in this
                    // case the variable itself is the variable statement.
                    if (variableStatement.StatementType == StatementType.Using)
                    {
                        // A using or foreach statement declares its own variable, so the statement
                        // itself is checked against the origin block, not its parent.
                        if (PhiToken.ContainsLocalVariableDeclaration(variableStatement, originBlock))
                        {
                            return variable;
                        }
                    }

                    if (variableStatement.StatementType == StatementType.ForEach)
                    {
                        if (PhiToken.ContainsLocalVariableDeclaration(variableStatement, originBlock))
                        {
                            return variable;
                        }
                    }

                    // Both statements sit at the root of the member, so there is no parent chain
                    // to climb and the match is decided here.
                    if (variableStatement.Parent == null && originBlock.Parent == null)
                    {
                        // One last special case: If our root block is a VB.Net property block, go step up to the the
                        // get or set block respectively.
                        // ReSharper disable ConditionIsAlwaysTrueOrFalse
                        if (member is IPropertyBase && originBlock is IStatement)
                        // ReSharper restore ConditionIsAlwaysTrueOrFalse
                        {
                            IStatement originStatement = (IStatement)originBlock;
                            IPropertyBase property = (IPropertyBase)member;

                            if (property.GetBlock != null)
                            {
                                // ReSharper disable ConditionIsAlwaysTrueOrFalse
                                if (property.GetBlock.Statements != null)
                                // ReSharper restore ConditionIsAlwaysTrueOrFalse
                                {
                                    if (property.GetBlock.Statements.IndexOf(variableStatement) >= 0)
                                    {
                                        if (property.GetBlock.Statements.IndexOf(originStatement) >= 0)
                                        {
                                            // Inside a VB.Net variable block several same-named
                                            // declarations can qualify, so they are collected and
                                            // ranked after the loop.
                                            if (isInVariableBlock)
                                            {
                                                additionalVariables.Add(variable);
                                                continue;
                                            }

                                            return variable;
                                        }
                                    }
                                }
                            }

                            // The set block is tried only after the get block did not hold both
                            // statements.
                            if (property.SetBlock == null)
                            {
                                continue;
                            }

                            // ReSharper disable ConditionIsAlwaysTrueOrFalse
                            if (property.SetBlock.Statements == null)
                            // ReSharper restore ConditionIsAlwaysTrueOrFalse
                            {
                                continue;
                            }

                            if (property.SetBlock.Statements.IndexOf(variableStatement) < 0)
                            {
                                continue;
                            }

                            if (property.SetBlock.Statements.IndexOf(originStatement) < 0)
                            {
                                continue;
                            }

                            if (isInVariableBlock)
                            {
                                additionalVariables.Add(variable);
                                continue;
                            }

                            return variable;
                        }

                        if (isInVariableBlock)
                        {
                            additionalVariables.Add(variable);
                            continue;
                        }

                        return variable;
                    }

                    // Now go upwards until we reach the member's root block.
                    while (variableStatement.Parent != null)
                    {
                        if (PhiToken.ContainsLocalVariableDeclaration(variableStatement.Parent, originBlock))
                        {
                            if (isInVariableBlock)
                            {
                                additionalVariables.Add(variable);
                                break;
                            }

                            return variable;
                        }

                        variableStatement = variableStatement.Parent;
                    }
                }

                // Now do the same with local constants.
                count = localConstants.Count;

                for (int index = 0; index < count; ++index)
                {
                    ILocalConstant localConstant = localConstants[index];
                    variableStatement = localConstant.Statement;

                    // Now go upwards until we reach the member's root block.
                    if (variableStatement.Parent != null || originBlock.Parent != null)
                    {
                        if (variableStatement.Parent != null &&
                            PhiToken.ContainsLocalVariableDeclaration(variableStatement.Parent, originBlock))
                        {
                            return localConstant;
                        }
                    }
                    else
                    {
                        return localConstant;
                    }
                }

                if (isInVariableBlock)
                {
                    break;
                }

                originBlock = originBlock.Parent;
            }
            while (originBlock != null);

            // ReSharper disable ConditionIsAlwaysTrueOrFalse
            if (additionalVariables != null)
            // ReSharper restore ConditionIsAlwaysTrueOrFalse
            {
                int length = additionalVariables.Count;

                // A single collected candidate is returned at once, without comparing regions.
                if (length == 1)
                {
                    // No conflicts whatsoever.
                    return additionalVariables[0];
                }

                // The scan runs backwards, so the last collected variable that starts at or before
                // the expression's line wins; for example, with candidates on lines 3 and 9 and
                // the expression on line 12, the one on line 9 is returned.
                for (int index = length - 1; index >= 0; --index)
                {
                    IVariable tempVariable = additionalVariables[index];

                    // ReSharper disable ConditionIsAlwaysTrueOrFalse
                    if (tempVariable.Region != null)
                    // ReSharper restore ConditionIsAlwaysTrueOrFalse
                    {
                        // ReSharper disable ConditionIsAlwaysTrueOrFalse
                        if (expression.Region != null)
                        // ReSharper restore ConditionIsAlwaysTrueOrFalse
                        {
                            if (tempVariable.Region.StartLine <= expression.Region.StartLine)
                            {
                                return tempVariable;
                            }
                        }
                    }
                }
            }

            // Check for member variables.
            count = variables.Count;

            for (int index = 0; index < count; ++index)
            {
                IVariable tempVariable = variables[index];

                if (tempVariable.Statement.Parent == null)
                {
                    return tempVariable;
                }
            }

            count = localConstants.Count;

            for (int index = 0; index < count; ++index)
            {
                ILocalConstant tempVariable = localConstants[index];

                if (tempVariable.Statement.Parent == null)
                {
                    return tempVariable;
                }
            }

            return null;
        }

        /// <summary>
        /// Collects the statement and the non-empty statements that follow it within its parent block or member.
        /// </summary>
        /// <param name="statement">The statement that is used as a base.</param>
        /// <param name="blocks">The statement collection to put the statements in.</param>
        internal static void CollectStatements(IStatement statement, StatementCollection blocks)
        {
            if (blocks != null)
            {
                // The base statement is added before the type check, so it is collected even when
                // its followers are not; a null statement is added as well.
                blocks.Add(statement);
            }

            // Don't collect the following statements of USING, IF and FOREACH statements.
            // ReSharper disable ConditionIsAlwaysTrueOrFalse
            if (statement == null || statement.StatementType == StatementType.Using || statement.StatementType == StatementType.If ||
                statement.StatementType == StatementType.ForEach)
            // ReSharper restore ConditionIsAlwaysTrueOrFalse
            {
                return;
            }

            StatementCollection statements = new StatementCollection();
            IPropertyBase property;

            if (statement.Parent != null)
            {
                statements = statement.Parent.Statements;
            }
            else if (statement.Member is IMethod)
            {
                // Root statements of a method, property or event are scanned from the one after
                // the statement, as set before the loop below.
                statements = ((IMethod)statement.Member).Block.Statements;
            }
            else if (statement.Member is IPropertyBase)
            {
                property = (IPropertyBase)statement.Member;

                // Get and set statements are joined into one list in that order, so a root
                // statement in either accessor sees both.
                if (property.CanGet)
                {
                    statements.AddRange(property.GetBlock.Statements);
                }

                if (property.CanSet)
                {
                    statements.AddRange(property.SetBlock.Statements);
                }
            }
            else if (statement.Member is IEvent)
            {
                IEvent @event = (IEvent)statement.Member;

                if (@event.AddBlock != null)
                {
                    statements.AddRange(((IEvent)statement.Member).AddBlock.Statements);
                }

                if (@event.RemoveBlock != null)
                {
                    statements.AddRange(((IEvent)statement.Member).RemoveBlock.Statements);
                }

                if (@event.RaiseEventBlock != null)
                {
                    statements.AddRange(((IEvent)statement.Member).RaiseEventBlock.Statements);
                }
            }

            int startIndex = statements.IndexOf(statement) + 1;

            for (int index = startIndex; index < statements.Count; ++index)
            {
                // Statements with no child statements and no expressions are skipped as empty.
                if (statements[index].Statements.Count <= 0 && statements[index].Expressions.Count <= 0)
                {
                    continue;
                }

                if (blocks != null)
                {
                    blocks.Add(statements[index]);
                }
            }
        }
    }
}
