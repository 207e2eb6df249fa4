/*
 * Implements the shared behavior of naming rules: an exclusion list of words, a list of suggested
 * new names offered as correction options, and renaming of the flagged element. The correction
 * options are the stored suggestions followed by one open 'Rename to ...' entry. Selecting that
 * entry, through CanCorrect or Correct, opens a rename dialog, and the name it returns is appended
 * to the suggestions. Correct(int) maps an option index either to a stored name or to that dialog,
 * and Correct(string) checks the element again before renaming it. Subclasses call IsExcludedWord
 * to skip words, using the case sensitivity of the element's project or parent.
 */
using System;  
using System.Collections.Specialized;  
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;  
using TalreLio.CodeItRight.Sdk.Core.Exceptions;   
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeItRight.Sdk.Core; 
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.Sdk.Rules
{
	#region NamingRuleBase class definition

	/// <summary>
	/// Summary description for NamingRuleBase.
	/// </summary>
	[Serializable]
	public abstract class NamingRuleBase : AbstractRuleBase
	{
		/// <summary>
		/// Left out of serialization, so a deserialized rule starts with the flag false.
		/// </summary>
		[NonSerialized]
		private bool _disposed;
		protected const string CorrectOptionPattern = "Rename to {0}";
		/// <summary>
		/// The trimmed entries parsed from ExcludeList. It is null when the list is null or empty.
		/// </summary>
		protected string[] _excludedWords;
		/// <summary>
		/// Set to true whenever the CanCorrect setter runs with an element attached; nothing in
		/// this class clears it.
		/// </summary>
		protected bool _canCorrectWasChanged = false;
		private string _excludeList;
		/// <summary>
		/// Option i of AutoCorrectionOptions renames to entry i; the index equal to Count is the
		/// open rename entry.
		/// </summary>
		protected StringCollection _userCorrectOptions = new StringCollection();

		#region Constructor

		protected NamingRuleBase()
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets a list of words
		/// excluded from analysis.
		/// </summary>
		/// <value>
		/// The list of words excluded
		/// from analysis as comma separated string.
		/// </value>
        [Description("A comma-separated list of the words excluded from analysis")]
        [ConfigurableProperty]
		public string ExcludeList
		{
			get
			{
				return _excludeList;
			}
			set
			{
				_excludeList = value;
				if (_excludeList != null && _excludeList.Length > 0)
				{
					// Splits on both commas and semicolons and trims each part. Example: "Id,
					// Xml;Url" gives Id, Xml and Url. Empty segments stay as empty strings, which
					// IsExcludedWord never matches against a non-blank word.
					string[] exList = _excludeList.Split(',', ';');
					if (exList != null)
					{
						int count = exList.Length;
						_excludedWords = new string[count];
						for (int i = 0; i < count; i++)
						{
							_excludedWords[i] = exList[i].Trim();
						}
					}
				}
				else
				{
					_excludedWords = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets rule validity targets.
		/// </summary>
		public override RuleTargets Targets
		{
			get { return _targets; }
			// Bits that AvailableTargets does not allow are dropped, so the property never holds a
			// target the rule cannot check.
			set { _targets = value & AvailableTargets; }
		}

		public override string[] AutoCorrectionOptions
		{
			get
			{
				int N = _userCorrectOptions.Count;
				if (N > 0)
				{
					// One label per suggestion plus the open entry. Example: suggestions Foo and
					// Bar give "Rename to 'Foo'", "Rename to 'Bar'" and "Rename to ...".
					string[] autoCorrectionOptions = new string[N + 1];
					for (int i = 0; i < N; i++)
					{
						autoCorrectionOptions[i] = GetDisplayedCorrectName(CorrectOptionPattern, _userCorrectOptions[i]);
					}
					autoCorrectionOptions[autoCorrectionOptions.Length - 1] = GetDisplayedCorrectName(CorrectOptionPattern, string.Empty);
					return autoCorrectionOptions;
				}
				else
				{
					return new string[]	{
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
					// Returns true when the open entry is selected, which is index 0 with no
					// suggestions and index Count otherwise.
					if (_userCorrectOptions == null || _userCorrectOptions.Count == 0)
					{
						if (SelectedCorrectionIndex == 0)
							return true;
					}

					if (_userCorrectOptions != null && SelectedCorrectionIndex == _userCorrectOptions.Count)
						return true;
				}
				return base.SkipOnCheckAll;
			}
		}

		/// <summary>
		/// Gets or sets if this rule can correct code problem.
		/// </summary>
		public override bool CanCorrect
		{
			get
			{
				
				// The open entry reports false because no target name exists yet.
				if (_userCorrectOptions == null || _userCorrectOptions.Count == 0)
				{
					if (SelectedCorrectionIndex == 0)
						return false;
				}

				if (_userCorrectOptions != null && SelectedCorrectionIndex == _userCorrectOptions.Count)
					return false;

				return _canCorrect;
			}
			set
			{
				if (Element != null)
				{
					// A CanCorrect change with an element attached first runs the rename dialog.
					// The value is stored only when the dialog returns true.
					_canCorrectWasChanged = true;

					bool show = false;
					if (_userCorrectOptions == null || _userCorrectOptions.Count == 0)
					{
						if (SelectedCorrectionIndex == 0)
							show = true;
					}

					if (_userCorrectOptions != null && SelectedCorrectionIndex == _userCorrectOptions.Count)
						show = true;

					if (show)
					{
						// The rule state is deserialized before the dialog and again in finally,
						// whether the dialog accepts, refuses or throws.
						try
						{
							((IRule)this).Deserialize();
							// A cancelled dialog, or a name already listed, leaves _canCorrect
							// unchanged.
							if (!ShowRenameDialog(null, -1))
								return;
						}
						finally 
						{
							((IRule)this).Deserialize();
						}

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

		#endregion

		#region Methods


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
				int selectedCorrectionIndex = SelectedCorrectionIndex;
				// Selects the open entry so the CanCorrect setter opens the dialog; finally
				// restores the previous selection.
				SelectedCorrectionIndex = correctionOptionIndex;
				try
				{
					CanCorrect = true;

					// An accepted new name is appended, so Count becomes index + 1. Example: with
					// two suggestions, index 2 is chosen, Baz is entered, Count becomes 3 and
					// Correct("Baz") runs. Otherwise the method falls through to false.
					if (correctionOptionIndex + 1 == _userCorrectOptions.Count)
						return Correct(_userCorrectOptions[correctionOptionIndex]);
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
			// The last entry opens the dialog empty. A suggestion opens it prefilled so it can be
			// edited in place, except the first suggestion, where found is 0 and no dialog opens.
			if (SelectedCorrectionIndex == N - 1)
			{
				show = true;
			}
			else if (_userCorrectOptions != null && _userCorrectOptions.Count > 0)
			{
				newName = _userCorrectOptions[SelectedCorrectionIndex];
				found = SelectedCorrectionIndex;
				show = true;

			}

			if (show && found != 0)
				ShowRenameDialog(newName, found);
		}

		public override void Dispose()
		{
			Dispose(true);

			System.GC.SuppressFinalize(this);
		}

		#region IDisposable Members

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

		#endregion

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
			// Returns false without a dialog when the element has no code element form.
			ICodeElementInfo renameableInfo = Element.ToCodeElementInfo();
			if (renameableInfo != null)
			{
				string errorMsg = string.Empty;

				// The string returned through errorMsg is taken as the new name. With no name
				// given it is appended; otherwise it replaces entry index.
				if(GuiManagerUtils.ShowRenameDialog(renameableInfo, name, ref errorMsg))
				{
					if (errorMsg != null && errorMsg.Length > 0)
					{
						// A name that is already listed only moves the default option index to it
						// and reports false.
						int p = _userCorrectOptions.IndexOf(errorMsg);
						if (p == -1)
						{
							if (name == null)
								_userCorrectOptions.Add(errorMsg);
							else
								_userCorrectOptions[index] = errorMsg;
						}
						else
						{
							_defaultCorrectionOptionIndex = p;
							return false;
						}
					}
					return true;
				}
			}
			return false;
		}

		private bool Correct(string newName)
		{
			// Check must still flag the element, otherwise CirCorrectException is thrown. An empty
			// name throws ArgumentException instead of renaming.
			if (Check(Element))
			{
				if (newName.Length > 0)
				{
					ICodeElementInfo renameableInfo = Element.ToCodeElementInfo();
					if (renameableInfo != null)
					{
						renameableInfo.Rename(newName);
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
			// Example: "Foo" gives "Rename to 'Foo'", and an empty name gives "Rename to ...".
			if (newName.Length > 0)
				return string.Format(pattern, string.Format("'{0}'", newName));
			return string.Format(pattern, "...");
		}

		/// <summary>
		/// Tests if rule targeted element
		/// and will excluded words are contained
		/// by the 'ExcludedWords' property.
		/// </summary>
		protected bool IsExcludedWord(IElementInfo elementInfo, string word)
		{
			// if rule targeted element and rule exclude words are accessable
			// and rule exclude words are containing other than default or empty validation word
			if (elementInfo != null && _excludedWords != null && word != null && word.Length > 0 && _excludedWords.Length > 0)
			{
				// tests what kind of element is a rule targeted
				bool caseSensitive = false;
				// Case sensitivity comes from the element's project or parent. It stays false,
				// meaning case is ignored, when none is reachable.
				if (elementInfo is INamespaceInfo)
				{
					INamespaceDeclaration namespaceDecl = CodeElementFactory.GetFirstNamespaceDeclaration((INamespaceInfo)elementInfo);
					if (namespaceDecl != null && namespaceDecl.ProjectFile != null && namespaceDecl.ProjectFile.Project != null)
                    {
						caseSensitive = namespaceDecl.ProjectFile.Project.CaseSensitive;
                    }
				}
				else if (elementInfo is INamespaceDeclarationInfo)
				{
					INamespaceDeclarationInfo namespaceDecl = (INamespaceDeclarationInfo)elementInfo;
					if (namespaceDecl.ProjectFile != null && namespaceDecl.ProjectFile.Project != null)
                    {
						caseSensitive = namespaceDecl.ProjectFile.Project.CaseSensitive;
                    }
				}
				else if (elementInfo is ILocalVariableInfo && ((ILocalVariableInfo)elementInfo).Parent != null)
				{
					ILocalVariableInfo variable = (ILocalVariableInfo)elementInfo;
					caseSensitive = variable.Parent.CaseSensitive;
				}
				else if (elementInfo is IMemberInfo)
				{
					caseSensitive = ((IMemberInfo)elementInfo).CaseSensitive;
				}
				else if (elementInfo is ITypeInfo)
				{
					caseSensitive = ((ITypeInfo)elementInfo).CaseSensitive;
				}
				else if (elementInfo is IParameterInfo)
				{
					IParameterInfo param = (IParameterInfo)elementInfo;
					if (param.Parent != null)
					{
						caseSensitive = param.Parent.CaseSensitive;
					}
				}

				// tests excluded words, that are containing the rule validation word
				int N = _excludedWords.Length;
				for (int i = 0; i < N; i++)
				{
					string ex = _excludedWords[i];
					// The word is trimmed before comparing under the invariant culture, so " Id "
					// matches the entry Id.
					if (String.Compare(ex, word.Trim(), !caseSensitive, CultureInfo.InvariantCulture) == 0)
						return true;
				}
			}
			return false;
		}

		#endregion
	}

	#endregion
}
