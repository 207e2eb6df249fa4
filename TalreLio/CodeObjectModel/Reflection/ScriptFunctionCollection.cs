/*
 * Holds script functions and finds the one whose region contains a given line and column, checking
 * from the last function back to the first.
 */
using System.Collections.ObjectModel;

using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeObjectModel.Reflection
{
	/// <summary>
	/// A <see cref="System.Collections.ObjectModel.Collection{T}"/> of <see cref="IScriptFunction"/> instances.
	/// </summary>
	public sealed class ScriptFunctionCollection : Collection<IScriptFunction>
	{
		#region Methods - public

		public IScriptFunction SearchByLineAndColumn(int line, int column)
		{
			if (Count == 0)
			{
				return null;
			}

			// reverse search is faster
			for (int i = Count - 1; i >= 0; i--)
			{
				IScriptFunction function = this[i];

				// Column goes first, then line; zero means the position lies inside this
				// function's region.
				if (function.Region.IsInsideRegion(column, line) == 0)
				{
					return function;
				}
			}

			// Null when no region contains the position.
			return null;
		}

		#endregion
	}
}
