/*
 * Corrects the documentation of a void return by deleting the returns element from the element's
 * XML comment. The comment text is loaded into a document from XmlDocumentCreator, the node that
 * the XPath query //returns yields is removed, and the remaining inner XML replaces the caller's
 * string. The option list and description are constants, and Correct goes to the base.
 */
namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.DocumentationRules
{
    using System;

    using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
    using TalreLio.Util.XmlCodeDocument;

    [Serializable]
    public sealed class SA1617VoidReturnValueMustNotBeDocumented : DocumentationRulesCorrectBase
    {
        #region Constants 

        private const string ModifyReturnString = "Remove the <returns> tag from the element";

        private const string CorrectDescriptionString = "Remove the <returns> tag from the element.";

        #endregion

        #region Constructors and Destructors

        public SA1617VoidReturnValueMustNotBeDocumented(ViolationRule parentRule)
            : base(parentRule)
        {
        }

        #endregion

        #region Public Properties

        public override string[] AutoCorrectionOptions
        {
            get
            {
                return new[] { ModifyReturnString };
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
        /// The string changes only when it is non-empty and holds a returns node; null input, empty
        /// input or input with no returns element is left as given.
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

                        // Only one node is fetched, so each call removes at most one returns
                        // element even if several exist.
                        var protoTypeNode = XmlDocumentCreator.SelectSingleNode(xd, "//returns");

                        if (protoTypeNode != null)
                        {
                            XmlDocumentCreator.RemoveOuterXml(protoTypeNode);

                            existingXmlComments = XmlDocumentCreator.GetInnerXml(xd);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with this class and method named in the prefix and then
                // swallowed; because the ref assignment comes last, the caller keeps the original
                // comment.
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(
                    "SA1617VoidReturnValueMustNotBeDocumented->UpdateExistingXmlComments: ", 
                    ex);
            }
        }

        #endregion
    }
}
