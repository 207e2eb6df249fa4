#region _Imports

using System;

using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;

using StyleCop;

#endregion

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.DocumentationRules
{
	#region _Class

	/// <summary>
	/// SA1624PropertySummaryDocumentationMustOmitSetAccessorWithRestricedAccess Correction
	/// </summary>
	[Serializable()]
	public sealed class SA1624PropertySummaryDocumentationMustOmitSetAccessorWithRestricedAccess : DocumentationRulesCorrectBase
	{
		#region Fields

		/// <summary>
		/// This fix is manual only. Choosing which accessor wording to remove is left to the
		/// developer.
		/// </summary>
		private const string CorrectOption2 =
			"Update the property’s summary text and remove wording which refers to the limited access accessor";

		private const string CorrectDescription_ =
			"Update the property’s summary text and remove wording which refers to the limited access accessor.";

		#endregion

		#region Ctors

		/// <summary>
		/// Initializes a new instance of the SA1624PropertySummaryDocumentationMustOmitSetAccessorWithRestricedAccess class.
		/// </summary>
		/// <param name="parentRule">Parent rule</param>
		public SA1624PropertySummaryDocumentationMustOmitSetAccessorWithRestricedAccess(ViolationRule parentRule)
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
			// Everything is left to the base correction. No summary text is rewritten here.
			return base.Correct(correctionOptionIndex);
		}

		#endregion
	}

	#endregion
}
