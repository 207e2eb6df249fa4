/*
 * Builds one HTML help topic for a code element inside an output folder that is kept for each mode
 * and is themed and seeded only while it is empty. Member comments are gathered into a dictionary
 * keyed by code element. From that dictionary the code writes a table-of-contents file, a
 * reflection file and an XML comments file. It then runs twenty transform components, built from a
 * cached build configuration, over a single topic document in a fixed order. Output folders,
 * configuration documents and the component at slot 17 are held in fields across calls, with one
 * copy for flat main-page mode and one for the other modes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.GhostDoc;
using DocComments;

namespace DocumentationMaintenance
{
    partial class HelpDocumentationBuilder : AbstractService
    {
        /// <summary>
        /// The caller can tell three outcomes apart: the result of GetMemberHtmlFile on success,
        /// string.Empty when a theme or TryRunBuild step fails, and null when nothing was found or
        /// an error was reported or logged.
        /// </summary>
        internal string BuildDocumentation(EnvDTE._DTE visualStudioDTE, object parent, ICompilationUnit compilationUnit, bool flatTopics, bool lightTheme, bool modernUrl, bool flatMainPage, string overrideContent, ApiTopicWriter.MemberSource memberSource)
        {
            string result = string.Empty;

            string fullUrl;

            // modernUrl is checked before flatMainPage, so when both are true the modern folder is
            // used.
            if (modernUrl)
            {
                fullUrl = modernOutputDirectory;
            }
            else if (flatMainPage)
            {
                fullUrl = flatOutputDirectory;
            }
            else
            {
                fullUrl = defaultOutputDirectory;
            }

            // Each mode's folder is created on first use and kept in its field, so later calls in
            // that mode write into the same folder.
            if (fullUrl == null)
            {
                fullUrl = GetUniqueHelpFolder(modernUrl, flatMainPage, false, false);
                if (modernUrl)
                {
                    modernOutputDirectory = fullUrl;
                }
                else if (flatMainPage)
                {
                    flatOutputDirectory = fullUrl;
                }
                else
                {
                    defaultOutputDirectory = fullUrl;
                }
            }

            // Seeding happens only while the folder is empty. Once files exist, the theme, main
            // XSL, header and footer are not applied again, even if lightTheme or the IDE theme
            // has changed since.
            if (FileUtilityService.IsDirectoryEmpty(fullUrl))
            {
                if (flatMainPage)
                {
                    if (!ApplyWysiwygTheme(fullUrl, "FlatMain"))
                        return String.Empty;
                }
                else
                {
                    // A current theme of exactly "Dark" selects FlatDark, and any other value
                    // selects FlatGray.
                    string theme = ((IThemeService)ServiceManager.Services.GetService(typeof(IThemeService))).CurrentTheme == "Dark" ? "FlatDark" : "FlatGray";

                    if (!ApplyHtmlHelpTheme(fullUrl, theme))
                        return String.Empty;
                }

                // Every file is reset to Normal attributes, which clears flags such as ReadOnly
                // that files copied in by the theme may carry. Later steps can then overwrite
                // them.
                string[] allFiles = FileUtilityService.EnumerateFiles(fullUrl, "*.*");
                if (allFiles != null)
                {
                    foreach (string file in allFiles)
                    {
                        File.SetAttributes(file, FileAttributes.Normal);
                    }
                }

                if (!flatMainPage)
                {
                    PrepareMainXsl(fullUrl, false);
                }

                // Header and footer need the project, so a missing compilation unit or project
                // file leaves the seeded folder without them.
                if (compilationUnit != null)
                {
                    if (compilationUnit.ProjectFile != null)
                    {
                        ApplyHelpFileHeader(compilationUnit.ProjectFile.Project, fullUrl, true);
                        PrepareFooter(compilationUnit.ProjectFile.Project, fullUrl, lightTheme);
                    }
                }
            }

            // The working directory is captured here so the finally block can restore it, whatever
            // the build steps do to it.
            string originalDirectory = Directory.GetCurrentDirectory();

            try
            {
                // TryRunBuild is checked before the configuration load, before the components are
                // created, and before they run. Any false result ends the call with string.Empty.
                if (!TryRunBuild(fullUrl))
                    return string.Empty;

                // Output defaults to C#. Only a project whose Language is VisualBasic switches it
                // to Basic.
                CodeLanguage codeLanguage = CodeLanguage.CSharp;
                if (compilationUnit != null && compilationUnit.Project != null)
                {
                    if (compilationUnit.Project.Language == ProjectLanguage.VisualBasic)
                    {
                        codeLanguage = CodeLanguage.Basic;
                    }
                }

                // The build configuration is loaded and configured once for each mode and then
                // reused on later calls. Flat mode keeps it in contentDocument and the other modes
                // keep it in commentsDocument.
                if (flatMainPage)
                {
                    if (contentDocument == null)
                    {
                        XmlDocument flatBuildDocument = LoadXmlDocument(Path.Combine(fullUrl, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob114)));

                        ApplyBuildConfiguration(fullUrl, flatBuildDocument, null, codeLanguage, "HtmlHelp1", true, true, true);

                        contentDocument = flatBuildDocument;
                    }
                }
                else
                {
                    if (commentsDocument == null)
                    {
                        XmlDocument buildDocument = LoadXmlDocument(Path.Combine(fullUrl, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob114)));

                        ApplyBuildConfiguration(fullUrl, buildDocument, null, codeLanguage, "HtmlHelp1", true, true, true);

                        commentsDocument = buildDocument;
                    }
                }

                XmlDocument topicDocument = new XmlDocument();
                IDictionary<object, StringBuilder> results = new Dictionary<object, StringBuilder>();
                IDictionary<IType, ITypeDeclaration> partialTypes = new Dictionary<IType, ITypeDeclaration>();

                // Fills results with comment text for the element and its members, keyed by code
                // element.
                HelpFileBuilder.AppendMemberComments(results, partialTypes, compilationUnit, codeLanguage, parent);

                HelpFileBuilder.ClearNamespaceCache();

                // An empty result set shows an information notice and returns null before any
                // files are written.
                if (results.Count == 0)
                {
                    ((GrowlMessageService)ServiceManager.Services.GetService(typeof(GrowlMessageService))).ShowInformation(NoElementsFoundMessage, TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName);

                    return null;
                }

                // In flat mode overrideContent replaces the parent's text only when the parent
                // already has an entry and the override is non-empty. Otherwise the gathered text
                // stays.
                if (flatMainPage)
                {
                    if (results.ContainsKey(parent))
                    {
                        if (!string.IsNullOrEmpty(overrideContent))
                        {
                            results[parent] = new StringBuilder(overrideContent);
                        }
                    }
                }

                // The TOC file is written before the reflection file, and RemoveTopicsById below
                // reads both.
                string tocFile = Path.Combine(fullUrl, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob122));
                TopicIndexWriter tocWriter = new TopicIndexWriter();
                tocWriter.BeginDocument();
                tocWriter.AddTopics(results, codeLanguage, memberSource);
                tocWriter.SaveToFile(tocFile);

                XmlDocumentationFileHelper.CopyUserImageFolder(fullUrl);

                string reflectionFile = Path.Combine(fullUrl, BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob123));
                ReflectionXmlWriter reflectionWriter = new ReflectionXmlWriter();
                reflectionWriter.WriteAssemblyHeader(reflectionFile);
                reflectionWriter.WriteProjectMembers(compilationUnit.Project, results, codeLanguage, null, 0, memberSource);
                reflectionWriter.WriteReflectionDocument(reflectionFile, results, memberSource);

                // When the reflection path is too long, the error dialog appears only outside
                // modern mode and only if the message service exists. Null is returned either way.
                if (IsPathTooLong(reflectionFile))
                {
                    IMessageService ms = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
                    if (!modernUrl && ms != null)
                    {
                        WinWrapper owner = new WinWrapper();

                        AmbienceAddInService smds = (AmbienceAddInService)ServiceManager.Services.GetService(typeof(AmbienceAddInService));
                        if (smds != null)
                        {
                            if (smds.ApplicationObject != null)
                                owner.applicationObject = smds.ApplicationObject;
                        }

                        ms.ShowError(owner,
                            LongFileNamesMessage,
                            TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName + " - Build Help Documentation");
                    }

                    return null;
                }

                RemoveTopicsById(tocFile, reflectionFile);

                // In flat mode every comment text passes through ReplaceReferenceTags into a fresh
                // dictionary of the same size. The XML comments file is then generated from the
                // rewritten text.
                if (flatMainPage)
                {
                    Dictionary<object, StringBuilder> resolvedResults = new Dictionary<object, StringBuilder>(results.Count);
                    foreach (KeyValuePair<object, StringBuilder> pair in results)
                    {
                        resolvedResults.Add(pair.Key, new StringBuilder(HelpFileBuilder.ReplaceReferenceTags(pair.Value.ToString())));
                    }
                    results.Clear();
                    results = resolvedResults;
                }

                if (!XmlDocumentationFileHelper.GenerateXmlDocumentationFile(BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob121), compilationUnit.Project.DisplayName, results, codeLanguage, false, memberSource, flatMainPage))
                    return null;

                // The topic key is computed with both language flags combined, independent of
                // codeLanguage.
                string topicKey = HelpTopicWriter.GetReflectionName(parent, CodeLanguage.CSharp | CodeLanguage.Basic, memberSource);

                // Component nodes are collected in document order. The slot indexes below depend
                // on that order, and the configuration needs at least twenty component nodes, or
                // indexing throws and the general catch returns null.
                List<XPathNavigator> componentNodes = new List<XPathNavigator>(10);
                XmlDocument configuration = flatMainPage ? contentDocument : commentsDocument;
                foreach (XPathNavigator componentNode in configuration.CreateNavigator().Select("configuration/dduetools/builder/components/component"))
                {
                    componentNodes.Add(componentNode);
                }

                // The shared transform cache is cleared before a new context is created, so cached
                // data from a previous build is not reused with it.
                GC.Collect();
                DocumentTransform.GetSharedCache().Clear();
                DocumentContext context = new DocumentContext();

                if (!TryRunBuild(fullUrl))
                    return string.Empty;

                // Each slot is bound to the component node at the same index, so the transform
                // class in a slot has to match what that node configures.
                DocumentTransform[] components = new DocumentTransform[20];
                components[0] = new NamespaceTransform(context, componentNodes[0]);
                components[1] = new SummaryTransform(context, componentNodes[1]);
                components[2] = new SummaryTransform(context, componentNodes[2]);
                components[3] = new MemberTransform(context, componentNodes[3]);
                components[4] = new MemberTransform(context, componentNodes[4]);
                components[5] = new MemberTransform(context, componentNodes[5]);
                components[6] = new MemberTransform(context, componentNodes[6]);
                components[7] = new MemberTransform(context, componentNodes[7]);
                components[8] = new MemberTransform(context, componentNodes[8]);
                components[9] = new MemberTransform(context, componentNodes[9]);
                components[10] = new ExampleTransform(context, componentNodes[10]);
                components[11] = new SummaryTransform(context, componentNodes[11]);
                components[12] = new MemberTransform(context, componentNodes[12]);
                components[13] = new SummaryTransform(context, componentNodes[13]);
                components[14] = new RemarksTransform(context, componentNodes[14]);
                components[15] = new ParameterTransform(context, componentNodes[15]);
                components[16] = new ReturnsTransform(context, componentNodes[16]);
                // The slot-17 handler is kept in a field for each mode. After the first call it
                // keeps the context and node it was created with, and later calls' new context is
                // not passed to it.
                if (flatMainPage)
                {
                    if (flatTocComponent == null)
                    {
                        components[17] = flatTocComponent = new BuildStateHandler(context, componentNodes[17]);
                    }
                    else
                    {
                        components[17] = flatTocComponent;
                    }
                }
                else if (sandboxDomain == null)
                {
                    components[17] = sandboxDomain = new BuildStateHandler(context, componentNodes[17]);
                }
                else
                {
                    components[17] = sandboxDomain;
                }
                components[18] = new CodeBlockTransform(context, componentNodes[18]);
                components[19] = new FooterTransform(context, componentNodes[19], true);

                GC.Collect();

                if (!TryRunBuild(fullUrl))
                    return string.Empty;

                // Slots 0 through 17 run in order. Flat mode inserts code-block wrapping before
                // the CodeBlockTransform at slot 18, and title actions plus empty-div handling
                // before the footer at slot 19.
                for (int index = 0; index < 18; index++)
                {
                    components[index].Apply(topicDocument, topicKey);
                }

                if (flatMainPage)
                {
                    WrapCodeBlocks(topicDocument);
                }

                components[18].Apply(topicDocument, topicKey);

                if (flatMainPage)
                {
                    AddHighlightTitleActions(topicDocument);
                    DisableContentEditing(topicDocument);
                }

                components[19].Apply(topicDocument, topicKey);

                GC.Collect();

                // In flat mode previewContent is updated only when a file name came back and the
                // parent has an entry, so an earlier preview stays otherwise.
                result = GetMemberHtmlFile(parent, fullUrl, memberSource);
                if (flatMainPage)
                {
                    if (!string.IsNullOrEmpty(result) && results.ContainsKey(parent))
                    {
                        previewContent = results[parent].ToString();
                    }
                }
            }
            catch (IOException ex)
            {
                // A disk-full error with the message service present shows a dialog and returns
                // null. Other IO errors fall through and return whatever result holds, which is
                // empty if the error came before GetMemberHtmlFile.
                if (ex.Message.IndexOf("not enough space") > 0)
                {
                    IMessageService ms = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
                    if (ms != null)
                    {
                        WinWrapper owner = new WinWrapper();

                        AmbienceAddInService smds = (AmbienceAddInService)ServiceManager.Services.GetService(typeof(AmbienceAddInService));
                        if (smds != null)
                        {
                            if (smds.ApplicationObject != null)
                                owner.applicationObject = smds.ApplicationObject;
                        }

                        ms.ShowError(owner,
                            string.Format("There is not enough space on the disk - \"{0}\"", fullUrl ?? string.Empty),
                            TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName + " - Build Help Documentation");

                        return null;
                    }
                }
            }
            catch (WarningException)
            {
            }
            catch (Exception ex)
            {
                // Any other exception is logged and null is returned. A WarningException is caught
                // with no action and falls through like an unmatched IO error.
                UnhandledExceptionManager.LogExceptionHandler("Realtime preivew: ", ex);

                return null;
            }
            finally
            {
                // Failure to restore the directory is ignored so it cannot replace the method's
                // outcome.
                try
                {
                    if (Directory.Exists(originalDirectory))
                        Directory.SetCurrentDirectory(originalDirectory);
                }
                catch (Exception)
                {
                }
            }

            // These fields are set only on paths that reach here: success, a WarningException, or
            // an IO error without a dialog. Every early return skips them.
            dte = visualStudioDTE;
            projectFile = compilationUnit.ProjectFile;

            return result;
        }

        /// <summary>
        /// Finds each div whose contenteditable attribute is 'true' and, if it has neither inner
        /// text nor inner XML, sets IsEmpty to false. The div is then written with separate start
        /// and end tags instead of a self-closing tag. The contenteditable attribute itself is left
        /// unchanged. The loop runs from the last match to the first.
        /// </summary>
        private void DisableContentEditing(XmlDocument document)
        {
            XmlNodeList contentEditable = document.SelectNodes("//div[@contenteditable='true']");
            if (contentEditable != null)
            {
                for (int i = contentEditable.Count - 1; i >= 0; i--)
                {
                    XmlElement element = contentEditable[i] as XmlElement;
                    if (element != null)
                    {
                        if (element.HasAttributes)
                        {
                            if (string.IsNullOrEmpty(element.InnerText))
                            {
                                if (string.IsNullOrEmpty(element.InnerXml))
                                {
                                    element.IsEmpty = false;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
