/*
 * Implements the shared behavior of spelling rules: correction options for a misspelled word,
 * adding that word to a NetSpell dictionary, and renaming elements or rewriting comment text. The
 * option list is the stored suggestions, then an add-to-dictionary entry, then an
 * add-to-shared-dictionary entry when IsAdmin matches, and last an open 'Rename to ...' entry.
 * AutoCorrectionOptions, SkipOnCheckAll, CanCorrect, Correct and
 * DefaultCorrectionOptionIndex_Changed all derive these positions from _userCorrectOptions.Count
 * and IsAdmin, so a change to one layout must be made in all of them. Choosing the open entry
 * opens a rename dialog whose result is appended to the suggestions.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Windows.Forms;
using System.ComponentModel;
using NetSpell.SpellChecker;
using TalreLio.Core.Utils;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.Sdk.Rules
{
	/// <summary>
	/// Base spell rule class.
	/// </summary>
	[Serializable]
	public abstract class SpellingRuleBase : AbstractRuleBase
	{
		/// <summary>
		/// Not const, because AutoCorrectionOptions overwrites it with the plain dictionary wording
		/// whenever IsAdmin finds no match.
		/// </summary>
		private string AddToDictionary = "Add '{0}' to User dictionary";
		private const string AddToSharedDictionary = "Add '{0}' to Shared dictionary";
		protected const string CorrectOptionPattern = "Rename to {0}";
        /// <summary>
        /// Lets a property grid show Dictionary as a drop-down of the names that
        /// SpellCheckerManager reports. Because the values are exclusive, only those names can be
        /// picked there.
        /// </summary>
        private class DictionaryConverter : StringConverter
        {
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                return true;
            }

            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)	
            {
                SpellCheckerManager sManager = SpellCheckerManager.Instance;
                string[] dictItems = sManager.GetDictionaries();
                if(dictItems != null)
                    return new StandardValuesCollection (dictItems);
                // Offers no standard values when the manager returns no list.
                return null;


            }
        } 

		/// <summary>
		/// The dictionary name passed to SpellCheckerManager.GetSpellChecker when a word is added.
		/// </summary>
		protected string _dictionaryName = "en_US";
		/// <summary>
		/// The flagged word. It fills the dictionary labels, it is the text replaced in comments,
		/// and it is the item name for comment elements.
		/// </summary>
		protected string _invalidWord = string.Empty;
		[NonSerialized]
		private bool _disposed;
		[NonSerialized]
		protected bool _suggestionsProcessed;
		[NonSerialized]
		protected bool _suggestionsPopulated;
		protected string[] _suggestions;
		private int _minWordLength = 4;
		protected StringCollection _userCorrectOptions = new StringCollection();

		protected SpellingRuleBase()
		{
		}

		public string InvalidWord
		{
			get { return _invalidWord; }
		}

		/// <summary>
        /// Gets or sets minimal word length to check.
		/// </summary>
        [ConfigurableProperty]
        [Description("Minimal word length for spelling check")]   
		public int MinWordLength
		{
            get { return _minWordLength; }
            set { _minWordLength = value; }
		}

        [Description("Dictionary to use for spell checking")]   
        [TypeConverter(typeof(SpellingRuleBase.DictionaryConverter))]
        [ConfigurableProperty]
    	public string Dictionary
        {	
			get { return _dictionaryName; }
			set { _dictionaryName = value; }

		}

		/// <summary>
		/// Gets or sets rule validity targets.
		/// </summary>
		public override RuleTargets Targets
		{
			get { return _targets; }
			set { _targets = value & AvailableTargets; }
		}

		public override string[] AutoCorrectionOptions
		{
			get
			{
				// reserved counts the trailing entries that are not suggestions: add to dictionary
				// and the open entry, plus the shared entry when IsAdmin matches.
				int reserved = 2;
				// IsAdmin repeats its registry lookup on every call, here and in the other
				// members.
				if(IsAdmin())
				{
					reserved = 3;
				}

				if(IsAdmin() == false)
				{
					AddToDictionary = "Add '{0}' to dictionary";
				}
				int N = _userCorrectOptions.Count;
				if (N > 0)
				{
					// Example: suggestions 'the' and 'tea', word 'teh' and no admin match give
					// Rename to 'the', Rename to 'tea', Add 'teh' to dictionary and Rename to ...
					// at indexes 0 to 3. With a match, the shared entry sits at index 3 and there
					// are five entries.
					string[] autoCorrectionOptions = new string[N + reserved];
					for (int i = 0; i < N; i++)
					{
						autoCorrectionOptions[i] = GetDisplayedCorrectName(CorrectOptionPattern, _userCorrectOptions[i]);
					}

					autoCorrectionOptions[autoCorrectionOptions.Length - reserved] = string.Format(AddToDictionary, _invalidWord);
					if(IsAdmin())
					{
						autoCorrectionOptions[autoCorrectionOptions.Length - reserved + 1] = string.Format(AddToSharedDictionary, _invalidWord);
					}
					autoCorrectionOptions[autoCorrectionOptions.Length - 1] = GetDisplayedCorrectName(CorrectOptionPattern, string.Empty);
					return autoCorrectionOptions;
				}
				else
				{
					if(IsAdmin())
					{
						return new string[]	{
							string.Format(AddToDictionary, _invalidWord),
							string.Format(AddToSharedDictionary, _invalidWord),
							GetDisplayedCorrectName(CorrectOptionPattern, string.Empty)};
					}

					return new string[]	{
						string.Format(AddToDictionary, _invalidWord),
						GetDisplayedCorrectName(CorrectOptionPattern, string.Empty)};
				}
			}
		}

		public override bool SkipOnCheckAll
		{
			get
			{		
				if (Element != null)
				{
					// The open entry sits at index 1, or 2 with an admin match, when there are no
					// suggestions, and at Count + 1 or Count + 2 otherwise.
					if (_userCorrectOptions == null || _userCorrectOptions.Count == 0)
					{
						if(IsAdmin())
						{
							if (SelectedCorrectionIndex == 2)
								return true;
						}
						else
						{
							if(SelectedCorrectionIndex == 1)
								return true;
						}
					}
					else if (_userCorrectOptions != null && _userCorrectOptions.Count > 0)
					{
						if (SelectedCorrectionIndex == _userCorrectOptions.Count + (IsAdmin() ?	2 : 1))
							return true;
					}
				}
				return base.SkipOnCheckAll;
			}
		}

		public override bool CanCorrect
		{
			get
			{
				// The open entry reports false because no target name exists yet.
				if (_userCorrectOptions == null || _userCorrectOptions.Count == 0)
				{
					if(IsAdmin())
					{
						if (SelectedCorrectionIndex == 2)
							return false;
						return _canCorrect;
					}
					else
					{
						if (SelectedCorrectionIndex == 1)
							return false;
						return _canCorrect;
					}
				}
				else if (_userCorrectOptions != null && _userCorrectOptions.Count > 0)
				{
					if (SelectedCorrectionIndex == _userCorrectOptions.Count + (IsAdmin() ? 2 : 1))
						return false;
				}
				return _canCorrect;
			}
			set
			{
				if (Element != null)
				{
					// With the open entry selected, the rename dialog runs first. If it is
					// cancelled or returns a name already listed, the value is not stored.
					bool show = false;
					if (_userCorrectOptions == null || _userCorrectOptions.Count == 0)
					{
						if(IsAdmin())
						{
							if (SelectedCorrectionIndex == 2)
								show = true;
						}
						else
						{
							if(SelectedCorrectionIndex == 1)
								show = true;
						}
					}
					else if (_userCorrectOptions != null && _userCorrectOptions.Count > 0)
					{
						if (SelectedCorrectionIndex == _userCorrectOptions.Count + (IsAdmin() ?	2 : 1))
							show = true;
					}

					if (show)
					{
						if (!ShowRenameDialog(null, -1))
							return;
						_canCorrect = value;
					}
					else
					{
						_canCorrect = value;
					}

				}
				else
				{
					_canCorrect = value;
				}
			}
		}
		
		public override bool Correct(int correctionOptionIndex)
		{
			base.Correct(correctionOptionIndex);

			// An index below Count renames straight to that suggestion.
			if(correctionOptionIndex < _userCorrectOptions.Count)
			{
				return Correct(_userCorrectOptions[correctionOptionIndex]);
			}
			else if(correctionOptionIndex == _userCorrectOptions.Count)
			{
                // Adds the word to the chosen dictionary. It returns true even when no spell
                // checker is found.
                SpellCheckerManager sm = SpellCheckerManager.Instance;
                NetSpell.SpellChecker.Spelling spell = sm.GetSpellChecker(_dictionaryName);
                if (spell != null)
                    spell.AddWord(_invalidWord);
				return true;
			}
			else if(IsAdmin() && correctionOptionIndex == _userCorrectOptions.Count + 1)
			{
                SpellCheckerManager sm = SpellCheckerManager.Instance;
                NetSpell.SpellChecker.Spelling spell = sm.GetSpellChecker(_dictionaryName);
                if (spell != null)
                    spell.AddWordToShared(_invalidWord);
				return true;
			}
			else if(correctionOptionIndex == _userCorrectOptions.Count + (IsAdmin() ? 2 : 1))
			{
				int selectedCorrectionIndex = SelectedCorrectionIndex;
				// Selects the open entry so the CanCorrect setter opens the dialog; finally
				// restores the previous selection.
				SelectedCorrectionIndex = correctionOptionIndex;
				try
				{
					int count = _userCorrectOptions.Count;
					CanCorrect = true;

					// An accepted new name is appended, so Count grows by one. Example: with two
					// suggestions, no match and index 3 chosen, 'the' is entered, Count becomes 3
					// and Correct('the') runs. A cancelled or repeated name leaves Count unchanged
					// and gives false.
					if (_userCorrectOptions.Count == count + 1)
						return Correct(_userCorrectOptions[count]);
				}
				finally
				{
					SelectedCorrectionIndex = selectedCorrectionIndex;
				}
			}

			return false;
		}

		public override void DefaultCorrectionOptionIndex_Changed(object sender, EventArgs agrs)
		{
			string[] autoCorrectionOptions = AutoCorrectionOptions;
			int N = autoCorrectionOptions.Length;
			int found = -1;
			string newName = null;

			bool show = false;
			// The last entry opens the dialog empty, the dictionary entries open nothing, and a
			// suggestion opens the dialog prefilled so it can be edited in place.
			if (SelectedCorrectionIndex == N - 1)
			{
				show = true;
			}
			else if(_userCorrectOptions != null && SelectedCorrectionIndex == _userCorrectOptions.Count)
			{
				show = false;
			}
			else if(_userCorrectOptions != null && SelectedCorrectionIndex == _userCorrectOptions.Count + 1)
			{
				show = false;
			}
			else if(IsAdmin() && _userCorrectOptions != null && SelectedCorrectionIndex == _userCorrectOptions.Count + 2)
			{
				show = false;
			}
			else if (_userCorrectOptions != null && _userCorrectOptions.Count > 0)
			{
				newName = _userCorrectOptions[SelectedCorrectionIndex];
				found = SelectedCorrectionIndex;
				show = true;

			}

			if (show)
				ShowRenameDialog(newName, found);
		}

		public override void Dispose()
		{
			Dispose(true);

			System.GC.SuppressFinalize(this);
		}

		protected bool Disposed
		{
			get { return _disposed; }
			set { _disposed = value; }
		}

		/// <summary>
		/// Only records the disposed flag.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!Disposed)
				Disposed = true;
		}

		public override StringCollection GetUserOptions()
		{
			return _userCorrectOptions;
		}

		public override void SetUserOptions(StringCollection userOptions, int currentIndex, bool canCorrect)
		{
			// Keeps the caller's collection itself rather than a copy. It sets _canCorrect
			// directly, so the dialog logic in the CanCorrect setter is skipped.
			_userCorrectOptions = userOptions;
			_defaultCorrectionOptionIndex = currentIndex;
			_canCorrect = canCorrect;
		}

		private bool ShowRenameDialog(string name, int index)
		{
			string errorMsg = string.Empty;

			// Passes the element itself, and the string returned through errorMsg is taken as the
			// new name. With no name given it is appended and becomes the default option;
			// otherwise it replaces entry index. A name already listed only moves the default
			// index to it and gives false.
			if (GuiManagerUtils.ShowRenameDialog(Element, name, ref errorMsg))
			{

				if (errorMsg != null && errorMsg.Length > 0)
				{
					int p = _userCorrectOptions.IndexOf(errorMsg);
					if (p == -1)
					{
						if (name == null)
						{
							int newIndex = _userCorrectOptions.Add(errorMsg);
							_defaultCorrectionOptionIndex = newIndex;						
						}
						else
						{
							_userCorrectOptions[index] = errorMsg;
						}
					}
					else
					{
						_defaultCorrectionOptionIndex = p;
						return false;
					}
				}
				return true;
			}
			return false;
		}

		private bool Correct(string newName)
		{
			// Check must still flag the element, otherwise CirCorrectException is thrown. An empty
			// name throws ArgumentException.
			if (Check(Element))
			{
				if (newName.Length > 0)
				{
					ICodeElementInfo renameableInfo = Element.ToCodeElementInfo();
					if (renameableInfo != null)
					{
						renameableInfo.Rename(newName);
					}
					else if(Element is ICommentInfo)
					{
						ICommentInfo comment = (ICommentInfo)Element;
						if(comment.Text != null && comment.Text.Length >0)
						{
							comment.Rename(comment.Text.Replace(_invalidWord, newName));
						}
						// Returns true even when the comment has no text and nothing changes.
						return true;
					}
					else if(Element is IXmlCommentInfo)
					{
						IXmlCommentInfo comment = (IXmlCommentInfo)Element;
						if(comment.Text != null && comment.Text.Length >0)
						{
							comment.Rename(comment.Text.Replace(_invalidWord, newName));
						}
						return true;
					}
					else
					{
						return false;
					}
				}
				else
				{
					throw new ArgumentException("New name is empty.", "newName");
				}

				return true;
			}
			else
			{
				throw new CirCorrectException("Code element context has changed");
			}
		}

		protected static string GetDisplayedCorrectName(string pattern, string newName)
		{
			// Example: 'the' gives "Rename to 'the'", and an empty name gives "Rename to ...".
			if (newName.Length > 0)
				return string.Format(pattern, string.Format("'{0}'", newName));
			return string.Format(pattern, "...");
		}

        /// <summary>
        /// Resolves the target element name.
        /// </summary>       
        /// <param name="element">Element, to resolve name for.</param>
        /// <returns>Resolved name or string.Empty.</returns>
        protected override string ResolveItemName(IElementInfo element)
        {
                // For comments, the misspelled word is reported instead of the element's own name.
                if (element is ICommentInfo)
                    return _invalidWord;
                if (element is IXmlCommentInfo)
                    return _invalidWord;

            return base.ResolveItemName(element);
        }

        /// <summary>
        /// Checks if the current environment context is an Admistrator.
        /// </summary>
        /// <returns>True if the current contest is an Administrator, false otherwise.</returns>
		private static bool IsAdmin()
		{
			// Reads a string through RegistryAccess under a name built from the key bytes, and
			// compares it with a fixed string.
			bool isAdmin = false;

			byte[] key = { 101, 97, 100, 109, 105, 110};
			byte[] adminPassword = System.Text.Encoding.ASCII.GetBytes("ADMIN_PASSWORD_PLACEHOLDER");
			string stringKey = RegistryAccess.GetStringRegistryValue(System.Text.Encoding.ASCII.GetString(key), string.Empty);

			if (stringKey == null || stringKey.Length == 0)
			{
				// Falls back to the global value when the first lookup is null or empty.
				stringKey = RegistryAccess.GetGlobalStringRegistryValue(System.Text.Encoding.ASCII.GetString(key), string.Empty);
			}

			// The comparison ignores case under the invariant culture, and a null value gives
			// false.
			if (stringKey != null && String.Compare(stringKey, System.Text.Encoding.ASCII.GetString(adminPassword), true, CultureInfo.InvariantCulture) == 0)
			{
				isAdmin = true;
			}

			return isAdmin;
		}
	}
}
