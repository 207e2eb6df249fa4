#region _Imports

using System;

using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;

using StyleCop;

#endregion

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.DocumentationRules
{
	#region _Class

	/// <summary>
	/// SA1627DocumentationTextMustNotBeEmpty Correction
	/// </summary>
	[Serializable()]
	public sealed class SA1627DocumentationTextMustNotBeEmpty : DocumentationRulesCorrectBase
	{
		#region Fields

		/// <summary>
		/// This is a manual instruction only. There is no XML rewrite here, so any fix comes from
		/// the base class.
		/// </summary>
		private const string CorrectOption2 =
			"Add documentation text within the empty tag";

		private const string CorrectDescription_ =
			"Add documentation text within the empty tag.";

		#endregion

		#region Ctors

		/// <summary>
		/// Initializes a new instance of the SA1627DocumentationTextMustNotBeEmpty class.
		/// </summary>
		/// <param name="parentRule">Parent rule</param>
		public SA1627DocumentationTextMustNotBeEmpty(ViolationRule parentRule)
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
			// All the work is left to the base correction. Nothing here fills in the empty tag.
			return base.Correct(correctionOptionIndex);
		}

		#endregion
	}

	#endregion
}
