using System;
using System.Reflection;

namespace Analysis
{
	/// <summary>
	/// Stands for Assembly.GetCustomAttributes.
	/// </summary>
	internal static class SingletonHolder105
	{
		public static object[] Invoke(Assembly assembly, Type attributeType, bool inherit)
		{
			return assembly.GetCustomAttributes(attributeType, inherit);
		}
	}
}
