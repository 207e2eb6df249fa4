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
			// The base correction is expected to apply the comments the override below keeps.
			return base.Correct(correctionOptionIndex);
		}

		/// <summary>
		/// Update the caller XML comments
		/// </summary>
		/// <param name="existingXmlComments">Existing XML comments</param>
		protected internal override void UpdateExistingXmlComments(
			ref string existingXmlComments)
		{
			// Keeps the element's existing documentation; only a text that repeats an earlier tag's
			// text is emptied, so the template writes a new text there.
			try
			{
				if (existingXmlComments != null && existingXmlComments.Length > 0)
				{
					var document = new System.Xml.XmlDocument();
					document.XmlResolver = null;
					document.LoadXml(existingXmlComments);
					var texts = new System.Collections.Generic.List<string>();
					foreach (System.Xml.XmlNode node in document.DocumentElement.ChildNodes)
					{
						string text = node.InnerText.Trim();
						if (node.NodeType != System.Xml.XmlNodeType.Element || text.Length == 0)
							continue;
						if (texts.Contains(text))
							node.InnerXml = string.Empty;
						else
							texts.Add(text);
					}
					existingXmlComments = document.InnerXml;
				}
			}
			catch (Exception ex)
			{
				// A comment that does not load stays as it is.
				TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(
					"SA1625ElementDocumentationMustNotBeCopiedAndPasted->UpdateExistingXmlComments: ", ex);
			}
		}

		#endregion
	}

	#endregion
}
