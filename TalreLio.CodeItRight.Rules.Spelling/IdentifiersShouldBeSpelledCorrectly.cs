using System;
using System.Collections;
using System.Collections.Generic;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Utils;
using NetSpell.SpellChecker;

namespace TalreLio.CodeItRight.Rules.Spelling
{
	/// <summary>
	/// Identifies misspelled words in types, methods, parameters, and variable names.
	/// </summary>
	[Category("TalreLio.Spelling")]
	[FxCopMapping("Microsoft.Naming", new string[] { "CA1704:IdentifiersShouldBeSpelledCorrectly" })]
	[ModificationDate("08/05/2009")]
	[Serializable]
	public class IdentifiersShouldBeSpelledCorrectly : TalreLioSpellingRuleBase
	{
		private const string TITLE = "Identifiers should be spelled correctly";
		private const SeverityLevel SEVERITY = SeverityLevel.Warning;
		private const RuleScopes SCOPES =
			RuleScopes.NamedTypes |
			RuleScopes.Member |
			RuleScopes.Method |
			RuleScopes.Property |
			RuleScopes.Field |
			RuleScopes.Event |
			RuleScopes.Constructor |
			RuleScopes.Parameter |
			RuleScopes.LocalVariable |
			RuleScopes.CatchVariable |
			RuleScopes.GenericTypeArgument |
			RuleScopes.Local;
		private const RuleTargets AVAILABLE_TARGETS =
			RuleTargets.Class |
			RuleTargets.Delegate |
			RuleTargets.Enumeration |
			RuleTargets.Event |
			RuleTargets.Field |
			RuleTargets.Interface |
			RuleTargets.Method |
			RuleTargets.Property |
			RuleTargets.Structure;

		public override string[] AutoCorrectionOptions
		{
			get
			{
				// Correct names are built before the base list is read, so the options reflect the
				// current suggestions; PopulateCorrectNames does the work only once until
				// _suggestionsProcessed is cleared.
				PopulateCorrectNames();

				return base.AutoCorrectionOptions;
			}
		}

		#region Routines for the rule checking/correction
		public override bool Check(IElementInfo element)
		{
			if (element != null)
			{
				ICodeElementInfo codeItem = element.ToCodeElementInfo();
				if (codeItem != null)
				{
					// Ignore the name of the constructor
					if (codeItem is IMethodInfo)
						if (((IMethodInfo)codeItem).IsConstructor || ((IMethodInfo)codeItem).IsDestructor)
							return false;

					// Ignore the names of operators
					if (codeItem is IOperatorInfo)
						return false;

					// Ignore the names of indexers
					if (codeItem is IIndexerInfo)
						return false;

					string word = codeItem.DisplayName;

					// check for ignorable namespaces
					if (codeItem is ITypeInfo && ((ITypeInfo)codeItem).Namespace != null &&
						IsAspGeneratedNamespace(((ITypeInfo)codeItem).Namespace.FullyQualifiedName))
						return false;

					if (codeItem is INamespaceInfo && IsAspGeneratedNamespace(((INamespaceInfo)codeItem).FullyQualifiedName))
						return false;

					// Framework-owned names such as the EventArgs parameter "e" are never
					// reported.
					if (IsIgnorable(codeItem))
						return false;

					// Overrides are skipped because their names come from the base member.
					if (RuleUtilities.IsMemberOverride(codeItem))
						return false;

					// Tokens are checked in order, and the first misspelled one ends the check, so
					// one violation names one word.
					string[] tokens = NamingRuleUtilities.TokenizeWord(word);
					if (tokens != null)
					{
						int len = tokens.Length;
						for (int i = 0; i < len; i++)
						{
							string t = tokens[i];

							if (t != null && t.Length > 0 && t[0] == '_')
								t = t.Substring(1);

							// skip over words w/length less than the minimum allowed
							if (t.Length < MinWordLength)
								continue;
							
							// if the first token is not recognized as a word and it is a single character length,
							// then the NetSpell parser is not recognizing the character, so ignore it.
							if (i == 0 && IsUnrecognizedSingleLetterToken(t))
							{
								_invalidWord = t;
								_canCorrect = false;
								return true;
							}

							if (IsSpelledIncorrectly(codeItem, t))
							{
								// Spelling violations are not auto-corrected directly; correction
								// goes through the generated name options.
								_invalidWord = t;
								_canCorrect = false;
								return true;
							}
						}
					}
				}
			}

			return false;
		}
		#endregion

		public IdentifiersShouldBeSpelledCorrectly()
		{
			Title = TITLE;
			Severity = SEVERITY;
			// All available targets are enabled by default.
			Targets = AvailableTargets;
			Scopes = SCOPES;
		}

		#region Rule Properties
		public override string ID
		{
			get { return "SP00001"; }
		}

		public override RuleTargets AvailableTargets
		{
			get { return AVAILABLE_TARGETS; }
		}
		#endregion

		#region Rule Violation and Correction Descriptions
		public override string ViolationDescription
		{
			get
			{
				if (Element != null)
				{
					ICodeElementInfo codeItem = Element.ToCodeElementInfo();
					if (codeItem != null && _invalidWord != null)
					{
						string itemName = codeItem.DisplayName;

						// Template 0 is used when only part of the name is misspelled, template 1
						// when the whole name is the misspelled word.
						if (itemName != _invalidWord)
						{
							return GetSpellingRulesViolationDescription(0, new[] { ItemName, _invalidWord });
						}
						else
						{
							// the whole name is misspelled
							return GetSpellingRulesViolationDescription(1, new[] { ItemName, _invalidWord });
						}
					}
				}

				return string.Empty;
			}
		}

		public override string CorrectDescription
		{
			get
			{
				if (Element != null)
				{
					ICodeElementInfo codeItem = Element.ToCodeElementInfo();
					if (codeItem != null)
					{
						string suggestion;
						// The first generated name is shown as the suggested fix; without any
						// options the description names only the invalid word.
						if (_userCorrectOptions != null && _userCorrectOptions.Count > 0)
						{
							suggestion = _userCorrectOptions[0] as string;

							return GetSpellingRulesFixDescription(0, new[] { ItemName, suggestion, _invalidWord });
						}
						else
						{
							return GetSpellingRulesFixDescription(1, new[] { ItemName, _invalidWord });
						}
					}
				}

				return string.Empty;
			}
		}
		#endregion

		#region Routines for generating word suggestions
		public void GenerateSuggestions()
		{
			if (!_suggestionsPopulated)
			{
				ICodeElementInfo codeItem = Element as ICodeElementInfo;
				if (codeItem != null)
				{
					SpellCheckerManager manager = SpellCheckerManager.Instance;

					NetSpell.SpellChecker.Spelling spaller = manager.GetSpellChecker(_dictionaryName);
					if (spaller != null)
					{
						// Suggestions are produced once per instance; a non-empty array stops
						// regeneration.
						if (_suggestions == null || _suggestions.Length == 0)
						{
							// Only generate suggestions if the word is misspelled
							bool isCorrect = spaller.SpellCheck(_invalidWord);
							if (isCorrect)
							{
								// The option count is recorded before the suggestions are added,
								// so the code below can tell whether the list grew.
								int user = _userCorrectOptions != null ? _userCorrectOptions.Count : 0;

								PopulateSuggestions(codeItem, spaller, _invalidWord);

								// populate the correct options
								_suggestionsProcessed = false;
								_suggestionsPopulated = true;

								// Make sure correct suggestions get processed
								PopulateCorrectNames();

								// Only when new options were added does the selection move, to the
								// new option count.
								if (user != _userCorrectOptions.Count)
									SelectedCorrectionIndex = _userCorrectOptions.Count;
							}
						}
					}
				}
			}
		}

		private bool IsSpelledIncorrectly(ICodeElementInfo codeElement, string word)
		{
			// Make sure the given word is not spelled correctly
			// so we can generate suggestions
			SpellCheckerManager manager = SpellCheckerManager.Instance;
			NetSpell.SpellChecker.Spelling spaller = manager.GetSpellChecker(_dictionaryName);

			if (spaller != null)
			{
				// Make sure the words is misspelled
				bool isCorrect = spaller.SpellCheck(word);
				if (isCorrect)
					return true;
			}

			return false;
		}

		private void PopulateSuggestions(ICodeElementInfo codeElement,
			NetSpell.SpellChecker.Spelling spelling, string word)
		{
			spelling.Suggest();

			// get suggestions for each word
			// these suggestions must be cased to match
			// the case of the original word
			string[] rawSuggestions = spelling.Suggestions;

			ArrayList suggestions = new ArrayList();

			if (rawSuggestions != null)
			{
				int len = rawSuggestions.Length;
				for (int i = 0; i < len; i++)
				{
					// Apostrophes cannot appear in identifiers, so "don't" becomes "dont".
					string suggestion = rawSuggestions[i].Replace("'", string.Empty);

					// Don't offer the word itself as a suggestion
					if (string.Compare(suggestion, word, true) == 0)
						continue;

					// NetSpell gives back double words with space in between
					// I just throw out any multi-word suggestions from NetSpell
					if (suggestion.IndexOf(' ') != -1)
						continue;

					// A suggestion is recased only when its casing differs from the original
					// word's, so a Pascal-cased word gets Pascal-cased suggestions and a
					// camel-cased word gets camel-cased ones.
					if (NamingRuleUtilities.IsPascalCased(word) && !NamingRuleUtilities.IsPascalCased(suggestion))
						suggestions.Add(NamingRuleUtilities.GetPascalCased(codeElement, suggestion));
					else if (NamingRuleUtilities.IsCamelCased(word) && !NamingRuleUtilities.IsCamelCased(suggestion))
						suggestions.Add(NamingRuleUtilities.GetCamelCased(codeElement, suggestion));
					else
						suggestions.Add(suggestion);
				}
			}

			if (suggestions != null)
			{
				// The list is never null, so _suggestions is always replaced, possibly with an
				// empty array.
				_suggestions = new string[suggestions.Count];
				suggestions.CopyTo(_suggestions);
			}
		}
		#endregion

		#region Helper Routines
		private static bool IsUnrecognizedSingleLetterToken(string word)
		{
			return false;
		}

		/// <summary>
		/// These are items the end user will never change, so we ignore
		/// them always, by default.
		/// </summary>
		private static bool IsIgnorable(ICodeElementInfo codeElement)
		{
			// Any reference to a parameter named "e" of type EventArgs or
			// derived from EventArgs is within the .NET Framework and should be ignored.
			if (codeElement is IParameterInfo &&
				((IParameterInfo)codeElement).Parent != null &&
				((IParameterInfo)codeElement).Name != null &&
				((IParameterInfo)codeElement).Name == "e")
			{
				// check for the parameter type
				IReturnTypeInfo rt = ((IParameterInfo)codeElement).ReturnType;
				if (rt != null)
				{
					ITypeInfo pType = rt.GetType();
					if (pType != null)
					{
						// is "e" of type EventArgs?
						if (String.Compare(pType.FullyQualifiedName, "System.EventArgs",
							!((IParameterInfo)codeElement).Parent.CaseSensitive,
							System.Globalization.CultureInfo.InvariantCulture) == 0)
							return true;

						// or is "e" derived from EventArgs?
						if (pType.IsAssignableFrom("System.EventArgs"))
							return true;
					}
				}
			}

			return false;
		}

		private static bool IsAspGeneratedNamespace(string namespaceName)
		{
			if (namespaceName != null)
			{
				if (namespaceName == "Resources") return true;
				if (namespaceName == "ASP") return true;
				if (namespaceName == "__ASP") return true;

				const string RESOURCES = "Resources.";
				// The length check keeps the prefix test for real child namespaces such as
				// "Resources.Strings"; plain "Resources" is matched above.
				if (namespaceName.Length > RESOURCES.Length && namespaceName.StartsWith(RESOURCES))
					return true;
			}

			return false;
		}

		private void PopulateCorrectNames()
		{
			if (!_suggestionsProcessed)
			{
				// The flag is set before any work, so a later call is skipped even when the
				// element or word is null here.
				_suggestionsProcessed = true;
				string newName = string.Empty;

				if (Element != null)
				{
					ICodeElementInfo codeItem = Element.ToCodeElementInfo();
					if (codeItem != null && _invalidWord != null && codeItem.DisplayName != null)
					{
						string originalName = codeItem.DisplayName;

						if (_suggestions != null && _suggestions.Length > 0)
						{
							int len = _suggestions.Length;
							for (int i = 0; i < len; i++)
							{
								string s = _suggestions[i];

								// Each suggestion is applied to the untouched display name, not
								// the previous result. With invalid word "Custmer" and suggestions
								// "Customer" and "Costumer", "GetCustmer" gives "GetCustomer" and
								// "GetCostumer". Replace changes every occurrence of the word in
								// the name.
								originalName = codeItem.DisplayName;

								// Make sure to prevent duplicate names
								originalName = originalName.Replace(_invalidWord, s);
								newName = NamingRuleUtilities.FixForUniqueName(originalName, Element);

								if (newName.Length > 0)
								{
									// Options are written by index, so a repeated run overwrites
									// earlier entries instead of appending duplicates. Entries
									// past the current suggestion count are left as they were.
									if (_userCorrectOptions.Count > i)
									{
										_userCorrectOptions[i] = newName;
									}
									else
									{
										_userCorrectOptions.Add(newName);
									}
								}
							}
						}
					}
				}
			}
		}
		#endregion
	}
}
