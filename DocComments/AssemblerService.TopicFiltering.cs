/*
 * Removes empty namespace entries from one documentation XML file and drops their topics from a
 * second file, and also checks lengths of generated file names. CollectApiIds makes two streaming
 * passes over a file. The first gathers every api id, and the second copies nodes to a temporary
 * file through CopyNode while TryProcessApiElement picks namespace api elements to skip.
 * RemoveUnlistedTopics runs that pass and then deletes the matching topic entries with XPath.
 * Other helpers count listed api topics, run a file check with error reporting and build a
 * comma-separated output format list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;

namespace DocComments
{
    /// <summary>
    /// A class that modifies the Sandcastle files, to fit our requirement.
    /// </summary>
    partial class AssemblerService : AbstractService
    {
        /// <summary>
        /// Fills codeTopics with the ids of namespace api elements whose member elements reference
        /// no api id present in tocFile. If any are found, it rewrites tocFile from a copy that
        /// leaves those elements out; otherwise the file is untouched.
        /// </summary>
        private static void CollectApiIds(string tocFile, out Dictionary<string, string> codeTopics)
        {
            codeTopics = new Dictionary<string, string>(10);

            //this file will hold the text of the temporary toc file
            string tempFile = Path.GetTempFileName();
            // Used as a set: only the keys matter, and every value is null.
            Dictionary<string, string> idDictionary = new Dictionary<string, string>(1000);

            #region Collect api ids

            // First pass: every api element's id goes into the set, and repeated ids are stored
            // once. The second pass needs the complete set before any namespace can be judged.
            using (XmlReader reader = XmlReader.Create(tocFile))
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        switch (reader.Name)
                        {
                            case "api":
                                if (reader.HasAttributes)
                                {
                                    if (reader.GetAttribute("id") != null)
                                    {
                                        string topicName = reader.GetAttribute("id");
                                        if (!idDictionary.ContainsKey(topicName))
                                            idDictionary.Add(topicName, null);
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            #endregion

            #region Write reduced toc file to temporary file

            // Second pass: nodes are streamed into the temporary file one at a time, so the file
            // never has to be loaded into a DOM. A resolver of null keeps the reader from fetching
            // external resources.
            using (XmlTextReader xmlReader = new XmlTextReader(tocFile) { XmlResolver = null })
            using (ElementAwareXmlTextReader elementReader = new ElementAwareXmlTextReader(xmlReader))
            using (XmlWriter writer = XmlWriter.Create(tempFile))
            {
                while (elementReader.Read())
                {
                    if (elementReader.NodeType == XmlNodeType.Element)
                    {
                        if (elementReader.Name == "api")
                        {
                            // The api element is registered with the wrapping reader before
                            // TryProcessApiElement moves it into the element's subtree.
                            // Afterwards, a pop follows success and a discard follows failure.
                            elementReader.PushCurrentElement("api");
                            // On success the element counts as collected and the loop continues
                            // without calling CopyNode.
                            if (TryProcessApiElement(elementReader, codeTopics, idDictionary))
                            {
                                elementReader.PopCurrentElement("api");
                                continue;
                            }
                            // A rejected api element goes on to CopyNode like any other node.
                            elementReader.DiscardCurrentElement("api");


                            CopyNode(elementReader, writer);
                        }
                        else
                        {
                            CopyNode(elementReader, writer);
                        }
                    }
                    else
                    {
                        CopyNode(elementReader, writer);
                    }
                }
                elementReader.Close();
                writer.Flush();
                writer.Close();
            }
            #endregion

            //write to file if there were elements found.
            if (codeTopics.Count > 0)
                File.Copy(tempFile, tocFile, true);

            // The temporary file is deleted after any replacement, so tocFile itself holds the
            // reduced result.
            File.Delete(tempFile);
        }
        

        /// <summary>
        /// Returns true only when the reader reaches the api element's closing tag. Before that
        /// point, no apidata may carry a group other than "namespace" and no element child may name
        /// an api id in idDictionary. An api element with no apidata at all also qualifies. An
        /// empty api element produces no EndElement, so it returns false.
        /// </summary>
        private static bool TryProcessApiElement(XmlReader reader, Dictionary<string, string> codeTopics, Dictionary<string, string> idDictionary)
        {
            int elementLevel = 0;
            // Reading the subtree advances the outer reader too. Disposing it leaves the outer
            // reader at the end of the api element.
            using (XmlReader subTree = reader.ReadSubtree())
            {
                string topicId = string.Empty;
                // The id is taken from the outer reader before the subtree's first Read, while it
                // still sits on the api start tag. A missing id leaves the empty string as the
                // key.
                if (reader.HasAttributes)
                {
                    if (reader.GetAttribute("id") != null)
                    {
                        topicId = reader.GetAttribute("id");
                    }
                }
                while (subTree.Read())
                {
                    if (subTree.NodeType == XmlNodeType.Element)
                    {
                        if (subTree.Name == "apidata")
                        {
                            string group = subTree.GetAttribute("group");
                            if (group == null || group != "namespace")
                                return false;
                        }
                    }
                    if (subTree.NodeType == XmlNodeType.Element)
                    {
                        if (subTree.Name == "element")
                        {
                            // Element children without an api attribute are ignored rather than
                            // rejecting the namespace.
                            if (!subTree.HasAttributes || subTree.GetAttribute("api") == null)
                                continue;

                            // Any member still listed in the file means the namespace has content,
                            // so it is kept.
                            if (idDictionary.ContainsKey(subTree.GetAttribute("api")))
                                return false;
                        }
                    }
                    if (subTree.NodeType == XmlNodeType.EndElement)
                    {
                        // elementLevel stays 0, so the first api end tag the subtree reports ends
                        // the check.
                        if ((subTree.Name == "api") && (elementLevel == 0))
                        {
                            if (!codeTopics.ContainsKey(topicId))
                                codeTopics.Add(topicId, string.Empty);
                            return true;
                        }
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Returns true when the longest file name under any api element would be too long as an
        /// .htm file. The first test is the bare name plus ".htm" at 248 characters or more. The
        /// second is the full path apiFile's directory\html\name.htm at 260 or more.
        /// </summary>
        private bool IsPathTooLong(string apiFile)
        {
            List<string> codeTopics = new List<string>(100);

            #region Read in the file names of the api topics

            // The writer produces no output here, and the temporary file is deleted right after
            // the pass.
            string tempFile = Path.GetTempFileName();
            using (XmlTextReader xmlReader = new XmlTextReader(apiFile) { XmlResolver = null })
            using (ElementAwareXmlTextReader elementReader = new ElementAwareXmlTextReader(xmlReader))
            using (XmlWriter writer = XmlWriter.Create(tempFile))
            {
                while (elementReader.Read())
                {
                    if (elementReader.NodeType == XmlNodeType.Element)
                    {
                        if (elementReader.Name == "api")
                        {
                            CollectFileNames(elementReader, codeTopics);
                        }
                    }
                }
                elementReader.Close();
                writer.Flush();
                writer.Close();
            }
            File.Delete(tempFile);

            #endregion

            if (codeTopics.Count > 0)
            {
                string[] topicNames = codeTopics.ToArray();
                // LengthComparer sorts longest first, so index 0 holds the longest name. For
                // example, a 245-character name gives 245 + 4 = 249, which is at least 248, so the
                // method returns true.
                Array.Sort(topicNames, new LengthComparer());

                if (topicNames[0].Length + ".htm".Length >= 248)
                    return true;
                string temp = Path.Combine(Path.Combine(Path.GetDirectoryName(apiFile), "html"), topicNames[0] + ".htm");
                if (temp.Length >= 260)
                    return true;
            }

            return false;

        }


        /// <summary>
        /// Runs the two-pass filter on hxtFileNameTmp, which may rewrite that file. It then deletes
        /// the topic whose id matches each collected namespace id from hxtFileName.
        /// </summary>
        private void RemoveUnlistedTopics(String hxtFileName, String hxtFileNameTmp)
        {
            Dictionary<string, string> codeTopics = new Dictionary<string, string>();
            CollectApiIds(hxtFileNameTmp, out codeTopics);
            XmlDocument doc = LoadDocumentFromFile(hxtFileName);

            //Update the toc to create a new reduced version of the toc without the now written topics
            if (codeTopics.Count > 0)
            {

                XPathNavigator navigator = doc.CreateNavigator();
                if (navigator != null)
                {
                    foreach (string topicId in codeTopics.Keys)
                    {
                        // SelectSingleNode removes at most one topic per id. Ids with no matching
                        // topic are skipped.
                        XPathNavigator api = navigator.SelectSingleNode(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                                                                                "/topics/topic[@id=\"{0}\"]",
                                                                                                                new object[] { topicId }));
                        if (api != null)
                            api.DeleteSelf();
                    }
                }

                // hxtFileName is saved only when at least one namespace was collected, even if no
                // topic matched.
                doc.Save(hxtFileName);
            }
        }


        /// <summary>
        /// Appends the non-empty name attribute of every file element in the api subtree.
        /// Duplicates are kept.
        /// </summary>
        private static void CollectFileNames(XmlReader reader, List<string> codeTopics)
        {
            using (XmlReader subTree = reader.ReadSubtree())
            {
                while (subTree.Read())
                {
                    if (subTree.NodeType == XmlNodeType.Element)
                    {
                        switch (subTree.Name)
                        {
                            case "file":
                                string topic = subTree.GetAttribute("name");
                                if (!string.IsNullOrEmpty(topic)) 
                                    codeTopics.Add(topic);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Counts every api in total. removed grows only when its api attribute matches an api id
        /// under /reflection/apis.
        /// </summary>
        private static void CountApiTopics(XPathNavigator api, ref int total, ref int removed)
        {
            ++total;
            // An absent attribute yields an empty string here, so the lookup below still runs,
            // using an empty id.
            string topicId = api.GetAttribute("api", string.Empty);
            if (topicId != null)
            {
                // The path is absolute, so it searches the whole document, not just below the
                // current node.
                if (api.SelectSingleNode(string.Format(System.Globalization.CultureInfo.InvariantCulture, "/reflection/apis/api[@id=\"{0}\"]", new object[] { topicId })) != null)
                    ++removed;
            }
        }


        #region Working on topics

        /// <summary>
        /// Returns true when TransformHelper.Divide completes. On any exception it logs the error,
        /// shows the message in an exclamation dialog and returns false.
        /// </summary>
        private bool TryCheckFile(string apidefinition)
        {
            try
            {
                TransformHelper.Divide(apidefinition);
                return true;
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler(ex);
                IMessageService ms = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
                ms.ShowExclamation(ex.Message, TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName);
            }
            return false;
        }

        /// <summary>
        /// Writes the reader's current node only; children and end tags arrive as later nodes on
        /// later calls. Node types not listed below are dropped.
        /// </summary>
        private static void CopyNode(XmlReader reader, XmlWriter writer)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }
            switch (reader.NodeType)
            {
                case XmlNodeType.Element:
                    writer.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);
                    writer.WriteAttributes(reader, true);
                    // An empty element has no EndElement node to come, so it is closed here. A
                    // non-empty one stays open until its EndElement is copied.
                    if (reader.IsEmptyElement)
                    {
                        writer.WriteEndElement();
                        break;
                    }
                    break;
                case XmlNodeType.Text:
                    writer.WriteString(reader.Value);
                    break;
                case XmlNodeType.Whitespace:
                case XmlNodeType.SignificantWhitespace:
                    writer.WriteWhitespace(reader.Value);
                    break;
                case XmlNodeType.CDATA:
                    writer.WriteCData(reader.Value);
                    break;
                case XmlNodeType.EntityReference:
                    writer.WriteEntityRef(reader.Name);
                    break;
                case XmlNodeType.ProcessingInstruction:
                case XmlNodeType.XmlDeclaration:
                    // For an XML declaration, reader.Name is "xml", so the declaration is written
                    // back as a processing instruction with that name.
                    writer.WriteProcessingInstruction(reader.Name, reader.Value);
                    break;
                case XmlNodeType.DocumentType:
                    writer.WriteDocType(reader.Name, reader.GetAttribute("PUBLIC"), reader.GetAttribute("SYSTEM"), reader.Value);
                    break;
                case XmlNodeType.Comment:
                    writer.WriteComment(reader.Value);
                    break;
                case XmlNodeType.EndElement:
                    // A full end tag is written, so an element that had no content is still
                    // written with a separate end tag.
                    writer.WriteFullEndElement();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Joins the selected format names with commas in a fixed order. For example, mshelp2 and
        /// web alone give "MSHelp2,Website", and all false gives an empty string.
        /// </summary>
        private static string BuildOutputFormats(bool mshelp1, bool mshelp2, bool mshelp, bool web)
        {
            StringBuilder formats = new StringBuilder(20);
            if (mshelp1)
            {
                formats.Append("HtmlHelp1");
            }

            if (mshelp2)
            {
                if (formats.Length > 0)
                    formats.Append(",");
                formats.Append("MSHelp2");
            }

            if (mshelp)
            {
                if (formats.Length > 0)
                    formats.Append(",");
                formats.Append("MSHelpViewer");
            }

            if (web)
            {
                if (formats.Length > 0)
                    formats.Append(",");
                formats.Append("Website");
            }

            return formats.ToString();
        }
        
        #endregion

        /// <summary>
        /// Orders objects by the length of their string form, longest first. Equal lengths compare
        /// as equal, so Array.Sort leaves their relative order unspecified.
        /// </summary>
        private class LengthComparer : IComparer
        {
            public int Compare(object x, object y)
            {
                return y.ToString().Length.CompareTo(x.ToString().Length);
            }
        }

        private partial class NonExpiringRemoteObject : MarshalByRefObject
        {
            public NonExpiringRemoteObject()
            {
            }

            /// <summary>
            /// Returning null gives a .NET remoting object an infinite lease, so a remote proxy to
            /// it does not expire.
            /// </summary>
            public override object InitializeLifetimeService()
            {
                return null;
            }
        }
    }
}
