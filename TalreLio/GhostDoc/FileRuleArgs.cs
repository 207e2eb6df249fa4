using TalreLio.LorvoLor;
using System;
using System.Text.RegularExpressions;

namespace TalreLio.GhostDoc
{
    /// <summary>
    /// The FileRuleArgs
    /// </summary>
    public class FileRuleArgs: RuleArgs 
    {
        /// <summary>
        /// The header text, assembly data and code language are fixed at construction, and the
        /// class exposes them only through read-only properties.
        /// </summary>
        private string _fileName;
        private string _assemblyName;
        private string _assemblyVersion;
        private string _assemblyCopyright;
        private string _assemblyCompany;
        private string _existingFileHeader;

        /// <summary>
        /// The fields from here down hold values parsed from the existing header. Each is an empty
        /// string rather than null when nothing was found.
        /// </summary>
        private string _existingAssembly;
        private string _existingAuthor;
        private string _existingCreatedDate;
        private string _existingLastModifiedUser;
        private string _existingLastModifiedDate;
        private string _existingCopyrightFile;
        private string _existingCopyrightCompany;
        private string _existingCopyrightText;
        private string _existingSummaryText;
        private string _existingRemarksText;

     

        /// <summary>
        /// Gets the name of the file.
        /// </summary>
        /// <value>The name of the file.</value>
        public string FileName
        {
            get
            {
                return _fileName;
            }
        }

        /// <summary>
        /// Gets the name of the assembly.
        /// </summary>
        /// <value>The name of the assembly.</value>
        public string AssemblyName
        {
            get
            {
                return _assemblyName;
            }
        }

        /// <summary>
        /// Gets the assembly version.
        /// </summary>
        /// <value>The assembly version.</value>
        public string AssemblyVersion
        {
            get
            {
                return _assemblyVersion;
            }
        }
        /// <summary>
        /// Gets the assembly copyright.
        /// </summary>
        /// <value>The assembly copyright.</value>
        public string AssemblyCopyright
        {
            get
            {
                return _assemblyCopyright;
            }
        }
        /// <summary>
        /// Gets the assembly company.
        /// </summary>
        /// <value>The assembly company.</value>
        public string AssemblyCompany
        {
            get
            {
                return _assemblyCompany;
            }
        }

        /// <summary>
        /// Gets the existing file header.
        /// </summary>
        /// <value>The existing file header.</value>
        public string ExistingFileHeader
        {
            get
            {
                return _existingFileHeader;
            }
        }
    
        /// <summary>
        /// Gets the existing assembly.
        /// </summary>
        /// <value>The existing assembly.</value>
        public string ExistingAssembly
        {
            get
            {
                return _existingAssembly;
            }
        }

        /// <summary>
        /// Gets the existing author.
        /// </summary>
        /// <value>The existing author.</value>
        public string ExistingAuthor
        {
            get
            {
                return _existingAuthor;
            }
        }

        /// <summary>
        /// Gets the existing created date.
        /// </summary>
        /// <value>The existing created date.</value>
        public string ExistingCreatedDate
        {
            get
            {
                return _existingCreatedDate;
            }
        }

        /// <summary>
        /// Gets the existing last modified user.
        /// </summary>
        /// <value>The existing last modified user.</value>
        public string ExistingLastModifiedUser
        {
            get
            {
                return _existingLastModifiedUser;
            }
        }


        /// <summary>
        /// Gets the existing last modified date.
        /// </summary>
        /// <value>The existing last modified date.</value>
        public string ExistingLastModifiedDate
        {
            get
            {
                return _existingLastModifiedDate;
            }
        }

        /// <summary>
        /// Gets the existing copyright file.
        /// </summary>
        /// <value>The existing copyright file.</value>
        public string ExistingCopyrightFile
        {
            get
            {
                return _existingCopyrightFile;
            }
        }

        /// <summary>
        /// Gets the existing copyright company.
        /// </summary>
        /// <value>The existing copyright company.</value>
        public string ExistingCopyrightCompany
        {
            get
            {
                return _existingCopyrightCompany;
            }
        }

        /// <summary>
        /// Gets the existing copyright text.
        /// </summary>
        /// <value>The existing copyright text.</value>
        public string ExistingCopyrightText
        {
            get
            {
                return _existingCopyrightText;
            }
        }

        /// <summary>
        /// Gets the existing text of the summary.
        /// </summary>
        /// <value>The existing text of the summary.</value>
        public string ExistingSummaryText
        {
            get
            {
                return _existingSummaryText;
            }
        }

        /// <summary>
        /// Gets the existing text of the remarks.
        /// </summary>
        /// <value>The existing text of the remarks.</value>
        public string ExistingRemarksText
        {
            get
            {
                return _existingRemarksText;
            }
        }

        /// <summary>
        /// Gets the language of the current code.
        /// </summary>
        /// <value>The language of the code.</value>
        public CodeLanguage CodeLanguage
        {
            get
            {
                return m_eCodeLanguage;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileRuleArgs"/> class.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="assemblyName">Name of the assembly.</param>
        /// <param name="assemblyVersion">The assembly version.</param>
        /// <param name="assemblyCopyright">The assembly copyright.</param>
        /// <param name="assemblyCompany">The assembly company.</param>
        /// <param name="existingDocumentationXml">The existing documentation XML.</param>
        /// <param name="codeLanguage">The language of the current code.</param>
        public FileRuleArgs(RuleConfiguration configuration, string fileName, string assemblyName, string assemblyVersion, string assemblyCopyright, string assemblyCompany, string existingDocumentationXml, CodeLanguage codeLanguage): base(configuration, string.Empty, string.Empty)
        {
            // The base receives two empty strings, so only the file-specific properties below
            // carry data for file rules.
            _fileName = fileName;
            _assemblyName = assemblyName;
            _assemblyVersion = assemblyVersion;
            _assemblyCopyright = assemblyCopyright;
            _assemblyCompany = assemblyCompany;
            m_eCodeLanguage = codeLanguage;

            _existingFileHeader = existingDocumentationXml;

            // initializing existing meta data properties
            _existingAssembly = string.Empty;
            // Every parsed field is preset to empty before parsing. If the header is null, blank
            // or unparsable, each getter still returns an empty string.
            _existingAuthor = string.Empty;
            _existingCreatedDate = string.Empty;
            _existingLastModifiedUser = string.Empty;
            _existingLastModifiedDate = string.Empty;
            _existingCopyrightFile = string.Empty;
            _existingCopyrightCompany = string.Empty;
            _existingCopyrightText = string.Empty;
            _existingSummaryText = string.Empty;
            _existingRemarksText = string.Empty;

            // Any exception is logged and swallowed, so construction always completes. Fields
            // parsed before the failure keep their values and the rest stay empty.
            try
            {
                // checking initial file content 
                if (existingDocumentationXml != null && existingDocumentationXml.Trim().Length > 0)
                {
                    // Each key is searched for independently and case-insensitively anywhere in
                    // the header. Only the first occurrence counts, so a key appearing earlier
                    // inside other text takes precedence.
                    _existingAssembly        = GetRegExValue(_existingAssemblyRegEx, existingDocumentationXml);
                    _existingAuthor          = GetRegExValue(_existingAuthorRegEx, existingDocumentationXml);
                    _existingCreatedDate     = GetRegExValue(_existingCreatedDateRegEx, existingDocumentationXml);
                    _existingLastModifiedUser= GetRegExValue(_existingLastModifiedUserRegEx, existingDocumentationXml);
                    _existingLastModifiedDate= GetRegExValue(_existingLastModifiedDateRegEx, existingDocumentationXml);
                    Match copyRightMatch = _existingCopyrightRegEx.Match(existingDocumentationXml);
                    if (copyRightMatch != null && copyRightMatch.Success)
                    {
                        _existingCopyrightFile = copyRightMatch.Groups["file"].Value;
                        _existingCopyrightCompany = copyRightMatch.Groups["company"].Value;
                        _existingCopyrightText = ParseXmlElementText(copyRightMatch.Groups["text"].Value);
                    }
                    // Summary and remarks pass through ParseXmlElementText so the comment markers
                    // of the language are removed from the stored text.
                    _existingSummaryText = ParseXmlElementText(GetRegExValue(_existingSummaryTextRegEx, existingDocumentationXml));
                    _existingRemarksText = ParseXmlElementText(GetRegExValue(_existingRemarksTextRegEx, existingDocumentationXml));
                }
            }
            catch(Exception exception)
            {
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("FileRuleArgs->ctor: ", exception);
            }
        }


       /// <summary>
       /// Gets the Reg Ex value.
       /// </summary>
       /// <param name="pattern">The pattern.</param>
       /// <param name="source">The source.</param>
        private string GetRegExValue(Regex pattern, string source)
        {
            // Only the first match is used, and its named group "value" is trimmed. A header
            // without the key gives an empty string.
            Match match = pattern.Match(source);
            if (match != null && match.Success)
            {
                return match.Groups["value"].Value.Trim();
            }
            else
            {
                return string.Empty;
            }
        }

       
        /// <summary>
        /// The value is taken from after the colon and stops at a line break. Spaces after the
        /// colon are removed later by GetRegExValue.
        /// </summary>
        private static readonly Regex _existingAssemblyRegEx = new Regex(@"Assembly\s*:(?<value>[^\r|^\n]+)", RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);
        private static readonly Regex _existingAuthorRegEx = new Regex(@"Author\s*:(?<value>[^\r|^\n]+)", RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);
        private static readonly Regex _existingCreatedDateRegEx = new Regex(@"Created\s*:(?<value>[^\r|^\n]+)", RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);
        private static readonly Regex _existingLastModifiedUserRegEx = new Regex(@"Last Modified By\s*:(?<value>[^\r|^\n]+)", RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);
        private static readonly Regex _existingLastModifiedDateRegEx = new Regex(@"Last Modified On\s*:(?<value>[^\r|^\n]+)", RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);
        private static readonly Regex _existingCopyrightRegEx = new Regex("<copyright\\s+file\\s*=\\s*\\x22(?<file>[^\\x22]*)\\x22\\s+company\\s*=\\s*\\x22(?<company>[^\\x22]*)\\x22\\s*>\\s*(?<text>.+)</copyright>", RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);
        /// <summary>
        /// The greedy group with Singleline spans line breaks. If several summary elements exist,
        /// the value runs from the first opening tag to the last closing tag.
        /// </summary>
        private static readonly Regex _existingSummaryTextRegEx = new Regex("<summary>(?<value>.+)</summary>", RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);
        private static readonly Regex _existingRemarksTextRegEx = new Regex("<remarks>(?<value>.+)</remarks>", RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);

        /// <summary>
        /// Parses the meta data text.
        /// </summary>
        /// <param name="text">The text.</param>
        private string ParseXmlElementText(string text)
        {
            // Null, empty or whitespace-only input gives an empty string.
            if (text != null)
            {
                text = text.Trim();
                if (text.Length > 0)
                {
                    // Every language other than Basic is treated as using slash comments.
                    if (m_eCodeLanguage != CodeLanguage.Basic)
                    {
                        // removing first xml comment element
                        if (text.Length > 2 && text.StartsWith("//"))
                        {
                            // The length check keeps text that is exactly two characters from
                            // being cut here. For example, "// Text\r\n//" (a trimmed summary
                            // value) becomes " Text\r\n//" here, then " Text\r\n" after the
                            // trailing cut, then "Text" after the trim.
                            text = text.Substring(2);
                        }
                        // removing last xml comment element
                        if (text.Length > 2 && text.EndsWith("//"))
                        {
                            text = text.Substring(0, text.Length-2);
                        }
                        // removing first & last new lines & xml comment elements
                        text = text.Trim();
                        // This runs after the trim so markers on inner lines are removed too.
                        // Every remaining "//" is dropped, including any that belong to the text
                        // itself.
                        text = text.Replace("// ", string.Empty);
                        text = text.Replace("//", string.Empty);
                    }
                    else
                    {
                        // removing first xml comment element
                        if (text.Length > 2 && text.StartsWith("' "))
                        {
                            // At most one leading "' " and then one leading "'" are removed. Quote
                            // marks at the start of inner lines are left in the text.
                            text = text.Substring(2);
                        }
                        if (text.Length > 1 && text.StartsWith("'"))
                        {
                            text = text.Substring(1);
                        }
                        // removing last xml comment element
                        if (text.Length > 1 && text.EndsWith("'"))
                        {
                            text = text.Substring(0, text.Length-1);
                        }
                        // removing first & last new lines & xml comment elements
                        text = text.Trim();
                    }
                    return text;
                }
            }
            return string.Empty;
        }
    }
}
