/*
 * Deals with default summary text by stripping the existing summary element from an element's XML
 * comment. The comment string is loaded into a document from XmlDocumentCreator, the node matched
 * by the XPath //summary is removed, and the remaining XML goes back through the ref parameter.
 * The option list and description are constants, and Correct only delegates to the base.
 */
namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.DocumentationRules
{
    using System;

    using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
    using TalreLio.Util.XmlCodeDocument;

    [Serializable]
    public sealed class SA1608ElementDocumentationMustNotHaveDefaultSummary : DocumentationRulesCorrectBase
    {
        #region Constants 

        private const string FillinSummaryTag =
            "Replace the default documentation text with new text describing the contents of the code element";

        private const string CorrectDescriptionString =
            "Replace the default documentation text with new text describing the contents of the code element.";

        #endregion

        #region Constructors and Destructors

        public SA1608ElementDocumentationMustNotHaveDefaultSummary(ViolationRule parentRule)
            : base(parentRule)
        {
        }

        #endregion

        #region Public Properties

        public override string[] AutoCorrectionOptions
        {
            get
            {
                return new[] { FillinSummaryTag };
            }
        }

        public override string CorrectDescription
        {
            get
            {
                return CorrectDescriptionString;
            }
        }

        #endregion

        #region Public Methods and Operators

        public override bool Correct(int correctionOptionIndex)
        {
            return base.Correct(correctionOptionIndex);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Leaves existingXmlComments untouched when it is null, empty, or holds no summary
        /// element; only when a node is found is the string replaced.
        /// </summary>
        protected internal override void UpdateExistingXmlComments(ref string existingXmlComments)
        {
            try
            {
                if (existingXmlComments != null)
                {
                    if (existingXmlComments.Length > 0)
                    {
                        var xd = XmlDocumentCreator.GetXmlDocument();

                        XmlDocumentCreator.SetInnerXml(xd, existingXmlComments);

                        // The query //summary matches at any depth, but only one node comes back,
                        // so each call removes at most one summary element.
                        var protoTypeNode = XmlDocumentCreator.SelectSingleNode(xd, "//summary");

                        if (protoTypeNode != null)
                        {
                            XmlDocumentCreator.RemoveOuterXml(protoTypeNode);

                            // Assigned last, so an exception thrown in any earlier step leaves the
                            // caller's string as it was.
                            existingXmlComments = XmlDocumentCreator.GetInnerXml(xd);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, for example one raised while parsing the comment text, is logged
                // with a prefix naming this class and method and is not rethrown.
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(
                    "SA1608ElementDocumentationMustNotHaveDefaultSummary->UpdateExistingXmlComments: ", 
                    ex);
            }
        }

        #endregion
    }
}
