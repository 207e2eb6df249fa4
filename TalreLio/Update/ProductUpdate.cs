using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;

using TalreLio.Update.Gui;
using TalreLio.Update.WebReferences;
using TalreLio.Core.Utils;
using TalreLio.Core.ExceptionHandling;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.Update
{
    /// <summary>
	/// Does the update of the product from WS
	/// </summary>
	public static class ProductUpdate 
	{
		#region Methods and Functions

		/// <summary>
		/// Runs the Update window
		/// </summary>
		/// <param name="wsParameters">Parameters sent to the WS, separated by '|'; the first one is the current version</param>
		/// <param name="parentWindow">Parent Window</param>
        /// <param name="appIcon">The application icon</param>
        /// <param name="isSilent">if silent then message boxes will not be displayed (except for new versions)</param>
        /// <param name="dontCheckForUpdates">the changed value of this property when the dialog is closed</param>
        public static void Run(string wsParameters, WinWrapper parentWindow, Icon appIcon, bool isSilent, ref bool dontCheckForUpdates)
        {
            // The silent path shows the dialog only when an applicable and not skipped update was
            // found, and leaves dontCheckForUpdates unchanged. The on-demand path always shows the
            // dialog and copies its checkbox state back to the caller.
            if (isSilent)
            {
                NewVersionUpdate updateDetails = null;
                WebReferences.Update ws = null;

                if (!CheckForUpdates(wsParameters, ref updateDetails, ref ws))
                {
                    return;
                }

                using (ProductUpdateForm form = new ProductUpdateForm(wsParameters, updateDetails, ws, appIcon))
                {
                    DialogResult r = form.ShowDialog(parentWindow);
                }
            }
            else
            {
                using (ProductUpdateForm form = new ProductUpdateForm(wsParameters, appIcon, dontCheckForUpdates))
                {
                    DialogResult r = form.ShowDialog(parentWindow);
                    dontCheckForUpdates = form.DontCheckForUpdates;
                }                
            }
        }

        /// <summary>
        /// Returns true only when the service returned non-empty XML with a /ProductUpdate root,
        /// its version is higher than the installed one, and the stored skip choice does not match
        /// it. In that case updateDetails and ws are filled; on every false return updateDetails is
        /// null.
        /// </summary>
        private static bool CheckForUpdates(string wsParameters, ref NewVersionUpdate updateDetails, ref WebReferences.Update ws)
        {
            var exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
            //======Get informatia about the last version available
            string xmlContent = "";

            string version = "";

            try
            {
                // The installed version is taken from the first '|' separated field, the same
                // format sent to the service.
                version = wsParameters.Split('|')[0];

                // Only the filtered parameter string is written to the log, not the full one sent
                // to the service.
                exceptionService.LogHandler("Run WS CheckVersion with params: " + ParametersFilter(wsParameters));

                var productUpdateWs = new WebReferences.ProductUpdate();
                productUpdateWs.Proxy = ProxyHelper.GetProxy();
                // The whole parameter string is sent as UTF-16 bytes, since
                // UnicodeEncoding.Unicode is used.
                ws = productUpdateWs.CheckVersion(UnicodeEncoding.Unicode.GetBytes(wsParameters));

                if (ws != null)
                {
                    xmlContent = ws.UpdateXml;
                }
            }
            catch (Exception ex)
            {
                exceptionService.LogHandler("Finish without updating because of error during getting information from WS: " + ex.ToString());
                updateDetails = null;
                return false;
            }

            if (xmlContent == null || xmlContent.Length == 0)
            {
                updateDetails = null;
                return false;
            }

            //New version is not greater than the existing one (so there is no new version)
            if (!IsNewVersionGreaterThenExistingOne(version, xmlContent))
            {
                updateDetails = null;
                return false; //There is no new version
            }
            else if (ShouldSkipThisVersion(xmlContent))
            {
                updateDetails = null;
                return false;
            }

            updateDetails = null;

            var xml = string.Empty;
            try
            {
                if (xmlContent == null || xmlContent.Length == 0)
                {
                    exceptionService.LogHandler("Finished without updating. WS returned empty content.");
                    return false;
                }
                
                // The content goes through a temporary file and is read back before parsing. If
                // saving fails, xml stays empty, File.Exists returns false, and the method returns
                // false.
                xml = Path.GetTempFileName();
                FileUtilityService.SaveContentToFile(xml, xmlContent);
                exceptionService.LogHandler("Save update file content to file: \"" + xml + "\"");
            }
            catch (Exception ex)
            {
                exceptionService.LogExceptionHandler(ex);
                exceptionService.LogHandler("Finish without updating because of error during running update rules.");
            }

            //====Get the new version information
            if (File.Exists(xml))
            {
                string s;
                FileUtilityService.GetContentFromFile(xml, out s);

                if(s == null)
                {
                    exceptionService.LogHandler("CheckForUpdates xml = null");
                }

                if (s != null)
                {
                    exceptionService.LogHandler("CheckForUpdates xml = " + s);
                    // Surrounding double quotes are stripped before parsing, so content saved or
                    // read back in quoted form still loads.
                    s = s.Trim('"');

                    try
                    {
                        exceptionService.LogHandler("Loading xml content...");
                        XmlDocument doc = new XmlDocument();
                        // A null XmlResolver keeps external entities and DTDs in the service
                        // response from being fetched.
                        doc.XmlResolver = null;
                        doc.LoadXml(s);

	                    if (doc.LastChild != null)
	                    {
	                        exceptionService.LogHandler("Loaded xml content successfully.");

	                        XmlNode rootNode = doc.SelectSingleNode("/ProductUpdate");

	                        if (rootNode != null)
	                        {
	                            updateDetails = new NewVersionUpdate(rootNode);
	                            return true;
	                        }
	                    }
                    }
                    catch (System.Xml.XmlException)
                    {
                        if (s != null)
                        {
                            exceptionService.LogHandler("xml = \"" + s + "\"");
                        }
                    }
                    catch (Exception ex)
                    {
                        exceptionService.LogExceptionHandler(ex);
                    }
                    finally
                    {
                        // The temporary file is deleted whether parsing succeeds, fails or returns
                        // early with true.
                        try
                        {
                            File.Delete(xml);
                        }
                        catch (Exception ex)
                        {
                            exceptionService.LogExceptionHandler(ex);
                        }

                        exceptionService.LogHandler("CheckForUpdates finished.");
                    }

                }
            }

            return false;
        }

        /// <summary>
        /// Only a string with exactly five '|' separated fields is cut down to its first three; any
        /// other shape is returned unchanged.
        /// </summary>
        static string ParametersFilter(string parameters)
        {
            if (parameters != null && parameters.Length > 0)
            {
                string[] walls = parameters.Split('|');
                if (walls != null && walls.Length == 5)
                {
                    string s = string.Join("|", walls, 0, 3);
                    return s;
                }
            }

            return parameters;
        }

        private static bool IsNewVersionGreaterThenExistingOne(string version, string xmlResult)
        {
            var exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

            //check the version against the xml from the WS
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(xmlResult);

                if (doc.LastChild != null)
                {
                    XmlNode rootNode = doc.SelectSingleNode("/ProductUpdate");

                    if(rootNode != null)
                    {
                        NewVersionUpdate nvu = new NewVersionUpdate(rootNode);
                        // Any exception from comparing, such as a malformed version, is logged and
                        // treated as "not newer".
                        return nvu.CompareVersions(version) == 1;
                    }
                }
            }
            catch (XmlException)
            {
                if (xmlResult != null)
                {
                    exceptionService.LogHandler("IsNewVersionGreaterThenExistingOne xmlResult = \"" + xmlResult + "\"");
                }
            }
            catch (Exception ex)
            {
                exceptionService.LogExceptionHandler(ex);
            }

            return false;
        }

        private static bool ShouldSkipThisVersion(string xmlResult)
        {
            try
            {
                // The skip choice is read from the registry value "SkipVersion". It is matched
                // case-insensitively against the version after the "20" prefix has been applied,
                // so it must be stored in that same form to match.
                string skipVersion = RegistryAccess.GetStringRegistryValue("SkipVersion", null);

                if (skipVersion != null)
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.LoadXml(xmlResult);

                    if (doc.LastChild != null)
                    {
                        XmlNode rootNode = doc.SelectSingleNode("/ProductUpdate");

                        if(rootNode != null)
                        {
                            NewVersionUpdate nvu = new NewVersionUpdate(rootNode);

                            return string.Compare(skipVersion, nvu.VersionNumber, StringComparison.InvariantCultureIgnoreCase) ==
                                   0;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("ProductUpdate->ShouldSkipThisVersion: ", ex);
            }

            return false;
        }
        #endregion
    }

}
