#region _Imports

using System;
using System.Xml;

using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;

using TalreLio.Core.ExceptionHandling;

using StyleCop;

#endregion

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.DocumentationRules
{
	#region _Class

	/// <summary>
	/// SA1623PropertySummaryDocumentationMustMatchAccessors Correction
	/// </summary>
	[Serializable]
	public sealed class SA1623PropertySummaryDocumentationMustMatchAccessors : DocumentationRulesCorrectBase
	{
		#region Fields

		/// <summary>
		/// The option only tells the developer what to do. The override below does not change the
		/// wording.
		/// </summary>
		private const string CorrectOption2 =
			"Update the property’s summary text so that the description begins with the proper wording";

		private const string CorrectDescription_ =
			"Update the property’s summary text so that the description begins with the proper wording.";

		#endregion

		#region Ctors

		/// <summary>
		/// Initializes a new instance of the SA1623PropertySummaryDocumentationMustMatchAccessors class.
		/// </summary>
		/// <param name="parentRule">Parent rule</param>
		public SA1623PropertySummaryDocumentationMustMatchAccessors(ViolationRule parentRule)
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
			return base.Correct(correctionOptionIndex);
		}

		/// <summary>
		/// Update the caller XML comments
		/// </summary>
		/// <param name="existingXmlComments">Existing XML comments</param>
		protected internal override void UpdateExistingXmlComments(
			ref string existingXmlComments)
		{
			// Unlike the period and capital-letter rules, every exception is logged here, with no
			// separate path that passes correction errors up.
			try
			{
				if (existingXmlComments != null)
				{
					if (existingXmlComments.Length > 0)
					{
						XmlDocument tDoc = new XmlDocument();
						tDoc.LoadXml(existingXmlComments);

						// The comments are re-serialised only when a summary element exists.
						// Otherwise they stay exactly as they came in.
						XmlNode tNode = tDoc.SelectSingleNode("//summary");
						if (tNode != null)
						{
							// No node is edited, so the only effect is the text produced by the
							// XML parser's own serialisation of the same content.
							existingXmlComments = tDoc.InnerXml;
						}
					}
				}
			}
			catch (Exception tEx)
			{
				UnhandledExceptionManager.LogExceptionHandler(
					"SA1623PropertySummaryDocumentationMustMatchAccessors->UpdateExistingXmlComments: ", tEx);
			}
		}

		#endregion
	}

	#endregion
}
