using System.Collections.ObjectModel;

using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeObjectModel.Reflection
{
	/// <summary>
	/// A <see cref="System.Collections.ObjectModel.Collection{T}"/> of <see cref="IScriptExpression"/> instances.
	/// </summary>
	public sealed class ScriptExpressionCollection : Collection<IScriptExpression>
	{
	}
}
