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
	/// Checks the words of XML documentation comments against the selected spelling dictionaries.
	/// </summary>
	[TalreLio.CodeItRight.Sdk.Core.Rules.Category("TalreLio.Spelling"), ModificationDate("12/23/2015"), FxCopMapping("Microsoft.Naming", new String[]{"CA1704:IdentifiersShouldBeSpelledCorrectly"}),
	Serializable()]
	public class XmlCommentsShouldBeSpelledCorrectly : TalreLioSpellingRuleBase
	{
		#region Constructors

		#region XmlCommentsShouldBeSpelledCorrectly
		/// <summary>
		/// Default constructor.
		/// </summary>
		public XmlCommentsShouldBeSpelledCorrectly() : base()
		{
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
		// This rule handles XML documentation comments, with the same word logic as the plain
		// comment rule but with tags stripped first.
		private const string TITLE = "XML Comments should be spelled correctly";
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
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.XmlComment;


		#endregion
		#endregion

		#region Private

		// These are the same separators as the plain comment rule, so both rules split words
		// alike.
		private static readonly char[] _parseCharacters = {'\t', '\r', '\n', ';',
															  ',', '@', ' ', '(',
															  ')', '<', '>', '[',
															  ']', '{', '}', '.',
															  '%', '\\', '/', '-',
															  '\"', ':', '=', '?',
															  '*'};
		// This holds the tag-stripped text with addresses blanked, which is the text marked up in
		// the fix description.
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
				return "SP00003";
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
				// Suggestions are copied into the correction options before the base class returns
				// them.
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
					IXmlCommentInfo comment = this.Element as IXmlCommentInfo;
					
					if (comment != null && _invalidWord != null)					
					{
						// The misspelled word fills placeholder {0} of this rule's violation
						// resource.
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
					IXmlCommentInfo comment = this.Element as IXmlCommentInfo;
					
					if (comment != null && _commentLine != null)					
					{
						// Every occurrence of the word is wrapped in a span, including occurrences
						// inside longer words.
						string origComment = _commentLine.Replace(_invalidWord, String.Concat("<span class=\"code-fragment\">", _invalidWord, "</span>"));

						
						if (_suggestions != null && _suggestions.Length > 0)
						{
							string correctComment = _commentLine.Replace(_invalidWord, String.Concat("<span class=\"code-fragment\">", this._suggestions[0], "</span>" ));
							// Fix resource 0 takes the original line, the line with the first
							// suggestion, and the word.
							return GetSpellingRulesFixDescription(0, origComment, correctComment, this._invalidWord);	
						}
						else
						{
							// Fix resource 1 is used when there are no suggestions.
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
			// Suggestions are built at most once per violation.
			if( !_suggestionsPopulated )
			{
				//load dictionaries
				SpellCheckerManager mdic = SpellCheckerManager.Instance;
				NetSpell.SpellChecker.Spelling spell = mdic.GetSpellChecker(_dictionaryName);
				if( spell != null )
				{
					if( (this._suggestions == null || this._suggestions.Length == 0) )
					{
						int	prevCount = _userCorrectOptions != null ? _userCorrectOptions.Count : 0;
						//populate suggestions
						if( spell.SpellCheck( this._invalidWord ) == true )
						{	
							this.PopulateSuggestions( spell, this._invalidWord );	
							// Clearing this flag lets PopulateCorrectNames copy the fresh
							// suggestions.
							this._suggestionsProcessed = false;
							this._suggestionsPopulated = true;

							this.PopulateCorrectNames();
							if( prevCount != _userCorrectOptions.Count )
							{
								// If options were added, the selection is set to the new count.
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
			// Only the first failing token is recorded and reported.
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
							// Only one leading underscore is removed.
							token = token.Substring(1);
						}
					}

					//don't bother checking tokens less then the minimum length
					if( token.Length >= MinWordLength )
					{
						//verify first token isn't a single letter that's really a number of something
						if( i == 0 && IsUnrecognizedSingleLetterToken( token ) == true )
						{
							_invalidWord = token;
							return true;
						}

						// The stored token is what the descriptions and the suggestions use.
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
			ArrayList final = new ArrayList();			
			if( suggestions != null )
			{
				for( int s = 0, vl = suggestions.Length; s < vl; s++ )
				{
					string suggestion = suggestions[s];

					//Ignore any suggestions that are the same as the original word
					if( String.Compare( suggestion, word, true ) != 0 )
					{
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
			// This check never reports a token.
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
			// The flag is set first, so a non-matching element still uses up this pass until
			// GenerateSuggestions resets it.
			if( !_suggestionsProcessed )
			{
				_suggestionsProcessed = true;

				if( this.Element != null )
				{
					IXmlCommentInfo commentInfo = this.Element as IXmlCommentInfo;
			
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
		#region GetXmlCommentText
		// Each '<'...'>' span is removed together with its brackets, and the text is then searched
		// again from the start, so nested or repeated tags all go. For example, "a <see
		// cref=\"X\"/> b" becomes "a  b".
		private string GetXmlCommentText(string text)
		{
			string origText = text;
			try
			{
				if (text != null)
				{
					int openingTag = text.IndexOf('<');
					int closingTag = 0;
					while (openingTag >= 0)
					{
						closingTag = text.IndexOf('>', openingTag);
						if (closingTag >= 0)
						{
							// When '>' is the last character, everything from '<' on is dropped,
							// so Substring is never called past the end.
							if (closingTag < text.Length - 1)
							{
								text = text.Substring(0, openingTag) + text.Substring(closingTag + 1);
							}
							else
							{
								// we got to the end of the comment -> the closing tag is the last character
								text = text.Substring(0, openingTag);
							}
						}
						else
						{
							// '<' without a matching '>'
							return String.Empty;
						}
						openingTag = text.IndexOf('<');
					}
				}
			}
			catch(System.Exception)
			{
				// Any exception gives back the untouched text, tags included.
				return origText;
			}

			return text;
		}
		#endregion
		#endregion
		#endregion

		#region Public

		#region Check

		/// <summary>
		/// Checks the words of the given XML comment element, without its tags, and records the first misspelled word.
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

				IXmlCommentElementInfo commentInfo = element as IXmlCommentElementInfo;

				if( commentInfo != null )
				{
					comment = commentInfo.Comment;
					index = commentInfo.Index;
					file = commentInfo.ProjectFile;
				}
				else
				{
					IXmlCommentInfo commentInfo2 = element as IXmlCommentInfo;
					if( commentInfo2 != null )
					{
						comment = CodeElementFactory.GetXmlComment(commentInfo2);
						index = commentInfo2.Index;
						file = CodeElementFactory.GetProjectFile(commentInfo2.ProjectFile);
					}
				}

				if( comment != null )
				{
					// Tags are stripped before addresses are blanked, so an address inside an
					// attribute is removed along with its tag.
					string textToCheck = base.RemoveUrl(GetXmlCommentText(comment.Text));
					//parse out the words
					if( textToCheck != null && textToCheck.Length > 0 )
					{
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
										// Only the first misspelled word is reported; Element
										// becomes an XML comment info that carries it.
										this._commentLine = textToCheck;
										IXmlCommentInfo infoElem = CodeElementInfoFactory.GetXmlCommentInfo( comment, index, file ); 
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
