using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;

namespace DocComments
{
    partial class AssemblerService
    {
        /// <summary>
        /// Copies a file of the help build, trying again while it is locked (a browser still
        /// showing the last preview); true when it was copied. Unless quiet, a last failure is
        /// shown to the user.
        /// </summary>
        private static bool CopyFileWithRetry(string source, string destination, bool quiet)
        {
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    File.Copy(source, destination, true);
                    return true;
                }
                catch (IOException ex)
                {
                    if (attempt < 3)
                    {
                        Thread.Sleep(200);
                        continue;
                    }
                    UnhandledExceptionManager.LogExceptionHandler(ex);
                    if (!quiet)
                    {
                        MessageBox.Show(ex.Message, TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Puts the solution's help footer text (HelpFileFooterText) into the topics' footer
        /// template.
        /// </summary>
        private void PrepareFooter(IProject project, string installFolder, bool showGeneratedBy)
        {
            SetTemplateText(Path.Combine(installFolder, "Theme\\transforms\\html_body_footer.xsl"), "footer", "customCopyrightFooter", "HelpFileFooterText");
        }

        /// <summary>
        /// Puts the solution's help header text (HelpFileHeaderText) into the topics' header
        /// template.
        /// </summary>
        private void PrepareBodyHeader(IProject project, string installFolder)
        {
            SetTemplateText(Path.Combine(installFolder, "Theme\\transforms\\html_body_header.xsl"), "header", "customHeader", "HelpFileHeaderText");
        }

        private static void SetTemplateText(string templatePath, string templateName, string spanClass, string propertyName)
        {
            SolutionPropertyService propertyService = (SolutionPropertyService)ServiceManager.Services.GetService(typeof(SolutionPropertyService));
            string text = propertyService == null ? null : propertyService.GetProperty(propertyName, string.Empty);
            if (string.IsNullOrEmpty(text) || !File.Exists(templatePath))
            {
                return;
            }
            XmlDocument document = LoadDocumentFromFile(templatePath);
            XmlNamespaceManager namespaces = new XmlNamespaceManager(document.NameTable);
            namespaces.AddNamespace("xsl", "http://www.w3.org/1999/XSL/Transform");
            XmlElement span = document.SelectSingleNode("/xsl:stylesheet/xsl:template[@name='" + templateName + "']//span[@class='" + spanClass + "']", namespaces) as XmlElement;
            if (span == null)
            {
                return;
            }
            try
            {
                span.InnerXml = text;
            }
            catch (XmlException)
            {
                UnhandledExceptionManager.LogHandler("SetTemplateText: invalid text:" + text);
                span.InnerText = text;
            }
            SaveDocumentToFile(templatePath, document);
        }

        /// <summary>
        /// The title of the compiled help: the namespace documented, when the collected comments
        /// cover one namespace only; else null (the help project then has no title of its own).
        /// </summary>
        private static string ResolveNamespaceHelpFile(IDictionary<object, StringBuilder> memberComments, string topicFile)
        {
            string name = null;
            foreach (object member in memberComments.Keys)
            {
                ITypeDeclaration declaration = member as ITypeDeclaration;
                string current = declaration != null && declaration.NamespaceDeclaration != null ? declaration.NamespaceDeclaration.Name : null;
                if (current == null)
                {
                    continue;
                }
                if (name != null && name != current)
                {
                    return null;
                }
                name = current;
            }
            return name;
        }
    }
}
