namespace App.Support
{
	using TalreLio.CodeItRight.Sdk.Core.Reflection;
	using TalreLio.CodeItRight.Sdk.Reflection;
	using TalreLio.CodeObjectModel.Reflection;

	internal static class ExpressionInfoFactory
	{
		public static IExpressionInfo Convert(IExpression expression)
		{
			return new ExpressionInfo(expression);
		}
	}
}
