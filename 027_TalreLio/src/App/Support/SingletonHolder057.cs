namespace App.Support
{
	using System;

	internal static class SingletonHolder057
	{
		public static string GetTypeName(Type type)
		{
			return type.Name;
		}
	}
}
