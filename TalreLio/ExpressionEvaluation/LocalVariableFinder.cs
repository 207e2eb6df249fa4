/*
 * Finds which local variable or local constant a name in an expression refers to.
 * FindVisibleLocalVariable takes the member's variables and constants whose names match, then
 * walks the expression's enclosing blocks outward and returns the first candidate whose declaring
 * statement is visible from the current block. Inside C# anonymous methods, candidates are
 * collected and chosen by source position, and top-level declarations are the last fallback.
 * AddStatementAndFollowers separately appends a statement and its non-empty later siblings to a
 * caller's collection.
 */
namespace ExpressionEvaluation
{
	using System;
	using System.Windows.Forms;
	using Microsoft.VisualStudio.Shell.Interop;
	using Microsoft.VisualStudio.TextManager.Interop;
	using TalreLio.CodeObjectModel.Reflection;

	sealed class LocalVariableFinder
	{
		public LocalVariableFinder()
		{
		}


		/// <summary>
		/// Returns null when the member is not a method, property or event, when no enclosing block
		/// is found, or when nothing matches. In each block variables are tried before constants,
		/// so a variable wins over a same-named constant at that level.
		/// </summary>
		internal static ILocalVariable FindVisibleLocalVariable(IExpression expression, string name, IMember member, bool caseSensitive)
		{
			#region Select parameter and variable list from the member

			VariableCollection memberVariables = null;
			LocalConstantCollection memberConstants = null;

			// A null member falls to the else branch, since null is none of these types.
			if(member is IMethod)
			{
				memberVariables = ((IMethod)member).Variables;
				memberConstants = ((IMethod)member).Constants;
			}
			else if(member is IPropertyBase)
			{
				memberVariables = ((IPropertyBase)member).Variables;
				memberConstants = ((IPropertyBase)member).Constants;
			}
			else if(member is IEvent)
			{
				memberVariables = ((IEvent)member).Variables;
				memberConstants = ((IEvent)member).Constants;
			}
			else
			{
				return null;
			}

			#endregion

			#region Local variable list of the expression's block

			VariableCollection matchingVariables = new VariableCollection();
			LocalConstantCollection matchingConstants = new LocalConstantCollection();

			#region Search variables

			// The hash is computed once; only declared names with an equal hash reach the ordinal
			// string comparison.
			int nameHash = NameHash.GetNameHash(name);

			int count = memberVariables.Count;
			for(int variableIndex = 0; variableIndex < count; variableIndex++)
			{
				IVariable variable = memberVariables[variableIndex];
				string variableName = ((IDeclarationIdentifier)variable).DeclarationIdentifier.Name;
				if(variableName == null)
				{
					continue;
				}
				if(NameHash.GetNameHash(variableName) != nameHash)
				{
					continue;
				}
				if(String.Compare(name, variableName, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) != 0)
				{
					continue;
				}
				
				matchingVariables.Add(variable);
			}

			#endregion

			#region Search constants

			// Constants go through the same null, hash and name filter as variables.
			count = memberConstants.Count;
			for(int constantIndex = 0; constantIndex < count; constantIndex++)
			{
				ILocalConstant constant = memberConstants[constantIndex];
				string constantName = ((IDeclarationIdentifier)constant).DeclarationIdentifier.Name;
				if(constantName == null)
				{
					continue;
				}
				if(NameHash.GetNameHash(constantName) != nameHash)
				{
					continue;
				}
				if(String.Compare(name, constantName, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) != 0)
				{
					continue;
				}
				
				matchingConstants.Add(constant);
			}
			#endregion

			#endregion

			IBlock parentBlock = expression.ParentBlock;
			bool isInAnonymousMethod = false;
			#region Search in the anonymous method

			// For C# only, climbs out of nested anonymous-method blocks and marks that the
			// expression is inside one; the climb stops at an anonymous-method block whose
			// statement declares variables, or at the first block that is not an anonymous method.
			if(member != null && member.ProjectFile != null && member.ProjectFile.Project != null &&
				member.ProjectFile.Project.Language == ProjectLanguage.CSharp)
			{
				for(; parentBlock != null && parentBlock.StatementType == StatementType.AnonymousMethod; parentBlock = parentBlock.Parent)
				{
					isInAnonymousMethod = true;
					IStatement blockStatement = parentBlock as IStatement;
					if(blockStatement != null && blockStatement.Variables != null && blockStatement.Variables.Count > 0)
					{
						break; // Variable declaration block founded ...
					}
				}
			}
			if(parentBlock == null)
			{
				return null;
			}
			#endregion

			#region Search within all blocks ...

			IBlock currentBlock = parentBlock;
			IStatement statement = null;
			// Candidates found inside an anonymous method are held here and chosen later by line
			// position instead of being returned at once.
			VariableCollection anonymousMethodVariables = new VariableCollection();

			while(currentBlock != null)
			{
				int candidateCount = matchingVariables.Count;
				for(int candidateIndex = 0; candidateIndex < candidateCount; candidateIndex++)
				{
					IVariable candidate = matchingVariables[candidateIndex];
					statement = ((ILocalVariable)candidate).Statement;
					#region Search in all brackets and conditional block statements till the top block

					#region "For" statement

					// A For or ForEach declaration is accepted when its statement lies in the
					// current block; otherwise it still goes through the general test below.
					if(statement.StatementType == StatementType.For)
					{
						if(BlockStatementTest.ContainsStatementInBlock(statement, currentBlock))
						{
							return candidate;
						}
					}

					#endregion

					#region "Foreach" statement

					if(statement.StatementType == StatementType.ForEach)
					{
						if(BlockStatementTest.ContainsStatementInBlock(statement, currentBlock))
						{
							return candidate;
						}
					}

					#endregion

					#region Other statements

					// When either side is nested, the declaring statement is climbed until its
					// parent lies in the current block; climbing to a top-level statement without
					// that means it is out of scope here.
					if(statement.Parent != null || currentBlock.Parent != null)
					{
						while(statement.Parent != null && !BlockStatementTest.ContainsStatementInBlock(statement.Parent, currentBlock))
						{
							statement = statement.Parent;
						}
						if(statement.Parent == null)
						{
							continue;
						}
					}
					else if(member is IPropertyBase &&
						currentBlock is IStatement)
					{
						#region IF BLOCK: Get Access Of Members

						// Both declaration and block are top level; for a property the candidate
						// counts only when both sit in the same accessor, so a getter's variable
						// is not matched from the setter.
						IStatement blockStatement = (IStatement)currentBlock;
						IPropertyBase property = (IPropertyBase)member;
						if(property.GetBlock != null && property.GetBlock.Statements != null &&
							(property.GetBlock.Statements.IndexOf(statement) >= 0) &&
							(property.GetBlock.Statements.IndexOf(blockStatement) >= 0))
						{
							if(isInAnonymousMethod)
							{
								anonymousMethodVariables.Add(candidate);
								continue;
							}
							else
							{
								return candidate;
							}
						}
						else if(property.SetBlock != null && property.SetBlock.Statements != null &&
							(property.SetBlock.Statements.IndexOf(statement) >= 0) &&
							(property.SetBlock.Statements.IndexOf(blockStatement) >= 0))
						{
							if(isInAnonymousMethod)
							{
								anonymousMethodVariables.Add(candidate);
								continue;
							}
							else
							{
								return candidate;
							}
						}
						continue;

						#endregion
					}

					// Any candidate accepted above, including top-level pairs in methods and
					// events, is returned, or collected when inside an anonymous method.
					if(isInAnonymousMethod)
					{
						anonymousMethodVariables.Add(candidate);
						continue;
					}
					return candidate;

					#endregion

					#endregion
				}

				#region Search within all constants ...

				candidateCount = matchingConstants.Count;
				for(int candidateIndex = 0; candidateIndex < candidateCount; candidateIndex++)
				{
					ILocalConstant candidateConstant = matchingConstants[candidateIndex];
					statement = candidateConstant.Statement;
					#region Search in all brackets and conditional block statements till the top block

					// A constant matches when its statement's parent lies in the current block, or
					// when both are top level; no climbing is done for constants.
					if(statement.Parent != null || currentBlock.Parent != null)
					{
						if(statement.Parent == null)
						{
							continue;
						}
						if(!BlockStatementTest.ContainsStatementInBlock(statement.Parent, currentBlock))
						{
							continue;
						}
					}
					return candidateConstant;

					#endregion

					#endregion
				}

				// Inside an anonymous method only the block found above is searched, not its outer
				// blocks.
				if(isInAnonymousMethod) // Anonymous method founded
				{
					break;
				}
				currentBlock = currentBlock.Parent;
			}
			#endregion

			#region Search variables in the old brackets

			if(anonymousMethodVariables != null)
			{
				int anonymousCount = anonymousMethodVariables.Count;
				if(anonymousCount == 1)
				{
					return anonymousMethodVariables[0];
				}

				for(int anonymousIndex = anonymousCount - 1; anonymousIndex >= 0; anonymousIndex--)
				{
					IVariable anonymousVariable = anonymousMethodVariables[anonymousIndex];
					if(anonymousVariable.Region != null && expression.Region != null &&
						anonymousVariable.Region.StartLine <= expression.Region.StartLine)
					{
						return anonymousVariable;
					}
				}
			}
			#endregion

			#region Search in method declaration block ...

			// Fallback: the first matching variable, then constant, declared directly at the
			// member's top level.
			int topLevelCount = matchingVariables.Count;
			for(int variableIndex = 0; variableIndex < topLevelCount; variableIndex++)
			{
				IVariable variable = matchingVariables[variableIndex];
				if(variable.Statement.Parent == null)
				{
					return variable;
				}
			}

			topLevelCount = matchingConstants.Count;
			for(int constantIndex = 0; constantIndex < topLevelCount; constantIndex++)
			{
				ILocalConstant constant = matchingConstants[constantIndex];
				if(constant.Statement.Parent == null)
				{
					return constant;
				}
			}
			#endregion

			return null;
		}


		/// <summary>
		/// Adds statement itself when a collection is given, then, unless it is null or a For,
		/// ForEach or While statement, adds each later statement of its list that has child
		/// statements or expressions.
		/// </summary>
		internal static void AddStatementAndFollowers(IStatement statement, StatementCollection statements)
		{
			#region Is empty statement

			if(statements != null)
			{
				statements.Add(statement);
			}

			if(statement == null ||
				statement.StatementType == StatementType.For ||
				statement.StatementType == StatementType.ForEach ||
				statement.StatementType == StatementType.While)
			{
				return;
			}

			#endregion

			#region Statement list of block ...

			StatementCollection blockStatements = new StatementCollection();

			// The walk starts just after statement, in its block or in the member's joined
			// accessor statements (set after the branches below).
			if(statement.Parent != null)
			{
				blockStatements = statement.Parent.Statements;
			}
			else if(statement.Member is IMethod)
			{
				blockStatements = ((IMethod)statement.Member).Block.Statements;
			}
			else if(statement.Member is IPropertyBase)
			{
				// Accessor statements are joined into one list, get before set, so followers of a
				// getter statement include the setter's statements.
				IPropertyBase property = (IPropertyBase)statement.Member;

				if(property.CanGet)
				{
					blockStatements.AddRange(property.GetBlock.Statements);
				}
				if(property.CanSet)
				{
					blockStatements.AddRange(property.SetBlock.Statements);
				}
			}
			else if(statement.Member is IEvent)
			{
				// Event accessors are joined in add, remove, raise order.
				IEvent eventMember = (IEvent)statement.Member;
				if(eventMember.AddBlock != null)
				{
					blockStatements.AddRange(((IEvent)statement.Member).AddBlock.Statements);
				}
				if(eventMember.RemoveBlock != null)
				{
					blockStatements.AddRange(((IEvent)statement.Member).RemoveBlock.Statements);
				}
				if(eventMember.RaiseEventBlock != null)
				{
					blockStatements.AddRange(((IEvent)statement.Member).RaiseEventBlock.Statements);
				}
			}
			#endregion

			// Starting one past statement keeps it from being added a second time.
			int startIndex = blockStatements.IndexOf(statement) + 1;

			for(int index = startIndex; index < blockStatements.Count; index++)
			{
				if(blockStatements[index].Statements.Count > 0 ||
					blockStatements[index].Expressions.Count > 0)
				{
					if(statements != null)
					{
						statements.Add(blockStatements[index]);
					}
				}
			}
		}
	}
}
