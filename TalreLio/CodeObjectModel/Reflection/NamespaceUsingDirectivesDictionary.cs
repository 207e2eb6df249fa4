/*
 * Typed map from a namespace declaration to its IUsing, built on DictionaryBase so that callers
 * get casts on the way in and out. PartialCleanup passes the call on to each stored IUsing in
 * turn.
 */
using System;
using System.Collections;

namespace TalreLio.CodeObjectModel.Reflection
{
	public sealed class NamespaceUsingDirectivesDictionary : DictionaryBase
	{
		public NamespaceUsingDirectivesDictionary()
		{
			
		}
		
		public void Add(INamespaceDeclaration key, IUsing value)
		{
			Dictionary.Add(key, value);
		}
		
		public void Remove(INamespaceDeclaration key)
		{
			Dictionary.Remove(key);
		}
		
		public IUsing this[INamespaceDeclaration key] {
			get {
				// A missing key gives null, because the underlying Hashtable returns null rather
				// than throwing.
				return (IUsing)Dictionary[key];
			}
			set {
				Dictionary[key] = value;
			}
		}
		
		public void PartialCleanup()
		{
			// clean up the IUsings
			foreach (IUsing u in Values) {
				u.PartialCleanup();
			}			
		}
		
		public bool Contains(INamespaceDeclaration key)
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
