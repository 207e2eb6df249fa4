namespace App.Support
{
	using TalreLio.CodeItRight.Sdk.Core.Reflection;
	using TalreLio.CodeItRight.Sdk.Reflection;
	using TalreLio.CodeObjectModel.Reflection;

	internal static class Holder121
	{
		public static ILocalConstantInfo Convert(ILocalConstant constant)
		{
			return new LocalConstantInfo(constant);
		}
	}
}
