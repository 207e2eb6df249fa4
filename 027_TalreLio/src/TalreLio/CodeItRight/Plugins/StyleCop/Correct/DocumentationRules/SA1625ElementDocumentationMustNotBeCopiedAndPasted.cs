#region _Imports

using System;

using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;

using StyleCop;

#endregion

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.DocumentationRules
{
	#region _Class

	/// <summary>
	/// SA1625ElementDocumentationMustNotBeCopiedAndPasted Correction
	/// </summary>
	[Serializable()]
	public sealed class SA1625ElementDocumentationMustNotBeCopiedAndPasted : DocumentationRulesCorrectBase
	{
		#region Fields

		/// <summary>
		/// This fix can only be done by hand, because making each text unique needs new wording.
		/// </summary>
		private const string CorrectOption2 =
			"Edit the documentation for the element and ensure that each of the individual documentation texts are unique";

		private const string CorrectDescription_ =
			"Edit the documentation for the element and ensure that each of the individual documentation texts are unique.";

		#endregion

		#region Ctors

		/// <summary>
		/// Initializes a new instance of the SA1625ElementDocumentationMustNotBeCopiedAndPasted class.
		/// </summary>
		/// <param name="parentRule">Parent rule</param>
		public SA1625ElementDocumentationMustNotBeCopiedAndPasted(ViolationRule parentRule)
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
			// The base correction is expected to apply the cleared comments from the override
			// below.
			return base.Correct(correctionOptionIndex);
		}

		/// <summary>
		/// Update the caller XML comments
		/// </summary>
		/// <param name="existingXmlComments">Existing XML comments</param>
		protected internal override void UpdateExistingXmlComments(
			ref string existingXmlComments)
		{
			// Drops the element's entire documentation and does not try to keep only the unique
			// sections. It does this even for null or empty input.
			existingXmlComments = string.Empty;
		}

		#endregion
	}

	#endregion
}
