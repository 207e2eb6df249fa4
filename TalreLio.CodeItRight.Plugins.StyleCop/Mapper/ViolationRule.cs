/*
 * Represents one StyleCop violation as a rule in the host's rule model. The parameterized
 * constructor first runs the parameterless one to read the configured severity. It then stores the
 * id, name, category, targets and a description text, attaches the code element and the displayed
 * line, and finally asks CorrectionFactory for a correction object. Most rule properties return
 * these stored values. The correction-related members forward to the correction object when there
 * is one and otherwise fall back to the base class.
 */
using System;
using System.Globalization;
using TalreLio.CodeItRight.Plugins.StyleCop.Correct;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Plugins.StyleCop.Extensions.Reflection;
using TalreLio.CodeItRight.Sdk.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using IPropertyService = TalreLio.CodeObjectModel.Reflection.IPropertyService;
using RTShellUtil = TalreLio.CodeItRight.Sdk.Model.Util.ShellUtil;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Mapper
{
    [Serializable]
    [Category ("StyleCop")]
    public sealed class ViolationRule : TalreLioRuleBase
    {
        private const string URLFormat = "http://stylecop.com/docs/{0}.html";

        /// <summary>
        /// Static, so all instances share it; each parameterless construction fetches it again from
        /// ServiceManager and overwrites the shared value.
        /// </summary>
        private static IPropertyService _propertyService;

        private string _id;
        private string _name;
        private RuleTargets _availableTargets;
        private string _violationDescription;
        private SeverityLevel _severity;
        private CorrectBase _correct;
        private string _category;

        public ViolationRule()
        {
            _propertyService =
                (IPropertyService)
                    ServiceManager.Services.GetService (typeof (IPropertyService));
            // Severity starts as Information and is replaced only if the StyleCopSeverity property
            // parses as a SeverityLevel value. The lookup falls back to "Warning" when that
            // property is unset.
            _severity = SeverityLevel.Information;
            string severity = string.Empty;
            try
            {
                severity = _propertyService.GetProperty("StyleCopSeverity",
                    "Warning");
                _severity =
                    (SeverityLevel)
                        Enum.Parse (typeof (SeverityLevel), severity);
            }
            catch (Exception exception)
            {
                // A failed lookup or a value that Enum.Parse rejects is logged with the raw text,
                // and the severity stays Information. Enum.Parse is case-sensitive in this form,
                // so a differently cased name fails.
                UnhandledExceptionManager.LogExceptionHandler (
                    "ViolationRule ctor-> severity: " + severity, exception);
            }
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so severity is resolved before any
        /// violation data is stored.
        /// </summary>
        public ViolationRule (string id, string category, string name,
                              string description,
                              IElementInfo codeElementInfo,
                              IRegion displayElementRegion,
                              IProjectFile projectFile,
                              RuleTargets availableTargets,
                              bool isWarning)
            : this()
        {
            _id = id;
            _name = name;
            _availableTargets = availableTargets;
            // Example: description "Fields must be private" with id "R1" gives "Fields must be
            // private (StyleCop Rule ID R1) ", trailing space included.
            _violationDescription = description + " (StyleCop Rule ID " + id +
                                    ") ";
            _category = category;

            // The element and the targets are set only outside unit testing.
            if (!RTShellUtil.ShellSetting.IsUnitTesting)
            {
                AppendTargetsInformation (codeElementInfo);
            }

            // The displayed line is set only when both the region and the project file are
            // present; otherwise the location comes from the element.
            if (displayElementRegion != null && projectFile != null)
            {
                var lineInfo = displayElementRegion.ToILineInfo (projectFile);
                AppendFilePositionInformation (lineInfo);
            }

            // The correction object is created last, so the rule passed to it already has its id,
            // name, description, element and location set. The correction members below treat a
            // null result as no correction available.
            _correct = CorrectionFactory.Create (id, this);

        }

        private void AppendTargetsInformation (IElementInfo codeElementInfo)
        {
            // Copies the constructor's targets into the inherited _targets field and attaches the
            // flagged element as this rule's Element.
            _targets = _availableTargets;
            Element = codeElementInfo;
        }

        private void AppendFilePositionInformation (ILineInfo lineInfo)
        {
            SetDisplayedElement (lineInfo);
        }

        public override bool Check (IElementInfo element)
        {
            // Any call throws NotSupportedException, so code that runs rules must not call Check
            // on this type.
            throw new NotSupportedException();
        }

        #region Overrides of RuleBase

        public override System.String ID
        {
            get { return _id; }
        }

        public override string Category
        {
            get { return _category; }
            set { _category = value; }
        }

        public override System.String Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public override System.String Title
        {
            // Title is the same text as Name, so setting Name changes it too.
            get { return _name; }
        }

        public override System.String Author
        {
            get { return "StyleCop"; }
        }

        public override System.String Email
        {
            get { return string.Empty; }
        }

        public override RuleTargets AvailableTargets
        {
            get { return _availableTargets; }
        }

        public override System.String[] AutoCorrectionOptions
        {
            // Returns an empty array, not null, when no correction object exists.
            get { return _correct != null ? _correct.AutoCorrectionOptions : new string[0]; }
        }

        public override System.String ViolationDescription
        {
            get { return _violationDescription; }
        }

        public override RuleScopes Scopes
        {
            get
            {
                // A fixed set of twelve scope flags, the same for every violation regardless of
                // AvailableTargets.
                return RuleScopes.Const | RuleScopes.Constructor |
                       RuleScopes.Delegate |
                       RuleScopes.Destructor | RuleScopes.Enum |
                       RuleScopes.Event | RuleScopes.Field |
                       RuleScopes.Indexer | RuleScopes.Method |
                       RuleScopes.Module |
                       RuleScopes.Property | RuleScopes.File;
            }
        }

        public override SeverityLevel Severity
        {
            get { return _severity; }
        }

        public override string Url
        {
            get
            {
                // The rule id is inserted verbatim using the invariant culture, so for id "R1" the
                // page name is R1.
                return string.Format (CultureInfo.InvariantCulture,
                    URLFormat, _id);
            }
        }

        public override bool CanCorrect
        {
            get
            {
                // The getter first copies the correction object's flag into _canCorrect, so the
                // stored value follows the correction object whenever one exists.
                if (_correct != null)
                {
                    _canCorrect = _correct.CanCorrect;
                }
                return _canCorrect;
            }
            set
            {
                if (_correct != null)
                {
                    // Setting writes the same value to both the correction object and _canCorrect,
                    // keeping the two in step.
                    _correct.CanCorrect = _canCorrect = value;
                }
                else
                {
                    _canCorrect = value;
                }
            }
        }

        public override string CorrectDescription
        {
            get
            {
                return _correct != null
                    ? _correct.CorrectDescription
                    : base.CorrectDescription;
            }
        }

        public override bool SkipOnCheckAll
        {
            get { return _correct != null ? _correct.SkipOnCheckAll : base.SkipOnCheckAll; }
        }

        public override bool Correct (int correctionOptionIndex)
        {
            // Forwards the option index unchanged to the correction object, or to the base
            // implementation when there is none.
            return _correct != null
                ? _correct.Correct (correctionOptionIndex)
                : base.Correct (correctionOptionIndex);
        }

        #endregion
    }
}
