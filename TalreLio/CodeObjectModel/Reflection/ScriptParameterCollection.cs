using System.Collections.ObjectModel;

using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeObjectModel.Reflection
{
	/// <summary>
	/// A <see cref="System.Collections.ObjectModel.Collection{T}"/> of <see cref="IScriptParameter"/> instances.
	/// </summary>
	public sealed class ScriptParameterCollection : Collection<IScriptParameter>
	{
	}
}
