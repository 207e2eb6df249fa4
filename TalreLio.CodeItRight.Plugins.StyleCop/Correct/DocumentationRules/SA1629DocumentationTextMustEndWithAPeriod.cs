/*
 * Ends the documentation text of one tag kind inside an element's XML comment with a period.
 * UpdateExistingXmlComments loads the comment and reads the tag name out of the parent rule's name
 * with a regex. It selects every element with that name, or the name plus "s" if none match. Where
 * the last non-whitespace character of an element's inner XML is not '.', it inserts one right
 * after that character. The result goes back through the ref parameter, and Correct defers to the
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
	/// SA1629DocumentationTextMustEndWithAPeriod Correction
	/// </summary>
	[Serializable()]
	public sealed class SA1629DocumentationTextMustEndWithAPeriod : DocumentationRulesCorrectBase
	{
		#region Fields

		private const string CorrectOption2 =
			"Ensure that all sections of the documentation end with a period";

		private const string CorrectDescription_ =
			"Ensure that all sections of the documentation end with a period.";

		#endregion

		#region Ctors

		/// <summary>
		/// Initializes a new instance of the SA1629DocumentationTextMustEndWithAPeriod class.
		/// </summary>
		/// <param name="parentRule">Parent rule</param>
		public SA1629DocumentationTextMustEndWithAPeriod(ViolationRule parentRule)
			: base(parentRule)
		{
		}

		#endregion

		#region Static Members

		/// <summary>
		/// A rule name such as "The documentation text within the returns tag" yields "returns".
		/// Without a match, nothing is changed.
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

												i = tInnerXml.Length - 1;
												// Scans back over trailing whitespace. i stops at
												// the last non-whitespace character, and the loop
												// never goes below index 0.
												for (; i > 0; i--)
												{
													char tXmlChar = tInnerXml[i];
													if (!char.IsWhiteSpace(tXmlChar))
													{
														break;
													}
												}

												// Text that already ends in '.' before any trailing
												// whitespace is left alone. Text ending in markup
												// such as "</c>" ends in '>', so it gets the period
												// after the tag.
												if (tInnerXml[i] != '.')
												{
													if (i == tInnerXml.Length - 1)
													{
														tNode.InnerXml = tInnerXml + ".";
													}
													else
													{
														// "Gets the value  " has length 16 and i stops at
														// 13, so the result is "Gets the value.  " with the
														// trailing spaces kept.
														tNode.InnerXml = tInnerXml.Substring(0, i + 1) + "." +
															tInnerXml.Substring(i + 1);
													}
												}
											}
										}
									}

									// This is written back only after every matched node has been
									// processed.
									existingXmlComments = tDoc.InnerXml;
								}
							}
						}
					}
				}
			}
			catch(CirCorrectException)
			{
				// CirCorrectException reaches the caller. Other failures are logged, and the
				// caller's string stays unchanged.
				throw;
			}
			catch (Exception tEx)
			{
				UnhandledExceptionManager.LogExceptionHandler(
					"SA1629DocumentationTextMustEndWithAPeriod->UpdateExistingXmlComments: ", tEx);
			}
		}

		#endregion
	}

	#endregion
}
