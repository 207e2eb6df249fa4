/*
 * Maps string keys to ClassListDictionary values; the parameterless and capacity-only constructors
 * compare keys ordinally and ignore case, while the other two use the caller's comparer.
 */
using System;
using System.Collections.Generic;

namespace TalreLio.CodeObjectModel.Reflection
{
	public sealed class AssemblyListDictionary : Dictionary<string, ClassListDictionary>
	{
		public AssemblyListDictionary(StringComparer comparer)
			: base(comparer)
		{
		}
		
		public AssemblyListDictionary()
			: base(StringComparer.OrdinalIgnoreCase)
		{
		}
		
		public AssemblyListDictionary(int capacity)
			: base(capacity, StringComparer.OrdinalIgnoreCase)
		{
		}

		public AssemblyListDictionary(int capacity, StringComparer comparer)
			: base(capacity, comparer)
		{
		}
	}
}
