using TalreLio.LorvoLor;
using System;

namespace TalreLio.GhostDoc.Import {
	/// <summary>
	///		Represents an single import item (a list element, an option value, or a rule)
	/// </summary>
	public class ImportItem {
		private ImportItemAction m_eAction;
		private ImportItemType m_eType;
		private string m_strText;
		/// <summary>
		/// Set only by the rule constructor; Text is set only by the text constructor, so one of
		/// the two is always null.
		/// </summary>
		private Rule m_objRule;

		/// <summary>
		///		Gets the type of action to be performed with this item
		/// </summary>
		public ImportItemAction Action {
			get {
				return m_eAction;
			}
		}

		/// <summary>
		///		Gets the rule instance.
		/// </summary>
		/// <remarks>
		///		This property is only valid if one of the rule import types is specified as
		///		the value of <see cref="Type"/>.
		/// </remarks>
		public Rule Rule {
			get {
				return m_objRule;
			}
		}

		/// <summary>
		///		The text of this import item
		/// </summary>
		/// <remarks>
		///		This property is only valid if one of the option or list value import types is specified
		///		as the value of <see cref="Type"/>.
		/// </remarks>
		public string Text {
			get {
				return m_strText;
			}
		}

		/// <summary>
		///		Gets the type of this import item
		/// </summary>
		public ImportItemType Type {
			get {
				return m_eType;
			}
		}

		/// <summary>
		///		Checks whether this object is equal to another object
		/// </summary>
		/// <param name="obj">
		///		The object to compare this object to
		///	</param>
		/// <returns>
		///		Returns true, if both objects are equal, false otherwise
		/// </returns>
		public override bool Equals(object obj) {
			if(obj == null) {
				return false;
			}

			ImportItem importItem = obj as ImportItem;
			if(importItem == null) {
				return false;
			}

			// Action, type must be the same in both items - if so, text or rules must be the same then
			if(importItem.Action != Action) {
				return false;
			}
			if(importItem.Type != Type) {
				return false;
			}
			// String != compares by value, and two nulls are equal, so rule items pass this check.
			if(importItem.Text != Text) {
				return false;
			}
			// The rule is compared through the other item's Rule.Equals; when that item has no
			// rule the check is skipped.
			if(importItem.Rule != null && !importItem.Rule.Equals(Rule)) {
				return false;
			}
			return true;
		}

		/// <summary>
		///		Gets the hash code for this import item
		/// </summary>
		/// <returns>
		///		The hash code for this import item
		/// </returns>
		public override int GetHashCode() {
			// Action is shifted 8 bits so it and Type occupy different bits; e.g. Action 1 and
			// Type 3 give 256 ^ 3 = 259.
			int ret = ((int)Action << 8) ^ ((int)Type);
			if(Text != null) {
				ret = ret ^ Text.GetHashCode();
			}
			if(Rule != null) {
				ret = ret ^ Rule.GetHashCode();
			}
			return ret;
		}

		/// <summary>
		///		Initializes a new instance of the ImportItem class (for most import types)
		/// </summary>
		/// <param name="text">
		///		The text for this import item
		/// </param>
		/// <param name="itemType">
		///		The type of import item to be imported
		/// </param>
		/// <param name="action">
		///		The action performed on this import item during the import
		/// </param>
		public ImportItem(string text, ImportItemType itemType, ImportItemAction action) {
			m_strText = text;
			m_objRule = null;
			m_eAction = action;
			m_eType = itemType;
		}

		/// <summary>
		///		Initializes a new instance of the ImportItem class (for rule import types only)
		/// </summary>
		/// <param name="rule">
		///		The rule instance for this import item
		/// </param>
		/// <param name="itemType">
		///		The type of import item to be imported
		/// </param>
		/// <param name="action">
		///		The action performed on this import item during the import
		/// </param>
		public ImportItem(Rule rule, ImportItemType itemType, ImportItemAction action) {
			m_strText = null;
			m_objRule = rule;
			m_eAction = action;
			m_eType = itemType;
		}
	}
}
