/*
 * Hashtable that maps each key to a StringCollection, so one switch can collect several values.
 * AddValue creates the collection on first use, and a missing key reads as an empty collection
 * rather than null.
 */
using System;
using System.Collections.Specialized;
using System.Collections;

namespace CommandLine
{
		internal sealed class MultiValueHashtable : System.Collections.Hashtable
		{
			// Methods
			public MultiValueHashtable () : base ()
			{
			}
			
			public MultiValueHashtable (int capacity) : base (capacity)
			{
			}
			
			public void AddValue (string key, string value)
			{
				System.Collections.Specialized.StringCollection values;
				if (!ContainsKey (key)) {
					values = new System.Collections.Specialized.StringCollection ();
					Add (key, values);
				} else {
					values = GetValues (key);
				}
				// Only double quotes are trimmed, from both ends, so "\"a b\"" is stored as "a b".
				char[] quotes = new char[1];
				quotes[0] = '"';
				values.Add (value.Trim (quotes));
			}
			
			public string GetValue (string key, int index)
			{
				System.Collections.Specialized.StringCollection values = GetValues (key);
				// An absent key yields string.Empty; for a present key the index must be within
				// the collection's range.
				if (values.Count != 0) {
					return values[index];
				}
				return string.Empty;
			}
			
			public System.Collections.Specialized.StringCollection GetValues (string key)
			{
				System.Collections.Specialized.StringCollection values = (System.Collections.Specialized.StringCollection)this[key];
				if (values != null) {
					return values;
				}
				return new System.Collections.Specialized.StringCollection ();
			}
			
		}

}
