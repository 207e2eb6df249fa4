using System.Reflection;

namespace Analysis
{
	/// <summary>
	/// Stands for AssemblyProductAttribute.Product.
	/// </summary>
	internal static class SingletonHolder1232
	{
		public static string Invoke(AssemblyProductAttribute attribute)
		{
			return attribute.Product;
		}
	}
}
