/*
 * Replaces a leading documentation-style "///" on a single-line comment with "//" directly in the
 * project file. Correct asks the parent rule for the file and region of the flagged element, reads
 * that line, measures the leading whitespace and the run of slashes, and passes that span to
 * ReplaceCodeBlock. It returns false when there is no parent rule, and throws CirCorrectException
 * when the location or the slashes cannot be found.
 */
#region _Imports

using System;
using System.Linq;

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
	/// SA1626SingleLineCommentsMustNotUseDocumentationStyleSlashes Correction
	/// </summary>
	[Serializable()]
	public sealed class SA1626SingleLineCommentsMustNotUseDocumentationStyleSlashes : DocumentationRulesCorrectBase
	{
		#region Fields

		/// <summary>
		/// This is the only option listed, and Correct never reads the option index, so any index
		/// applies the same edit.
		/// </summary>
		private const string CorrectOption2 =
			"remove a slash from the beginning of the comment";

		private const string CorrectDescription_ =
			"remove a slash from the beginning of the comment.";

		#endregion

		#region Ctors

		/// <summary>
		/// Initializes a new instance of the SA1626SingleLineCommentsMustNotUseDocumentationStyleSlashes class.
		/// </summary>
		/// <param name="parentRule">Parent rule</param>
		public SA1626SingleLineCommentsMustNotUseDocumentationStyleSlashes(ViolationRule parentRule)
			: base(parentRule)
		{
		}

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
			IProjectFileInfo tProjectFile;
			IRegionInfo tRegion;

			if (ParentRule != null)
			{
				ParentRule.ResolveElementLocation(out tProjectFile, out tRegion);
				if (tProjectFile != null)
				{
					// Column and offset changes go to the result of Clone rather than to the
					// region the parent rule returned. The end is widened by one before the line
					// is read.
					tRegion = (IRegionInfo)tRegion.Clone();
					tRegion.EndColumn += 1;
					tRegion.EndOffset += 1;

					string tContent = tProjectFile.GetLineText(tRegion);
					if (tContent != null)
					{
						if (tContent.TrimStart().Length >= 2)
						{
							if (tContent.TrimStart().StartsWith("///"))
							{
								// Columns count from 1 here: "    /// text" has four leading
								// spaces, so StartColumn becomes 5.
								tRegion.StartColumn = tContent.TakeWhile(c => char.IsWhiteSpace(c)).Count() + 1;
								tContent = tContent.TrimStart();

								// j counts every leading slash, not just three, so "////" is
								// replaced as a whole by "//".
								int j = 0;
								for (int i = 0; i < tContent.Length; i++)
								{
									if (tContent[i] != '/')
									{
										break;
									}

									j++;
								}

								// For "    /// text", j is 3 and EndColumn becomes 8, so the span
								// from column 5 that holds the slashes is rewritten as "//".
								tRegion.EndColumn = tRegion.StartColumn + j;
								tProjectFile.ReplaceCodeBlock(tRegion, "//");

								return true;
							}
						}
					}

					// This is reached when the line text is null or, after its leading whitespace,
					// does not start with "///".
					throw new CirCorrectException("Internal error - The three slashes not found.");
				}

				throw new CirCorrectException("Internal error - The element location not found.");
			}

			return false;
		}

		#endregion
	}

	#endregion
}
