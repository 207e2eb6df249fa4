namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.DocumentationRules
{
    using System;
    using System.Collections;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Xml;

    using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
    using TalreLio.CodeItRight.Sdk.Core.Exceptions;
    using TalreLio.CodeItRight.Sdk.Core.Reflection;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;

    /// <summary>
    /// The base class for correcting documentation rules.
    /// </summary>
    [Serializable]
    public abstract class DocumentationRulesCorrectBase : CorrectBase
    {
        /// <summary>
        /// A value indicating whether the violation can be corrected and the correct option is available.
        /// </summary>
        private bool _canCorrect;

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentationRulesCorrectBase"/> class.
        /// </summary>
        /// <param name="parentRule">
        /// The rule this violation belongs to.
        /// </param>
        public DocumentationRulesCorrectBase(ViolationRule parentRule)
            : base(parentRule)
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether the violation can be corrected and the correct option is available.
        /// </summary>
        public override bool CanCorrect
        {
            get
            {
                // Starts false until the host sets it; Correct never changes it.
                return _canCorrect;
            }

            set
            {
                _canCorrect = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether to prevent this option when all violations are auto corrected.
        /// </summary>
        public override bool SkipOnCheckAll
        {
            get
            {
                // Documentation fixes are always included when all violations are corrected at
                // once.
                return false;
            }
        }

        /// <summary>
        /// Corrects the violation.
        /// </summary>
        /// <param name="correctionOptionIndex">
        /// The index to the auto correction option to apply.
        /// </param>
        /// <returns>
        /// True if the violation was corrected; otherwise false.
        /// </returns>
        public override bool Correct(int correctionOptionIndex)
        {
            IProjectFileInfo projectFileInfo = null;

            IRegionInfo regionInfo = null;

            if (ParentRule != null)
            {
                ParentRule.ResolveElementLocation(out projectFileInfo, out regionInfo);

                if (projectFileInfo != null)
                {
                    // Cloned so the widened end does not alter the region held by the parent rule.
                    // regionInfo is not checked for null here, unlike in CorrectUnavailable.
                    var regionInfo2 = (IRegionInfo)regionInfo.Clone();
                    // End column and end offset grow by one together, so a region ending at column
                    // 10 reads through column 11.
                    regionInfo2.EndColumn += 1;
                    regionInfo2.EndOffset += 1;
                    var lineText = projectFileInfo.GetLineText(regionInfo2);

                    if (lineText != null)
                    {
                        if (lineText.Length > 0)
                        {
                            // An empty line gives no text to place the cursor from, so it is
                            // skipped and Correct returns false.
                            object elementObj = GetCodeElementFromCursorPosition(projectFileInfo, regionInfo2, lineText);

                            if (elementObj != null)
                            {
                                // The template is loaded before the element type is known because
                                // both branches below use it.
                                var docs = GenerateExistingXmlComment();

                                var codeElementInfo = TalreLio.CodeItRight.Sdk.CodeElementInfoFactory.GetCodeElement(elementObj);
                                if (codeElementInfo != null)
                                {
                                    // A member or type gets its XML comment replaced by the
                                    // generated text, which is empty when the template produced
                                    // nothing.
                                    codeElementInfo.XmlComment = GenerateDocumentation(
                                    codeElementInfo,
                                    docs,
                                    projectFileInfo.FullName);

                                    return true;
                                }

                                // A compilation unit is only returned for the first three lines,
                                // so this branch rebuilds the file header.
                                if (elementObj is TalreLio.CodeObjectModel.Reflection.ICompilationUnit)
                                {
                                    GenerateFileHeaderDocumentation(projectFileInfo, docs, projectFileInfo.FullName);

                                    return true;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A rule with no file location is reported as an error rather than as a failed
                    // correction.
                    throw new CirCorrectException("Internal error - The element location not found.");
                }
            }

            return false;
        }

        /// <summary>
        /// Updates the ghost doc settings about if existing xml comments should be updated or not
        /// </summary>
        /// <param name="existingXmlComments">The existing xml comments to update</param>
        protected internal virtual void UpdateExistingXmlComments(ref string existingXmlComments)
        {
        }

        /// <summary>
        /// Gets the ghost doc template used to generate the XML comment.
        /// </summary>
        /// <returns>The ghost doc template.</returns>
        private string GenerateExistingXmlComment()
        {
            // An empty string comes back if the embedded resource is missing, and it is then the
            // default for the stored property.
            string settings = LoadSettings("StyleCopGhostDocSettings.tt");

            IPropertyService property = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

            // A stored property value, when present, wins over the embedded template.
            return property.GetProperty("StyleCopGhostDocSettings", settings);
        }

        /// <summary>
        /// Generates an XML comment for the code element from the specified template.
        /// </summary>
        /// <param name="element">
        /// The element.
        /// </param>
        /// <param name="template">
        /// The template to use for the XML comment.
        /// </param>
        /// <param name="destinationFilePath">
        /// The destination file path.
        /// </param>
        /// <returns>
        /// The XML comment generated.
        /// </returns>
        private string GenerateDocumentation(ICodeElementInfo element, string template, string destinationFilePath)
        {            
            var replacements = new Hashtable();

            replacements.Add("CodeElement", element);

            replacements.Add("DestinationFilePath", destinationFilePath);

            // Stays null for an element that is neither a type nor a member; that null goes to
            // GetExistingXml as is.
            object obj = null;

            // __________________________________________________________
            // Get ITypeInfo object
            var typeInfo = element as ITypeInfo;

            if (typeInfo != null)
            {
                obj = TalreLio.CodeItRight.Sdk.CodeElementFactory.GetType(typeInfo);
            }
            else
            {
                // __________________________________________________________
                // Get IMemberInfo object or a derived object
                var memberInfo = element as IMemberInfo;

                if (memberInfo != null)
                {
                    obj = TalreLio.CodeItRight.Sdk.CodeElementFactory.GetMember(memberInfo);
                }
            }

            var xmlDocService = (IGhostDocService)ServiceManager.Services.GetService(typeof(IGhostDocService));

            string existingComment = xmlDocService.GetExistingXml(destinationFilePath, obj);

            this.UpdateExistingXmlComments(ref existingComment);

            replacements.Add("ExistingXmlComments", existingComment);

            string xmlComment = xmlDocService.FormatXmlComment(template, replacements);

            // A null or whitespace-only result becomes an empty string, which is what gets
            // assigned to the element.
            if (xmlComment == null || xmlComment.Trim().Length == 0)
            {
                return string.Empty;
            }

            // Strips the marker in front of tags first; RemoveDocLines then drops any remaining
            // stand-alone /// runs.
            xmlComment = xmlComment.Replace("/// <", "<");

            xmlComment = RemoveDocLines(xmlComment);

            return xmlComment;
        }

        /// <summary>
        /// Generates the file header from the specified template.
        /// </summary>
        /// <param name="projectFileInfo">
        /// The project file to add the header to.
        /// </param>
        /// <param name="template">
        /// The template to use for the file header.
        /// </param>
        /// <param name="destinationFilePath">
        /// The destination file path.
        /// </param>
        private void GenerateFileHeaderDocumentation(IProjectFileInfo projectFileInfo, string template, string destinationFilePath)
        {
            var replacements = new Hashtable();

            replacements.Add("CodeElement", projectFileInfo);

            string headerText = projectFileInfo.HeaderText;

            if (headerText != null)
            {
                // With no existing header the template sees no FileHeader keys at all, rather than
                // the False defaults.
                ParseFileHeader(replacements, headerText);
            }

            projectFileInfo.AddHeaderText(replacements, template);
        }

        /// <summary>
        /// Reads the copyright, file, company and summary values of an existing file header into the replacements.
        /// </summary>
        /// <param name="replacements">
        /// The replacements used by the template.
        /// </param>
        /// <param name="headerText">
        /// The existing file header text.
        /// </param>
        private void ParseFileHeader(Hashtable replacements, string headerText)
        {
            try
            {
                // Defaults go in first, so even a header that fails to parse yields a complete set
                // of keys with False and empty values.
                replacements.Add("FileHeaderHasCopyright", "False");
                replacements.Add("FileHeaderCopyrightText", "");
                replacements.Add("FileHeaderHasFileAttribute", "False");
                replacements.Add("FileHeaderFileAttributeValue", "");
                replacements.Add("FileHeaderHasCompanyAttribute", "False");
                replacements.Add("FileHeaderCompanyAttributeValue", "");
                replacements.Add("FileHeaderHasSummary", "False");
                replacements.Add("FileHeaderSummaryText", "");

                var document = new XmlDocument();
                document.LoadXml("<doc>" + headerText + "</doc>");

                XmlNode node = document.SelectSingleNode("//copyright");

                if (node != null)
                {
                    if (node.InnerText != null)
                    {
                        string copyrightText = CleanCommentText(node.InnerText);

                        if (copyrightText != null && copyrightText.Length > 0)
                        {
                            replacements["FileHeaderHasCopyright"] = "True";
                            replacements["FileHeaderCopyrightText"] = copyrightText;
                        }
                    }

                    XmlAttribute fileAttribute = node.Attributes["file"];

                    if (fileAttribute != null && fileAttribute.Value != null && fileAttribute.Value.Trim().Length > 0)
                    {
                        replacements["FileHeaderHasFileAttribute"] = "True";
                        replacements["FileHeaderFileAttributeValue"] = fileAttribute.Value.Trim();
                    }

                    XmlAttribute companyAttribute = node.Attributes["company"];

                    if (companyAttribute != null && companyAttribute.Value != null && companyAttribute.Value.Trim().Length > 0)
                    {
                        replacements["FileHeaderHasCompanyAttribute"] = "True";
                        replacements["FileHeaderCompanyAttributeValue"] = companyAttribute.Value.Trim();
                    }
                }

                node = document.SelectSingleNode("//summary");

                if (node != null && node.InnerText != null)
                {
                    string summaryText = CleanCommentText(node.InnerText);

                    if (summaryText != null && summaryText.Length > 0)
                    {
                        replacements["FileHeaderHasSummary"] = "True";
                        replacements["FileHeaderSummaryText"] = summaryText;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Removes leading and trailing comment markers from the text.
        /// </summary>
        /// <param name="text">
        /// The text to clean.
        /// </param>
        /// <returns>
        /// The text without comment markers.
        /// </returns>
        private string CleanCommentText(string text)
        {
            // Trim runs before the null check, so a null text would already have thrown; callers
            // pass InnerText.
            text = text.Trim();

            if (text != null)
            {
                // /// is tested before //, so "/// text" loses three slashes and is not cut down
                // to "/ text".
                if (text.StartsWith("///"))
                {
                    // An empty char array makes TrimStart remove white space.
                    text = text.Substring(3).TrimStart(new char[0]);
                }

                if (text.StartsWith("//"))
                {
                    text = text.Substring(2).TrimStart(new char[0]);
                }

                if (text.EndsWith("///"))
                {
                    text = text.Substring(0, text.Length - 3).TrimEnd(new char[0]);
                }

                if (text.EndsWith("//"))
                {
                    text = text.Substring(0, text.Length - 2).TrimEnd(new char[0]);
                }
            }

            return text;
        }

        /// <summary>
        /// This method removes the doc line markers from the documentation.
        /// </summary>
        /// <param name="documentation">
        /// The string to remove the doc line markers from.
        /// </param>
        /// <returns>
        /// The string with the doc line markers removed.
        /// </returns>
        private static string RemoveDocLines(string documentation)
        {
            // Holds the start index of each exact run of three slashes, in ascending order.
            var docList = new Collection<int>();

            int num = 0;

            int length = documentation.Length;

            for (int i = 0; i < length; i++)
            {
                char ch = documentation[i];

                // num counts consecutive slashes; any other character resets it.
                if (ch == '/')
                {
                    num++;
                }
                else
                {
                    num = 0;
                }

                if (num == 3)
                {
                    // The run is taken only when no slash follows. "////" is left whole: num
                    // reaches 3 at its third slash, but a fourth one follows.
                    if (i == length - 1
                    || ((i < length - 1) && (documentation[i + 1] != '/')))
                    {
                        // A slash just before the run means it is the tail of a longer run. For
                        // "////" the count resets at the third slash, so a fourth one here can
                        // follow at most one earlier slash.
                        if (i >= 3 && (documentation[i - 3] == '/'))
                        {
                            // part of a longer run of slashes, not a doc line marker
                        }
                        else
                        {
                            // add this /// position to the list for removal
                            docList.Add(i - 2);
                        }
                    }

                    // Reset after three so a run of six slashes is looked at as two runs of three.
                    num = 0;
                }
            }

            // remove the markers
            int numLines = docList.Count;

            if (numLines > 0)
            {
                // Removed from the end backwards, so earlier positions keep pointing at the same
                // characters.
                for (int i = numLines - 1; i >= 0; i--)
                {
                    int pos = docList[i];

                    // Example: in "a///b" the run starts at 1 and the result is "ab".
                    documentation = documentation.Substring(0, pos) + documentation.Substring(pos + 3);
                }
            }

            return documentation;
        }

        /// <summary>
        /// Attempts to locate the code element closest to the violation in the same project file.
        /// </summary>
        /// <param name="projectFileInfo">
        /// The project file the violation is associated with.
        /// </param>
        /// <param name="regionInfo">
        /// The region of the violation.
        /// </param>
        /// <param name="lineText">
        /// The text of the the line on which the violation occurred.
        /// </param>
        /// <returns>
        /// An object representing the code element found; otherwise returns null.
        /// </returns>
        private static object GetCodeElementFromCursorPosition(IProjectFileInfo projectFileInfo, IRegionInfo regionInfo, string lineText)
        {
            IProjectFile projectFile = TalreLio.CodeItRight.Sdk.CodeElementFactory.GetProjectFile(projectFileInfo);

            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

            // Column is the width of the line's leading white space, plus one, which is the first
            // non-blank character; this changes the caller's clone.
            regionInfo.StartColumn = App.Support.ElementDeclarationHelper.BeforeLineTextLength(lineText) + 1;

            object elementObj = parserService.GetObjectFromCursorPosition(projectFile, regionInfo.StartLine, regionInfo.StartColumn, true);

            if (elementObj == null)
            {
                // With no element under the cursor, lines 1 to 3 are taken to be the file header.
                if (regionInfo.StartLine >= 1 && regionInfo.StartLine <= 3)
                {
                    elementObj = parserService.GetCompilationUnitFromProjectFile(projectFile);
                }
            }

            return elementObj;
        }

        /// <summary>
        /// Loads the ghost doc template settings from the assembly resources.
        /// </summary>
        /// <param name="resourceName">
        /// The name of the resource to load.
        /// </param>
        /// <returns>
        /// The ghost doc template settings.
        /// </returns>
        private string LoadSettings(string resourceName)
        {
            try
            {
                // The resource is read from the assembly of the concrete type, so a derived class
                // in another assembly finds no template.
                Type assType = this.GetType();

                using (Stream settings = assType.Assembly.
                    GetManifestResourceStream("TalreLio.CodeItRight.Plugins.StyleCop.Resources." + resourceName))
                {
                    if (settings != null)
                    {
                        using (StreamReader oSR = new StreamReader(settings))
                        {
                            return oSR.ReadToEnd();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // A missing resource or any read error gives an empty template.
            return string.Empty;
        }
    }
}
