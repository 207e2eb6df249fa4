/*
 * Writes a custom footer into the help theme's footer stylesheet and filters the reflection data
 * that help topics are built from. PrepareFooter reads the footer text from the solution
 * properties, expands placeholders, escapes the result and writes it into the stylesheet's
 * "footer" template, saving the file only if something changed. CollectApiIds reads the reflection
 * file twice: once to gather api ids, and once to stream a copy that leaves out api entries
 * ShouldRemoveApi rejects. RemoveTopicsById then deletes the matching topics from the TOC file.
 * IsPathTooLong gathers topic file names to test them against Windows path-length limits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using System.IO;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.GhostDoc.Platform;
using TalreLio.Spelling.Services;
using TalreLio.Core.ExceptionHandling;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace DocumentationMaintenance
{
    partial class HelpDocumentationBuilder : AbstractService
    {
        /// <summary>
        /// Returns without changes when the solution property service, the stylesheet or its
        /// "footer" template is missing. An empty footer text leaves the customCopyrightFooter span
        /// as it is.
        /// </summary>
        private void PrepareFooter(IProject project, string installFolder, bool showGeneratedBy)
        {
            var propertyService = (SolutionPropertyService)ServiceManager.Services.GetService(typeof (SolutionPropertyService));
            if (propertyService != null)
            {
                var footerText = propertyService.GetProperty("HelpFileFooterText", string.Empty);
                if (footerText == null)
                {
                    footerText = string.Empty;
                }

                // Placeholders are expanded before escaping, so substituted project and property
                // values get escaped as well.
                footerText = ExpandFooterPlaceholders(project, footerText);
                footerText = EscapeXslCharacters(footerText);
                var footerPath = Path.Combine(installFolder, "Theme\\transforms\\html_body_footer.xsl");
                var document = LoadXmlDocument(footerPath);
                if (document != null)
                {
                    var namespaceManager = new XmlNamespaceManager(document.NameTable);
                    // The stylesheet elements carry the XSLT namespace, so the "xsl:" prefix in
                    // the XPath below only resolves through this manager.
                    namespaceManager.AddNamespace("xsl", "http://www.w3.org/1999/XSL/Transform");
                    var template = document.SelectSingleNode("/xsl:stylesheet/xsl:template[@name='footer']", namespaceManager) as XmlElement;
                    if (template != null)
                    {
                        var modified = false;
                        if (footerText.Length > 0)
                        {
                            // The leading "//" searches the whole document from its root, not just
                            // the template's descendants. Without a namespace manager it matches
                            // only span elements that have no namespace.
                            var xmlElement = template.SelectSingleNode("//span[@class='customCopyrightFooter']") as XmlElement;
                            if (xmlElement != null)
                            {
                                // Setting InnerXml parses the text as markup. Malformed text
                                // throws, and the span is then cleared instead, but modified stays
                                // false, so that clearing is saved only if the generated-by branch
                                // also changes the document.
                                try
                                {
                                    xmlElement.InnerXml = footerText;
                                    modified = true;
                                }
                                catch (Exception)
                                {
                                    UnhandledExceptionManager.LogHandler("PrepareFooter: invalid text:" + footerText);
                                    xmlElement.InnerXml = string.Empty;
                                }
                            }
                        }

                        if (showGeneratedBy)
                        {
                            var xmlElement2 = template.SelectSingleNode("//div[@class='copyrightFooter']") as XmlElement;
                            if (xmlElement2 != null)
                            {
                                var innerXml = xmlElement2.InnerXml;
                                if (showGeneratedBy)
                                {
                                    // The format string is decoded from a stored resource, and {0}
                                    // receives the product name.
                                    innerXml = string.Format(BinaryDataUtility.ToHexDigest(BinaryDataUtility.EncodedBlobs.ResourceBlob106), GhostDoc.VersionIndependentName);
                                }
                                else
                                {
                                    innerXml = string.Empty;
                                }

                                UnhandledExceptionManager.LogHandler("PrepareFooter: divElement != null");
                                xmlElement2.InnerXml = innerXml;
                                modified = true;
                                // When the generated-by block comes out empty, the container's top
                                // border is set to zero width so no divider is drawn above an
                                // empty area.
                                if (innerXml.Length == 0)
                                {
                                    var xmlElement3 = template.SelectSingleNode("//div[@class='footerContainer']") as XmlElement;
                                    if (xmlElement3 != null)
                                    {
                                        var styleAttribute = document.CreateAttribute("style");
                                        styleAttribute.Value = "border-top-width:0px;";
                                        xmlElement3.Attributes.Append(styleAttribute);
                                        modified = true;
                                    }
                                }
                            }
                            else
                            {
                                UnhandledExceptionManager.LogHandler("PrepareFooter: divElement is null");
                            }
                        }

                        // Saving only on change leaves an untouched stylesheet file as it is on
                        // disk.
                        if (modified)
                        {
                            SaveXmlDocument(footerPath, document);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Replaces placeholders in a fixed order: solution name, project name, assembly name, then
        /// one "{Name}" per global property. Replace is case-sensitive, and a placeholder with no
        /// available value stays in the text literally. Example: "{ProjectName} by {Owner}", with
        /// project "Core" and global property Owner="Docs Team", becomes "Core by Docs Team".
        /// Global properties are applied last, so one named ProjectName never sees its placeholder
        /// once a project name has replaced it.
        /// </summary>
        private string ExpandFooterPlaceholders(IProject project, string text)
        {
            var projectService = (IProjectService)ServiceManager.Services.GetService(typeof (IProjectService));
            if (projectService != null)
            {
                if (projectService.CurrentOpenSolution != null)
                {
                    text = text.Replace("{SolutionName}", projectService.CurrentOpenSolution.Name);
                }
            }

            if (project != null)
            {
                if (project.Name != null)
                {
                    text = text.Replace("{ProjectName}", project.Name);
                }

                if (project.FileName != null)
                {
                    // The assembly name comes from the project file name. For example,
                    // "C:\src\Core.csproj" gives "Core".
                    text = text.Replace("{AssemblyName}", Path.GetFileNameWithoutExtension(project.FileName));
                }
            }

            var propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof (IPropertyService));
            if (propertyService != null)
            {
                var globalProperties = propertyService.GetGlobalProperties();
                if (globalProperties != null)
                {
                    foreach (var property in globalProperties)
                    {
                        if (property != null)
                        {
                            if (property.Name != null)
                            {
                                if (property.Value != null)
                                {
                                    // Properties with an empty value are skipped, so their
                                    // placeholders remain visible in the footer.
                                    if (property.Value.Length > 0)
                                    {
                                        text = text.Replace("{" + property.Name + "}", property.Value);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return text;
        }
        /// <summary>
        /// Keeps copying until the copy succeeds. After each failure it logs the exception and asks
        /// the user to Abort, Retry or Ignore. Only Retry loops again; Abort and Ignore both return
        /// false. It returns true once a copy completes.
        /// </summary>
        private static bool CopyDirectoryWithRetry(string source, string target)
        {
            var retry = true;
            while (retry)
            {
                try
                {
                    FileUtilityService.CopyDirectory(new DirectoryInfo(source), new DirectoryInfo(target), new string[0]);
                    retry = false;
                }
                catch (Exception e)
                {
                    UnhandledExceptionManager.LogExceptionHandler(e);
                    if (((IMessageService)ServiceManager.Services.GetService(typeof (IMessageService))).AskExclamation(string.Format("The directory '{0}' contains opened or read-only files that cannot be overwritten.\n\nPlease close opened files and try again.", target), GhostDoc.VersionIndependentName, MessageBoxButtons.AbortRetryIgnore) != DialogResult.Retry)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// Null or empty text is returned unchanged. "&amp;nbsp;" and "&amp;copy;" are turned into
        /// numeric references first, because XML does not define those named entities.
        /// </summary>
        private string EscapeXslCharacters(string text)
        {
            if (text != null)
            {
                if (text.Length > 0)
                {
                    text = text.Replace("&nbsp;", "&#160;");
                    text = text.Replace("&copy;", "&#169;");
                    // After this step, every "&name;" sequence left in the text is removed
                    // whenever the text holds anything besides the five predefined XML entities.
                    // Example: "x &reg; y" becomes "x  y".
                    var regex = new Regex("&[a-zA-Z]+;");
                    var remainder = text.Replace("&lt;", string.Empty);
                    remainder = remainder.Replace("&gt;", string.Empty);
                    remainder = remainder.Replace("&apos;", string.Empty);
                    remainder = remainder.Replace("&quot;", string.Empty);
                    remainder = remainder.Replace("&amp;", string.Empty);
                    if (remainder != null)
                    {
                        if (remainder.Length > 0)
                        {
                            if (regex.IsMatch(text))
                            {
                                text = regex.Replace(text, string.Empty);
                            }
                        }
                    }

                    // Ampersands are escaped first so the entities added below are not escaped
                    // again. Example: "&copy; Team <b>" becomes "&#169; Team <b>", then
                    // "&amp;#169; Team &lt;b&gt;".
                    text = text.Replace("&", "&amp;");
                    text = text.Replace("<", "&lt;");
                    text = text.Replace(">", "&gt;");
                    text = text.Replace("'", "&quot;");
                    UnhandledExceptionManager.LogHandler("EscapeXslCharacters - text:" + text);
                }
            }

            return text;
        }
        /// <summary>
        /// Pass one collects every api id. Pass two copies the file to a temp file, skipping the
        /// api elements ShouldRemoveApi rejects, and records their ids in removedIds. The temp file
        /// replaces the reflection file only when at least one api was dropped, and it is deleted
        /// afterwards either way.
        /// </summary>
        private static void CollectApiIds(string reflectionFile, out Dictionary<string, string> removedIds)
        {
            removedIds = new Dictionary<string, string>(10);
            var tempFile = GhostDocIOService.GetTempFileName();
            // Used as a set: only keys matter, values stay null, and a duplicate id is stored
            // once.
            var knownIds = new Dictionary<string, string>(1000);
            var xmlReader = XmlReader.Create(reflectionFile);
            string id;
            try
            {
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element)
                    {
                        if ("api" == xmlReader.Name)
                        {
                            if (xmlReader.MoveToAttribute("id"))
                            {
                                xmlReader.MoveToFirstAttribute();
                                id = xmlReader.Value;
                                if (!knownIds.ContainsKey(id))
                                {
                                    knownIds.Add(id, null);
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                if (xmlReader != null)
                {
                    xmlReader.Close();
                }
            }

            var xmlTextReader = new XmlTextReader(reflectionFile);
            // A null resolver stops the reader from fetching external DTDs or entities while
            // streaming the file.
            xmlTextReader.XmlResolver = null;
            try
            {
                var xmlCopyReader = new DocComments.ElementAwareXmlTextReader(xmlTextReader);
                try
                {
                    var xmlWriter = XmlWriter.Create(tempFile);
                    try
                    {
                        while (xmlCopyReader.Read())
                        {
                            if (xmlCopyReader.NodeType == XmlNodeType.Element)
                            {
                                if ("api" == xmlCopyReader.Name)
                                {
                                    // Each PushCurrentElement is matched by PopCurrentElement when the api is
                                    // dropped, or by DiscardCurrentElement when it is kept and
                                    // copied.
                                    xmlCopyReader.PushCurrentElement("api");
                                    if (ShouldRemoveApi(xmlCopyReader, removedIds, knownIds))
                                    {
                                        xmlCopyReader.PopCurrentElement("api");
                                    }
                                    else
                                    {
                                        xmlCopyReader.DiscardCurrentElement("api");
                                        CopyXmlNode(xmlCopyReader, xmlWriter);
                                    }
                                }
                                else
                                {
                                    CopyXmlNode(xmlCopyReader, xmlWriter);
                                }
                            }
                            else
                            {
                                CopyXmlNode(xmlCopyReader, xmlWriter);
                            }
                        }

                        xmlCopyReader.Close();
                        xmlWriter.Flush();
                        xmlWriter.Close();
                    }
                    finally
                    {
                        if (xmlWriter != null)
                        {
                            xmlWriter.Close();
                        }
                    }
                }
                finally
                {
                    if (xmlCopyReader != null)
                    {
                        xmlCopyReader.Close();
                    }
                }
            }
            finally
            {
                if (xmlTextReader != null)
                {
                    xmlTextReader.Close();
                }
            }

            // Overwrites the original reflection file, so callers reading it afterwards see the
            // filtered version.
            if (removedIds.Count > 0)
            {
                File.Copy(tempFile, reflectionFile, true);
            }

            GhostDocIOService.DeleteTempFile(tempFile);
        }
        /// <summary>
        /// The caller's reader must sit on an api start tag. Its subtree is scanned in document
        /// order. An apidata element whose group is missing or not "namespace" keeps the api. An
        /// "element" child whose api attribute names an id from the first pass also keeps it.
        /// Reaching the api end tag first drops the api and records its id. Example: a namespace
        /// api whose only child is element api="T:A.X" is dropped when no api has id "T:A.X". A
        /// self-closing api yields no end tag and is kept.
        /// </summary>
        private static bool ShouldRemoveApi(XmlReader reader, Dictionary<string, string> removedIds, Dictionary<string, string> knownIds)
        {
            var depth = 0;
            // Closing this subtree reader in finally moves the caller's reader to the api's end
            // tag, even when the method returns early.
            var xmlReader = reader.ReadSubtree();
            try
            {
                var id = string.Empty;
                if (reader.MoveToAttribute("id"))
                {
                    reader.MoveToFirstAttribute();
                    id = reader.Value;
                }

                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element)
                    {
                        if ("apidata" == xmlReader.Name)
                        {
                            var attribute = xmlReader.GetAttribute("group");
                            if (attribute != null)
                            {
                                if ("namespace" == attribute)
                                {
                                    continue;
                                }
                            }

                            return false;
                        }
                    }

                    if (xmlReader.NodeType == XmlNodeType.Element)
                    {
                        if ("element" == xmlReader.Name)
                        {
                            if (!xmlReader.MoveToAttribute("api"))
                            {
                                continue;
                            }

                            xmlReader.MoveToFirstAttribute();
                            if (!knownIds.ContainsKey(xmlReader.Value))
                            {
                                continue;
                            }

                            return false;
                        }
                    }

                    if (xmlReader.NodeType == XmlNodeType.EndElement)
                    {
                        if ("api" == xmlReader.Name && depth == 0)
                        {
                            if (!removedIds.ContainsKey(id))
                            {
                                removedIds.Add(id, string.Empty);
                            }

                            return true;
                        }
                    }
                }
            }
            finally
            {
                if (xmlReader != null)
                {
                    xmlReader.Close();
                }
            }

            return false;
        }
        /// <summary>
        /// Adds the non-empty name attribute of every file element inside the current element's
        /// subtree. Duplicates are added again, and entries without a name are skipped.
        /// </summary>
        private static void CollectFileNames(XmlReader reader, List<string> fileNames)
        {
            var xmlReader = reader.ReadSubtree();
            try
            {
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element)
                    {
                        if ("file" == xmlReader.Name)
                        {
                            var attribute = xmlReader.GetAttribute("name");
                            if (!string.IsNullOrEmpty(attribute))
                            {
                                fileNames.Add(attribute);
                            }
                        }
                    }
                }
            }
            finally
            {
                if (xmlReader != null)
                {
                    xmlReader.Close();
                }
            }
        }
        /// <summary>
        /// Returns false at once when the active help configuration uses GUID naming. Otherwise it
        /// gathers every api's file names and tests the one the comparer sorts first.
        /// </summary>
        private bool IsPathTooLong(string reflectionFile)
        {
            var propertyService = (SolutionPropertyService)ServiceManager.Services.GetService(typeof (SolutionPropertyService));
            if (propertyService != null)
            {
                if (propertyService.HelpConfigurations != null)
                {
                    if (propertyService.HelpConfigurations._helpConfigurations[propertyService.HelpConfigurations.ActiveConfiguration].NamingMethod == HelpFileNamingMethod.GUID)
                    {
                        return false;
                    }
                }
            }

            var list = new List<string>(100);
            var tempFileName = GhostDocIOService.GetTempFileName();
            var xmlTextReader = new XmlTextReader(reflectionFile);
            xmlTextReader.XmlResolver = null;
            try
            {
                var xmlCopyReader = new DocComments.ElementAwareXmlTextReader(xmlTextReader);
                try
                {
                    var xmlWriter = XmlWriter.Create(tempFileName);
                    try
                    {
                        while (xmlCopyReader.Read())
                        {
                            if (xmlCopyReader.NodeType == XmlNodeType.Element)
                            {
                                if ("api" == xmlCopyReader.Name)
                                {
                                    // CollectFileNames reads the api's whole subtree, leaving this
                                    // reader at the api's end tag before the loop continues.
                                    CollectFileNames(xmlCopyReader, list);
                                }
                            }
                        }

                        xmlCopyReader.Close();
                        xmlWriter.Flush();
                        xmlWriter.Close();
                    }
                    finally
                    {
                        if (xmlWriter != null)
                        {
                            xmlWriter.Close();
                        }
                    }
                }
                finally
                {
                    if (xmlCopyReader != null)
                    {
                        xmlCopyReader.Close();
                    }
                }
            }
            finally
            {
                if (xmlTextReader != null)
                {
                    xmlTextReader.Close();
                }
            }

            GhostDocIOService.DeleteTempFile(tempFileName);
            if (list.Count > 0)
            {
                var array = list.ToArray();
                // Only array[0] is measured, so which name gets tested depends entirely on
                // NumericStringComparer's ordering.
                Array.Sort(array, new HelpDocumentationBuilder.NumericStringComparer());
                // 248 is the Windows limit for a directory name and 260 for a full path. Example:
                // a 240-character name gives 244 with ".htm". Under "C:\b" the combined path
                // "C:\b\html\<name>.htm" is 4 + 5 + 1 + 244 = 254 characters, so both checks pass
                // and the method returns false.
                if (array[0].Length + ".htm".Length >= 248)
                {
                    return true;
                }

                if (Path.Combine(Path.GetDirectoryName(reflectionFile), "html", array[0] + ".htm").Length >= 260)
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// CollectApiIds may rewrite the reflection file before any topic is removed. The TOC file
        /// is saved only when at least one api was dropped.
        /// </summary>
        private void RemoveTopicsById(string tocFile, string reflectionFile)
        {
            var dictionary = new Dictionary<string, string>();
            CollectApiIds(reflectionFile, out dictionary);
            var xmlDocument = LoadXmlDocument(tocFile);
            if (dictionary.Count > 0)
            {
                var xpathNavigator = xmlDocument.CreateNavigator();
                if (xpathNavigator != null)
                {
                    var enumerator = dictionary.Keys.GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            var key = enumerator.Current;
                            // Only direct topic children of the root topics element are matched,
                            // and only the first topic with each id is deleted.
                            var xpathNavigator2 = xpathNavigator.SelectSingleNode(string.Format("/topics/topic[@id=\"{0}\"]", key));
                            if (xpathNavigator2 != null)
                            {
                                xpathNavigator2.DeleteSelf();
                            }
                        }
                    }
                    finally
                    {
                        enumerator.Dispose();
                    }
                }

                xmlDocument.Save(tocFile);
            }
        }
        /// <summary>
        /// Accumulates into the caller's counters: total grows on every call, and matched grows
        /// when the reflection data has an api with the navigator's api attribute. The XPath is
        /// absolute, so it searches from the document root whatever the navigator's position, and
        /// the navigator must belong to the reflection document. Example: three calls where two ids
        /// are found leave total 3 and matched 2.
        /// </summary>
        private static void CountApiMatches(XPathNavigator navigator, ref int total, ref int matched)
        {
            total++;
            var apiId = navigator.GetAttribute("api", string.Empty);
            if (apiId != null)
            {
                const string xpath = "/reflection/apis/api[@id=\"{0}\"]";
                if (navigator.SelectSingleNode(string.Format(xpath, apiId)) != null)
                {
                    matched++;
                }
            }
        }
    }
}
