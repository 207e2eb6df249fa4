/*
 * Wraps DictionaryBase as a typed map from string keys to UserControl values; the indexer casts
 * stored values back to UserControl, and Values returns the inner dictionary's value collection.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace TalreLio.CodeObjectModel.Reflection
{
	public sealed class OutputControlsDictionary : DictionaryBase
	{
		public OutputControlsDictionary()
		{
		}

		public void Add(string key, UserControl value)
		{
			Dictionary.Add(key, value);
		}
		
		public void Remove(string key)
		{
			Dictionary.Remove(key);
		}
		
		public UserControl this[string key] {
			get {
				return (UserControl)Dictionary[key];
			}
			set {
				Dictionary[key] = value;
			}
		}
		
		public bool Contains(string key)
		{
			return Dictionary.Contains(key);
		}
		
		public ICollection Values {
			get {
				return Dictionary.Values;
			}
		}
	}
}
