using System;
using System.Collections;

using NetSpell.SpellChecker;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Rules;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Spelling
{
	/// <summary>
	/// Checks the words of code comments against the selected spelling dictionaries.
	/// </summary>
	[TalreLio.CodeItRight.Sdk.Core.Rules.Category("TalreLio.Spelling"), ModificationDate("12/23/2015"), FxCopMapping("Microsoft.Naming", new String[]{"CA1704:IdentifiersShouldBeSpelledCorrectly"}),
	Serializable()]
	public class CommentsShouldBeSpelledCorrectly : TalreLioSpellingRuleBase
	{
		#region Constructors

		#region CommentsShouldBeSpelledCorrectly
		/// <summary>
		/// Default constructor.
		/// </summary>
		public CommentsShouldBeSpelledCorrectly() : base()
		{
			// Targets is read through the overridable AvailableTargets property so that it takes
			// this rule's comment target.
			this.Title = TITLE;
			this.Severity = SEVERITY;
			this.Targets = AvailableTargets;
			this.Scopes = SCOPES;
		}

		#endregion

		#endregion

		#region Fields

		#region Static
		#region Constants
		private const string TITLE = "Comments should be spelled correctly";
		private const SeverityLevel SEVERITY = SeverityLevel.Warning;
		private const RuleScopes SCOPES = 
			RuleScopes.Package |
			RuleScopes.Module |
			RuleScopes.Library |
			RuleScopes.Class |
			RuleScopes.Structure |
			RuleScopes.Interface |
			RuleScopes.Enum |
			RuleScopes.Field |
			RuleScopes.Enumitem |
			RuleScopes.Method |
			RuleScopes.LocalVariable |
			RuleScopes.Parameter |
			RuleScopes.Property;
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Comment;


		#endregion
		#endregion

		#region Private

		// Splitting on these characters turns punctuation, brackets and path separators into word
		// breaks, so "foo(bar)" is checked as "foo" and "bar"; consecutive separators give empty
		// entries that Check skips.
		private static readonly char[] _parseCharacters = {'\t', '\r', '\n', ';',
															  ',', '@', ' ', '(',
															  ')', '<', '>', '[',
															  ']', '{', '}', '.',
															  '%', '\\', '/', '-',
															  '\"', ':', '=', '?',
															  '*'};
		// This holds the text that was checked, with addresses blanked, and the description
		// properties mark the invalid word inside it.
		private string _commentLine = String.Empty;
		#endregion

		#endregion

		#region Properties

		#region Public

		#region ID

		/// <summary>
		/// Gets the rule identifier.
		/// </summary>
		/// <value>The ID of the rule.</value>
		public override string ID
		{
			get
			{
				return "SP00002";
			}
		}

		#endregion

		#region AvailableTargets

		/// <summary>
		/// Returns the target this rule checks.
		/// </summary>
		public override RuleTargets AvailableTargets
		{
			get
			{
				return AVAILABLE_TARGETS;
			}
		}

		#endregion

		#region AutoCorrectionOptions
		/// <summary>
		/// Overrides base class implementation by also making sure the suggestions are populated in case multiple
		/// auto-correction options are available for this rule.
		/// </summary>
		public override string[] AutoCorrectionOptions
		{
			get
			{
				// Suggestions are copied into the correction options before the base class reads
				// them, so the list stays current after GenerateSuggestions.
				this.PopulateCorrectNames();
				return base.AutoCorrectionOptions;
			}
		}
		#endregion
		#endregion
		#region Protected

		#region ViolationDescription

		/// <summary>
		/// Gets the description that is shown in the Issues View, when a file breakes
		/// the rule.
		/// </summary>
		/// <value>The description of the violation which
		/// appears in the Issues View.</value>
		public override string ViolationDescription
		{
			get
			{
				if (this.Element != null)
				{
					ICommentInfo comment = this.Element as ICommentInfo;
					
					if (comment != null && _invalidWord != null)					
					{
						// The misspelled word fills placeholder {0} of the violation resource.
						return GetSpellingRulesViolationDescription(_invalidWord);	
					}
				}

				return String.Empty;
			}
		}

		#endregion

		#region CorrectDescription

		/// <summary>
		/// Gets the description of how to comply with the rule if this is broken.
		/// </summary>
		/// <value>The description of the way to comply to the rule.</value>
		public override string CorrectDescription
		{
			get
			{
				if (this.Element != null)
				{
					ICommentInfo comment = this.Element as ICommentInfo;
					
					if (comment != null && _commentLine != null)					
					{
						// Every occurrence of the invalid word in the line is wrapped, including
						// occurrences inside longer words; for example, with "teh" misspelled,
						// "teh tehx" gets two spans.
						string origComment = _commentLine.Replace(_invalidWord, String.Concat("<span class=\"code-fragment\">", _invalidWord, "</span>"));

						
						if (_suggestions != null && _suggestions.Length > 0)
						{
							// Only the first suggestion is shown as the example fix.
							string correctComment = _commentLine.Replace(_invalidWord, String.Concat("<span class=\"code-fragment\">", this._suggestions[0], "</span>" ));
							// Fix resource 0 takes the original line, the corrected line and the
							// word as {0}, {1} and {2}.
							return GetSpellingRulesFixDescription(0, origComment, correctComment, this._invalidWord);	
						}
						else
						{
							// Fix resource 1 is used when no suggestion exists and takes only the
							// original line and the word.
							return GetSpellingRulesFixDescription(1, origComment, this._invalidWord);
						}
					}
				}

				return String.Empty;
			}
		}

		#endregion
		#endregion

		#endregion

		#region Public		

		#region GenerateSuggestions
		/// <summary>
		/// Generates suggestions for this incorrect comment
		/// </summary>
		public void GenerateSuggestions()
		{
			// Suggestions are built at most once per violation; the flag set below keeps later
			// calls from querying the dictionary again.
			if( !_suggestionsPopulated )
			{
				//load dictionaries
				SpellCheckerManager mdic = SpellCheckerManager.Instance;
				NetSpell.SpellChecker.Spelling spell = mdic.GetSpellChecker(_dictionaryName);
				if( spell != null )
				{
					if( (this._suggestions == null || this._suggestions.Length == 0) )
					{
						// The option count before populating is kept so that, if new options are
						// added, the selection can move.
						int	prevCount = _userCorrectOptions != null ? _userCorrectOptions.Count : 0;
						//populate suggestions
						if( spell.SpellCheck( this._invalidWord ) == true )
						{	
							this.PopulateSuggestions( spell, this._invalidWord );	
							// Clearing this flag lets PopulateCorrectNames run once more and copy
							// the new suggestions.
							this._suggestionsProcessed = false;
							this._suggestionsPopulated = true;

							this.PopulateCorrectNames();
							if( prevCount != _userCorrectOptions.Count )
							{
								// If the option list grew, the selection is set to the new count.
								this.SelectedCorrectionIndex = _userCorrectOptions.Count;
							}
						}
					}
				}
			}
		}

		#endregion
		#endregion

		#region Protected

		#region SpellWord
		/// <summary>
		/// Checks the current word to determine if it is
		/// incorrect according to the selected dictionaries
		/// </summary>
		/// <param name="word">the word to check</param>
		/// <returns>true if a token of the word is spelled incorrectly</returns>
		private bool SpellWord( string word )
		{
			// The word is split into tokens and each token is checked by itself; the first bad
			// token stops the loop.
			string[] tokens = NamingRuleUtilities.TokenizeWord( word );
			if( tokens != null )
			{
				for( int i = 0, l = tokens.Length; i < l; i++ )
				{
					string token = tokens[i];

					//need to remove underscores from the beginning
					if( token != null && token.Length > 0 )
					{
						if( token[0] == '_' )
						{
							// Only one leading underscore is removed, so "__x" is checked as "_x".
							token = token.Substring(1);
						}
					}

					//don't bother checking tokens less then the minimum length
					if( token.Length >= MinWordLength )
					{
						//verify first token isn't a single letter that's really a number of something
						if( i == 0 && IsUnrecognizedSingleLetterToken( token ) == true )
						{
							// The invalid word is stored here so that the description properties
							// can read it.
							_invalidWord = token;
							return true;
						}

						// A token is reported when the checker's SpellCheck returns true for it.
						if( this.IsSpelledIncorrectly( token ) == true )
						{
							_invalidWord = token;
							return true;
						}
					}
				}
			}

			return false;
		}

		#endregion

		#region IsSpelledIncorrectly
		/// <summary>
		/// Determines if the given word is spelled incorrectly according
		/// to the current spell checker
		/// </summary>
		/// <param name="word">the word to check</param>
		/// <returns>true if the spelling is invalid, false otherwise</returns>
		private bool IsSpelledIncorrectly( string word )
		{
			SpellCheckerManager mdic = SpellCheckerManager.Instance;
			// When no checker exists for the dictionary name, every word passes.
			NetSpell.SpellChecker.Spelling spell = mdic.GetSpellChecker(_dictionaryName);
			if( spell != null )
			{
				if( spell.SpellCheck( word ) == true )
				{
					return true;
				}
			}
			return false;
		}

		#endregion

		#region PopulateSuggestions
		/// <summary>
		/// Retrieves the set of suggestions from the given spelling context
		/// and populates any applicable internal collections spelling
		/// </summary>
		/// <param name="spelling">the spell context which has spellchecked the word</param>		
		private void PopulateSuggestions( NetSpell.SpellChecker.Spelling spelling, string word )
		{
			//Generate a suggestion listing
			spelling.Suggest();
			
			//Populate the suggestions
			string[] suggestions = spelling.Suggestions;
			// Suggestions that differ from the word only in case are dropped.
			ArrayList final = new ArrayList();			
			if( suggestions != null )
			{
				for( int s = 0, vl = suggestions.Length; s < vl; s++ )
				{
					string suggestion = suggestions[s];

					//Ignore any suggestions that are the same as the original word
					if( String.Compare( suggestion, word, true ) != 0 )
					{
						// The suggestion's casing is adjusted to match the word's casing, so a
						// Pascal-cased misspelling gets Pascal-cased replacements.
						if( NamingRuleUtilities.IsPascalCased( word ) && !NamingRuleUtilities.IsPascalCased( suggestion ) )
						{
							//pascal case the word
							final.Add( NamingRuleUtilities.GetPascalCased( null, suggestion ) );
						}
						else if( NamingRuleUtilities.IsCamelCased( word ) && !NamingRuleUtilities.IsCamelCased( suggestion ) )
						{
							//camel case the word
							final.Add( NamingRuleUtilities.GetCamelCased( null, suggestion ) );
						}
						else
						{
							final.Add( suggestions[s] );
						}                     
					}
				}
			}

			// The array is always replaced, so an empty array means no suggestions.
			if( final != null )
			{
				this._suggestions = new String[final.Count];
				final.CopyTo( this._suggestions );	
			}
		}

		#endregion

		#region IsUnrecognizedSingleLetterToken
		/// <summary>
		/// Determines if the given token is a single numeric character
		/// stuck to a first word (like 3m).
		/// </summary>
		/// <param name="word">the token to verify</param>
		/// <returns>always false</returns>
		private static bool IsUnrecognizedSingleLetterToken( string word )
		{
			// The first-token check stays in place but never reports a token.
			return false;
		}

		#endregion

		#region Private

		#region PopulateCorrectNames
		/// <summary>
		/// Populates the internal data structure collection of options for this rule.
		/// </summary>
		private void PopulateCorrectNames()
		{
			// The flag is set before the work is done, so this runs only once per reset, even if
			// the element does not qualify.
			if( !_suggestionsProcessed )
			{
				_suggestionsProcessed = true;

				if( this.Element != null )
				{
					ICommentInfo commentInfo = this.Element as ICommentInfo;
			
					if( commentInfo != null && _invalidWord != null && _commentLine != null )
					{
						if( this._suggestions != null && this._suggestions.Length > 0 )
						{
							for( int s = 0, sl = this._suggestions.Length; s < sl; s++ )
							{
								string newWord = this._suggestions[s];

								//update any existing suggestions on the collection
								if( this._userCorrectOptions.Count > s )
								{
									this._userCorrectOptions[s] = newWord;
								}
								else
								{
									this._userCorrectOptions.Add( newWord );
								}
							}
						}
					}
				}
			}
		}
		#endregion

		#endregion
		#endregion

		#region Public

		#region Check

		/// <summary>
		/// Checks the words of the given comment element and records the first misspelled word.
		/// </summary>
		/// <param name="element">The element to check.</param>
		/// <returns>true if the comment holds a misspelled word.</returns>
		public override bool Check( IElementInfo element )
		{
			if( element != null )
			{
				IComment comment = null;
				int index = -1;
				IProjectFile file = null;

				// Either element kind is accepted; for the plain comment info, the comment and
				// project file are looked up through the factory.
				ICommentElementInfo commentInfo = element as ICommentElementInfo;

				if( commentInfo != null )
				{
					comment = commentInfo.Comment;
					index = commentInfo.Index;
					file = commentInfo.ProjectFile;
				}
				else
				{
					ICommentInfo commentInfo2 = element as ICommentInfo;
					if( commentInfo2 != null )
					{
						comment = CodeElementFactory.GetComment(commentInfo2);
						index = commentInfo2.Index;
						file = CodeElementFactory.GetProjectFile(commentInfo2.ProjectFile);
					}
				}

				if( comment != null )
				{
					// Addresses are blanked before splitting, so they are not checked as words.
					string textToCheck = base.RemoveUrl(comment.Text);
					//parse out the words
					if( textToCheck != null && textToCheck.Length > 0 )
					{
						// Comment text is split with the separators above; empty entries from
						// adjacent separators are filtered in the loop.
						string[] words = textToCheck.Split(_parseCharacters);
                        
						//guard
						if( words != null )
						{
							for( int i = 0, l = words.Length; i < l; i++ )
							{
								string word = words[i];

								//only check for words - skip all null values and html tags
								if( word != null && word.Length > 0 &&
									!(word.Length > 2 && (word.EndsWith("&lt") || word.EndsWith("&gt"))) )
								{
									if( this.SpellWord( word ) )
									{
										// Only the first misspelled word of a comment is reported;
										// Element is replaced with a comment info that carries
										// that word.
										this._commentLine = textToCheck;
										ICommentInfo infoElem = CodeElementInfoFactory.GetCommentInfo( comment, index, file ); 
										infoElem.InvalidWord = this._invalidWord;
										this.Element = infoElem;

										// This rule does not offer an automatic correction.
										this._canCorrect = false;

										return true;
									}
								}
							}
						}
					}
				}
			}

			return false;
		}

		#endregion
		#endregion

	}
}
