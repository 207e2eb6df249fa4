/*
 * Integer codes for which accessors a property has: none, get, set or both.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
	public sealed class GetSet {
    
		public const int Nothing = 0;
    
		public const int Get = 1;
    
		public const int Set = 2;
    
		public const int Both = 4;
	}
}
