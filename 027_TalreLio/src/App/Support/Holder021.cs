namespace App.Support
{
	using TalreLio.CodeItRight.Sdk.Core.Reflection;
	using TalreLio.CodeItRight.Sdk.Reflection;
	using TalreLio.CodeObjectModel.Reflection;

	internal static class Holder021
	{
		public static IParameterInfo Convert(IParameter parameter)
		{
			return new ParameterInfo(parameter);
		}
	}
}
