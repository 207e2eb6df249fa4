using System;
using System.ComponentModel;
using System.IO;
using System.Xml;
using System.Globalization;

using TalreLio.Core.Services;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Utils;
using CategoryAttribute = TalreLio.CodeItRight.Sdk.Core.Rules.CategoryAttribute;

namespace TalreLio.CodeItRight.Rules.AspNet
{
    /// <summary>
    /// DoNotDisableCustomErrors defines a rule that will check if the custom errors mode in the configuration was set to Off.
    /// </summary>
	[Serializable]
    [Category("TalreLio.AspNet;TalreLio.Security")]
    [Obsolete("DoNotDisableCustomErrors class is deprecated, please use PropertyIsSetInWebConfig class instead.")]
    [ModificationDate("08/23/2011")]
    public class DoNotDisableCustomErrors : TalreLioAspNetRuleBase
    {

        #region Private Fields

        /// <summary>
        /// Obsolete rule kept for existing configurations; it reads and edits web.config directly
        /// instead of using the configurable XPath properties.
        /// </summary>
        private const string TITLE				= "Do not disable custom errors";
        private const SeverityLevel SEVERITY	= SeverityLevel.Warning;
		private const RuleScopes  SCOPES	= RuleScopes.File;
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Project;			

        #endregion

        #region CodeItRight Rule Implementation
					

        /// <summary>
        /// Gets the auto correction options that can be applied
        /// to fix the rule violation.
        /// </summary>
        /// <value></value>
        /// <returns>String array containing auto correction options.</returns>
        public override string[] AutoCorrectionOptions
        {
            get
            {
                return new string[] { "Set \"mode\" attribute of the \"<customErrors>\" element in Web.config to \"RemoteOnly\" value" };
            }
        }

        /// <summary>
        /// Analyzes the given element to determine whether the current rule is violated.
        /// </summary>
        /// <param name="element">The element.</param>
        public override bool Check(IElementInfo element)
        {
            IProjectInfo projectInfo = element as IProjectInfo;
			if (projectInfo != null)
			{
				string projectLocation = projectInfo.FileName;
				if (projectLocation != null && projectLocation.Length > 0)
				{
					// web.config is expected beside the project file; a project without one in
					// that directory is never reported.
					string projectDirectory = Path.GetDirectoryName(projectLocation);
					if (projectDirectory != null && projectDirectory.Length > 0)
					{
						string webConfigFile = Path.Combine(projectDirectory, "web.config");
						if (System.IO.File.Exists(webConfigFile))
						{
							string webConfigFileContent;
							FileUtilityService.GetContentFromFile(webConfigFile, out webConfigFileContent);
							if (webConfigFileContent != null)
							{
								string currentCustomErrorsMode = null;
								XmlDocument webConfigXmlDocument = new XmlDocument();
								// A null resolver stops the parser from fetching external entities
								// or DTDs referenced by the file. LoadXml throws on malformed XML,
								// and nothing in Check catches it.
								webConfigXmlDocument.XmlResolver = null;
								webConfigXmlDocument.LoadXml(webConfigFileContent);
								if (webConfigXmlDocument.DocumentElement != null)
								{
									// Only the first customErrors element under any system.web is
									// considered, so later duplicates are ignored.
									XmlNodeList customErrorsNodeList = webConfigXmlDocument.SelectNodes("//system.web/customErrors");
									if (customErrorsNodeList != null && customErrorsNodeList.Count > 0)
									{
										XmlNode customErrorsNode = customErrorsNodeList[0];
										if (customErrorsNode.Attributes != null)
										{
											XmlAttribute customErrorsModeAttribute = customErrorsNode.Attributes["mode"];
											if (customErrorsModeAttribute != null && customErrorsModeAttribute.Value != null)
											{
												currentCustomErrorsMode = customErrorsModeAttribute.Value.ToString(CultureInfo.InvariantCulture);
											}
										}
									}
								}

								// A missing element or missing mode attribute leaves the mode
								// null, which is not treated as a violation.
								if (currentCustomErrorsMode != null && IsOff(currentCustomErrorsMode))
								{
									base.Element = element;
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}
		
        /// <summary>
        /// Changes codes in the current document to fix the rule violation.
        /// </summary>
        private bool Correct_0(IElementInfo elementInfo)
        {
            IProjectInfo projectInfo = elementInfo as IProjectInfo;
			if (projectInfo != null)
			{
				string projectLocation = projectInfo.FileName;
				if (projectLocation != null && projectLocation.Length > 0)
				{
					string projectDirectory = Path.GetDirectoryName(projectLocation);
					if (projectDirectory != null && projectDirectory.Length > 0)
					{
						string webConfigFile = Path.Combine(projectDirectory, "web.config");
						if (System.IO.File.Exists(webConfigFile))
						{
							string webConfigFileContent;
							FileUtilityService.GetContentFromFile(webConfigFile, out webConfigFileContent);
							if (webConfigFileContent != null)
							{
								// The content is copied to a temporary file and loaded from there,
								// so the real web.config is written only once, after a successful
								// edit.
								string tempFileLocation = Path.GetTempFileName();
								using (FileStream fileStream = new FileStream(tempFileLocation, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read))
								{
									using (StreamWriter streamWriter = new StreamWriter(fileStream))
									{
										streamWriter.Write(webConfigFileContent);
									}
								}

								XmlDocument webConfigXmlDocument = new XmlDocument();
								// External references are not resolved during load, matching the
								// check.
								webConfigXmlDocument.XmlResolver = null;
								webConfigXmlDocument.Load(tempFileLocation);
								if (webConfigXmlDocument.DocumentElement != null)
								{
									XmlNodeList customErrorsNodeList = webConfigXmlDocument.SelectNodes("//system.web/customErrors");
									if (customErrorsNodeList != null && customErrorsNodeList.Count > 0)
									{
										XmlNode customErrorsNode = customErrorsNodeList[0];
										if (customErrorsNode.Attributes != null)
										{
											XmlAttribute customErrorsModeAttribute = customErrorsNode.Attributes["mode"];
											if (customErrorsModeAttribute != null && customErrorsModeAttribute.Value != null)
											{
												try
												{
													// RemoteOnly is written whatever the current mode
													// is; the fix does not re-test IsOff before writing.
													customErrorsModeAttribute.Value = "RemoteOnly";
													webConfigXmlDocument.Save(tempFileLocation);

													// The saved XML is read back and copied over
													// web.config, so formatting produced by the
													// XmlDocument serializer replaces the original
													// layout.
													FileUtilityService.GetContentFromFile(tempFileLocation, out webConfigFileContent);
													FileUtilityService.SaveContentToFile(webConfigFile, webConfigFileContent);

													// The temporary file is deleted only on success;
													// after a failure it is left in the temp folder, and
													// the failure is logged and reported as false.
													System.IO.File.Delete(tempFileLocation);
													return true;
												}
												catch (Exception e)
												{
													TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("DoNotDisableCustomErrors: ", e);
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return false;
        }
		
        /// <summary>
        /// Initializes a new instance of the <see cref="DoNotDisableCustomErrors"/> class.
        /// </summary>
        public DoNotDisableCustomErrors()
        {
            this.Title		= TITLE;
			this.Severity	= SEVERITY;
            // Targets must come from AvailableTargets so that the rule only ever receives
            // projects, which both Check and the fix cast to.
            this.Targets	= this.AvailableTargets;
			this.Scopes	= SCOPES;
        }

        /// <summary>
        /// Gets the rule id, e.g. "MN0080".
        /// </summary>
        /// <value></value>
        /// <returns>String value representing the rule id.</returns>
        /// <remarks>
        /// Auto generated rule ids should be used. This ensures that
        /// no two rules ids are the same. Keep in mind that a rule needs 
        /// to have an id of 3 or more characters and the last 4 
        /// characters must be an integer. The 4 numeric characters are padded with
        /// zeroes, e.g. CR0018.
        /// </remarks>
        public override string ID 
        {
			get {return "AN00007";}
        }

		/// <summary>
        /// Gets the available targets for a specific rule. This value is for available targets
        /// filter purpose and the rule target dependence should be reflected in the Check, Correct
        /// and VerifySource methods. Default implementation returns Rule.Targets.
        /// </summary>
        /// <value></value>
        /// <returns>RuleTargets value representing the available targets.</returns>
        public override RuleTargets AvailableTargets 
        {
			get {return AVAILABLE_TARGETS;}
        }

        /// <summary>
        /// Gets the description about the current rule violation.
        /// </summary>
        /// <value></value>
        /// <returns>String value representing the rule violation description.</returns>
        public override string ViolationDescription 
        { 
            get
            {
                if (this.Element != null)
                {
                    return base.GetAspNetRulesViolationDescription();
                }
                return string.Empty;
            }
        }
        
        /// <summary>
        /// Gets the auto-correction performed when this rule has been violated.
        /// </summary>
        /// <value></value>
        /// <returns>String value representing auto-correction description.</returns>
        public override string CorrectDescription 
        { 
            get
            {
                if (this.Element != null)
                {
                    return base.GetAspNetRulesFixDescription();
                }
                return string.Empty;
            }
        }
        
        /// <summary>
        /// Changes codes in the current document to fix the rule violation.
        /// </summary>
        public override bool Correct(int correctionOptionIndex)
        {
            // The base call runs before the fix is chosen; only option 0 exists, and any other
            // index returns false.
            base.Correct(correctionOptionIndex);

			switch(correctionOptionIndex)
			{
				case 0:
					return this.Correct_0(this.Element);
			}
			return false;
        }
        #endregion

		/// <summary>
		/// Surrounding whitespace is ignored and case does not matter, so " OFF " counts as off;
		/// "On" and "RemoteOnly" never do. The caller must not pass null.
		/// </summary>
		private bool IsOff(string mode)
		{
			bool isOff = false;
			mode = mode.Trim();
			if (mode.Length == 3 && 
				mode.Equals("Off", StringComparison.OrdinalIgnoreCase))
			{
				isOff = true;
			}
			return isOff;
		}
    }
}
