/*
 * Supports the help builder's edits to generated XML and XSL files, and picks the page name and
 * header text for the help output. Files are read through LoadXmlDocument, which refills the
 * class's static outputBuilder on each call; a missing file gives an empty document whose
 * DocumentElement is null, and the header code checks for that before editing. Edited documents go
 * back to disk through SaveXmlDocument, which truncates the old content first. Naming and header
 * settings come from the active solution settings in SolutionPropertyService, looked up through
 * ServiceManager. When no element matches an XPath, the node helpers do nothing and report
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.Spelling.Services;

namespace DocumentationMaintenance
{
    internal partial class HelpDocumentationBuilder : AbstractService
    {
        /// <summary>
        /// Deletes the first node matching xpath. If nothing matches, it returns silently. A log
        /// entry is written only when a match is found but the document navigator cannot be moved
        /// onto it.
        /// </summary>
        private static void RemoveElementFromDocument(XmlDocument document, string xpath)
        {
            XPathNavigator navigator = document.CreateNavigator();
            if (navigator != null)
            {
                XPathNavigator elementNavigator = navigator.SelectSingleNode(xpath);
                if (elementNavigator != null)
                {
                    // SelectSingleNode returns a separate navigator, so the document's own
                    // navigator is moved onto that position for DeleteSelf to act on the matched
                    // node.
                    if (navigator.MoveTo(elementNavigator))
                    {
                        navigator.DeleteSelf();
                        navigator.MoveToRoot();
                        return;
                    }
                    UnhandledExceptionManager.LogHandler(string.Concat("RemoveElementFromDocument: cannot move to elementNavigator: ", xpath));
                }
            }
        }

        /// <summary>
        /// Walks the framework documentation search paths in order and returns the first folder
        /// that directly contains System.xml. It returns null when the path list is null, empty, or
        /// has no such folder.
        /// </summary>
        private static string FindSystemXmlFolder()
        {
            string[] searchPaths = new FrameworkDocPaths().SearchPaths;
            if (searchPaths != null)
            {
                foreach (string searchPath in searchPaths)
                {
                    if (File.Exists(Path.Combine(searchPath, "System.xml")))
                    {
                        // The separator is appended so a file name can be joined to the result by
                        // plain concatenation.
                        return string.Concat(searchPath, Path.DirectorySeparatorChar.ToString());
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same lookup as RemoveElementFromDocument, but it overwrites the matched node's content
        /// instead of deleting it. For an element, SetValue replaces all its children with one text
        /// node.
        /// </summary>
        private static void ReplaceElementText(XmlDocument document, string xpath, string text)
        {
            XPathNavigator navigator = document.CreateNavigator();
            if (navigator != null)
            {
                XPathNavigator elementNavigator = navigator.SelectSingleNode(xpath);
                if (elementNavigator != null)
                {
                    if (navigator.MoveTo(elementNavigator))
                    {
                        navigator.SetValue(text);
                        navigator.MoveToRoot();
                    }
                }
            }
        }

        private static XmlDocument LoadXmlDocument(string path)
        {
            // outputBuilder is static and shared, so it is emptied here; each load replaces
            // whatever text the builder held before.
            outputBuilder.Length = 0;
            XmlDocument document = new XmlDocument();
            // With no resolver, external DTDs and entities named in the file are not fetched while
            // parsing.
            document.XmlResolver = null;
            if (File.Exists(path))
            {
                // FileShare.None lets no other open of the file succeed while it is being read.
                using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        while (!reader.EndOfStream)
                        {
                            // ReadLine strips line endings, so a line ending is put back after
                            // each line to keep text that spans lines intact.
                            outputBuilder.AppendLine(reader.ReadLine());
                        }
                    }
                }
                // Malformed XML makes LoadXml throw; the exception is not caught here and passes
                // to the caller.
                document.LoadXml(outputBuilder.ToString());
            }
            return document;
        }

        private static void SaveXmlDocument(string path, XmlDocument document)
        {
            using (FileStream stream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Write))
            {
                // OpenOrCreate keeps existing bytes. Truncating to zero first means a shorter new
                // document leaves no tail of the old file behind it.
                stream.SetLength(0L);
                document.Save(stream);
                stream.Flush();
            }
        }

        /// <summary>
        /// Returns the relative html path of the page that should open first. It sorts the
        /// namespaces found among the dictionary keys and takes the first one that has a topic in
        /// topicsFile. If none does, it uses the first after sorting. It returns null when no key
        /// is recognised as a namespace.
        /// </summary>
        private string GetHelpFileName(IDictionary<object, StringBuilder> codeObjects, string topicsFile)
        {
            // MemberName is kept when the property service or its configurations are missing.
            // Otherwise the active configuration's naming method decides between name-based and
            // hash-based file names.
            HelpFileNamingMethod namingMethod = HelpFileNamingMethod.MemberName;
            SolutionPropertyService propertyService = (SolutionPropertyService)ServiceManager.Services.GetService(typeof(SolutionPropertyService));
            if (propertyService != null && propertyService.HelpConfigurations != null)
            {
                namingMethod = propertyService.HelpConfigurations._helpConfigurations[propertyService.HelpConfigurations.ActiveConfiguration].NamingMethod;
            }

            ApiTopicWriter apiTopicWriter = (ApiTopicWriter)ServiceManager.Services.GetService(typeof(ApiTopicWriter));
            List<INamespace> namespaces = new List<INamespace>();
            List<EnvDTE.CodeNamespace> codeNamespaces = new List<EnvDTE.CodeNamespace>();
            List<object> otherNamespaces = new List<object>();

            // Keys are split into three groups: object-model namespaces, with declarations
            // resolved to their namespace; EnvDTE code namespaces; and objects that ApiTopicWriter
            // can resolve or that match the reflected namespace type. The third group is filled
            // only when an ApiTopicWriter is registered.
            foreach (object codeObject in codeObjects.Keys)
            {
                if (codeObject is INamespace)
                {
                    namespaces.Add((INamespace)codeObject);
                }
                else if (codeObject is INamespaceDeclaration)
                {
                    namespaces.Add(((INamespaceDeclaration)codeObject).GetNamespace(true));
                }
                else if (codeObject is EnvDTE.CodeNamespace)
                {
                    codeNamespaces.Add((EnvDTE.CodeNamespace)codeObject);
                }
                else if (apiTopicWriter != null)
                {
                    if (apiTopicWriter.IsCallable(codeObject))
                    {
                        otherNamespaces.Add(apiTopicWriter.ResolveValue(codeObject));
                    }
                    else if (NamespaceReflection.NamespaceType().IsAssignableFrom(codeObject.GetType()))
                    {
                        otherNamespaces.Add(codeObject);
                    }
                }
            }

            int hash;
            // Only the first non-empty group is used, in the order model namespaces, then EnvDTE
            // namespaces, then the others; lower groups are ignored even when they have entries.
            if (namespaces.Count > 0)
            {
                namespaces.Sort(new NamespaceComparer<INamespace>());
                if (namespaces.Count > 0)
                {
                    XPathNavigator navigator = LoadXmlDocument(topicsFile).CreateNavigator();
                    if (navigator != null)
                    {
                        foreach (INamespace ns in namespaces)
                        {
                            // A namespace qualifies only if topicsFile has a /topics/topic element
                            // whose id attribute equals its reflection name. A missing topics file
                            // gives an empty document, so the loop finds nothing and the code
                            // falls back to the first sorted namespace.
                            if (navigator.SelectSingleNode(string.Format(CultureInfo.InvariantCulture, "/topics/topic[@id=\"{0}\"]", new object[] { ns.ReflectionName })) != null)
                            {
                                if (namingMethod == HelpFileNamingMethod.MemberName)
                                {
                                    return string.Concat("html\\", ReflectionUtility.GetReflectionFileName(ns.ReflectionName), ".htm");
                                }
                                // Under hash naming the file name comes from the absolute string
                                // hash. For example, a hash of -12345 becomes "12345", which is
                                // passed to GetReflectionFileName and wrapped as html\ plus that
                                // result plus .htm.
                                hash = Math.Abs(ns.ReflectionName.GetHashCode());
                                return string.Concat("html\\", ReflectionUtility.GetReflectionFileName(hash.ToString()), ".htm");
                            }
                        }
                    }
                    if (namingMethod == HelpFileNamingMethod.MemberName)
                    {
                        return string.Concat("html\\", ReflectionUtility.GetReflectionFileName(namespaces[0].ReflectionName), ".htm");
                    }
                    hash = Math.Abs(namespaces[0].ReflectionName.GetHashCode());
                    return string.Concat("html\\", ReflectionUtility.GetReflectionFileName(hash.ToString()), ".htm");
                }
            }
            else if (codeNamespaces.Count > 0)
            {
                codeNamespaces.Sort(new CodeNamespaceComparer<EnvDTE.CodeNamespace>());
                if (codeNamespaces.Count > 0)
                {
                    XPathNavigator navigator = LoadXmlDocument(topicsFile).CreateNavigator();
                    if (navigator != null)
                    {
                        foreach (EnvDTE.CodeNamespace codeNamespace in codeNamespaces)
                        {
                            // Here the topic id is built by HelpTopicWriter for C#, but the file
                            // name is taken from the namespace's FullName, so the two strings can
                            // differ.
                            string topicId = HelpTopicWriter.BuildNamespaceName(codeNamespace, TalreLio.GhostDoc.CodeLanguage.CSharp);
                            if (navigator.SelectSingleNode(string.Format(CultureInfo.InvariantCulture, "/topics/topic[@id=\"{0}\"]", new object[] { topicId })) != null)
                            {
                                if (namingMethod == HelpFileNamingMethod.MemberName)
                                {
                                    return string.Concat("html\\", ReflectionUtility.GetReflectionFileName(codeNamespace.FullName), ".htm");
                                }
                                hash = Math.Abs(codeNamespace.FullName.GetHashCode());
                                return string.Concat("html\\", ReflectionUtility.GetReflectionFileName(hash.ToString()), ".htm");
                            }
                        }
                    }
                    if (namingMethod == HelpFileNamingMethod.MemberName)
                    {
                        return string.Concat("html\\", ReflectionUtility.GetReflectionFileName(codeNamespaces[0].FullName), ".htm");
                    }
                    hash = Math.Abs(codeNamespaces[0].FullName.GetHashCode());
                    return string.Concat("html\\", ReflectionUtility.GetReflectionFileName(hash.ToString()), ".htm");
                }
            }
            else if (otherNamespaces.Count > 0)
            {
                otherNamespaces.Sort(new ApiTopicWriter.SymbolNameComparer());
                if (otherNamespaces.Count > 0)
                {
                    XPathNavigator navigator = LoadXmlDocument(topicsFile).CreateNavigator();
                    if (navigator != null)
                    {
                        foreach (object otherNamespace in otherNamespaces)
                        {
                            string fullName = apiTopicWriter.BuildFullName(otherNamespace);
                            // Topic ids in this group carry the N: prefix. The same prefixed id,
                            // not the bare full name, is what becomes the file name or is hashed.
                            string topicId = string.Concat("N:", fullName);
                            if (navigator.SelectSingleNode(string.Format(CultureInfo.InvariantCulture, "/topics/topic[@id=\"{0}\"]", new object[] { topicId })) != null)
                            {
                                if (namingMethod == HelpFileNamingMethod.MemberName)
                                {
                                    return string.Concat("html\\", ReflectionUtility.GetReflectionFileName(topicId), ".htm");
                                }
                                hash = Math.Abs(topicId.GetHashCode());
                                return string.Concat("html\\", ReflectionUtility.GetReflectionFileName(hash.ToString()), ".htm");
                            }
                        }
                    }
                    // apiTopicWriter is non-null here because this group is filled only inside the
                    // apiTopicWriter check.
                    object firstNamespace = otherNamespaces[0];
                    string firstTopicId = string.Concat("N:", apiTopicWriter.BuildFullName(firstNamespace));
                    if (namingMethod == HelpFileNamingMethod.MemberName)
                    {
                        return string.Concat("html\\", ReflectionUtility.GetReflectionFileName(firstTopicId), ".htm");
                    }
                    hash = Math.Abs(firstTopicId.GetHashCode());
                    return string.Concat("html\\", ReflectionUtility.GetReflectionFileName(hash.ToString()), ".htm");
                }
            }
            return null;
        }

        /// <summary>
        /// Copies sourcePath over destinationPath, retrying for as long as the user chooses Retry.
        /// It returns true after a successful copy, or when both paths name the same file ignoring
        /// case, in which case nothing is copied.
        /// </summary>
        internal static bool SafeFileCopy(string sourcePath, string destinationPath, bool silent)
        {
            bool retry = true;
            while (retry)
            {
                try
                {
                    if (string.Compare(sourcePath, destinationPath, StringComparison.CurrentCultureIgnoreCase) != 0)
                    {
                        File.Copy(sourcePath, destinationPath, true);
                    }
                    retry = false;
                }
                catch (Exception ex)
                {
                    UnhandledExceptionManager.LogHandler(string.Concat("SafeFileCopy error when copy ", sourcePath ?? "NULL", " to ", destinationPath ?? "NULL"));
                    UnhandledExceptionManager.LogExceptionHandler(ex);
                    if (silent)
                    {
                        return false;
                    }
                    IMessageService messageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
                    if (messageService == null)
                    {
                        return false;
                    }
                    // Only Retry loops back to try the copy again; Abort and Ignore both end with
                    // false.
                    if (messageService.AskExclamation(string.Format(CultureInfo.InvariantCulture, "The file '{0}' is open or read-only and cannot be overwritten.\n\nPlease close the file and try again.", new object[] { destinationPath }), TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName, MessageBoxButtons.AbortRetryIgnore) != DialogResult.Retry)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private void ApplyHelpFileHeader(IProject project, string outputFolder)
        {
            ApplyHelpFileHeader(project, outputFolder, false);
        }

        /// <summary>
        /// Writes the configured header text into the theme's utilities transform. When the
        /// resulting text is empty, it instead clears the body header template in
        /// html_body_header.xsl.
        /// </summary>
        private void ApplyHelpFileHeader(IProject project, string outputFolder, bool clearHeader)
        {
            SolutionPropertyService propertyService = (SolutionPropertyService)ServiceManager.Services.GetService(typeof(SolutionPropertyService));
            if (propertyService == null)
            {
                return;
            }

            // A missing setting yields a single space. That space has length 1, so unless
            // expansion or escaping shortens it, it takes the title branch below rather than the
            // clearing branch.
            string headerText = propertyService.GetProperty("HelpFileHeaderText", " ");
            if (headerText == null)
            {
                headerText = " ";
            }
            // The literal marker <empty> is the way a stored setting asks for no header, because
            // an unset value becomes a space.
            if (string.Equals(headerText, "<empty>"))
            {
                headerText = string.Empty;
            }
            headerText = ExpandFooterPlaceholders(project, headerText);
            headerText = EscapeXslCharacters(headerText);
            // clearHeader overrides everything computed above, so the overload without it always
            // tries to apply the configured text.
            if (clearHeader)
            {
                headerText = string.Empty;
            }

            // Non-empty text is written as the text of the projectTitle template, and the method
            // returns without touching html_body_header.xsl.
            if (headerText != null && headerText.Length > 0)
            {
                string utilitiesPath = Path.Combine(outputFolder, "Theme\\transforms\\utilities_dduexml.xsl");
                XmlDocument utilitiesDocument = LoadXmlDocument(utilitiesPath);
                if (utilitiesDocument.DocumentElement == null)
                {
                    return;
                }
                // The stylesheet elements live in the XSL namespace, so the xsl prefix must be
                // registered for the XPath below to resolve.
                XmlNamespaceManager utilitiesNamespaces = new XmlNamespaceManager(utilitiesDocument.NameTable);
                utilitiesNamespaces.AddNamespace("xsl", "http://www.w3.org/1999/XSL/Transform");
                XmlElement titleElement = utilitiesDocument.DocumentElement.SelectSingleNode("/xsl:stylesheet/xsl:template[@name='projectTitle']/xsl:text", utilitiesNamespaces) as XmlElement;
                // A missing file, which yields a null DocumentElement, or a template without an
                // xsl:text child, leaves the theme unchanged with no log entry.
                if (titleElement == null)
                {
                    return;
                }
                titleElement.InnerText = headerText;
                SaveXmlDocument(utilitiesPath, utilitiesDocument);
                return;
            }

            string headerPath = Path.Combine(outputFolder, "Theme\\transforms\\html_body_header.xsl");
            XmlDocument headerDocument = LoadXmlDocument(headerPath);
            if (headerDocument.DocumentElement != null)
            {
                XmlNamespaceManager headerNamespaces = new XmlNamespaceManager(headerDocument.NameTable);
                headerNamespaces.AddNamespace("xsl", "http://www.w3.org/1999/XSL/Transform");
                XmlElement bodyHeaderElement = headerDocument.DocumentElement.SelectSingleNode("/xsl:stylesheet/xsl:template[@name='bodyHeader']", headerNamespaces) as XmlElement;
                if (bodyHeaderElement != null)
                {
                    // Emptying the template's inner XML keeps the named template in place but
                    // makes it produce no output, so pages render without a body header.
                    bodyHeaderElement.InnerXml = string.Empty;
                    SaveXmlDocument(headerPath, headerDocument);
                }
            }
        }
    }
}
