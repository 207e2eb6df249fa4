/*
 * Merges rule entries from a new built-in profile into a user's rules-profile XML file.
 * UpdateProfile loads the file's root element and walks the updated rules marked New. It runs each
 * rule's FullName as an XPath query against both the built-in node and the loaded profile. It then
 * appends new elements or merges name mappings into a matching existing entry, and saves the file
 * in place. The static helpers share only the loaded profile's owner document, so every element
 * they create belongs to the document that gets saved.
 */
using System;
using System.Collections;
using System.Xml;

using RuleUpdates;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Rules;

namespace TalreLio.CodeItRight.UpdateCheck
{
    public sealed class ProfileUpdate
    {
        /// <summary>
        /// Keeps the path used both to load and later overwrite the profile; LoadProfileNode
        /// handles a null or empty path.
        /// </summary>
        public ProfileUpdate(string fileName, string name)
        {
            this.fileName = fileName;
            this.name = name;
        }

        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Defaults to true through its field initializer; nothing in this class reads it.
        /// </summary>
        public bool Update
        {
            get { return update; }
            set { update = value; }
        }

        public void UpdateProfile(XmlNode newBuiltInProfileNode, RuleUpdateCollection modifiedRulesCollection)
        {
            // An empty or null update list returns before the file is opened, so the file is left
            // untouched.
            if (modifiedRulesCollection == null) return;

            if (modifiedRulesCollection.Count <= 0) return;

            XmlNode xmlNode = LoadProfileNode(fileName);

            if (xmlNode == null) return;

            if (xmlNode.SelectNodes("NameMappings/NameMapping") == null) return;

            if (newBuiltInProfileNode == null) return;

            if (newBuiltInProfileNode.SelectNodes("NameMappings/NameMapping") == null) return;

            // New elements must come from the profile's own document for AppendChild to accept
            // them, and this same document is the one saved below.
            XmlDocument tempXmlDocument = xmlNode.OwnerDocument;

            for (int index = 0, count = modifiedRulesCollection.Count; index < count; index++)
            {
                RuleInfo modifiedRule = (RuleInfo) modifiedRulesCollection[index];

                // Only rules whose status is New are merged; all others are skipped.
                if (modifiedRule.Status != ActiveStatus.New) continue;

                // FullName is evaluated as an XPath expression relative to the built-in profile
                // node, and again below relative to the user's profile root.
                XmlNodeList xnlNewRulesToUpdate =
                    newBuiltInProfileNode.SelectNodes(modifiedRule.FullName);

                if (xnlNewRulesToUpdate == null) continue;

                if (xnlNewRulesToUpdate.Count <= 0) continue;

                XmlNodeList xnlOldRulesToUpdate = xmlNode.SelectNodes(modifiedRule.FullName);

                if (xnlOldRulesToUpdate == null || xnlOldRulesToUpdate.Count == 0)
                {

                    AddNewRules(tempXmlDocument, xmlNode, xnlNewRulesToUpdate);
                }
                else
                {
                    MergeRules(tempXmlDocument, xmlNode, xnlOldRulesToUpdate, xnlNewRulesToUpdate);
                }
            }

            // Once the loop has run, the file is rewritten even if no element was appended.
            tempXmlDocument.Save(fileName);
        }

        private static XmlNode LoadProfileNode(string profileFileName)
        {
            if (profileFileName == null) return null;

            if (profileFileName.Length <= 0) return null;

            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                // With no resolver, Load does not fetch external DTDs or entities referenced by
                // the profile.
                xmlDocument.XmlResolver = null;

                xmlDocument.Load(profileFileName);

                if (xmlDocument != null)
                {
                    // A document whose root has a different name yields null, so UpdateProfile
                    // stops without saving.
                    return xmlDocument.SelectSingleNode("/TalreLio.CodeItRight.RulesEngine.RulesProfile");
                }
            }
            catch (Exception ex)
            {
                // Load failures, such as a missing file or malformed XML, are logged, and null is
                // returned instead of rethrowing.
                UpdateCheckProgram.LogException(ex);
            }

            return null;
        }

        private static void AddNewRules(XmlDocument document, XmlNode parentNode, XmlNodeList newNodes)
        {
            // Each node's Name text becomes the element name and its Title text the content. For
            // example, Name "RuleA" and Title "Rule A" give RuleA with text "Rule A" under the
            // profile root. Both children are expected to exist.
            for (int index2 = newNodes.Count, index3 = 0; index3 < index2; index3++)
            {
                XmlNode xmlNode2 = newNodes[index3];

                AppendElement(document, parentNode, xmlNode2.SelectSingleNode("Name").InnerText,
                                                  xmlNode2.SelectSingleNode("Title").InnerText);
            }
        }

        private static void MergeRules(XmlDocument document, XmlNode parentNode, XmlNodeList oldNodes, XmlNodeList newNodes)
        {
            // Any empty or null list leaves the profile unchanged.
            if (newNodes == null) return;

            if (newNodes.Count <= 0) return;

            if (oldNodes == null) return;

            if (oldNodes.Count <= 0) return;

            for (int index2 = newNodes.Count, index3 = 0; index3 < index2; index3++)
            {
                var xmlNode2 = newNodes[index3];

                var xmlNode3 = FindMatchingNode(xmlNode2, oldNodes);

                if (xmlNode3 != null)
                {
                    // The returned mappings are appended to the matched old entry, not removed
                    // from it.
                    var nodesToRemoveFromOld = GetMissingNameMappings(xmlNode2, xmlNode3);

                    if (nodesToRemoveFromOld != null)
                    {
                        for (int index4 = nodesToRemoveFromOld.Count, index5 = 0; index5 < index4; index5++)
                        {
                            var xmlNode4 = (XmlNode) nodesToRemoveFromOld[index5];

                            var xmlNode5 = xmlNode3.SelectSingleNode(xmlNode4.SelectSingleNode("Name").InnerText);

                            // Checks again before appending, so a mapping name already present as
                            // a child is never added twice.
                            if (xmlNode5 == null)
                            {
                                AppendElement(document, xmlNode3,
                                                                  xmlNode4.SelectSingleNode("Name").InnerText,
                                                                  xmlNode4.SelectSingleNode("Title").InnerText);
                            }
                        }
                    }
                }
                else
                {
                    // No old entry has the same Name and Title, so the new entry is appended to
                    // the profile root in the same shape AddNewRules uses.
                    AppendElement(document, parentNode, xmlNode2.SelectSingleNode("Name").InnerText,
                                                      xmlNode2.SelectSingleNode("Title").InnerText);
                }
            }
        }

        /// <summary>
        /// Returns the first candidate whose Name and Title texts both equal the node's, ignoring
        /// case under the current culture; candidates lacking either child are skipped.
        /// </summary>
        private static XmlNode FindMatchingNode(XmlNode node, XmlNodeList candidates)
        {
            string str1 = null;

            string str2 = null;

            XmlNode xmlNode1 = node.SelectSingleNode("Name");

            if (xmlNode1 != null)
            {
                str1 = xmlNode1.InnerText;
            }

            XmlNode xmlNode2 = node.SelectSingleNode("Title");

            if (xmlNode2 != null)
            {
                str2 = xmlNode2.InnerText;
            }

            // If the node itself lacks Name or Title, nothing can match and null is returned.
            if (str1 != null && str2 != null)
            {
                for (int index2 = candidates.Count, index3 = 0; index3 < index2; index3++)
                {
                    XmlNode xmlNode3 = candidates[index3];

                    string str3 = null;

                    string str4 = null;

                    XmlNode xmlNode4 = xmlNode3.SelectSingleNode("Name");

                    if (xmlNode4 != null)
                    {
                        str3 = xmlNode4.InnerText;
                    }

                    XmlNode xmlNode5 = xmlNode3.SelectSingleNode("Title");

                    if (xmlNode5 != null)
                    {
                        str4 = xmlNode5.InnerText;
                    }

                    if (xmlNode4 != null && xmlNode5 != null)
                    {
                        // For example, node "Foo"/"Bar" matches candidate "FOO"/"bar", but not
                        // "Foo"/"Baz".
                        if (String.Compare(str1, str3, true, System.Globalization.CultureInfo.CurrentCulture) == 0)
                        {
                            if (String.Compare(str2, str4, true, System.Globalization.CultureInfo.CurrentCulture) == 0)
                            {
                                return xmlNode3;
                            }
                        }
                    }
                }
            }

            return null;
        }

        private static void AppendElement(XmlDocument document, XmlNode parentNode, string elementName, string elementText)
        {
            // CreateElement requires elementName to be a valid XML name and throws XmlException
            // otherwise, for example on a name containing a space.
            XmlElement xmlelement1 = document.CreateElement(elementName);
            xmlelement1.InnerText = elementText;
            parentNode.AppendChild(xmlelement1);
        }

        /// <summary>
        /// Collects each NameMapping under the source whose Name text selects no node in the
        /// target.
        /// </summary>
        private static ArrayList GetMissingNameMappings(XmlNode sourceNode, XmlNode targetNode)
        {
            ArrayList arraylist1 = new ArrayList();
            XmlNodeList xmlnodelist1 = sourceNode.SelectNodes("NameMappings/NameMapping");
            if (xmlnodelist1 != null)
            {
                for (int num1 = xmlnodelist1.Count, num2 = 0; num2 < num1; num2++)
                {
                    XmlNode xmlnode1 = xmlnodelist1[num2];
                    // The mapping's Name text is used as an XPath query relative to the target, so
                    // a child element of that name counts as present.
                    XmlNode xmlnode2 = targetNode.SelectSingleNode(xmlnode1.SelectSingleNode("Name").InnerText);
                    if (xmlnode2 == null)
                    {
                        arraylist1.Add(xmlnode1);
                    }
                }
            }
            // Always returns a list, empty when the source has no mappings or all are present.
            return arraylist1;
        }

        private string name;
        private string fileName;

        private bool update = true;
    }
}
