namespace App.Support
{
	using TalreLio.CodeItRight.Sdk.Core.Reflection;
	using TalreLio.CodeItRight.Sdk.Reflection;
	using TalreLio.CodeObjectModel.Reflection;

	internal static class SingletonHolder117
	{
		public static IVariableInfo Convert(IVariable variable)
		{
			return new VariableInfo(variable);
		}
	}
}
