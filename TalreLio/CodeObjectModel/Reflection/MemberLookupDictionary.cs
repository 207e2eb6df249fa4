/*
 * A HybridDictionary with an added AddRange, which copies every entry of another instance through
 * Add, so an existing key throws and a null argument is ignored.
 */
using System.Collections;
using System.Collections.Specialized;

namespace TalreLio.CodeObjectModel.Reflection
{
	public sealed class MemberLookupDictionary : HybridDictionary
	{
		public MemberLookupDictionary()
			: base()
		{
			// do nothing
		}

		public void AddRange(MemberLookupDictionary dic)
		{
			if (dic != null)
			{
				DictionaryEntry entry;
				IDictionaryEnumerator idic = dic.GetEnumerator();
				while (idic.MoveNext())
				{
					entry = (DictionaryEntry)idic.Current;
					this.Add(entry.Key, entry.Value);
				}
			}
		}
	}
}
