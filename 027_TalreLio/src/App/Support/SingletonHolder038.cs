namespace App.Support
{
	using TalreLio.CodeItRight.Sdk.Core.Reflection;
	using TalreLio.CodeItRight.Sdk.Reflection;
	using TalreLio.CodeObjectModel.Reflection;

	internal static class SingletonHolder038
	{
		public static IStatementInfo Convert(IStatement statement)
		{
			return new StatementInfo(statement);
		}
	}
}
