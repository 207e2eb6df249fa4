using System.Collections.ObjectModel;

using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeObjectModel.Reflection
{
	/// <summary>
	/// A <see cref="System.Collections.ObjectModel.Collection{T}"/> of <see cref="IScriptVariable"/> instances.
	/// </summary>
	public sealed class ScriptVariableCollection : Collection<IScriptVariable>
	{
		#region Methods - public

		/// <summary>
		/// Scans from the last variable to the first, so the later-added variable wins when regions
		/// overlap. Returns null if none matches.
		/// </summary>
		public IScriptVariable SearchByLineAndColumn(int line, int column)
		{
			if (Count == 0)
			{
				return null;
			}

			// reverse search is faster
			for (int i = Count - 1; i >= 0; i--)
			{
				IScriptVariable variable = this[i];

				// IsInsideRegion takes the column first; 0 means the position is inside.
				if (variable.Region.IsInsideRegion(column, line) == 0)
				{
					return variable;
				}
			}

			return null;
		}

		/// <summary>
		/// Gets a new IScriptVariable[] array that contains all the
		/// underlying IScriptVariable instances.
		/// </summary>
		public IScriptVariable[] GetArray()
		{
			// The copy has exactly Count elements, and changing it does not change the collection.
			IScriptVariable[] temp = new IScriptVariable[Count];
			CopyTo(temp, 0);

			return temp;
		}

		#endregion
	}
}
