#region Using Directives

#endregion // Using Directives

namespace TalreLio.CodeObjectModel.Reflection
{
	#region IdentifierType enumeration

	public enum IdentifierType 
	{
		Undefined 	= 0x00,
		Global		= 0x01,
		Local		= 0x02,
		Private		= 0x04,
		Public		= 0x08,
		Evaluated	= 0x10
	} 

	#endregion // IdentifierType enumeration
}
