/*
 * Lists identifier kinds as single-bit flags in a long, so one value can combine several kinds;
 * the collections set these values and compare them by plain equality.
 */
#region Using Directives

#endregion // Using Directives

namespace TalreLio.CodeObjectModel.Reflection
{
	#region IdentifierType enumeration

	/// <summary>
	/// Backed by long because members run past bit 31; each non-zero member is a distinct power of
	/// two.
	/// </summary>
	public enum IdentifierType : long
	{
		/// <summary>
		/// Zero, meaning no flag is set.
		/// </summary>
		Undefined 	= 0x00,
		/// <summary>
		/// SetIdentifierType in IdentifierCollection leaves identifiers whose Type equals this
		/// value unchanged.
		/// </summary>
		Global		= 0x01,
		Local		= 0x02,
		Private		= 0x04,
		Public		= 0x08,
		Evaluated	= 0x10,
		Type	= 0x20,
		Class	= 0x40,
		Struct	= 0x80,
		Interface	= 0x100,
		Namespace	= 0x200,
		Declaration	= 0x400,
		Definition	= 0x800,
		Reference	= 0x1000,
		Assignment	= 0x2000,
		NamedArgument	= 0x4000,
		ReturnType	= 0x8000,
		Method	= 0x10000,
		MethodInvocation	= 0x20000,
		Variable	= 0x40000,
		TypeParameter	= 0x80000,
		GenericArgument	= 0x100000,
		Field	= 0x200000,
		Value	= 0x400000,
		Name	= 0x800000,
		Incremented	= 0x1000000,
		TypeName	= 0x2000000,
		TypeReference	= 0x4000000,
		NamespaceDeclaration	= 0x8000000,
		NamespaceQualifier	= 0x10000000,
		ResolvedNamespace	= 0x20000000,
		ClassName	= 0x40000000,
		/// <summary>
		/// Bit 31, the highest that fits in 32 bits.
		/// </summary>
		ReferencedName	= 0x80000000,
		/// <summary>
		/// First member that needs more than 32 bits.
		/// </summary>
		DeclarationExpression	= 0x100000000,
		Constant	= 0x200000000,
		Operator	= 0x400000000,
		Alias	= 0x800000000,
		AnonymousTypeMember	= 0x1000000000,
		BaseType	= 0x2000000000,
		BaseTypeName	= 0x4000000000,
		ClassVariable	= 0x8000000000,
		ConstructorInstance	= 0x10000000000,
		DataType	= 0x20000000000,
		DeclarationVariable	= 0x40000000000,
		DictionaryKey	= 0x80000000000,
		Extern	= 0x100000000000,
		FullyQualifiedName	= 0x200000000000,
		Function	= 0x400000000000,
		GenericType	= 0x800000000000,
		NULLABLE	= 0x1000000000000,
		NewInstance	= 0x2000000000000,
		PolymorphicOrGeneric	= 0x4000000000000,

	} 

	#endregion // IdentifierType enumeration
}
