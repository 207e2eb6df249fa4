namespace App.Support
{
	using TalreLio.CodeItRight.Sdk.Core.Reflection;
	using TalreLio.CodeItRight.Sdk.Reflection;
	using TalreLio.CodeObjectModel.Reflection;

	internal static class Holder111
	{
		public static INamespaceDeclarationInfo Convert(INamespaceDeclaration declaration)
		{
			return new NamespaceDeclarationInfo(declaration);
		}
	}
}
