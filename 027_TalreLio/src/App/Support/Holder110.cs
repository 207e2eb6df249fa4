namespace App.Support
{
	using TalreLio.CodeItRight.Sdk.Core.Reflection;
	using TalreLio.CodeItRight.Sdk.Reflection;
	using TalreLio.CodeObjectModel.Reflection;

	internal static class Holder110
	{
		public static ITypeInfo Convert(IEnum enumeration)
		{
			return new EnumInfo(enumeration);
		}
	}
}
