/*
 * Capitalizes the first letter of the documentation text of one tag kind inside an element's XML
 * comment. UpdateExistingXmlComments loads the comment into an XmlDocument and takes the tag name
 * from the parent rule's name with a regex. It selects every element of that name, or of that name
 * with an "s" added when none is found, and uppercases the first non-whitespace character of each
 * one's inner XML. The edited XML goes back through the ref parameter, and Correct defers to the
 * base correction.
 */
#region _Imports

using System;
using System.Text.RegularExpressions;
using System.Xml;

using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

using TalreLio.Core.ExceptionHandling;

using StyleCop;

#endregion

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.DocumentationRules
{
	#region _Class

	/// <summary>
	/// SA1628DocumentationTextMustBeginWithACapitalLetter Correction
	/// </summary>
	[Serializable()]
	public sealed class SA1628DocumentationTextMustBeginWithACapitalLetter : DocumentationRulesCorrectBase
	{
		#region Fields

		private const string CorrectOption2 =
			"Ensure that all sections of the documentation begin with a capital letter";

		private const string CorrectDescription_ =
			"Ensure that all sections of the documentation begin with a capital letter.";

		#endregion

		#region Ctors

		/// <summary>
		/// Initializes a new instance of the SA1628DocumentationTextMustBeginWithACapitalLetter class.
		/// </summary>
		/// <param name="parentRule">Parent rule</param>
		public SA1628DocumentationTextMustBeginWithACapitalLetter(ViolationRule parentRule)
			: base(parentRule)
		{
		}

		#endregion

		#region Static Members

		/// <summary>
		/// Pulls the tag out of a rule name such as "The documentation text within the summary
		/// tag", giving "summary". A name that does not match leaves the comment untouched.
		/// </summary>
		private static readonly Regex _textRegEx = new Regex(
			@"The documentation text within the (?<tag>[^\s]+) tag",
			RegexOptions.Compiled);

		#endregion

		#region Overrides

		/// <summary>
		/// Get available correct options.
		/// </summary>
		public override string[] AutoCorrectionOptions
		{
			get
			{
				return new string[] { CorrectOption2 };
			}
		}

		/// <summary>
		/// Get correct description
		/// </summary>
		public override string CorrectDescription
		{
			get
			{
				return CorrectDescription_;
			}
		}

		/// <summary>
		/// Corrects issue.
		/// </summary>
		/// <param name="correctionOptionIndex">Correction option index.</param>
		/// <returns>Correction result</returns>
		public override bool Correct(int correctionOptionIndex)
		{
			return base.Correct(correctionOptionIndex);
		}

		/// <summary>
		/// Update the caller XML comments
		/// </summary>
		/// <param name="existingXmlComments">Existing XML comments</param>
		protected internal override void UpdateExistingXmlComments(
			ref string existingXmlComments)
		{
			try
			{
				if (existingXmlComments != null)
				{
					if (existingXmlComments.Length > 0)
					{
						XmlDocument tDoc = new XmlDocument();
						tDoc.LoadXml(existingXmlComments);

						Match tMatch = _textRegEx.Match(ParentRule.Name);
						if (tMatch != null)
						{
							if (tMatch.Success)
							{
								string tAttribute = tMatch.Groups["tag"].ToString();

								XmlNodeList tXmlNodeList = tDoc.SelectNodes("//" + tAttribute);
								// This is the fallback when no node has the exact name; for
								// example, "param" is retried as "params".
								if (tXmlNodeList == null || tXmlNodeList.Count == 0)
								{
									tXmlNodeList = tDoc.SelectNodes("//" + tAttribute + "s");
								}

								if (tXmlNodeList != null)
								{
									foreach (XmlNode tNode in tXmlNodeList)
									{
										string tInnerXml = tNode.InnerXml;
										if (tInnerXml != null)
										{
											if (tInnerXml.Length > 0)
											{
												int i = 0;
												// i ends at the count of leading whitespace
												// characters, so for "  returns x" it is 2.
												foreach (char tXmlChar in tInnerXml)
												{
													if (!char.IsWhiteSpace(tXmlChar))
													{
														break;
													}
													i++;
												}

												// Inner XML that starts with markup, such as "<see
												// cref=...>", has '<' at this position and is
												// rejected rather than edited.
												if (!char.IsLetter(tInnerXml[i]))
												{
													throw new CirCorrectException(
														"Internal error - The letter character not found.");
												}

												if (i == 0)
												{
													tNode.InnerXml = string.Format("{0}{1}",
														tInnerXml[0].ToString().ToUpper(), tInnerXml.Substring(1));
												}
												else
												{
													// "  returns x" becomes "  Returns x", with the
													// leading whitespace kept as it was.
													tNode.InnerXml = string.Format("{0}{1}{2}",
														tInnerXml.Substring(0, i), tInnerXml[i].ToString().ToUpper(),
														tInnerXml.Substring(i + 1));
												}
											}
										}
									}

									// This is assigned only after every node is handled, so a
									// throw partway through leaves the caller's string unchanged.
									existingXmlComments = tDoc.InnerXml;
								}
							}
						}
					}
				}
			}
			catch(CirCorrectException)
			{
				// CirCorrectException goes on to the caller. Any other failure, such as XML that
				// does not load, is logged and swallowed.
				throw;
			}
			catch (Exception tEx)
			{
				UnhandledExceptionManager.LogExceptionHandler(
					"SA1628DocumentationTextMustBeginWithACapitalLetter->UpdateExistingXmlComments: ", tEx);
			}
		}

		#endregion
	}

	#endregion
}
