using System;

using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Core.Reflection
{
	/// <summary>
	/// Kinds of type declarations; SystemClass and Module sit beside the ordinary declaration
	/// kinds.
	/// </summary>
	public enum ClassInfoType
	{
		Class,
		Enum,
		Interface,
		Struct,
		Delegate,
		SystemClass,
		Module,
		Annotation,
		/// <summary>A collection type; the Usage rules offer it no attribute fix.</summary>
		IEnumerableContainer,
		/// <summary>A type of a referenced assembly (ISystemClass), as the rules name it.</summary>
		External = SystemClass
	}
}
