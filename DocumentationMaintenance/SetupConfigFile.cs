/*
 * Writes and reads a small XML setup file that records, for each supported version, whether
 * integration was chosen and the UTC time the file was written. CreateSetupConfigFile removes
 * earlier copies next to the running assembly and in the install directory, then writes a fresh
 * file into the install directory. GetIntegrationInformation reads that file for one version
 * number and returns its timestamp only when integration is not "yes". A separate registry value
 * named InstallationTimestamp is read and written through the last two methods.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

namespace DocumentationMaintenance
{
    internal static class SetupConfigFile
    {
        /// <summary>
        /// Shared by the writer and the reader, and used for both the assembly-directory copy and
        /// the install-directory copy.
        /// </summary>
        public const string SetupFileName = "GhostDocSetup.xml";

        /// <summary>
        /// Only the four integration flags shape the output: each becomes "yes" only when it is
        /// exactly "1", so null, "0", "true" or " 1" all give "no".
        /// </summary>
        internal static void CreateSetupConfigFile(string installDirectory, string reserved1, string reserved2, string reserved3, string reserved4, string vs2013Integration, string vs2014Integration, string vs2015Integration, string vs2019Integration)
        {
            // A copy left beside the running assembly is deleted so that only the
            // install-directory copy remains; delete failures are swallowed so a locked file does
            // not stop setup.
            string assemblySetupFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), SetupFileName);
            if (File.Exists(assemblySetupFile))
            {
                try
                {
                    File.Delete(assemblySetupFile);
                }
                catch (Exception)
                {
                }
            }
            // If this delete fails, the write below still opens the same path and empties it
            // before writing.
            string setupFile = Path.Combine(installDirectory, SetupFileName);
            if (File.Exists(setupFile))
            {
                try
                {
                    File.Delete(setupFile);
                }
                catch (Exception)
                {
                }
            }
            try
            {
                string timestampString;
                // Read once so every version element carries the identical value; the fixed-width
                // 14-digit UTC form, year down to seconds, sorts in time order as plain text.
                DateTime utcNow = DateTime.UtcNow;
                timestampString = utcNow.ToString("yyyyMMddHHmmss");
                using (FileStream stream = new FileStream(setupFile, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None))
                {
                    // OpenOrCreate does not truncate, so without this a shorter new document would
                    // leave trailing bytes from a longer old one.
                    stream.SetLength(0);
                    // A null encoding makes the writer emit UTF-8 and omit the encoding attribute
                    // from the XML declaration.
                    using (XmlTextWriter writer = new XmlTextWriter(stream, null))
                    {
                        writer.Formatting = Formatting.Indented;
                        writer.Indentation = 2;
                        writer.WriteStartDocument();
                        writer.WriteStartElement("GhostDocProSetup", string.Empty);
                        writer.WriteStartElement("VisualStudioIntegration", string.Empty);
                        writer.WriteStartElement("VS2013", string.Empty);
                        // The other three version elements repeat this pattern: an integration
                        // attribute, then the shared timestamp.
                        writer.WriteAttributeString("integration", vs2013Integration == null || !(vs2013Integration == "1") ? "no" : "yes");
                        writer.WriteAttributeString("timestamp", timestampString);
                        writer.WriteEndElement();
                        writer.WriteStartElement("VS2014", string.Empty);
                        writer.WriteAttributeString("integration", vs2014Integration == null || !(vs2014Integration == "1") ? "no" : "yes");
                        writer.WriteAttributeString("timestamp", timestampString);
                        writer.WriteEndElement();
                        writer.WriteStartElement("VS2015", string.Empty);
                        writer.WriteAttributeString("integration", vs2015Integration == null || !(vs2015Integration == "1") ? "no" : "yes");
                        writer.WriteAttributeString("timestamp", timestampString);
                        writer.WriteEndElement();
                        writer.WriteStartElement("VS2019", string.Empty);
                        writer.WriteAttributeString("integration", vs2019Integration == null || !(vs2019Integration == "1") ? "no" : "yes");
                        writer.WriteAttributeString("timestamp", timestampString);
                        writer.WriteEndElement();
                        // The two closes end VisualStudioIntegration and then the root element.
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                        writer.WriteEndDocument();
                        writer.Flush();
                    }
                }
            }
            catch (Exception exc)
            {
                // Failures are shown in a modal message box and not rethrown, so the caller cannot
                // tell a failed write from a successful one.
                MessageBox.Show("CreateSetupConfigFile error: \"" + exc.Message + "\"", TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The timestamp comes back empty when the file is missing, the version is unrecognised,
        /// the element or either attribute is absent, or integration is "yes"; for example, version
        /// "14.0" with VS2014 integration="no" timestamp="X" gives "X".
        /// </summary>
        internal static void GetIntegrationInformation(string setupFilePath, string visualStudioVersion, out string timestamp)
        {
            timestamp = string.Empty;
            if (File.Exists(setupFilePath))
            {
                XmlDocument document = new XmlDocument();
                string xmlContent = string.Empty;
                // With FileShare.None, opening fails if another process holds the file, and
                // neither that IOException nor an XmlException from LoadXml is caught here.
                using (FileStream stream = new FileStream(setupFilePath, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        xmlContent = reader.ReadToEnd();
                    }
                }
                document.LoadXml(xmlContent);
                if (document != null)
                {
                    XmlNode vsNode = null;
                    // Exact string match: "12.0" selects VS2013, "14.0" selects VS2014, "15.0"
                    // selects VS2015 and "16.0" selects VS2019; any other value leaves vsNode
                    // null.
                    if (!(visualStudioVersion == "12.0"))
                    {
                        if (!(visualStudioVersion == "14.0"))
                        {
                            if (!(visualStudioVersion == "15.0"))
                            {
                                if (visualStudioVersion == "16.0")
                                {
                                    vsNode = document.SelectSingleNode("//VS2019");
                                }
                            }
                            else
                            {
                                vsNode = document.SelectSingleNode("//VS2015");
                            }
                        }
                        else
                        {
                            vsNode = document.SelectSingleNode("//VS2014");
                        }
                    }
                    else
                    {
                        vsNode = document.SelectSingleNode("//VS2013");
                    }
                    // Both attributes must be present; if either is missing, the timestamp stays
                    // empty.
                    if (vsNode != null && vsNode.Attributes["integration"] != null && vsNode.Attributes["timestamp"] != null)
                    {
                        string integration = vsNode.Attributes["integration"].Value;
                        timestamp = vsNode.Attributes["timestamp"].Value;
                        // The comparison is case-sensitive, so "Yes" counts as not integrated and
                        // the stored timestamp is kept.
                        if (integration != null && integration.Equals("yes"))
                        {
                            timestamp = string.Empty;
                            return;
                        }
                    }
                }
            }
            else
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler(("GetIntegrationInformation: the \"" + setupFilePath + "\" setup configuration file does not exist"));
        }

        /// <summary>
        /// Reads the same registry value name that SetInstallationTimestamp writes, so the two
        /// calls round-trip.
        /// </summary>
        internal static string GetInstallationTimestamp()
        {
            return TalreLio.Core.Utils.RegistryAccess.GetStringRegistryValue("InstallationTimestamp", null);
        }

        internal static void SetInstallationTimestamp(string timestamp)
        {
            TalreLio.Core.Utils.RegistryAccess.SetStringRegistryValue("InstallationTimestamp", timestamp);
        }
    }
}
