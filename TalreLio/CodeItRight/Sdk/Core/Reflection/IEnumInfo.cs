/*
 * An enum type that lists its members and lets their member type be set.
 */
using System;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
	public interface IEnumInfo : ITypeInfo, ICodeElementInfo, IElementInfo, IComparable
	{
		IMemberInfo[] GetMembers();
		void SetMemberType(Type type);
	}
}
