namespace TalreLio.CodeItRight.Plugins.StyleCop.Extensions.Reflection
{
	using TalreLio.CodeItRight.Sdk;
	using TalreLio.CodeItRight.Sdk.Core.Reflection;
	using TalreLio.CodeObjectModel.Reflection;

	/// <summary>
	/// The SDK's element descriptions of parsed code elements, as the rule factories ask for them.
	/// </summary>
	internal static class ElementInfoExtensions
	{
		public static IEnumMemberInfo ToIEnumMemberInfo(this IEnumMember element)
		{
			return CodeElementInfoFactory.GetEnumMemberInfo(element);
		}

		public static IMemberInfo ToIConstantInfo(this IConstant element)
		{
			return CodeElementInfoFactory.GetConstantInfo(element);
		}

		public static ITypeInfo ToITypeInfo(this IDelegate element)
		{
			return CodeElementInfoFactory.GetDelegateInfo(element);
		}

		public static IMemberInfo ToIEventInfo(this IEvent element)
		{
			return CodeElementInfoFactory.GetEventInfo(element);
		}

		public static IMemberInfo ToIFieldInfo(this IField element)
		{
			return CodeElementInfoFactory.GetFieldInfo(element);
		}

		public static IMethodInfo ToIMethodInfo(this IMethod element)
		{
			return CodeElementInfoFactory.GetMethodInfo(element);
		}

		public static IMemberInfo ToIPropertyInfo(this IProperty element)
		{
			return CodeElementInfoFactory.GetPropertyInfo(element);
		}

		public static IMemberInfo ToIIndexerInfo(this IIndexer element)
		{
			return CodeElementInfoFactory.GetIndexerInfo(element);
		}

		public static ILineInfo ToILineInfo(this IRegion region, IProjectFile projectFile)
		{
			return CodeElementInfoFactory.GetLineInfo(region, projectFile);
		}
	}
}
