/*
 * Provides the helpers behind building and previewing help. ExtractZipStream unpacks a zipped help
 * package into a folder, and IsPathInsideFolder keeps every entry inside it. GetMemberHtmlFile
 * maps a code object to its generated HTML topic through reflection.xml. FindObjectAtCursor
 * resolves the code object under an editor EditPoint, and ReleaseEditPoint clears the dte,
 * projectFile and editPoint fields it shares with the rest of the class. ApplyBuildConfiguration
 * and ApplyPreviewConfiguration rewrite a loaded build-configuration XmlDocument in place, and
 * both set attributes through SetDocumentAttributeOrCreate.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.XPath;

using ICSharpCode.SharpZipLib.Zip;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Win32;
using TalreLio.Core.Utils;
using TalreLio.GhostDoc;
using TalreLio.Parser.Services;
using EnvDTE;

namespace DocumentationMaintenance
{
    internal partial class HelpDocumentationBuilder : AbstractService
    {
        /// <summary>
        /// Returns true once every entry of the archive has been read. Returns false, after
        /// logging, if anything throws. Files written before a failure stay on disk. When
        /// isFullCOMHelp is set, entries whose extension is ".dll" are skipped.
        /// </summary>
        private static bool ExtractZipStream(string helpPath, Stream stream, bool isFullCOMHelp)
        {
            try
            {
                ZipInputStream zipInputStream = new ZipInputStream(stream);
                try
                {
                    ZipEntry nextEntry;
                    while (true)
                    {
                        // GetNextEntry returns null after the last entry, which ends the loop.
                        if (!((nextEntry = zipInputStream.GetNextEntry()) != null))
                        {
                            break;
                        }
                        // Splits the entry name into its folder part and file part. For example,
                        // "docs/a.htm" gives "docs" and "a.htm". A name ending in a separator
                        // gives an empty file part, so that entry only takes the directory branch
                        // further down.
                        string text = Path.GetDirectoryName(nextEntry.Name);
                        string text2 = Path.GetFileName(nextEntry.Name);
                        bool flag = false;
                        if (isFullCOMHelp)
                        {
                            // The extension is lower-cased before comparing, so ".DLL" is skipped
                            // as well.
                            if (Path.GetExtension(text2).ToLower(CultureInfo.CurrentCulture) == ".dll")
                            {
                                flag = true;
                            }
                        }
                        // Only entries with a non-empty file name are written here. Skipped .dll
                        // entries and pure folder entries fall through to the directory branch.
                        if (!flag && text2 != null)
                        {
                            if (text2.Length > 0)
                            {
                                string path = Path.Combine(helpPath, nextEntry.Name);
                                // Entries whose combined path resolves outside helpPath, for
                                // example through "..\" segments, are dropped without writing
                                // anything.
                                if (!IsPathInsideFolder(helpPath, path))
                                {
                                    continue;
                                }
                                string directoryName = Path.GetDirectoryName(path);
                                // Creates the file's parent folder when the archive holds no
                                // separate folder entry for it.
                                if (!Directory.Exists(directoryName))
                                {
                                    DirectoryInfo directoryInfo = Directory.CreateDirectory(directoryName);
                                }
                                // An existing file has its read-only bit cleared and is then
                                // deleted. Failures in either step are swallowed, so File.Create
                                // below is the step that surfaces a real problem, through the
                                // outer catch.
                                if (File.Exists(path))
                                {
                                    FileAttributes attributes = File.GetAttributes(path);
                                    if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                                    {
                                        try
                                        {
                                            // The XOR flips only the ReadOnly bit, because the
                                            // check above proved that bit is set.
                                            File.SetAttributes(path, attributes ^ FileAttributes.ReadOnly);
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                    try
                                    {
                                        File.Delete(path);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                FileStream fileStream = File.Create(path);
                                try
                                {
                                    // Copies the current entry in 2048-byte chunks.
                                    // ZipInputStream.Read returns 0 at the end of the current
                                    // entry, not at the end of the archive.
                                    int num2 = 2048;
                                    byte[] array = new byte[2048];
                                    while (true)
                                    {
                                        num2 = zipInputStream.Read(array, 0, array.Length);
                                        if (num2 <= 0)
                                        {
                                            break;
                                        }
                                        fileStream.Write(array, 0, num2);
                                    }
                                    // Goes on to the next entry, and the finally block still
                                    // disposes the output file first.
                                    continue;
                                }
                                finally
                                {
                                    if (fileStream != null)
                                    {
                                        fileStream.Dispose();
                                    }
                                }
                            }
                        }
                        // Creates folders for directory entries, using the same containment check
                        // as the file branch.
                        if (!flag && text != null)
                        {
                            if (text.Length > 0)
                            {
                                string path2 = Path.Combine(helpPath, text);
                                if (IsPathInsideFolder(helpPath, path2) && !Directory.Exists(path2))
                                {
                                    DirectoryInfo directoryInfo = Directory.CreateDirectory(path2);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    if (zipInputStream != null)
                    {
                        zipInputStream.Dispose();
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception from opening, reading or writing ends the whole extraction. No
                // later entries are processed.
                UnhandledExceptionManager.LogExceptionHandler(ex);
            }
            return false;
        }
        
        /// <summary>
        /// Both paths are made absolute and given a trailing separator before the prefix test. For
        /// example, root "C:\help\" does not match "C:\helpers\a.htm\", but it does match
        /// "C:\help\sub\". The base folder itself also counts as inside.
        /// </summary>
        private static bool IsPathInsideFolder(string baseFolder, string path)
        {
            string separator = Path.DirectorySeparatorChar.ToString();
            // An empty or null base folder is treated as the current directory.
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!root.EndsWith(separator, StringComparison.Ordinal))
            {
                root += separator;
            }
            string fullPath = Path.GetFullPath(path);
            if (!fullPath.EndsWith(separator, StringComparison.Ordinal))
            {
                fullPath += separator;
            }
            // The comparison ignores case, as Windows paths do.
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
        
        /// <summary>
        /// Returns the full path of the member's topic under projectPath\html only if that file
        /// exists. Otherwise it returns null.
        /// </summary>
        private static string GetMemberHtmlFile(object selectedObject, string projectPath, ApiTopicWriter.MemberSource memberSource)
        {
            XmlDocument xmlDocument = new XmlDocument();
            string text;
            try
            {
                string filename = Path.Combine(projectPath, "reflection.xml");
                // A missing or unreadable reflection.xml leaves the document empty. The lookup
                // then finds no node and uses the fallback file name.
                if (File.Exists(filename))
                {
                    xmlDocument.Load(Path.GetFullPath(filename));
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("GetMemberFileName ", ex);
            }
            text = GetMemberHtmlFileName(selectedObject, xmlDocument, memberSource);
            if (text != null)
            {
                if (text.Length > 0)
                {
                    // The relative name from GetMemberHtmlFileName is joined as
                    // projectPath\html\name.htm before the existence check.
                    bool flag = File.Exists(text = Path.Combine(Path.Combine(projectPath, "html"), text));
                    if (flag)
                    {
                        return text;
                    }
                }
            }
            return null;
        }
        
        /// <summary>
        /// Returns an empty string when no reflection name can be built for the object. Otherwise
        /// it returns a file name ending in ".htm".
        /// </summary>
        private static string GetMemberHtmlFileName(object selectedObject, XmlDocument reflectionDocument, ApiTopicWriter.MemberSource memberSource)
        {
            // The reflection name is always built with CodeLanguage.CPlusPlus, whatever the source
            // language of the object.
            string item = HelpTopicWriter.GetReflectionName(selectedObject, CodeLanguage.CPlusPlus, memberSource);
            if (item != null)
            {
                if (item.Length > 0)
                {
                    string text = string.Empty;
                    // Looks up the api element whose id equals the reflection name and reads its
                    // file child. The name attribute of that child is the topic's base file name.
                    XmlElement xmlElement = reflectionDocument.SelectSingleNode(string.Format("/reflection/apis/api[@id='{0}']/file", item)) as XmlElement;
                    if (xmlElement != null)
                    {
                        text = xmlElement.GetAttribute("name");
                    }
                    // When reflection.xml gives no name, ReflectionUtility.GetReflectionFileName
                    // derives one from the reflection name.
                    if (StringExtensions.IsEmptyOrWhiteSpace(text))
                    {
                        return ReflectionUtility.GetReflectionFileName(item) + ".htm";
                    }
                    return text + ".htm";
                }
            }
            return string.Empty;
        }
        
        /// <summary>
        /// Drops the cached DTE and project file. It then releases the cached EditPoint COM object
        /// through MemoryUtil and clears the field.
        /// </summary>
        private void ReleaseEditPoint()
        {
            this.dte = null;
            this.projectFile = null;
            if (this.editPoint != null)
            {
                MemoryUtil.ReleaseComObject<EditPoint>(ref this.editPoint);
                this.editPoint = null;
            }
        }
        
        /// <summary>
        /// Returns the parser's object at the EditPoint position. It falls back to the compilation
        /// unit near the start of a line, and narrows a class to its declaration in this file.
        /// </summary>
        private static object FindObjectAtCursor(EditPoint editPoint, IProjectFile currentFile, ICompilationUnit compilationUnit)
        {
            int row = editPoint.Line;
            // EditPoint.LineCharOffset is 1-based, and this makes it a 0-based column clamped at
            // 0. For example, offset 1 becomes column 0. The line number is passed on unchanged.
            int num = editPoint.LineCharOffset - 1;
            if (num < 0)
            {
                num = 0;
            }
            object obj = ((IParserService)ServiceManager.Services.GetService(typeof(IParserService))).GetObjectFromCursorPosition(currentFile, row, num, true);
            // When the parser finds nothing and the cursor is in columns 1 to 3, the whole
            // compilation unit becomes the target.
            if (obj == null)
            {
                if (editPoint.LineCharOffset >= 1)
                {
                    if (editPoint.LineCharOffset <= 3)
                    {
                        obj = compilationUnit;
                    }
                }
            }
            // For a class object with type declarations, the declaration keyed by the current
            // file's full name replaces it.
            if (obj is IClassBase)
            {
                IClassBase classBase = (IClassBase)obj;
                if (classBase != null)
                {
                    if (classBase.TypeDeclarations != null)
                    {
                        if (classBase.TypeDeclarations.Count > 0)
                        {
                            obj = classBase.TypeDeclarations[currentFile.FullName];
                        }
                    }
                }
            }
            return obj;
        }
        
        /// <summary>
        /// Only while a build is running, asks to abort with StopPreviewMessage. The service
        /// registered under typeof(ParserService) is cast to SolutionLoader.
        /// </summary>
        private void ConfirmStopPreview()
        {
            if (isBuilding)
            {
                ((SolutionLoader)ServiceManager.Services.GetService(typeof(ParserService))).AskToAbort(StopPreviewMessage);
            }
        }
        
        /// <summary>
        /// Same as ConfirmStopPreview, but passes StopHelpFileMessage.
        /// </summary>
        private void ConfirmStopHelpFile()
        {
            if (isBuilding)
            {
                ((SolutionLoader)ServiceManager.Services.GetService(typeof(ParserService))).AskToAbort(StopHelpFileMessage);
            }
        }
        
        /// <summary>
        /// Returns the display names of the projects whose comments file already exists, in project
        /// order. That file path comes from formatting CommentsFileFormat with the display name.
        /// Returns null for a null dictionary, and an empty array when no file exists.
        /// </summary>
        private string[] GetProjectNames(ProjectListDictionary projects)
        {
            if (projects != null)
            {
                Collection<string> collection = new Collection<string>();
                int count = projects.Count;
                for (int i = 0; i < count; i++)
                {
                    IProject project = projects[i];
                    if (File.Exists(string.Format(CultureInfo.InvariantCulture, CommentsFileFormat, project.DisplayName)))
                    {
                        collection.Add(project.DisplayName);
                    }
                }
                string[] array = new string[collection.Count];
                collection.CopyTo(array, 0);
                return array;
            }
            return null;
        }
        
        /// <summary>
        /// Prepares a full build configuration. It sets the colorizer language, output and link
        /// paths, the comment index data, the output formats and the syntax generators. It may also
        /// rewrite lw-code.css in the working folder.
        /// </summary>
        private static void ApplyBuildConfiguration(string workingFolder, XmlDocument doc, string[] commentFileNameList, CodeLanguage codeLanguage, string formats, bool disableCSC, bool disableVBC, bool disableCPP)
        {
            // The colorizer language defaults to "cs". The switch below overrides it depending on
            // the code language and the three flags.
            string empty = "cs";
            switch (codeLanguage)
            {
                // For Unknown or CSharp with disableCSC false, the result is "vb" if disableVBC is
                // set, else "cpp" if disableCPP is set, else "cs". With disableCSC true it stays
                // "cs".
                case CodeLanguage.Unknown:
                case CodeLanguage.CSharp:
                    if (!disableCSC)
                    {
                        if (disableVBC)
                        {
                            empty = "vb";
                        }
                        else if (disableCPP)
                        {
                            empty = "cpp";
                        }
                    }
                    break;
                // For Basic with disableVBC false, the result is "cs" if disableCSC is set, else
                // "cpp" if disableCPP is set, else "cs". For example, disableCSC false and
                // disableCPP true give "cpp". With disableVBC true it is "vb".
                case CodeLanguage.Basic:
                    if (!disableVBC)
                    {
                        if (disableCSC)
                        {
                            empty = "cs";
                        }
                        else if (disableCPP)
                        {
                            empty = "cpp";
                        }
                    }
                    else
                    {
                        empty = "vb";
                    }
                    break;
                // For CPlusPlus with disableCPP false, the result is "cs" if disableCSC is set,
                // else "vb" if disableVBC is set, else "cs". With disableCPP true it is "cpp". Any
                // other language keeps "cs".
                case CodeLanguage.CPlusPlus:
                    if (!disableCPP)
                    {
                        if (disableCSC)
                        {
                            empty = "cs";
                        }
                        else if (disableVBC)
                        {
                            empty = "vb";
                        }
                    }
                    else
                    {
                        empty = "cpp";
                    }
                    break;
            }
            if (empty.Length > 0)
            {
                SetDocumentAttribute(doc, "/configuration/dduetools/builder/components/component[@type=\"SandcastleBuilder.Components.CodeBlockComponent\"]/colorizer[@language]", "language", empty);
            }
            // These edits need a working folder. Its path becomes the post-transform output path.
            if (workingFolder != null)
            {
                SetDocumentAttribute(doc, "/configuration/dduetools/builder/components/component[@type=\"SandcastleBuilder.Components.PostTransformComponent\"]/outputPaths/path[@value]", "value", workingFolder);
                // The same MsdnLinks.csv path under the installed application folder is written to
                // the link-resolving component of each of the four help outputs. The attribute is
                // created where it is absent.
                string value = Path.Combine(FileUtilityService.InstalledAppPath, "MsdnLinks\\MsdnLinks.csv");
                SetDocumentAttributeOrCreate(doc, "/configuration/dduetools/builder/components/component[@type=\"SandcastleBuilder.Components.MultiFormatOutputComponent\"]/helpOutput[@format=\"HtmlHelp1\"]/component[@type=\"Microsoft.Ddue.Tools.ResolveReferenceLinksComponent2\"]", "msdnLinkPath", value, true);
                SetDocumentAttributeOrCreate(doc, "/configuration/dduetools/builder/components/component[@type=\"SandcastleBuilder.Components.MultiFormatOutputComponent\"]/helpOutput[@format=\"MSHelp2\"]/component[@type=\"Microsoft.Ddue.Tools.ResolveReferenceLinksComponent2\"]", "msdnLinkPath", value, true);
                SetDocumentAttributeOrCreate(doc, "/configuration/dduetools/builder/components/component[@type=\"SandcastleBuilder.Components.MultiFormatOutputComponent\"]/helpOutput[@format=\"MSHelpViewer\"]/component[@type=\"Microsoft.Ddue.Tools.ResolveReferenceLinksComponent2\"]", "msdnLinkPath", value, true);
                SetDocumentAttributeOrCreate(doc, "/configuration/dduetools/builder/components/component[@type=\"SandcastleBuilder.Components.MultiFormatOutputComponent\"]/helpOutput[@format=\"Website\"]/component[@type=\"Microsoft.Ddue.Tools.ResolveReferenceLinksComponent2\"]", "msdnLinkPath", value, true);
            }
            // When comment file names are given, the comments index is rebuilt. The existing data
            // entries are removed, then one entry is added per name.
            if (commentFileNameList != null && commentFileNameList.Length != 0)
            {
                XPathNavigator xPathNavigator = doc.CreateNavigator();
                if (xPathNavigator != null)
                {
                    XPathNodeIterator xPathNodeIterator = xPathNavigator.Select("/configuration/dduetools/builder/components/component[@type=\"Microsoft.Ddue.Tools.CopyFromIndexComponent\"]/index[@name='comments']/data");
                    if (xPathNodeIterator != null)
                    {
                        // The matches are cloned into a list and deleted only after iteration.
                        // This keeps the document from changing under the live iterator.
                        List<XPathNavigator> dataNodes = new List<XPathNavigator>();
                        while (xPathNodeIterator.MoveNext())
                        {
                            if (xPathNodeIterator.Current != null)
                            {
                                dataNodes.Add(xPathNodeIterator.Current.Clone());
                            }
                        }
                        foreach (XPathNavigator dataNode in dataNodes)
                        {
                            dataNode.DeleteSelf();
                        }
                    }
                    XPathNavigator xPathNavigator2 = xPathNavigator.SelectSingleNode("/configuration/dduetools/builder/components/component[@type=\"Microsoft.Ddue.Tools.CopyFromIndexComponent\"]/index[@name='comments']");
                    if (xPathNavigator2 != null)
                    {
                        // Each name is expanded through CommentsFileFormat into the files
                        // attribute. This is the same path that GetProjectNames checks for
                        // existence.
                        foreach (string name in commentFileNameList)
                        {
                            xPathNavigator2.AppendChild(string.Format(CultureInfo.InvariantCulture, "<data files=\"{0}\" />", string.Format(CultureInfo.InvariantCulture, CommentsFileFormat, name)));
                        }
                        // If FindSystemXmlFolder returns a folder, every .xml file directly in it
                        // is added as well, without recursion.
                        string memberPath = FindSystemXmlFolder();
                        if (memberPath != null)
                        {
                            xPathNavigator2.AppendChild(string.Format(CultureInfo.InvariantCulture, "<data base=\"{0}\" files=\"*.xml\" recurse=\"false\" />", memberPath));
                        }
                    }
                }
            }
            // The formats attribute is replaced only for a non-empty string. Null or empty keeps
            // whatever the template holds.
            if (formats != null)
            {
                if (formats.Length > 0)
                {
                    SetDocumentAttribute(doc, "/configuration/dduetools/builder/components/component[@type=\"SandcastleBuilder.Components.MultiFormatOutputComponent\"]/build", "formats", formats);
                }
            }
            // Each declaration syntax generator is removed when its flag is false. With all three
            // flags true, all three generators stay in the configuration.
            if (!disableCSC)
            {
                RemoveElementFromDocument(doc, "/configuration/dduetools/builder/components/component[@type=\"Microsoft.Ddue.Tools.IfThenComponent\"]/then/component[@type=\"Microsoft.Ddue.Tools.SyntaxComponent\"]/generators/generator[@type=\"Microsoft.Ddue.Tools.CSharpDeclarationSyntaxGenerator\"]");
            }
            if (!disableVBC)
            {
                RemoveElementFromDocument(doc, "/configuration/dduetools/builder/components/component[@type=\"Microsoft.Ddue.Tools.IfThenComponent\"]/then/component[@type=\"Microsoft.Ddue.Tools.SyntaxComponent\"]/generators/generator[@type=\"Microsoft.Ddue.Tools.VisualBasicDeclarationSyntaxGenerator\"]");
            }
            if (!disableCPP)
            {
                RemoveElementFromDocument(doc, "/configuration/dduetools/builder/components/component[@type=\"Microsoft.Ddue.Tools.IfThenComponent\"]/then/component[@type=\"Microsoft.Ddue.Tools.SyntaxComponent\"]/generators/generator[@type=\"Microsoft.Ddue.Tools.CPlusPlusDeclarationSyntaxGenerator\"]");
            }
            // Runs only when disableCSC is false, another flag is true and workingFolder is set. The C# snippet selector
            // in lw-code.css is renamed to the Visual Basic one if disableVBC is set, otherwise to
            // the C++ one. The file is saved back only when it had content.
            if (!disableCSC)
            {
                if ((disableVBC || disableCPP) && workingFolder != null)
                {
                    FileUtilityService.GetContentFromFile(Path.Combine(workingFolder, "Styles\\lw-code.css"), out string input);
                    if (!input.IsEmptyOrWhiteSpace())
                    {
                        if (disableVBC)
                        {
                            input = input.Replace("div.CodeSnippetContainerCode.CSharpCode", "div.CodeSnippetContainerCode.VisualBasicCode");
                        }
                        else
                        {
                            input = input.Replace("div.CodeSnippetContainerCode.CSharpCode", "div.CodeSnippetContainerCode.ManagedCPlusPlusCode");
                        }
                        FileUtilityService.SaveContentToFile(Path.Combine(workingFolder, "Styles\\lw-code.css"), input);
                    }
                }
            }
        }
        
        /// <summary>
        /// Prepares a preview configuration. It sets the colorizer language, output and link paths,
        /// the shared-content and examples files, and the output formats. It does not touch the
        /// comment index or the syntax generators.
        /// </summary>
        private static void ApplyPreviewConfiguration(string workingFolder, XmlDocument doc, string[] commentFileNameList, CodeLanguage codeLanguage, string formats, string sharedContentFileName, string examplesFileName)
        {
            // C# and any language other than Basic or CPlusPlus leave the template's colorizer
            // language unchanged. Basic sets "vb" and CPlusPlus sets "cpp".
            if (codeLanguage != CodeLanguage.CSharp)
            {
                string empty = string.Empty;
                switch (codeLanguage)
                {
                    case CodeLanguage.Basic:
                        empty = "vb";
                        break;
                    case CodeLanguage.CPlusPlus:
                        empty = "cpp";
                        break;
                }
                if (empty.Length > 0)
                {
                    SetDocumentAttribute(doc, "/configuration/dduetools/builder/components/component[@type=\"SandcastleBuilder.Components.CodeBlockComponent\"]/colorizer[@language]", "language", empty);
                }
            }
            // Uses the same working-folder and MsdnLinks.csv edits as ApplyBuildConfiguration.
            if (workingFolder != null)
            {
                SetDocumentAttribute(doc, "/configuration/dduetools/builder/components/component[@type=\"SandcastleBuilder.Components.PostTransformComponent\"]/outputPaths/path[@value]", "value", workingFolder);
                string value = Path.Combine(FileUtilityService.InstalledAppPath, "MsdnLinks\\MsdnLinks.csv");
                SetDocumentAttributeOrCreate(doc, "/configuration/dduetools/builder/components/component[@type=\"SandcastleBuilder.Components.MultiFormatOutputComponent\"]/helpOutput[@format=\"HtmlHelp1\"]/component[@type=\"Microsoft.Ddue.Tools.ResolveReferenceLinksComponent2\"]", "msdnLinkPath", value, true);
                SetDocumentAttributeOrCreate(doc, "/configuration/dduetools/builder/components/component[@type=\"SandcastleBuilder.Components.MultiFormatOutputComponent\"]/helpOutput[@format=\"MSHelp2\"]/component[@type=\"Microsoft.Ddue.Tools.ResolveReferenceLinksComponent2\"]", "msdnLinkPath", value, true);
                SetDocumentAttributeOrCreate(doc, "/configuration/dduetools/builder/components/component[@type=\"SandcastleBuilder.Components.MultiFormatOutputComponent\"]/helpOutput[@format=\"MSHelpViewer\"]/component[@type=\"Microsoft.Ddue.Tools.ResolveReferenceLinksComponent2\"]", "msdnLinkPath", value, true);
                SetDocumentAttributeOrCreate(doc, "/configuration/dduetools/builder/components/component[@type=\"SandcastleBuilder.Components.MultiFormatOutputComponent\"]/helpOutput[@format=\"Website\"]/component[@type=\"Microsoft.Ddue.Tools.ResolveReferenceLinksComponent2\"]", "msdnLinkPath", value, true);
            }
            XPathNavigator xPathNavigator = doc.CreateNavigator();
            if (xPathNavigator != null)
            {
                XPathNavigator xPathNavigator2 = null;
                // The shared-content file is appended to the shared content component only if it
                // exists on disk.
                if (sharedContentFileName != null)
                {
                    if (File.Exists(sharedContentFileName))
                    {
                        xPathNavigator2 = xPathNavigator.SelectSingleNode("/configuration/dduetools/builder/components/component[@type=\"Microsoft.Ddue.Tools.SharedContentComponent\"]");
                        if (xPathNavigator2 != null)
                        {
                            xPathNavigator2.AppendChild(string.Format(CultureInfo.InvariantCulture, "<content file=\"{0}\" />", sharedContentFileName));
                        }
                    }
                }
                // An existing examples file is registered with the example component. Its folder
                // becomes the code block component's basePath, so both components point at the
                // same location.
                if (examplesFileName != null)
                {
                    if (File.Exists(examplesFileName))
                    {
                        xPathNavigator2 = xPathNavigator.SelectSingleNode("/configuration/dduetools/builder/components/component[@type=\"Microsoft.Ddue.Tools.ExampleComponent\"]");
                        if (xPathNavigator2 != null)
                        {
                            xPathNavigator2.AppendChild(string.Format(CultureInfo.InvariantCulture, "<examples file=\"{0}\" />", examplesFileName));
                        }
                        xPathNavigator2 = xPathNavigator.SelectSingleNode("/configuration/dduetools/builder/components/component[@type=\"SandcastleBuilder.Components.CodeBlockComponent\"]");
                        if (xPathNavigator2 != null)
                        {
                            xPathNavigator2.AppendChild(string.Format(CultureInfo.InvariantCulture, "<basePath value=\"{0}\" />", Path.GetDirectoryName(examplesFileName)));
                        }
                    }
                }
            }
            if (formats != null)
            {
                if (formats.Length > 0)
                {
                    SetDocumentAttribute(doc, "/configuration/dduetools/builder/components/component[@type=\"SandcastleBuilder.Components.MultiFormatOutputComponent\"]/build", "formats", formats);
                }
            }
        }
        
        /// <summary>
        /// Sets an existing attribute only. A missing attribute is logged and left absent.
        /// </summary>
        private static void SetDocumentAttribute(XmlDocument document, string elementXPath, string attribute, string attributeValue)
        {
            SetDocumentAttributeOrCreate(document, elementXPath, attribute, attributeValue, false);
        }
        
        /// <summary>
        /// Finds the first element matching elementXPath and sets the attribute on it, in the empty
        /// namespace. If no element matches, nothing happens and nothing is logged.
        /// </summary>
        private static void SetDocumentAttributeOrCreate(XmlDocument document, string elementXPath, string attribute, string attributeValue, bool createAttributeIfNotExists)
        {
            XPathNavigator xPathNavigator = document.CreateNavigator();
            if (xPathNavigator != null)
            {
                XPathNavigator xPathNavigator2 = xPathNavigator.SelectSingleNode(elementXPath);
                if (xPathNavigator2 != null)
                {
                    // MoveTo moves the document navigator onto the selected element, so that
                    // attribute moves and edits apply to it.
                    if (xPathNavigator.MoveTo(xPathNavigator2))
                    {
                        if (xPathNavigator.MoveToAttribute(attribute, string.Empty))
                        {
                            // Setting the value while positioned on the attribute changes it in
                            // the XmlDocument itself. MoveToParent then returns the navigator to
                            // the element.
                            xPathNavigator.SetValue(attributeValue);
                            xPathNavigator.MoveToParent();
                            return;
                        }
                        // The missing attribute is logged even when it is about to be created.
                        // Without createAttributeIfNotExists, the document stays unchanged.
                        UnhandledExceptionManager.LogHandler("UpdateDocumentAttribute: cannot move to attribute: " + attribute);
                        if (createAttributeIfNotExists)
                        {
                            xPathNavigator.CreateAttribute(string.Empty, attribute, string.Empty, attributeValue);
                            xPathNavigator.MoveToParent();
                            return;
                        }
                    }
                    else
                    {
                        // Logged when the navigator cannot move onto the selected element. No
                        // attribute is written in that case.
                        UnhandledExceptionManager.LogHandler("UpdateDocumentAttribute: cannot move to elementNavigator: " + elementXPath);
                    }
                }
            }
        }
    }
}
