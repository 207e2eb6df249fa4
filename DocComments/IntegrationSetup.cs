/*
 * Writes and reads an XML setup file that records, for each Visual Studio version from 2005 to
 * 2015, an integration flag and one shared timestamp. CreateSetupConfigFile first deletes any old
 * copy beside the running executable and in the given common data folder. It then writes a fresh
 * file to the common data folder only. GetIntegrationInformation later reads such a file for one
 * internal version number and hands back that version's timestamp only when its integration flag
 * is not "yes". Installation timestamps are kept apart from this file, in the registry, through a
 * matching get/set pair.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using Microsoft.VisualStudio.Shell.Interop;

namespace DocComments
{
    internal static class IntegrationSetup
    {
        /// <summary>
        /// The same name is used beside the executable and under the common data folder, and
        /// readers of the file must look for this exact name.
        /// </summary>
        public const string SetupFileName = "GhostDocSetup.xml";

        #region  Setup methods 

        /// <summary>
        /// Only the exact string "1" for a version writes integration="yes"; null, "0", "true", an
        /// empty string or anything else writes "no". Errors while writing are shown in a message
        /// box rather than thrown, so the caller gets no failure signal.
        /// </summary>
        internal static void CreateSetupConfigFile(
            string commonAppDataFolder,
            string vs2005Available,
            string vs2008Available,
            string vs2010Available,
            string vs2012Available,
            string vs2013Available,
            string vs2014Available,
            string vs2015Available)
        {
            // delete configuration files if they are exist 
            string machineConfigFileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath),
                                                                  SetupFileName);
            // The copy beside the running executable is removed here but never written again; only
            // the common data folder receives the new file.
            if (System.IO.File.Exists(machineConfigFileName))
            {
                // A failed delete, for example of a locked or read-only file, is ignored so that
                // setup still goes on to write the new file.
                try
                {
                    System.IO.File.Delete(machineConfigFileName);
                }
                catch (System.Exception)
                {}
            }
            // Whatever the variable name says, this path is commonAppDataFolder joined with the
            // setup file name, and it is also the target of the write below.
            string vs2017userConfigFileName = System.IO.Path.Combine(commonAppDataFolder, SetupFileName);
            if (System.IO.File.Exists(vs2017userConfigFileName))
            {
                try
                {
                    System.IO.File.Delete(vs2017userConfigFileName);
                }
                catch (System.Exception)
                {}
            }

            try
            {
                // Taken once, so every version element gets the same value: fourteen digits of
                // local time, running from year down to seconds.
                string integrationTimestamp = System.DateTime.Now.ToString("yyyyMMddHHmmss");

                // create new setup configuration file 
                using (System.IO.FileStream fileStream = new System.IO.FileStream(
                    vs2017userConfigFileName, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write, System.IO.FileShare.None))
                {
                    // OpenOrCreate does not truncate the file. If the delete above failed, a
                    // shorter new document would otherwise leave the tail of the older file behind
                    // and produce invalid XML.
                    fileStream.SetLength(0);
                    // With a null encoding the writer produces UTF-8 and leaves the encoding
                    // attribute out of the XML declaration.
                    using (System.Xml.XmlTextWriter xmlWriter = new System.Xml.XmlTextWriter(fileStream, null))
                    {
                        xmlWriter.Formatting = System.Xml.Formatting.Indented;
                        xmlWriter.Indentation = 2;

                        #region   Write operations 

                        xmlWriter.WriteStartDocument();
                        // The resulting shape is a root element holding VisualStudioIntegration,
                        // which holds one empty element per version with integration and timestamp
                        // attributes. GetIntegrationInformation finds these elements by name at
                        // any depth.
                        xmlWriter.WriteStartElement("GhostDocSetup", string.Empty);
                        xmlWriter.WriteStartElement("VisualStudioIntegration", string.Empty);

                        // write VS2005 element 
                        xmlWriter.WriteStartElement("VS2005", string.Empty);
                        // For example, "1" gives integration="yes" and null gives "no" without any
                        // exception.
                        xmlWriter.WriteAttributeString("integration", vs2005Available != null && vs2005Available == "1" ? "yes" : "no");
                        xmlWriter.WriteAttributeString("timestamp", integrationTimestamp);
                        xmlWriter.WriteEndElement();

                        // write VS2008 element 
                        xmlWriter.WriteStartElement("VS2008", string.Empty);
                        xmlWriter.WriteAttributeString("integration", vs2008Available != null && vs2008Available == "1" ? "yes" : "no");
                        xmlWriter.WriteAttributeString("timestamp", integrationTimestamp);
                        xmlWriter.WriteEndElement();

                        // write VS2010 element 
                        xmlWriter.WriteStartElement("VS2010", string.Empty);
                        xmlWriter.WriteAttributeString("integration", vs2010Available != null && vs2010Available == "1" ? "yes" : "no");
                        xmlWriter.WriteAttributeString("timestamp", integrationTimestamp);
                        xmlWriter.WriteEndElement();

                        // write VS2012 element 
                        xmlWriter.WriteStartElement("VS2012", string.Empty);
                        xmlWriter.WriteAttributeString("integration", vs2012Available != null && vs2012Available == "1" ? "yes" : "no");
                        xmlWriter.WriteAttributeString("timestamp", integrationTimestamp);
                        xmlWriter.WriteEndElement();

                        // write VS2013 element 
                        xmlWriter.WriteStartElement("VS2013", string.Empty);
                        xmlWriter.WriteAttributeString("integration", vs2013Available != null && vs2013Available == "1" ? "yes" : "no");
                        xmlWriter.WriteAttributeString("timestamp", integrationTimestamp);
                        xmlWriter.WriteEndElement();

                        // write VS2014 element 
                        xmlWriter.WriteStartElement("VS2014", string.Empty);
                        xmlWriter.WriteAttributeString("integration", vs2014Available != null && vs2014Available == "1" ? "yes" : "no");
                        xmlWriter.WriteAttributeString("timestamp", integrationTimestamp);
                        xmlWriter.WriteEndElement();

                        // write VS2015 element 
                        xmlWriter.WriteStartElement("VS2015", string.Empty);
                        xmlWriter.WriteAttributeString("integration", vs2015Available != null && vs2015Available == "1" ? "yes" : "no");
                        xmlWriter.WriteAttributeString("timestamp", integrationTimestamp);
                        xmlWriter.WriteEndElement();

                        // close elements and document 
                        xmlWriter.WriteEndElement();
                        // This closes the root element; the call just before it closed
                        // VisualStudioIntegration.
                        xmlWriter.WriteEndElement();
                        xmlWriter.WriteEndDocument();
                        xmlWriter.Flush();

                        #endregion
                    }
                }
            }
            catch (System.Exception ex)
            {
                // show error message 
                System.Windows.Forms.MessageBox.Show("CreateSetupConfigFile error: \"" + ex.Message + "\"", TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// visualStudioVersion is an internal version string such as "10.0". A value with no case,
        /// such as "13.0", leaves the output empty. A missing file, a missing element or attribute,
        /// or integration="yes" all give string.Empty. A missing file is only logged, but read and
        /// parse errors reach the caller.
        /// </summary>
        internal static void GetIntegrationInformation(
            string configFileName,
            string visualStudioVersion,
            out string VisualStudioIntegrationTimestamp)
        {
            // init output arguments 
            VisualStudioIntegrationTimestamp = string.Empty;

            // check does the configuration file exist 
            if (System.IO.File.Exists(configFileName))
            {
                // load configuration file 
                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                // A null resolver keeps the loader from fetching any external DTD or entity that
                // the file refers to.
                xmlDoc.XmlResolver = null;
                string configFileContent = string.Empty;

                // The whole file is read into a string first, so the file handle is closed before
                // the XML is parsed.
                using (System.IO.FileStream fileStream = new System.IO.FileStream(
                    configFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    using (System.IO.StreamReader streamReader = new System.IO.StreamReader(fileStream))
                    {
                        configFileContent = streamReader.ReadToEnd();
                    }
                }
                xmlDoc.LoadXml(configFileContent);
                if (xmlDoc != null)
                {
                    System.Xml.XmlNode xmlNode = null;
                    // For example, "11.0" selects //VS2012, "14.0" selects //VS2014 and "15.0"
                    // selects //VS2015. The leading // matches the element at any depth.
                    switch (visualStudioVersion)
                    {
                        case "8.0":
                            xmlNode = xmlDoc.SelectSingleNode("//VS2005");
                            break;

                        case "9.0":
                            xmlNode = xmlDoc.SelectSingleNode("//VS2008");
                            break;

                        case "10.0":
                            xmlNode = xmlDoc.SelectSingleNode("//VS2010");
                            break;

                        case "11.0":
                            xmlNode = xmlDoc.SelectSingleNode("//VS2012");
                            break;

                        case "12.0":
                            xmlNode = xmlDoc.SelectSingleNode("//VS2013");
                            break;

                        case "14.0":
                            xmlNode = xmlDoc.SelectSingleNode("//VS2014");
                            break;

                        case "15.0":
                            xmlNode = xmlDoc.SelectSingleNode("//VS2015");
                            break;
                    }
                    if (xmlNode != null)
                    {
                        if (xmlNode.Attributes["integration"] != null)
                        {
                            if (xmlNode.Attributes["timestamp"] != null)
                            {
                                string visualStudioIntegration = xmlNode.Attributes["integration"].Value;
                                // The timestamp is assigned before the flag check, so a "no" or
                                // any value other than "yes" leaves it in the output. For example,
                                // integration="no" with timestamp="T" returns T, while
                                // integration="yes" clears it to empty.
                                VisualStudioIntegrationTimestamp = xmlNode.Attributes["timestamp"].Value;
                                if (visualStudioIntegration != null)
                                {
                                    if (visualStudioIntegration == "yes")
                                    {
                                        VisualStudioIntegrationTimestamp = string.Empty;
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // A missing file is only logged, and the output stays at the empty string set at
                // the top.
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogHandler("GetIntegrationInformation: the \"" + configFileName + "\" setup configuration file is not exist");
            }
        }

        #endregion

        #region Setup methods 

        /// <summary>
        ///   The method returns the installation timestamp of this instance.
        /// </summary>
        internal static string GetInstallationTimestamp()
        {
            // The value name must match the one used by SetInstallationTimestamp, because the two
            // share this registry entry.
            return TalreLio.Core.Utils.RegistryAccess.GetStringRegistryValue(
                "InstallationTimestamp", null);
        }

        /// <summary>
        ///   The method sets the installation timestamp of this instance.
        /// </summary>
        internal static void SetInstallationTimestamp(string val)
        {
            // This writes the same registry value that GetInstallationTimestamp reads.
            TalreLio.Core.Utils.RegistryAccess.SetStringRegistryValue(
                "InstallationTimestamp", val);
        }

        /// <summary>
        ///   The method clears the integration timestamp of the specified element node of the setup configuration XML.
        /// </summary>
        private static void ClearConfigFileIntegrationTimestamp(System.Xml.XmlNode xmlNode)
        {
            // A null node is ignored. The change affects only the in-memory node, so the document
            // must be saved by its owner for the file to change.
            if (xmlNode != null)
            {
                xmlNode.Attributes["timestamp"].Value = string.Empty;
            }
        }
        #endregion
    }
}
