/*
 * Works out the text region that one local variable or constant takes up in its declaring
 * statement, taking sibling declarations in the same statement into account.
 * GetLocalVariableRegion starts from a clone of the statement's region and narrows it by the
 * item's position among that statement's variables or constants. It also reports through
 * hasSiblings whether the statement declares more than one.
 */
namespace ExpressionEvaluation {

	using TalreLio.CodeObjectModel.Reflection;
	using System;

	internal sealed class LocalScopeHelper {
		public LocalScopeHelper ( ) {
		}
		internal static IRegion GetLocalVariableRegion(ILocalVariable localVariable, out Boolean hasSiblings) {
			IRegion variableRegion = (localVariable.Region);
			// With these defaults, an item that is neither an IVariable nor an ILocalConstant
			// matches none of the cases below, so the result is the unchanged clone of the
			// statement region.
			Int32 count = 1;
			Int32 index = -1;
			hasSiblings = false;
			IRegion previousRegion = null;
			IRegion nextRegion = null;
			IStatement statement = localVariable.Statement;
			if ((localVariable) is IVariable)
			{
				VariableCollection variables = statement.Variables;
				count = variables.Count;
				index = variables.IndexOf((IVariable) localVariable);
				if (count > 0)
				{
					hasSiblings = count > 1;
					// Neighbour regions are read only when the neighbour exists, so previousRegion
					// stays null for the first item and nextRegion stays null for the last.
					if (index > 0)
					{
						previousRegion = ((IScope) (((IRoutine) (statement)).Variables[index - 1])).Region;
					}
					if (index < count - 1)
					{
						nextRegion = ((IScope) (((IRoutine) (statement)).Variables[index + 1])).Region;
					}
				}
			}
			else
			{
				if ((localVariable) is ILocalConstant)
				{
					LocalConstantCollection constants = statement.Constants;
					count = constants.Count;
					index = constants.IndexOf((ILocalConstant) localVariable);
					if (count > 0)
					{
						hasSiblings = count > 1;
						if (index > 0)
						{
							previousRegion = ((IScope) (((IRoutine) (statement)).Constants[index - 1])).Region;
						}
						if (index < count - 1)
						{
							nextRegion = ((IScope) (((IRoutine) (statement)).Constants[index + 1])).Region;
						}
					}
				}
			}
			IRegion statementRegion = localVariable.Statement.Region;
			IRegion result = statementRegion.Clone();
			// For int a, b, c; the region of a runs from its start to the start of b, the region
			// of b from the end of a to the end of b, and the region of c from the end of b to its
			// own end; a sole declarator gets the whole statement.
			if (index == 0 && count == 1)
			{
				result.StartLine = statementRegion.StartLine;
				result.StartColumn = statementRegion.StartColumn;
				result.StartOffset = statementRegion.StartOffset;
				result.EndLine = statementRegion.EndLine;
				result.EndColumn = statementRegion.EndColumn;
				result.EndOffset = statementRegion.EndOffset;
			}
			else
			{
				if (index == 0 && count > 1)
				{
					result.StartLine = variableRegion.StartLine;
					result.StartColumn = variableRegion.StartColumn;
					result.StartOffset = variableRegion.StartOffset;
					result.EndLine = nextRegion.StartLine;
					result.EndColumn = nextRegion.StartColumn;
					result.EndOffset = nextRegion.StartOffset;
				}
				else
				{
					if (index > 0 && index < count - 1)
					{
						result.StartLine = previousRegion.EndLine;
						result.StartColumn = previousRegion.EndColumn;
						result.StartOffset = previousRegion.EndOffset;
						result.EndLine = variableRegion.EndLine;
						result.EndColumn = variableRegion.EndColumn;
						result.EndOffset = variableRegion.EndOffset;
					}
					else
					{
						if (index == count - 1)
						{
							result.StartLine = previousRegion.EndLine;
							result.StartColumn = previousRegion.EndColumn;
							result.StartOffset = previousRegion.EndOffset;
							result.EndLine = variableRegion.EndLine;
							result.EndColumn = variableRegion.EndColumn;
							result.EndOffset = variableRegion.EndOffset;
						}
					}
				}
			}
			return result;
		}
	}
}
