namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.DocumentationRules
{
    using System;
    using TalreLio.Util.XmlCodeDocument;
    using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;

    /// <summary>
    /// Correct class for '<inheritdoc>' rule to delete the <inheritdoc> tag
    /// </summary>
    [Serializable]
    public sealed class SA1648InheritDocMustBeUsedWithInheritingClass : DocumentationRulesCorrectBase
    {
        #region Constants

        private const string CORRECTION_OPTION = "Remove the <inheritdoc> tag and document the element appropriately";
        private const string CORRECT_DESCRIPTION = "Remove the <inheritdoc> tag and document the element appropriately.";

        #endregion Constants

        #region Constructors

        /// <summary>
        /// Create a new SA1648InheritDocMustBeUsedWithInheritingClass instance
        /// </summary>
        /// <param name="parentRule">Rule in which the correction will run</param>
        public SA1648InheritDocMustBeUsedWithInheritingClass(ViolationRule parentRule)
            : base(parentRule)
        {

        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// string[] for AutoCorrectionOptions
        /// </summary>
        public override string[] AutoCorrectionOptions

        {
            // A new one-element array on every call, so callers cannot change the option list; an
            // index other than 0 is therefore the only out-of-range case.
            get { return new[] { CORRECTION_OPTION }; }
        }

        /// <summary>
        /// string for CorrectDescription
        /// </summary>
        public override string CorrectDescription
        {
            get { return CORRECT_DESCRIPTION; }
        }        

        #endregion Properties       

        #region Methods

        /// <summary>
        /// Correct violation in case just one correction option is available
        /// </summary>
        /// <returns>True if korrectionOptionIndex is not out of range and could be executed, else false</returns>
        public override bool Correct(int correctionOptionIndex)
        {
            // Validation of the index and the run itself are left to the base class.
            return base.Correct(correctionOptionIndex);
        }

        /// <summary>
        /// Update the existing xml comments during the live parse by deleting the <inheritdoc> tag
        /// </summary>
        /// <param name="existingXmlComments">Current comments that are present</param>
        protected internal override void UpdateExistingXmlComments(ref string existingXmlComments)
        {
            try
            {
                if (existingXmlComments != null)
                {
                    if (existingXmlComments.Length > 0)
                    {
                        var document = new System.Xml.XmlDocument();
                        // With no resolver, external entities and DTDs named in the comment text
                        // are not fetched while parsing.
                        document.XmlResolver = null;
                        // LoadXml needs a single root element; a comment fragment with several
                        // top-level elements throws and ends up in the catch, leaving the string
                        // unchanged.
                        document.LoadXml(existingXmlComments);
                        // The "//" path searches the whole document, so nested inheritdoc elements
                        // are found as well as top-level ones.
                        var inheritdocNodes = document.SelectNodes("//inheritdoc");

                        if (inheritdocNodes != null)
                        {
                            // Every inheritdoc element at any depth is passed to
                            // RemoveCommentChildNode, not just the first.
                            foreach (System.Xml.XmlNode inheritdocNode in inheritdocNodes)
                            {
                                XmlDocumentCreator.RemoveOuterXml(inheritdocNode);
                            }

                            // Also runs when the node list is empty, so the comment is
                            // re-serialized from the DOM; formatting may change even though no
                            // inheritdoc was found.
                            existingXmlComments = document.InnerXml;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed so one bad comment does not stop the correction
                // run; existingXmlComments keeps its value from before the call.
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(@"SA1648InheritDocMustBeUsedWithInheritingClass->UpdateExistingXmlComments: ", ex);
            }
        }

        #endregion Methods
    }    

    /// <summary>
    /// Correct class for 'SA1644: Documentation headers must not contain blank lines' rule
    /// </summary>
    [Serializable]
    public sealed class SA1644DocumentationHeadersMustNotContainBlankLines : DocumentationRulesCorrectBase
    {
        #region Constants

        private const string CORRECTION_OPTION = "Remove the blank lines from the documentation header";
        private const string CORRECT_DESCRIPTION = "Remove the blank lines from the documentation header.";

        #endregion Constants

        #region Constructors

        /// <summary>
        /// Create a new SA1644DocumentationHeadersMustNotContainBlankLines instance
        /// </summary>
        /// <param name="parentRule">Rule in which the correction will run</param>
        public SA1644DocumentationHeadersMustNotContainBlankLines(ViolationRule parentRule)
            : base(parentRule)
        {

        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// string[] for AutoCorrectionOptions
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            // This rule offers a single option and does not override UpdateExistingXmlComments.
            get { return new[] { CORRECTION_OPTION }; }
        }

        /// <summary>
        /// string for CorrectDescription
        /// </summary>
        public override string CorrectDescription
        {
            get { return CORRECT_DESCRIPTION; }
        }        

        #endregion Properties       

        #region Methods

        /// <summary>
        /// Correct violation in case just one correction option is available
        /// </summary>
        /// <returns>True if korrectionOptionIndex is not out of range and could be executed, else false</returns>
        public override bool Correct(int correctionOptionIndex)
        {
            // Relies entirely on the base class; nothing is rewritten here.
            return base.Correct(correctionOptionIndex);
        }

        #endregion Methods
    }

    /// <summary>
    /// Correct class for 'SA1643: Destructor summary documentation must begin with standard text' rule
    /// </summary>
    [Serializable]
    public sealed class SA1643DestructorSummaryDocumentationMustBeginWithStandardText : DocumentationRulesCorrectBase
    {
        #region Constants

        private const string CORRECTION_OPTION = "Edit the summary text for the finalizer";
        private const string CORRECT_DESCRIPTION = "Edit the summary text for the finalizer.";

        #endregion Constants

        #region Constructors

        /// <summary>
        /// Create a new SA1643DestructorSummaryDocumentationMustBeginWithStandardText instance
        /// </summary>
        /// <param name="parentRule">Rule in which the correction will run</param>
        public SA1643DestructorSummaryDocumentationMustBeginWithStandardText(ViolationRule parentRule)
            : base(parentRule)
        {

        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// string[] for AutoCorrectionOptions
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get { return new[] { CORRECTION_OPTION }; }
        }

        /// <summary>
        /// string for CorrectDescription
        /// </summary>
        public override string CorrectDescription
        {
            get { return CORRECT_DESCRIPTION; }
        }        

        #endregion Properties       

        #region Methods

        /// <summary>
        /// Correct violation in case just one correction option is available
        /// </summary>
        /// <returns>True if korrectionOptionIndex is not out of range and could be executed, else false</returns>
        public override bool Correct(int correctionOptionIndex)
        {
            return base.Correct(correctionOptionIndex);
        }

        /// <summary>
        /// Update the existing xml comments during the live parse by updating the summary element
        /// </summary>
        /// <param name="existingXmlComments">Current comments that are present</param>
        protected internal override void UpdateExistingXmlComments(ref string existingXmlComments)
        {
            try
            {
                if (existingXmlComments != null)
                {
                    if (existingXmlComments.Length > 0)
                    {
                        var document = new System.Xml.XmlDocument();
                        document.XmlResolver = null;
                        document.LoadXml(existingXmlComments);
                        // Only the first summary element is edited; a second summary, if one
                        // exists, is left alone.
                        var node = document.SelectSingleNode("//summary");

                        if (node != null)
                        {
                            XmlDocumentCreator.RemoveOuterXml(node);
                            // Assigned only after an edit, so a comment with no summary is
                            // returned exactly as it came in.
                            existingXmlComments = document.InnerXml;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Parse and XPath failures are logged here and the original text is kept.
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(@"SA1643DestructorSummaryDocumentationMustBeginWithStandardText->UpdateExistingXmlComments: ", ex);
            }
        }
        #endregion Methods
    }

    /// <summary>
    /// Correct class for 'SA1642: Constructor summary documentation must begin with standard text' rule
    /// </summary>
    [Serializable]
    public sealed class SA1642ConstructorSummaryDocumentationMustBeginWithStandardText : DocumentationRulesCorrectBase
    {
        #region Constants

        private const string CORRECTION_OPTION = "Edit the summary text for the constructor";
        private const string CORRECT_DESCRIPTION = "Edit the summary text for the constructor.";

        #endregion Constants

        #region Constructors

        /// <summary>
        /// Create a new SA1642ConstructorSummaryDocumentationMustBeginWithStandardText instance
        /// </summary>
        /// <param name="parentRule">Rule in which the correction will run</param>
        public SA1642ConstructorSummaryDocumentationMustBeginWithStandardText(ViolationRule parentRule)
            : base(parentRule)
        {

        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// string[] for AutoCorrectionOptions
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get { return new[] { CORRECTION_OPTION }; }
        }

        /// <summary>
        /// string for CorrectDescription
        /// </summary>
        public override string CorrectDescription
        {
            get { return CORRECT_DESCRIPTION; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Correct violation in case just one correction option is available
        /// </summary>
        /// <returns>True if korrectionOptionIndex is not out of range and could be executed, else false</returns>
        public override bool Correct(int correctionOptionIndex)
        {
            return base.Correct(correctionOptionIndex);
        }

        /// <summary>
        /// Update the existing xml comments during the live parse by updating the summary element
        /// </summary>
        /// <param name="existingXmlComments">Current comments that are present</param>
        protected internal override void UpdateExistingXmlComments(ref string existingXmlComments)
        {
            try
            {
                if (existingXmlComments != null)
                {
                    if (existingXmlComments.Length > 0)
                    {
                        var document = new System.Xml.XmlDocument();
                        document.XmlResolver = null;
                        document.LoadXml(existingXmlComments);
                        // Same flow as in SA1643: clear the first summary and write back only when
                        // one was found.
                        var node = document.SelectSingleNode("//summary");

                        if (node != null)
                        {
                            XmlDocumentCreator.RemoveOuterXml(node);
                            existingXmlComments = document.InnerXml;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and the original comment string is kept.
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(@"SA1642ConstructorSummaryDocumentationMustBeginWithStandardText->UpdateExistingXmlComments: ", ex);
            }
        }
        #endregion Methods
    }


    /// <summary>
    /// Correct class for 'SA1632: Documentation text must meet minimum character length' rule
    /// </summary>
    [Serializable]
    public sealed class SA1632DocumentationTextMustMeetMinimumCharacterLength : DocumentationRulesCorrectBase
    {
        #region Constants

        private const string
            CORRECTION_OPTION =
                "Rewrite the documentation text using grammatically proper and descriptive language",
            CORRECT_DESCRIPTION =
                "Rewrite the documentation text using grammatically proper and descriptive language.";
            
        #endregion Constants

        #region Constructors

        /// <summary>
        /// Create a new SA1632DocumentationTextMustMeetMinimumCharacterLength instance
        /// </summary>
        /// <param name="parentRule">Rule in which the correction will run</param>
        public SA1632DocumentationTextMustMeetMinimumCharacterLength(ViolationRule parentRule)
            : base(parentRule)
        {

        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// string[] for AutoCorrectionOptions
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get { return new[] { CORRECTION_OPTION }; }
        }

        /// <summary>
        /// string for CorrectDescription
        /// </summary>
        public override string CorrectDescription
        {
            get { return CORRECT_DESCRIPTION; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Correct violation in case just one correction option is available
        /// </summary>
        /// <returns>True if korrectionOptionIndex is not out of range and could be executed, else false</returns>
        public override bool Correct(int correctionOptionIndex)
        {
            // Like SA1644, it only calls the base class and does not edit the comment text.
            return base.Correct(correctionOptionIndex);
        }
        #endregion Methods
    }


    /// <summary>
    /// Correct class for 'SA1631: Documentation must meet character percentage' rule
    /// </summary>
    [Serializable]
    public sealed class SA1631DocumentationMustMeetCharacterPercentage : DocumentationRulesCorrectBase
    {
        #region Constants

        private const string
            CORRECTION_OPTION =
                "Rewrite the documentation text using grammatically proper language",
            CORRECT_DESCRIPTION =
                "Rewrite the documentation text using grammatically proper language.";
            
        #endregion Constants

        /// <summary>
        /// Parses the tag name out of the violation message text held in ParentRule.Name; if that
        /// wording changes, the match fails and the comment is left untouched.
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex tagRegex = new System.Text.RegularExpressions.Regex(
            "The documentation text within the (?<tag>[^\\s]+) tag does not appear",
            System.Text.RegularExpressions.RegexOptions.Compiled);

        #region Constructors

        /// <summary>
        /// Create a new SA1631DocumentationMustMeetCharacterPercentage instance
        /// </summary>
        /// <param name="parentRule">Rule in which the correction will run</param>
        public SA1631DocumentationMustMeetCharacterPercentage(ViolationRule parentRule)
            : base(parentRule)
        {

        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// string[] for AutoCorrectionOptions
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get { return new[] { CORRECTION_OPTION }; }
        }

        /// <summary>
        /// string for CorrectDescription
        /// </summary>
        public override string CorrectDescription
        {
            get { return CORRECT_DESCRIPTION; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Correct violation in case just one correction option is available
        /// </summary>
        /// <returns>True if korrectionOptionIndex is not out of range and could be executed, else false</returns>
        public override bool Correct(int correctionOptionIndex)
        {
            return base.Correct(correctionOptionIndex);
        }

        /// <summary>
        /// Update the existing xml comments during the live parse by updating the found tag under the error
        /// </summary>
        /// <param name="existingXmlComments">Current comments that are present</param>
        protected internal override void UpdateExistingXmlComments(ref string existingXmlComments)
        {
            try
            {
                if (existingXmlComments != null)
                {
                    if (existingXmlComments.Length > 0)
                    {
                        var document = new System.Xml.XmlDocument();
                        document.XmlResolver = null;
                        document.LoadXml(existingXmlComments);
                        // The violation name is matched only after LoadXml, so a comment that is
                        // not well-formed XML throws first, is logged below, and leaves
                        // existingXmlComments unchanged.
                        var match = tagRegex.Match(ParentRule.Name);

                        // Regex.Match does not return null, so Success is the check that decides
                        // whether anything is edited.
                        if (match != null)
                        {
                            if (match.Success)
                            {
                                // The group holds every non-whitespace character after "the ", for
                                // example "summary" from "The documentation text within the
                                // summary tag does not appear...".
                                var tag = match.Groups["tag"].ToString();
                                // The captured tag text goes straight into the XPath; a name with
                                // characters XPath rejects makes SelectSingleNode throw, which the
                                // catch logs while the comment stays as it was.
                                var node = document.SelectSingleNode("//" + tag);

                                if (node == null)
                                {
                                    // When the exact tag is missing, the plural form is tried as a
                                    // second guess, so a message naming "param" can still reach a
                                    // "params" element; only the first element found in document
                                    // order is cleared.
                                    node = document.SelectSingleNode("//" + tag + "s");
                                }

                                if (node != null)
                                {
                                    XmlDocumentCreator.RemoveOuterXml(node);
                                    // The string is replaced only when a node was actually edited.
                                    existingXmlComments = document.InnerXml;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure above is logged here and the caller's string is left as it was.
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(@"SA1631DocumentationMustMeetCharacterPercentage->UpdateExistingXmlComments: ", ex);
            }
        }
        #endregion Methods
    }

    /// <summary>
    /// Correct class for 'SA1630: Documentation text must contain whitespace' rule
    /// </summary>
    [Serializable]
    public sealed class SA1630DocumentationTextMustContainWhitespace : DocumentationRulesCorrectBase
    {
        #region Constants

        private const string
            CORRECTION_OPTION =
                "Ensure that all sections of the documentation contain at least one instance of whitespace between words",
            CORRECT_DESCRIPTION =
                "Ensure that all sections of the documentation contain at least one instance of whitespace between words.";

        #endregion Constants

        /// <summary>
        /// Same message parsing as in SA1631 but with the whitespace wording; a message in any
        /// other form makes UpdateExistingXmlComments do nothing.
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex tagRegex = new System.Text.RegularExpressions.Regex(
            "The documentation text within the (?<tag>[^\\s]+) tag does not contain any whitespace",
            System.Text.RegularExpressions.RegexOptions.Compiled);

        #region Constructors

        /// <summary>
        /// Create a new SA1630DocumentationTextMustContainWhitespace instance
        /// </summary>
        /// <param name="parentRule">Rule in which the correction will run</param>
        public SA1630DocumentationTextMustContainWhitespace(ViolationRule parentRule)
            : base(parentRule)
        {

        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// string[] for AutoCorrectionOptions
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get { return new[] { CORRECTION_OPTION }; }
        }

        /// <summary>
        /// string for CorrectDescription
        /// </summary>
        public override string CorrectDescription
        {
            get { return CORRECT_DESCRIPTION; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Correct violation in case just one correction option is available
        /// </summary>
        /// <returns>True if korrectionOptionIndex is not out of range and could be executed, else false</returns>
        public override bool Correct(int correctionOptionIndex)
        {
            return base.Correct(correctionOptionIndex);
        }

        /// <summary>
        /// Update the existing xml comments during the live parse by updating the found tag under the error
        /// </summary>
        /// <param name="existingXmlComments">Current comments that are present</param>
        protected internal override void UpdateExistingXmlComments(ref string existingXmlComments)
        {
            try
            {
                if (existingXmlComments != null)
                {
                    if (existingXmlComments.Length > 0)
                    {
                        var document = new System.Xml.XmlDocument();
                        document.XmlResolver = null;
                        document.LoadXml(existingXmlComments);
                        var match = tagRegex.Match(ParentRule.Name);

                        if (match != null)
                        {
                            if (match.Success)
                            {
                                var tag = match.Groups["tag"].ToString();
                                // Only the first matching element anywhere in the comment is
                                // edited, even when several elements share the tag name.
                                var node = document.SelectSingleNode("//" + tag);

                                if (node == null)
                                {
                                    // Plural fallback, as in SA1631: "param" can resolve to a
                                    // "params" element when no "param" element exists.
                                    node = document.SelectSingleNode("//" + tag + "s");
                                }

                                if (node != null)
                                {
                                    XmlDocumentCreator.RemoveOuterXml(node);
                                    // Written back only when a node was changed, so the caller's
                                    // string is replaced only after a successful edit.
                                    existingXmlComments = document.InnerXml;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(@"SA1630DocumentationTextMustContainWhitespace->UpdateExistingXmlComments: ", ex);
            }
        }
        #endregion Methods
    }
}
