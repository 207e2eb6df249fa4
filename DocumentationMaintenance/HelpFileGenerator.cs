using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using Ionic.Zip;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Offers functionality to generate a help collection.
    /// </summary>
    internal static class HelpFileGenerator
    {
        /// <summary>
        /// Regex to extract the 'system' value from a DOCTYPE directive.
        /// </summary>
        private static readonly Regex regexExtractDoctype = new Regex(@"(<\s*!DOCTYPE \w+)(\s*SYSTEM\s*"".*?"")(>)", RegexOptions.IgnoreCase);

        /// <summary>
        /// Runs the HTML extractor on the specified solution to create the Help 1.x topics.
        /// </summary>
        /// <param name="solution">Solution to generate the topics for.</param>
        /// <param name="outputFolder">Directory containing the extractor and the topics.</param>
        /// <returns><c>true</c> if the SHE was run successfully, otherwise <c>false</c>.</returns>
        internal static bool RunHtmlExtractor(ISolution solution, string outputFolder)
        {
            Debug.Assert(solution != null);
            Debug.Assert((outputFolder != null) && (outputFolder.Length > 0));

            try
            {
                ProcessStartInfo info = new ProcessStartInfo();

                info.UseShellExecute = true;

                info.FileName = Path.Combine(outputFolder, "SandcastleHtmlExtract.exe");
                info.Arguments = string.Format(CultureInfo.InvariantCulture, "-projectName=\"{0}\" -help1Folder=\"{1}\"", solution.DisplayName, outputFolder);
                info.WindowStyle = ProcessWindowStyle.Hidden;

                var process = Process.Start(info);
                // The exit code is not inspected. true only means the process started and ended.
                process.WaitForExit();
                return true;
            }
            catch (Win32Exception ex)
            {
                // Falls back to the log when no message service is registered, for example outside
                // an interactive session.
                var service = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
                if (service != null)
                {
                    service.ShowExclamation(string.Format(CultureInfo.CurrentCulture, "An error occurred when opening the file '{0}': {1}.", "SandcastleHtmlExtract.exe", ex.Message), TalreLio.Core.Constants.ApplicationShortName);
                }
                else
                {
                    UnhandledExceptionManager.LogHandler(string.Format(CultureInfo.CurrentCulture, "An error occurred '{0}'.", ex.Message));
                }
            }

            return false;
        }

        /// <summary>
        /// Transforms a file using the specified xsl file.
        /// </summary>
        /// <param name="hxcfolder">The path of the file to create.</param>
        /// <param name="word2007">The path of the source file.</param>
        /// <param name="stylesheet">The path to the xsl file containing transformation instructions.</param>
        internal static void TransformFile(string hxcfolder, string word2007, string stylesheet)
        {
            ImplementSuppressedExtractionsOutsideofVisualStudio(hxcfolder, word2007, stylesheet);
        }

        /// <summary>
        /// Calls simple HHC Compiler directly as a command-line utility.
        /// </summary>
        /// <param name="path">Path to hhc.exe.</param>
        /// <exception cref="Win32Exception">If the HHC could not be found or started.</exception>
        internal static void CompileChmHelp(string path)
        {
            ProcessStartInfo info = new ProcessStartInfo();
            info.UseShellExecute = true;
            info.FileName = Path.Combine(path, "HHC.EXE");
            // A relative project name, resolved against the working directory. No WorkingDirectory
            // is set, so Help1x.hhp must sit in the current directory.
            info.Arguments = "Help1x.hhp";
            info.WindowStyle = ProcessWindowStyle.Hidden;
            var process = Process.Start(info);
            process.WaitForExit();
        }

        /// <summary>
        /// Writes the setup and install/remove files of a help viewer package.
        /// </summary>
        /// <param name="targetPath">Directory where the files should be stored.</param>
        /// <param name="helpFileName">Name of the help file (without extension).</param>
        /// <param name="sourceFolder">Folder containing the templates.</param>
        /// <param name="defaultTopic">Default index entry.</param>
        internal static void WriteMshcSetupFiles(string targetPath, string helpFileName, string sourceFolder, string defaultTopic)
        {
            if (sourceFolder != null)
            {
                // A null or missing template folder silently produces no setup files.
                if (Directory.Exists(sourceFolder))
                {
                    // The help file name is passed as the title, so every title placeholder in
                    // these templates receives it.
                    GenerateHelpProject(targetPath, "HelpContentSetup.msha", helpFileName, sourceFolder, defaultTopic, false);
                    GenerateHelpProject(targetPath, "InstallMSHC.bat", helpFileName, sourceFolder, defaultTopic, false);
                    GenerateHelpProject(targetPath, "RemoveMSHC.bat", helpFileName, sourceFolder, defaultTopic, false);

                    // These source names are relative to the current directory. File.Move throws
                    // if a target already exists, so earlier renamed outputs must be removed
                    // before rerunning.
                    File.Move("HelpContentSetup.msha", helpFileName + ".msha");
                    File.Move("InstallMSHC.bat", "Install_" + helpFileName + ".bat");
                    File.Move("RemoveMSHC.bat", "Remove_" + helpFileName + ".bat");
                }
            }
        }

        /// <summary>
        /// Creates the help viewer package.
        /// </summary>
        /// <param name="hxcfolder">Folder containing the help files.</param>
        /// <param name="outputFolder">Folder to store the package in.</param>
        /// <param name="fileName">Output file name (without extension).</param>
        internal static void CreateMshcPackage(string hxcfolder, string outputFolder, string fileName)
        {
            using (ZipFile zip = new ZipFile())
            {
                // use Zip64 when needed to be able to create files larger than 2GB
                zip.UseZip64WhenSaving = Zip64Option.AsNecessary;

                // get the maximum compression
                zip.CompressionLevel = Ionic.Zlib.CompressionLevel.BestCompression;

                // add supplemental help files
                ZipEntry toddFiles = zip.AddDirectory(Path.Combine(hxcfolder, "html"), "html");
                // These four folders are added unconditionally. Only userimages is optional.
                toddFiles = zip.AddDirectory(Path.Combine(hxcfolder, "icons"), "icons");
                toddFiles = zip.AddDirectory(Path.Combine(hxcfolder, "scripts"), "scripts");
                toddFiles = zip.AddDirectory(Path.Combine(hxcfolder, "styles"), "styles");

                // check for user images directory
                if (Directory.Exists(Path.Combine(hxcfolder, "userimages")))
                {
                    ZipEntry userImages = zip.AddDirectory(Path.Combine(hxcfolder, "userimages"), "userimages");
                }

                // add the stop word list
                ZipEntry stopWords = zip.AddFile(@"StopWordList.txt", null);

                // save the package
                zip.Save(Path.Combine(outputFolder, fileName) + ".mshc");
            }
        }

        /// <summary>
        /// Runs the HTML extractor as a command-line process to create the website topics.
        /// </summary>
        /// <param name="solution">Solution to extract the topics for.</param>
        /// <param name="help1Folder">Folder containing the extractor and the Help1x files.</param>
        internal static void ExtractWebsiteHtml(ISolution solution, string help1Folder)
        {
            ProcessStartInfo info = new ProcessStartInfo();
            info.UseShellExecute = true;
            info.FileName = Path.Combine(help1Folder, "SandcastleHtmlExtract.exe");
            info.Arguments = string.Format(CultureInfo.InvariantCulture, "-projectName=\"{0}\" -websiteFolder=\"{1}\"", solution.DisplayName, help1Folder);
            info.WindowStyle = ProcessWindowStyle.Hidden;

            var process = Process.Start(info);
            process.WaitForExit();
        }

        /// <summary>
        /// Creates a help project file from the specified template.
        /// </summary>
        /// <param name="targetPath">Directory where the file should be stored.</param>
        /// <param name="helpFileName">Name of the template file.</param>
        /// <param name="helpTitle">Friendly title of the help file.</param>
        /// <param name="outputFolder">Folder containing the template file.</param>
        /// <param name="defaultTopic">Default index entry.</param>
        /// <param name="excludeHtmlToc">Indicates whether a call to the HTML TOC method should be surpressed.</param>
        internal static string GenerateHelpProject(string targetPath, string helpFileName, string helpTitle, string outputFolder, string defaultTopic, bool excludeHtmlToc)
        {
            string result = null;

            string currentVersion = outputFolder;
            string bls = "\\";
            string[] availableFolders = { "html", "icons", "Images", "media", "Styles", "Scripts", "UserImages" }; // in predefined order of importance
            Encoding encoding = Encoding.UTF8;

            // read params
            if (currentVersion.Length > 0) // ensure trailing "\"
            {
                if (currentVersion[currentVersion.Length - 1] != '\\')
                {
                    currentVersion += "\\";
                }
            }

            if (bls.Length > 0) // ensure trailing "\"
            {
                if (bls[bls.Length - 1] != '\\')
                {
                    bls += "\\";
                }
            }

            // read the project template
            string helpProject = FileUtilityService.ReadWithEncoding(currentVersion + helpFileName, ref encoding);

            // enumerate all files that we're going to need
            Collection<string> allFiles = new Collection<string>();

            foreach (string folder in availableFolders)
            {
                // Looks in the process's current directory, not in outputFolder, so the caller
                // must set the working directory to the help output before calling.
                string directory = Path.Combine(Directory.GetCurrentDirectory(), folder);
                if (Directory.Exists(directory))
                {
                    string[] helpFiles = FileUtilityService.DirectoryGetFiles(directory, SearchOption.TopDirectoryOnly);

                    if (helpFiles != null)
                    {
                        for (int i = 0, count = helpFiles.Length; i < count; i++)
                        {
                            // Entries are relative paths such as "html\a.htm". They are ordered by
                            // availableFolders first, then in the order the service returns them.
                            allFiles.Add(Path.Combine(folder, Path.GetFileName(helpFiles[i])));
                        }
                    }
                }
            }

            string[] embeddableFiles = new string[allFiles.Count];
            allFiles.CopyTo(embeddableFiles, 0);

            // build projects
            string help1xProjectFiles = string.Join(Environment.NewLine, embeddableFiles);

            var twService = (XmlUserSettingsService)ServiceManager.Services.GetService(typeof(XmlUserSettingsService));
            // The settings service is used without a null check, so it must be registered before
            // this is called.
            if (twService.GetProperty("ClassicLookCHM", false))
            {
                helpProject = helpProject.Replace("{@BinaryTOC}", "Yes");
            }
            else
            {
                helpProject = helpProject.Replace("{@BinaryTOC}", "No");
            }

            // string.Replace is ordinal and case-sensitive, so {@HTMLHelpName}/{@HtmlHelpName} and
            // {@HTMLEncHelpName}/{@HtmlEncHelpName} count as different placeholders, and each
            // needs its own call.
            helpProject = helpProject.Replace("{@Language}", "0x409 English (United States)");
            helpProject = helpProject.Replace("{@HelpTitle}", helpTitle); // friendly

            // Null and empty both produce an empty default topic.
            if (defaultTopic != null)
            {
                if (defaultTopic.Length > 0)
                {
                    helpProject = helpProject.Replace("{@DefaultTopic}", defaultTopic);
                }
                else
                {
                    helpProject = helpProject.Replace("{@DefaultTopic}", string.Empty);
                }
            }
            else
            {
                helpProject = helpProject.Replace("{@DefaultTopic}", string.Empty);
            }

            helpProject = helpProject.Replace("{@HTMLHelpName}", helpTitle); // .chm filename (post-build event)
            helpProject = helpProject.Replace("{@WindowOptions}", "0x62520");
            helpProject = helpProject.Replace("{@Help1xProjectFiles}", help1xProjectFiles);

            // Help 1.0 placeholders
            helpProject = helpProject.Replace("{@HelpFileVersion}", "1.0.0.0");

            // Help 2.0 placeholders
            helpProject = helpProject.Replace("{@LangId}", "1033");
            helpProject = helpProject.Replace("{@HtmlEncHelpTitle}", helpTitle);
            helpProject = helpProject.Replace("{@HtmlEncCopyrightText}", string.Empty);
            helpProject = helpProject.Replace("{@HTMLEncHelpName}", helpTitle); // .mshc filename (post-build event)
            helpProject = helpProject.Replace("{@StopWordFile}", string.Empty);
            helpProject = helpProject.Replace("{@HtmlHelpName}", helpTitle);

            // Help 2.0 Registrar placeholders
            helpProject = helpProject.Replace("{@H2RegPlugInEntries}", string.Format(CultureInfo.InvariantCulture, "ms.vsipcc+|_DEFAULT|{0}|_DEFAULT" + Environment.NewLine + "ms.vsexpresscc+|_DEFAULT|{0}|_DEFAULT" + Environment.NewLine, helpTitle));
            helpProject = helpProject.Replace("{@H2RegMergeNamespaces}", "ms.vsipcc+|AUTO" + Environment.NewLine + "ms.vsexpresscc+|AUTO" + Environment.NewLine);
            helpProject = helpProject.Replace("{@HtmlEncVendorName}", "Vendor Name");
            helpProject = helpProject.Replace("{@Locale}", "en-us");
            helpProject = helpProject.Replace("{@HtmlEncProductTitle}", helpTitle); // friendly
            helpProject = helpProject.Replace("{@HelpViewerSetupName}", helpTitle); // .msha filename

            // help viewer install/uninstall placeholders
            helpProject = helpProject.Replace("{@CatalogProductId}", "VS");
            helpProject = helpProject.Replace("{@CatalogVersion}", "100");
            helpProject = helpProject.Replace("{@VendorName}", "Vendor Name");
            helpProject = helpProject.Replace("{@ProductTitle}", helpTitle);
            helpProject = helpProject.Replace("{@HtmlEncHelpTitle}", helpTitle);

            // The default topic is only computed when the template asks for it, so WebTOC.xml is
            // read only when needed.
            if (helpProject.IndexOf("{@WebDefaultTopic}") >= 0)
            {
                if (defaultTopic != null)
                {
                    if (defaultTopic.Length > 0)
                    {
                        // Web URLs need forward slashes. For example, "ns\Foo.htm" becomes
                        // "ns/Foo.htm".
                        string replacedDefault = defaultTopic.Replace("\\", "/"); // can also contain folders
                        helpProject = helpProject.Replace("{@WebDefaultTopic}", replacedDefault);
                    }
                    else
                    {
                        // An empty or null default topic falls back to the first top-level TOC
                        // node that has children. This yields an empty string if there is none.
                        helpProject = helpProject.Replace("{@WebDefaultTopic}", GetWebDefaultTopic(outputFolder));
                    }
                }
                else
                {
                    helpProject = helpProject.Replace("{@WebDefaultTopic}", GetWebDefaultTopic(outputFolder));
                }
            }

            // needed for HTML 1.0 TOC emulation
            if (excludeHtmlToc == false)
            {
                if (helpProject.IndexOf("{@HtmlTOC}") >= 0)
                {
                    helpProject = helpProject.Replace("{@HtmlTOC}", (ValidateTOCStyleSheet("\\")));
                }
            }

            // This runs after the plain file list has been substituted for {@Help1xProjectFiles},
            // because it rewrites embeddableFiles in place. For example, "html\a.htm" becomes
            // "\t<File Url="html\a.htm" />".
            if (helpProject.IndexOf("{@Help2xProjectFiles}") >= 0)
            {
                for (int i = 0; i < embeddableFiles.Length; i++)
                {
                    embeddableFiles[i] = "\t<File Url=\"" + embeddableFiles[i] + "\" />";
                }

                help1xProjectFiles = string.Join(Environment.NewLine, embeddableFiles);
                helpProject = helpProject.Replace("{@Help2xProjectFiles}", help1xProjectFiles);
            }

            // encoding was passed by ref to the template read, so whatever encoding that read left
            // in it is also used to write the output.
            using (StreamWriter writer = new StreamWriter(Path.Combine(targetPath, helpFileName), false, encoding))
            {
                writer.Write(helpProject);
            }

            // result is never assigned, so callers always get null.
            return result;
        }

        /// <summary>
        /// Transforms a file with an XSLT template.
        /// </summary>
        /// <param name="hxcfolder">Path of the file to create.</param>
        /// <param name="word2007">Path of the source file.</param>
        /// <param name="transform">File containing the XSLT template.</param>
        private static void ImplementSuppressedExtractionsOutsideofVisualStudio(string hxcfolder, string word2007, string transform)
        {
            try
            {
                XmlUrlResolver resolver = new XmlUrlResolver();
                resolver.Credentials = CredentialCache.DefaultCredentials;
                var transformerhxcFiles = new XslCompiledTransform();
                // TrustedXslt enables the document() function and embedded script blocks. The
                // resolver sends the current user's default credentials when it fetches imports,
                // includes or documents.
                transformerhxcFiles.Load(transform, XsltSettings.TrustedXslt, resolver);
                transformerhxcFiles.Transform(word2007, hxcfolder);
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so the caller cannot tell whether the target
                // file was written.
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Prepares the hxc, hxk and hxt files of a help collection.
        /// </summary>
        /// <param name="outputFolder">Folder where source help files are found.</param>
        /// <param name="pathPatternCasePatternHxt">Path prefix of the hxc, hxk and hxt files.</param>
        internal static void PreprocessHelpCollections(string outputFolder, string pathPatternCasePatternHxt)
        {
            // read params
            string tocName = Path.GetFileNameWithoutExtension(pathPatternCasePatternHxt);

            // enumerate all hxc, hxk and hxt files
            foreach (var file in FileUtilityService.EnumerateFiles(outputFolder, pathPatternCasePatternHxt + "*.Hx?"))
            {
                XmlDocument document;
                // Lower-cased so that ".HxC", ".HXT" and similar match. The "*.Hx?" pattern also
                // returns other Hx extensions, and these are skipped below.
                string extension = Path.GetExtension(file).ToLower(CultureInfo.InvariantCulture);
                if (extension == ".hxc")
                {
                    document = ReadHtmlAsXmlDocument(file);

                    // remove the compiler options
                    XmlNode compilerOptions = document.SelectSingleNode("HelpCollection/CompilerOptions");
                    if (compilerOptions != null)
                    {
                        compilerOptions.ParentNode.RemoveChild(compilerOptions);
                    }
                }
                else if (extension == ".hxt") // TOC
                {
                    // The existing TOC content is discarded and replaced by a single node pointing
                    // at the collection name. For example, a prefix of "C:\out\MyDoc" gives
                    // tocName "MyDoc".
                    string newHxT = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" +
                        "<!DOCTYPE HelpTOC>\r\n" +
                        "<HelpTOC DTDVersion=\"1.0\" LangId=\"{@LangId}\" PluginStyle=\"{@CollectionTocStyle}\" PluginTitle=\"{@HtmlEncHelpTitle}\">\r\n" +
                        "    <HelpTOCNode NodeType=\"TOC\" Url=\"{@HTMLEncHelpName}\" />\r\n" +
                        "</HelpTOC>\r\n";

                    newHxT = newHxT.Replace("{@LangId}", "1033");
                    newHxT = newHxT.Replace("{@CollectionTocStyle}", "Hierarchical");
                    newHxT = newHxT.Replace("{@HTMLEncHelpName}", tocName);
                    newHxT = newHxT.Replace("{@HtmlEncHelpTitle}", tocName);

                    document = new XmlDocument();
                    document.LoadXml(newHxT);
                }
                else if (extension == ".hxk") // Index
                {
                    document = ReadHtmlAsXmlDocument(file);
                }
                else
                {
                    continue;
                }

                if (document != null)
                {
                    document.Save(file);
                }
            }

            // delete obsolete ini file
            var iniFile = Path.Combine(outputFolder, tocName + "_H2Reg.ini");
            if (File.Exists(iniFile))
            {
                // A failed delete is ignored, so the remaining cleanup result does not depend on
                // it.
                try
                {
                    File.Delete(iniFile);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Read various XML-like html/xhtml into XmlDocuments.
        /// </summary>
        /// <param name="filePath">Path to the HTML/XHTML source file.</param>
        /// <returns><c>XmlDocument</c> instance.</returns>
        private static XmlDocument ReadHtmlAsXmlDocument(string filePath)
        {
            var encoding = Encoding.UTF8; // assuming UTF-8 encoding
            var xml = FileUtilityService.ReadWithEncoding(filePath, ref encoding);
            // Removes the SYSTEM identifier so the parser is never asked to load an external DTD,
            // while the DOCTYPE name stays. For example, `<!DOCTYPE HelpCollection SYSTEM
            // "x.dtd">` becomes `<!DOCTYPE HelpCollection>`.
            xml = regexExtractDoctype.Replace(xml, "$1$3"); // strip the SYSTEM identifier from DOCTYPE directives
            var xmlDocumentToRestore = new XmlDocument();
            // With no resolver, no external entity or DTD is fetched during LoadXml, even if the
            // regex above missed a DOCTYPE form.
            xmlDocumentToRestore.XmlResolver = null;
            xmlDocumentToRestore.LoadXml(xml);

            return xmlDocumentToRestore;
        }

        /// <summary>
        /// Gets the URL of the first top-level TOC node that has child nodes.
        /// </summary>
        /// <param name="folder">Folder of the help files.</param>
        /// <returns>The URL, or an empty string if there is no such node.</returns>
        private static string GetWebDefaultTopic(string folder)
        {
            var encoding = Encoding.UTF8;
            XPathDocument xpathDoc;

            // WebTOC.xml is read from the current directory.
            using (StringReader reader = new StringReader(FileUtilityService.ReadWithEncoding("WebTOC.xml", ref encoding)))
            {
                xpathDoc = new XPathDocument(reader);
            }

            // Only nodes that carry an Id attribute are considered, and the first one with child
            // nodes wins.
            foreach (XPathNavigator itemNavigator in xpathDoc.CreateNavigator().Select("/HelpTOC/HelpTOCNode[@Id]"))
            {
                if (itemNavigator.HasChildren)
                {
                    return itemNavigator.GetAttribute("Url", string.Empty);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds the HTML table of contents from the web TOC file.
        /// </summary>
        /// <param name="relativeURLFolderName">Name of the relative folder.</param>
        /// <returns>The HTML of the table of contents.</returns>
        private static string ValidateTOCStyleSheet(string relativeURLFolderName)
        {
            var encoding = Encoding.UTF8;
            StringBuilder sb = new StringBuilder(2048);

            using (StringReader reader = new StringReader(FileUtilityService.ReadWithEncoding("WebTOC.xml", ref encoding)))
            {
                XPathDocument xpathDoc = new XPathDocument(reader);
                // Unlike GetWebDefaultTopic, this takes every child of HelpTOC, with or without an
                // Id.
                EnumerateTOCNodes(xpathDoc.CreateNavigator().Select("HelpTOC/*"), sb);
            }

            return (sb.ToString());
        }

        /// <summary>
        /// Enumerates the TOC nodes.
        /// </summary>
        /// <param name="iterator">A <see cref="XPathNodeIterator" /> value.</param>
        /// <param name="builder">A <see cref="StringBuilder" /> value.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "This method has intentionally been left somewhat complex.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Gracefully handles null arguments as documented.")]
        private static void EnumerateTOCNodes(XPathNodeIterator iterator, StringBuilder builder)
        {
            // recurse through child nodes
            foreach (XPathNavigator itemNavigator in iterator)
            {
                string url;
                string target;
                string title;
                // Nodes with children become collapsible TreeNode blocks. Their children are
                // rendered recursively inside the hidden div, so the output nesting depth equals
                // the TOC depth.
                if (itemNavigator.HasChildren)
                {
                    url = itemNavigator.GetAttribute("Url", string.Empty);
                    target = " target=\"TopicContent\"";

                    title = itemNavigator.GetAttribute("Title", string.Empty);

                    if (string.IsNullOrEmpty(url))
                    {
                        // A branch without its own topic only expands when clicked, so it has no
                        // target frame.
                        url = "#";
                        target = string.Empty;
                    }

                    // Titles are HTML-encoded before they are inserted.
                    builder.AppendFormat(CultureInfo.InvariantCulture, "<div class=\"TreeNode\">\r\n<img class=\"TreeNodeImg\" onclick=\"javascript: Toggle(this);\" src=\"Collapsed.png\"/><a class=\"UnselectedNode\" onclick=\"javascript: return Expand(this);\" href=\"{0}\"{1}>{2}</a>\r\n<div class=\"Hidden\">\r\n", url, target, System.Net.WebUtility.HtmlEncode(title));
                    EnumerateTOCNodes(itemNavigator.Select("*"), builder);
                    builder.Append("</div>\r\n</div>\r\n");
                }
                else
                {
                    title = itemNavigator.GetAttribute("Title", string.Empty);
                    url = itemNavigator.GetAttribute("Url", string.Empty);

                    if (string.IsNullOrEmpty(url))
                    {
                        // Leaves always get a non-empty href.
                        url = "about:blank"; // prevent MSHTML/IE to prevent prepending "res://..."
                    }

                    builder.AppendFormat(CultureInfo.InvariantCulture, "<div class=\"TreeItem\">\r\n<img src=\"Item.gif\"/><a class=\"UnselectedNode\" onclick=\"javascript: return SelectNode(this);\" href=\"{0}\" target=\"TopicContent\">{1}</a>\r\n</div>\r\n", url, System.Net.WebUtility.HtmlEncode(title));
                }
            }
        }
    }
}
