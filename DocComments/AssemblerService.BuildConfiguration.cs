/*
 * Edits an in-memory XML build configuration for a documentation tool chain, then writes it back.
 * ApplyBuildOptions and ApplyProjectOptions are two sets of edits that share the same helpers.
 * Those helpers find one element by XPath and then change an attribute, remove the element or
 * replace its text, logging when navigation fails. LoadDocumentFromFile supplies the XmlDocument
 * the edits work on, and changes reach disk only through SaveDocumentToFile. The one exception is
 * the code stylesheet, which ApplyBuildOptions rewrites on disk directly.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.XPath;

using TalreLio.Core.Services;
using TalreLio.Core.ExceptionHandling;
using TalreLio.GhostDoc;

namespace DocComments
{
    internal partial class AssemblerService : AbstractService
    {
        /// <summary>
        /// Runs through a fixed set of edits. It chooses the colorizer language from the selected
        /// language and flags, and points output and link paths at installedPath. It replaces the
        /// comment index entries, sets the output formats and removes the syntax generator of each
        /// language not selected. It can also retarget the stylesheet for VB or C++.
        /// </summary>
        private static void ApplyBuildOptions(string installedPath,
            XmlDocument doc, string[] commentsIndexFiles, CodeLanguage language,
            string formats, bool isCSharp, bool isVB, bool isCPP)
        {
            // C# is the default. It stays in effect for CSharp when C# is selected, and for
            // every case when no language flag is set.
            string xpathLanguage = "cs";

            // Each branch prefers its own language's flag and then falls back in a fixed order.
            // For example, language Basic with isVB false, isCSharp false and isCPP true gives
            // "cpp". Language CSharp with isCSharp false and isVB true gives "vb". Any other enum
            // value keeps "cs".
            switch (language)
            {
                case CodeLanguage.CSharp:
                    if (!(isCSharp))
                    {
                        if (isVB) xpathLanguage = "vb";
                        else if (isCPP) xpathLanguage = "cpp";
                    }
                    break;
                case CodeLanguage.Basic:
                    if (isVB) xpathLanguage = "vb";
                    else if (isCSharp) xpathLanguage = "cs";
                    else if (isCPP) xpathLanguage = "cpp";
                    break;
                case CodeLanguage.CPlusPlus:
                    if (isCPP) xpathLanguage = "cpp";
                    else if (isCSharp) xpathLanguage = "cs";
                    else if (isVB) xpathLanguage = "vb";
                    break;
            }

            if (xpathLanguage.Length > 0)
            {
                // The create flag is off here, so only an existing language attribute is changed.
                // If the colorizer element is absent, nothing happens and nothing is logged.
                UpdateDocumentAttribute(doc,
                    "/configuration/dduetools/builder/components/component[@type=\"SandcastleBuilder.Components.CodeBlockComponent\"]/colorizer[@language]",
                    "language", xpathLanguage);
            }
            if (installedPath != null)
            {
                UpdateDocumentAttribute(doc,
                    "/configuration/dduetools/builder/components/component[@type=\"SandcastleBuilder.Components.PostTransformComponent\"]/outputPaths/path[@value]",
                    "value", installedPath);

                // This path is built from the application's own install path, not from
                // installedPath, by appending MsdnLinks\MsdnLinks.csv.
                string msdnLinks = Path.Combine(FileUtilityService.InstalledAppPath, @"MsdnLinks\MsdnLinks.csv");

                // These four calls pass create as true, so msdnLinkPath is added to each format's
                // link resolver if it is missing. A format whose element is absent is skipped.
                UpdateDocumentAttribute(doc,
                    "/configuration/dduetools/builder/components/component[@type=\"SandcastleBuilder.Components.MultiFormatOutputComponent\"]/helpOutput[@format=\"HtmlHelp1\"]/component[@type=\"Microsoft.Ddue.Tools.ResolveReferenceLinksComponent2\"]",
                    "msdnLinkPath", msdnLinks, true);
                UpdateDocumentAttribute(doc,
                    "/configuration/dduetools/builder/components/component[@type=\"SandcastleBuilder.Components.MultiFormatOutputComponent\"]/helpOutput[@format=\"MSHelp2\"]/component[@type=\"Microsoft.Ddue.Tools.ResolveReferenceLinksComponent2\"]",
                    "msdnLinkPath", msdnLinks, true);
                UpdateDocumentAttribute(doc,
                    "/configuration/dduetools/builder/components/component[@type=\"SandcastleBuilder.Components.MultiFormatOutputComponent\"]/helpOutput[@format=\"MSHelpViewer\"]/component[@type=\"Microsoft.Ddue.Tools.ResolveReferenceLinksComponent2\"]",
                    "msdnLinkPath", msdnLinks, true);
                UpdateDocumentAttribute(doc,
                    "/configuration/dduetools/builder/components/component[@type=\"SandcastleBuilder.Components.MultiFormatOutputComponent\"]/helpOutput[@format=\"Website\"]/component[@type=\"Microsoft.Ddue.Tools.ResolveReferenceLinksComponent2\"]",
                    "msdnLinkPath", msdnLinks, true);
            }
            if (commentsIndexFiles != null)
            {
                if (commentsIndexFiles.Length > 0)
                {
                    XPathNavigator nav = doc.CreateNavigator();
                    if (nav != null)
                    {
                        XPathNodeIterator dataNodes = nav.Select(
                            "/configuration/dduetools/builder/components/component[@type=\"Microsoft.Ddue.Tools.CopyFromIndexComponent\"]/index[@name='comments']/data");
                        if (dataNodes != null)
                        {
                            // DeleteSelf leaves the iterator unusable, so the query is run again
                            // from the root after each deletion. MoveNext then lands on the next
                            // remaining data node. With three data nodes there are three
                            // deletions, and the fourth query finds nothing, which ends the loop.
                            while (dataNodes.MoveNext())
                            {
                                if (dataNodes.Current != null) dataNodes.Current.DeleteSelf();
                                dataNodes = nav.Select(
                                    "/configuration/dduetools/builder/components/component[@type=\"Microsoft.Ddue.Tools.CopyFromIndexComponent\"]/index[@name='comments']/data");
                            }
                        }

                        XPathNavigator dataNode = nav.SelectSingleNode(
                            "/configuration/dduetools/builder/components/component[@type=\"Microsoft.Ddue.Tools.CopyFromIndexComponent\"]/index[@name='comments']");
                        if (dataNode != null)
                        {
                            // Entries are appended in array order. Each name is first formatted
                            // through CommentsFileFormat and then placed in the files attribute.
                            foreach (string commentsFileName in commentsIndexFiles)
                            {
                                dataNode.AppendChild(
                                    String.Format(CultureInfo.CurrentCulture,
                                        "<data files=\"{0}\" />", String.Format(CultureInfo.CurrentCulture,
                                            CommentsFileFormat, commentsFileName)));
                            }

                            // The framework XML directory entry always comes after the project
                            // entries. If no search path holds System.xml, it is left out.
                            string currentPath =
                                FindSystemXmlDirectory();
                            if (currentPath != null)
                            {
                                dataNode.AppendChild(
                                    String.Format(CultureInfo.CurrentCulture,
                                        "<data base=\"{0}\" files=\"*.xml\" recurse=\"false\" />", currentPath));
                            }
                        }
                    }
                }
            }
            // A null or empty string leaves the existing build formats as they are.
            if (formats != null)
            {
                if (formats.Length > 0)
                {
                    UpdateDocumentAttribute(doc,
                        "/configuration/dduetools/builder/components/component[@type=\"SandcastleBuilder.Components.MultiFormatOutputComponent\"]/build",
                        "formats", formats);
                }
            }
            // Each call removes at most the first matching generator. Any language whose flag is
            // set keeps its generator.
            if (!isCSharp)
            {
                RemoveElementFromDocument(doc, "/configuration/dduetools/builder/components/component[@type=\"Microsoft.Ddue.Tools.IfThenComponent\"]/then/component[@type=\"Microsoft.Ddue.Tools.SyntaxComponent\"]/generators/generator[@type=\"Microsoft.Ddue.Tools.CSharpDeclarationSyntaxGenerator\"]");
            }
            if (!isVB)
            {
                RemoveElementFromDocument(doc, "/configuration/dduetools/builder/components/component[@type=\"Microsoft.Ddue.Tools.IfThenComponent\"]/then/component[@type=\"Microsoft.Ddue.Tools.SyntaxComponent\"]/generators/generator[@type=\"Microsoft.Ddue.Tools.VisualBasicDeclarationSyntaxGenerator\"]");
            }
            if (!isCPP)
            {
                RemoveElementFromDocument(doc, "/configuration/dduetools/builder/components/component[@type=\"Microsoft.Ddue.Tools.IfThenComponent\"]/then/component[@type=\"Microsoft.Ddue.Tools.SyntaxComponent\"]/generators/generator[@type=\"Microsoft.Ddue.Tools.CPlusPlusDeclarationSyntaxGenerator\"]");
            }
            // The stylesheet is rewritten only when C# is off and VB or C++ is on. VB wins when
            // both are on. The change is made in place on disk, so once the CSharpCode selector
            // has been replaced, a later run finds nothing to replace. If the content read back is
            // null or empty, the file is not saved.
            if (!(isCSharp))
            {
                if ((isVB || isCPP) && installedPath != null)
                {
                    string cssContent;
                    FileUtilityService.GetContentFromFile(
                        Path.Combine(installedPath, @"Styles\lw-code.css"), out cssContent);
                    if (!String.IsNullOrEmpty(cssContent))
                    {
                        if (isVB)
                        {
                            cssContent = cssContent.Replace("div.CodeSnippetContainerCode.CSharpCode",
                                "div.CodeSnippetContainerCode.VisualBasicCode");
                        }
                        else
                        {
                            cssContent = cssContent.Replace("div.CodeSnippetContainerCode.CSharpCode",
                                "div.CodeSnippetContainerCode.ManagedCPlusPlusCode");
                        }
                        FileUtilityService.SaveContentToFile(
                            Path.Combine(installedPath, @"Styles\lw-code.css"), cssContent);
                    }
                }
            }
        }

        /// <summary>
        /// The language alone chooses the colorizer here, and CSharp leaves it untouched. This
        /// method adds shared content and example file references when those files exist. Unlike
        /// ApplyBuildOptions, it does not touch the comment index data, the syntax generators or
        /// the stylesheet.
        /// </summary>
        private static void ApplyProjectOptions(string installedPath,
            XmlDocument doc, string[] commentsIndexFiles,
            CodeLanguage language, string formats, string sharedContentPath, string examples)
        {
            if (language != CodeLanguage.CSharp)
            {
                // Enum values other than Basic and CPlusPlus leave this empty, so the colorizer is
                // not updated.
                string xpathLanguage = String.Empty;
                switch (language)
                {
                    case CodeLanguage.Basic:
                        xpathLanguage = "vb";
                        break;
                    case CodeLanguage.CPlusPlus:
                        xpathLanguage = "cpp";
                        break;
                }
                if (xpathLanguage.Length > 0)
                {
                    UpdateDocumentAttribute(doc,
                        "/configuration/dduetools/builder/components/component[@type=\"SandcastleBuilder.Components.CodeBlockComponent\"]/colorizer[@language]",
                        "language", xpathLanguage);
                }
            }
            if (installedPath != null)
            {
                UpdateDocumentAttribute(doc,
                    "/configuration/dduetools/builder/components/component[@type=\"SandcastleBuilder.Components.PostTransformComponent\"]/outputPaths/path[@value]",
                    "value", installedPath);

                string msdnLinks = Path.Combine(FileUtilityService.InstalledAppPath, @"MsdnLinks\MsdnLinks.csv");

                UpdateDocumentAttribute(doc,
                    "/configuration/dduetools/builder/components/component[@type=\"SandcastleBuilder.Components.MultiFormatOutputComponent\"]/helpOutput[@format=\"HtmlHelp1\"]/component[@type=\"Microsoft.Ddue.Tools.ResolveReferenceLinksComponent2\"]",
                    "msdnLinkPath", msdnLinks, true);
                UpdateDocumentAttribute(doc,
                    "/configuration/dduetools/builder/components/component[@type=\"SandcastleBuilder.Components.MultiFormatOutputComponent\"]/helpOutput[@format=\"MSHelp2\"]/component[@type=\"Microsoft.Ddue.Tools.ResolveReferenceLinksComponent2\"]",
                    "msdnLinkPath", msdnLinks, true);
                UpdateDocumentAttribute(doc,
                    "/configuration/dduetools/builder/components/component[@type=\"SandcastleBuilder.Components.MultiFormatOutputComponent\"]/helpOutput[@format=\"MSHelpViewer\"]/component[@type=\"Microsoft.Ddue.Tools.ResolveReferenceLinksComponent2\"]",
                    "msdnLinkPath", msdnLinks, true);
                UpdateDocumentAttribute(doc,
                    "/configuration/dduetools/builder/components/component[@type=\"SandcastleBuilder.Components.MultiFormatOutputComponent\"]/helpOutput[@format=\"Website\"]/component[@type=\"Microsoft.Ddue.Tools.ResolveReferenceLinksComponent2\"]",
                    "msdnLinkPath", msdnLinks, true);
            }
            XPathNavigator nav = doc.CreateNavigator();
            if (nav != null)
            {
                // One variable is reused for three lookups. Each lookup stands alone, so a missing
                // component only skips its own append.
                XPathNavigator dataNode = null;

                if (sharedContentPath != null)
                {
                    // Only a path that exists on disk is referenced. A missing path is skipped
                    // without logging.
                    if (File.Exists(sharedContentPath))
                    {
                        dataNode = nav.SelectSingleNode(
                            "/configuration/dduetools/builder/components/component[@type=\"Microsoft.Ddue.Tools.SharedContentComponent\"]");
                        if (dataNode != null)
                        {
                            dataNode.AppendChild(
                                String.Format(CultureInfo.CurrentCulture, "<content file=\"{0}\" />", sharedContentPath));
                        }

                    }
                }
                if (examples != null)
                {
                    if (File.Exists(examples))
                    {
                        dataNode = nav.SelectSingleNode(
                            "/configuration/dduetools/builder/components/component[@type=\"Microsoft.Ddue.Tools.ExampleComponent\"]");
                        if (dataNode != null)
                        {
                            dataNode.AppendChild(
                                String.Format(CultureInfo.CurrentCulture, "<examples file=\"{0}\" />", examples));
                        }
                        // The code block component gets the directory of the examples file as its
                        // base path. For example, docs\samples.xml gives a basePath value of docs.
                        dataNode = nav.SelectSingleNode(
                            "/configuration/dduetools/builder/components/component[@type=\"SandcastleBuilder.Components.CodeBlockComponent\"]");
                        if (dataNode != null)
                        {
                            dataNode.AppendChild(
                                String.Format(CultureInfo.CurrentCulture, "<basePath value=\"{0}\" />",
                                    Path.GetDirectoryName(examples)));
                        }
                    }
                }
            }

            if (formats != null)
            {
                if (formats.Length > 0)
                {
                    UpdateDocumentAttribute(doc,
                        "/configuration/dduetools/builder/components/component[@type=\"SandcastleBuilder.Components.MultiFormatOutputComponent\"]/build",
                        "formats", formats);
                }
            }
        }

        /// <summary>
        /// Same as the five-argument overload with create set to false: a missing attribute is
        /// logged but not added.
        /// </summary>
        private static void UpdateDocumentAttribute(XmlDocument doc,
            string elementXPath, string attributeName, string attributeValue)
        {
            UpdateDocumentAttribute(doc, elementXPath, attributeName, attributeValue, false);
        }

        /// <summary>
        /// Selects the first element matching elementXPath and moves a root navigator onto it. It
        /// then sets the named attribute, or, when the attribute is missing, logs and optionally
        /// creates it. A missing element is ignored silently. The navigator is returned to the root
        /// after a change.
        /// </summary>
        private static void UpdateDocumentAttribute(XmlDocument doc,
            string elementXPath, string attributeName, string attributeValue, bool create)
        {
            XPathNavigator nav = doc.CreateNavigator();
            if (nav != null)
            {
                XPathNavigator elemNav = nav.SelectSingleNode(elementXPath);
                if (elemNav != null)
                {
                    if (nav.MoveTo(elemNav))
                    {
                        // The namespace is passed as empty, so only an unqualified attribute with
                        // this local name matches.
                        if (nav.MoveToAttribute(attributeName, String.Empty))
                        {
                            nav.SetValue(attributeValue);
                            nav.MoveToRoot();
                        }
                        else
                        {
                            // This is logged even when create is set and the attribute is then
                            // added, so the message also appears on the creation path.
                            UnhandledExceptionManager.LogHandler("UpdateDocumentAttribute: cannot move to attribute: " + attributeName);
                            if (create)
                            {
                                nav.CreateAttribute(String.Empty, attributeName, String.Empty, attributeValue);
                                nav.MoveToRoot();
                            }
                        }
                    }
                    else
                    {
                        UnhandledExceptionManager.LogHandler("UpdateDocumentAttribute: cannot move to elementNavigator: " + elementXPath);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes only the first element matching the XPath. If no element matches, the document
        /// is left unchanged without logging.
        /// </summary>
        private static void RemoveElementFromDocument(XmlDocument doc,
            string elementXPath)
        {
            XPathNavigator nav = doc.CreateNavigator();
            if (nav != null)
            {
                XPathNavigator elemNav = nav.SelectSingleNode(elementXPath);
                if (elemNav != null)
                {
                    if (nav.MoveTo(elemNav))
                    {
                        nav.DeleteSelf();
                        nav.MoveToRoot();
                    }
                    else
                    {
                        UnhandledExceptionManager.LogHandler("RemoveElementFromDocument: cannot move to elementNavigator: " + elementXPath);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first search path that contains System.xml, or null if none does. A
        /// directory separator is appended so the result can serve directly as the base of a data
        /// entry.
        /// </summary>
        private static string FindSystemXmlDirectory()
        {
            string[] paths = new FrameworkDocPaths().GetSearchPaths();
            if (paths != null)
            {
                foreach (string path in paths)
                {
                    if (File.Exists(Path.Combine(path, "System.xml")))
                    {
                        return path + Path.DirectorySeparatorChar;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces the content of the first matching element with the given text. If no element
        /// matches, it does nothing without logging.
        /// </summary>
        private static void SetElementValue(XmlDocument doc,
            string elementXPath, string attributeValue)
        {
            XPathNavigator nav = doc.CreateNavigator();
            if (nav != null)
            {
                XPathNavigator elemNav = nav.SelectSingleNode(elementXPath);
                if (elemNav != null)
                {
                    if (nav.MoveTo(elemNav))
                    {
                        nav.SetValue(attributeValue);
                        nav.MoveToRoot();
                    }
                }
            }
        }

        /// <summary>
        /// The text is gathered in the static fileTextBuilder, which is cleared at the start of
        /// each call. If the file is missing, an empty document with no root element is returned.
        /// </summary>
        private static XmlDocument LoadDocumentFromFile(string filePath)
        {
            fileTextBuilder.Length = 0;
            XmlDocument doc = new XmlDocument();
            // With no resolver, external resources referenced by the XML are not fetched while
            // loading.
            doc.XmlResolver = null;
            if (File.Exists(filePath))
            {
                // FileShare.None makes other attempts to open the file fail while it is being
                // read.
                using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None))
                using (StreamReader streamReader = new StreamReader(fileStream))
                {
                    while (!streamReader.EndOfStream)
                    {
                        // ReadLine drops line endings, so the lines are joined directly. Any text
                        // or attribute value that spans lines loses its line breaks.
                        fileTextBuilder.Append(streamReader.ReadLine());
                    }
                }
                doc.LoadXml(fileTextBuilder.ToString());
            }
            return doc;
        }

        private static void SaveDocumentToFile(string filePath, XmlDocument doc)
        {
            // OpenOrCreate does not truncate, so the file has to be cut to zero length before
            // saving. Otherwise, when the new XML is shorter, bytes left over from the old content
            // would follow it.
            using (FileStream fileStream = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Write))
            {
                fileStream.SetLength(0);
                doc.Save(fileStream);
                fileStream.Flush();
            }
        }
    }
}
