/*
 * Read-only list of type parameter names; a null array becomes an empty list, never a null.
 */
using TalreLio.GhostDoc;
using System.Collections.ObjectModel;

namespace TalreLio.LorvoLor
{
	public class TypeParameterNameList : ReadOnlyCollection<string>
	{
		public TypeParameterNameList(string[] typeParameterNames) : base(((typeParameterNames != null) ? typeParameterNames : new string[0]))
		{
		}
	}
}
