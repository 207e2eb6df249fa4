using TalreLio.LorvoLor;
using System;
using System.Collections;

namespace TalreLio.GhostDoc
{
	/// <summary>
	/// Provides a dictionary for <see cref="Rule">rules</see>
	/// </summary>
	public class RuleDictionary : DictionaryBase
	{

		/// <summary>
		/// Adds a new <see cref="Rule"/> to the dictionary.
		/// </summary>
		public void Add(Rule rule) {
			// remove the rule if it already exists
			if (Contains(rule.Name)) {
				// Rules are keyed by type name, so adding a rule replaces any earlier rule of the
				// same type.
				Remove(rule.Name);
			}
			Dictionary.Add(rule.Name, rule);
		}

		/// <summary>
		/// Gets a <see cref="Rule"/> with a specified name.
		/// </summary>
		public Rule this[string name]
		{
			get { return (Rule) Dictionary[name]; }
			set { Dictionary[name] = value; }
		}

		/// <summary>
		/// Returns whether the dictionary contains a <see cref="Rule"/> with a given name.
		/// </summary>
		public bool Contains(string name)
		{
			return Dictionary.Contains(name);
		}

		/// <summary>
		/// Removes a rule with a given name.
		/// </summary>
		public void Remove(string name)
		{
			Dictionary.Remove(name);
		}

		/// <summary>
		/// Copies this collection to a given <see cref="RuleDictionary"/>.
		/// </summary>
		/// <param name="ruleDictionary">The <see cref="RuleDictionary"/> the rules are copied to.</param>
		public void CopyTo(RuleDictionary ruleDictionary) {
			// Rules in the target that have the same names are replaced; the rule objects
			// themselves are shared between both dictionaries, not copied.
			foreach (Rule rule in Dictionary.Values) {
				ruleDictionary.Add(rule);
			}
		}
	}
}
