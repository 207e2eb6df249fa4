/*
 * Flags ASP.NET projects whose web.config holds an attribute value outside a configured set, and
 * can rewrite that attribute. Check requires an ASP project and a true primary XPath condition,
 * then compares the attribute found at AttributeXPath with the semicolon-separated expected
 * values. When the attribute is missing, Check compares the default value instead, but only if the
 * lookup's string output is non-empty. Check stores the element and, for a wrong existing value,
 * the attribute's region; the correction, location and skip members read that state, so Check has
 * to run first. A correction re-reads the attribute, writes the edited document through a
 * temporary file and saves the result over the config file.
 */
using System;
using System.ComponentModel;
using System.Xml;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Reflection;
using TalreLio.CodeItRight.Sdk.Utils;
using System.Globalization;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using System.IO;

namespace TalreLio.CodeItRight.Rules.AspNet
{
    [Serializable]
    public abstract class PropertyIsSetInWebConfig : TalreLioAspNetRuleBase
    {
        #region ---------- consts ----------

        /// <summary>
        /// {0} is the attribute name and {1} a value. The manual form is used when no automatic fix
        /// can be offered.
        /// </summary>
        private const string CorrectOptionPattern = "Set web.config attribute \"{0}\" to \"{1}\"";
        private const string CorrectOptionPatternManually = "Manually set web.config attribute \"{0}\" to \"{1}\"";

        private const string TITLE = "Property is set in web.config";
        private const SeverityLevel SEVERITY = SeverityLevel.Warning;
        private const RuleScopes SCOPES = RuleScopes.Solution | RuleScopes.Project | RuleScopes.File | RuleScopes.Class | RuleScopes.Method | RuleScopes.Property;

        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Project;

        #endregion ---------- consts ----------


        #region ---------- fields ----------

        /// <summary>
        /// Set only by Check when an existing attribute holds a wrong value. While it is null,
        /// CanCorrect returns false and AutoCorrectionOptions offers only the manual text.
        /// </summary>
        private IRegionInfo _webConfigAttributeRegionInfo;

        protected string _attributeToCheck;
        protected string _attributeXPath;
        private string _attributeExpectedValues;
        private string _attributeDefaultValue;
        protected string _primaryXPathCondition;

        #endregion ---------- fields ----------


        #region ---------- properties ----------

        [ConfigurableProperty]
        [Description("Certain attribute to be checked")]
        public string AttributeToCheck 
        { 
            get { return _attributeToCheck; }
            set { _attributeToCheck = value; }
        }

        [ConfigurableProperty]
        [Description("Attribute XPath in web.config")]
        public string AttributeXPath 
        { 
            get { return _attributeXPath; }
            set { _attributeXPath = value; }
        }

        //Value(s) separated with semicolon. First one is used as correction option if several are given
        [ConfigurableProperty]
        [Description("Attribute expected values")]
        public string AttributeExpectedValues 
        { 
            get { return _attributeExpectedValues; }
            set { _attributeExpectedValues = value; }
        }

        [ConfigurableProperty]
        [Description("Attribute default value")]
        public string AttributeDefaultValue 
        { 
            get { return _attributeDefaultValue; }
            set { _attributeDefaultValue = value; }
        }

        [ConfigurableProperty]
        [Description("Primary XPath condition")]
        public string PrimaryXPathCondition
        {
            get { return _primaryXPathCondition; } 
            set { _primaryXPathCondition = value; }
        }

        /// <summary>
        /// Gives the value shown in the manual correction text. With "Off;RemoteOnly" it yields
        /// "Off". With a single value such as "false" it yields the raw string, and it yields null
        /// when nothing is configured.
        /// </summary>
        private string DefaultCorrectOption
        {
            get
            {
                string[] correctOptions = CorrectOptions;

                return correctOptions == null || correctOptions.Length <= 1 ? _attributeExpectedValues : correctOptions[0];
            }
        }

        /// <summary>
        /// Splits on ';' and drops empty entries, so "Off;;RemoteOnly" gives ["Off","RemoteOnly"].
        /// Entries are not trimmed, and the result is null when no values are configured.
        /// </summary>
        private string[] CorrectOptions
        {
            get
            {
                return _attributeExpectedValues == null
                           ? null
                           : _attributeExpectedValues.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        #endregion //properties


        /// <summary>
        /// Each entry's index matches the index that Correct(int) uses into CorrectOptions. With
        /// "debug" and "false" the single entry reads: Set web.config attribute "debug" to "false".
        /// </summary>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                // Without a recorded region, or with no configured values, a single manual
                // instruction is returned instead. That instruction is built from
                // DefaultCorrectOption.
                if (_webConfigAttributeRegionInfo != null)
                {
                    //Correct region found
                    string[] correctOptions = CorrectOptions;
                    if (correctOptions != null)
                    {
                        //Correct options are found
                        int optionsCount = correctOptions.Length;
                        string[] correctionOptions = new string[optionsCount];
                        for (int i = 0; i < optionsCount; i++)
                        {
                            correctionOptions[i] = string.Format(CultureInfo.InvariantCulture, CorrectOptionPattern,
                                                                 _attributeToCheck, correctOptions[i]);
                        }
                        return correctionOptions;
                    }
                }

                //Correct region not found or correct options not defined
                return new[]
                           {
                               string.Format(CultureInfo.InvariantCulture, CorrectOptionPatternManually,
                                             _attributeToCheck, DefaultCorrectOption)
                           };
            }
        }

        /// <summary>
        /// Returns true for a violation and stores the element for the description, location and
        /// correction members. A non-project element, a non-ASP project or a false primary
        /// condition yields false.
        /// </summary>
        public override bool Check(IElementInfo element)
        {
            var projectInfo = element as IProjectInfo;
            if (projectInfo != null && RuleUtilities.IsAspProject(projectInfo))
            {
                if (RuleUtilities.CheckWebConfigXPathCondition(projectInfo, _primaryXPathCondition))
                {
                    //Check attribute xPath
                    string elementState;
                    IRegionInfo regionInfo;
                    // The string output is used by Correct and ResolveElementLocation as the
                    // config file path. Here it only decides whether the default-value branch
                    // applies.
                    XmlAttribute attribute = RuleUtilities.GetWebConfigAttribute(projectInfo, _attributeXPath, _attributeToCheck, out elementState, out regionInfo);
                    if (attribute != null)
                    {
                        //Check attribute value
                        var attriburtStringValue = attribute.Value == null ? null : attribute.Value.ToString(CultureInfo.InvariantCulture);
                        // A null value is never flagged. Otherwise the value is trimmed and
                        // compared case-insensitively, so " True " matches an expected "true".
                        if (attriburtStringValue != null && !IsSet(attriburtStringValue, CorrectOptions))
                        {
                            // Recording the region is what enables automatic correction for this
                            // violation.
                            _webConfigAttributeRegionInfo = regionInfo;
                            Element = element;
                            return true;
                        }
                    }
                    else if (elementState != null && elementState.Length > 0)
                    {
                        //Attribute not found, default value can be applied
                        if (_attributeDefaultValue != null && !IsSet(_attributeDefaultValue, CorrectOptions))
                        {
                            // This branch leaves the region field unchanged, so whether a fix is
                            // offered depends on that field's existing value.
                            Element = element;
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        #region Correction

        /// <summary>
        /// Re-reads the attribute rather than using the stored region. It writes only if the value
        /// is still outside the expected set, so an already-fixed file returns false.
        /// </summary>
        private bool Correct(IElementInfo elementInfo, string correctOption)
        {
            IRegionInfo regionInfo;
            string regionFile;
            var projectInfo = elementInfo as IProjectInfo;
            if (projectInfo != null && RuleUtilities.CheckWebConfigXPathCondition(projectInfo, _primaryXPathCondition))
            {
                //Check attribute xPath
                XmlAttribute attribute = RuleUtilities.GetWebConfigAttribute(projectInfo, _attributeXPath,
                                                                             _attributeToCheck, out regionFile,
                                                                             out regionInfo);
                if (attribute != null && attribute.Value != null)
                {
                    //Check attribute value
                    var attriburtStringValue = attribute.Value.ToString(CultureInfo.InvariantCulture);
                    if (attriburtStringValue != null && !IsSet(attriburtStringValue, CorrectOptions))
                    {
                        // GetTempFileName creates an empty file. That file is deleted and then
                        // recreated through OpenOrCreate before the document is written.
                        string tempFile = Path.GetTempFileName();
                        try
                        {
                            //Save current content in the temp file
                            DeleteFile(tempFile);
                            using (var fs = new FileStream(tempFile, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read))
                            {
                                using (var sw = new StreamWriter(fs))
                                {
                                    sw.Write(attribute.OwnerDocument.OuterXml);
                                }
                            }

                            //Update temp file content
                            attribute.Value = correctOption;
                            // Saving the edited document overwrites the snapshot written above
                            // with the new attribute value.
                            attribute.OwnerDocument.Save(tempFile);

                            //Reformat file content 
                            try
                            {
                                // Reloading and saving normalises the formatting. If that fails,
                                // the unformatted save from above is kept.
                                var document = new XmlDocument();
                                document.Load(tempFile);
                                document.Save(tempFile);
                            }
                            catch (Exception)
                            {
                                //Suppress reformat exception
                            }

                            //Save modified file
                            string tempFileContent;
                            FileUtilityService.GetContentFromFile(tempFile, out tempFileContent);
                            // The temp content replaces the config file through the project file
                            // service rather than by a direct file copy.
                            FileUtilityService.SaveContentToProjectFile(regionFile, tempFileContent);
                            return true;
                        }
                        catch (Exception ex)
                        {
                            // Any failure is logged and the method falls through to return false.
                            UnhandledExceptionManager.LogExceptionHandler("PropertyIsSetInWebConfig: ", ex);
                        }
                        finally
                        {
                            // The temp file is removed on success and on failure alike.
                            DeleteFile(tempFile);
                        }
                    }
                }
            }

            return false;
        }

        #endregion // Correction


        #region ---------- public members ----------

        #region Validation

        /// <summary>
        /// Without a recorded region the setter is ignored and the getter reports false, whatever
        /// the base class holds.
        /// </summary>
        public override bool CanCorrect
        {
            set
            {
                if (_webConfigAttributeRegionInfo != null)
                    base.CanCorrect = value;
            }
            get
            {
                return _webConfigAttributeRegionInfo != null ? base.CanCorrect : false;
            }
        }

        /// <summary>
        /// After Check has set Element, the rule is skipped unless a region was recorded and at
        /// least one correct option exists. Before that, the base class decides.
        /// </summary>
        public override bool SkipOnCheckAll
        {
            get
            {
                if (Element != null)
                {
                    if (_webConfigAttributeRegionInfo != null)
                    {
                        string[] correctOptions = CorrectOptions;
                        return correctOptions == null || correctOptions.Length <= 0;
                    }
                    return true;
                }

                return base.SkipOnCheckAll;
            }
        }

        #endregion //Validation

        /// <summary>
        /// Re-runs the attribute lookup to report the config file and region. Both outputs stay
        /// null when Element is not a project, and the region is null when the attribute is
        /// missing.
        /// </summary>
        public override void ResolveElementLocation(out IProjectFileInfo projectFileInfo, out IRegionInfo regionInfo)
        {
            projectFileInfo = null;
            regionInfo = null;
            var projectInfo = Element as IProjectInfo;
            if (projectInfo != null)
            {
                //Check attribute xPath
                string regionFile;
                IRegionInfo region;
                RuleUtilities.GetWebConfigAttribute(projectInfo, _attributeXPath,
                                                    _attributeToCheck, out regionFile,
                                                    out region);
                projectFileInfo = new ProjectFileInfo(regionFile, projectInfo.Name);
                regionInfo = region;
            }
        }

        #endregion //public members

        /// <summary>
        /// Targets is read through the virtual AvailableTargets, which returns Project unless a
        /// subclass overrides it.
        /// </summary>
        public PropertyIsSetInWebConfig()
        {
            Title = TITLE;
            Severity = SEVERITY;
            Targets = AvailableTargets;
            Scopes = SCOPES;
        }

        #region ---------- overrides ----------

        /// <summary>
        /// Subclasses override this with their own rule ID.
        /// </summary>
        public override string ID
        {
            get { return "AN00009"; }
        }

        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }

        /// <summary>
        /// Returns empty until Check has found a violation and set Element.
        /// </summary>
        public override string ViolationDescription
        {
            get
            {
                if (Element != null)
                    return GetAspNetRulesViolationDescription();

                return string.Empty;
            }
        }

        public override string CorrectDescription
        {
            get
            {
                if (Element != null)
                    return GetAspNetRulesFixDescription();

                return string.Empty;
            }
        }

        /// <summary>
        /// The base correction runs first. The fix is then applied only if the index falls inside
        /// CorrectOptions; with no configured values it returns false.
        /// </summary>
        public override bool Correct(int correctionOptionIndex)
        {
            base.Correct(correctionOptionIndex);
            string[] correctOptions = CorrectOptions;
            return correctOptions != null && correctOptions.Length > correctionOptionIndex
                       ? Correct(Element, correctOptions[correctionOptionIndex])
                       : false;
        }

        #endregion //---------- overrides ----------

        #region ---------- helper methods ----------

        /// <summary>
        /// Returns true when the trimmed value equals any expected value, ignoring case. A null or
        /// empty list gives false, so every value counts as wrong.
        /// </summary>
        private static bool IsSet(string value, string[] expectedValues)
        {
            bool exceptionState = false;
            value = value.Trim();
            if (expectedValues != null)
            {
                foreach (string expectedValue in expectedValues)
                {
                    if (value.Length == expectedValue.Length &&
                        value.Equals(expectedValue, StringComparison.OrdinalIgnoreCase))
                    {
                        exceptionState = true;
                    }
                }
            }

            return exceptionState;
        }

        /// <summary>
        /// Errors during deletion are swallowed so that cleanup never masks the outcome of a
        /// correction.
        /// </summary>
        private void DeleteFile(string file)
        {
            if (System.IO.File.Exists(file))
                try
                {
                    System.IO.File.Delete(file);
                }
                catch (Exception)
                {
                }
        }
        #endregion // ---------- helper methods ----------
    }
}
