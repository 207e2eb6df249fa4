/*
 * Turns editable wrapper divs in an XmlDocument into standalone code and alert blocks and attaches
 * edit and remove links to notes and highlight titles. Each block's contents get a new inner div
 * whose id is the wrapper's id plus a fresh GUID, and whose name is the wrapper's id. The block is
 * then moved next to its wrapper. Both wrapping methods check for code and alert blocks, so the
 * wrapper is dropped only by whichever method moves its last such child.
 */
using System;
using System.Xml;
using TalreLio.Core.Services;

namespace DocumentationMaintenance
{
    internal partial class HelpDocumentationBuilder : AbstractService
    {
        #region Other methods

        /// <summary>
        /// Moves each code block that is a direct child of a contenteditable div out of that div
        /// and wraps its contents in a uniquely identified div.
        /// </summary>
        private void WrapCodeBlocks(XmlDocument doc)
        {
            var code = doc.SelectNodes("//div[@contenteditable='true']/div[@class='code']");
            if (code != null)
            {
                // Walking backwards keeps the source order, because each block is inserted
                // directly after the wrapper: with blocks A, B in wrapper W, B gives W,B and then
                // A gives W,A,B.
                for (var i = code.Count - 1; i >= 0; i--)
                {
                    var e = code[i];
                    var parent = e.ParentNode;
                    if (parent != null)
                    {
                        // The wrapper must carry an id attribute, since .Value is read without a
                        // check.
                        var id = parent.Attributes.GetNamedItem("id").Value;
                        var old = parent.ParentNode;
                        if(old != null)
                        {
                            // For wrapper id "w1" the inner div gets id "w1_" plus 32 hex digits
                            // (GUID "N" format) and name "w1".
                            e.InnerXml = string.Format("<div id=\"{2}_{0}\" name=\"{2}\">{1}</div>", Guid.NewGuid().ToString("N"),
                                    e.InnerXml, id);
                            // e leaves its container and is placed after it. Once no code or alert
                            // block remains, the contenteditable wrapper and any other children it
                            // held are dropped.
                            old.InsertAfter(e, parent);
                            if (parent.SelectSingleNode("div[@class='code' or @class='alert']") == null)
                                old.RemoveChild(parent);
                        }
                    }                    
                }
            }
        }

        private void WrapAlertBlocks(XmlDocument doc)
        {
            var code = doc.SelectNodes("//div[@contenteditable='true']/div[@class='alert']");
            if (code != null)
            {
                for (var i = code.Count - 1; i >= 0; i--)
                {
                    var e = code[i];
                    var parent = e.ParentNode;
                    if (parent != null)
                    {
                        var id = parent.Attributes.GetNamedItem("id").Value;
                        var old = parent.ParentNode;
                        if (old != null)
                        {
                            // This id is kept in a variable because the edit and remove links
                            // below must point at the same inner div.
                            var newId = Guid.NewGuid().ToString("N");
                            newId = string.Format("{0}_{1}", id, newId);

                            e.InnerXml = string.Format("<div id=\"{0}\" name=\"{2}\">{1}</div>", newId,
                                    e.InnerXml, id);
                            old.InsertAfter(e, parent);
                            if (parent.SelectSingleNode("div[@class='code' or @class='alert']") == null)
                                old.RemoveChild(parent);

                            var icons = doc.CreateDocumentFragment();
                            // &lt;c&gt; stays escaped because InnerXml is parsed as XML. The title
                            // then reads "Edit <c> note".
                            icons.InnerXml =
                                $" <a class=\"IconEditEncoded\" title=\"Edit &lt;c&gt; note\" href=\"edit:note:{newId}\"></a><a class=\"IconDeleteEncoded\" title=\"Delete &lt;c&gt; note\" href=\"remove:note:{newId}\"></a>";
                            // The links are appended after the new inner div, so they sit inside
                            // the alert block but outside the element they target.
                            e.AppendChild(icons);
                        }
                    }
                }
            }
        }

        private void AddHighlightTitleActions(XmlDocument doc)
        {
            var code = doc.SelectNodes("//div[@class='highlight-title']");
            if (code != null)
            {
                foreach (XmlNode e in code)
                {
                    var parent = e.ParentNode;
                    // Titles whose parent has no id are left unchanged, since the links need that
                    // id as their target.
                    if (parent?.Attributes.GetNamedItem("id") != null)
                    {
                        e.InnerXml = e.InnerXml +
                            $" <a class=\"IconEditEncoded\" title=\"Edit &lt;c&gt; tag\" href=\"edit:code:{parent.Attributes.GetNamedItem("id").Value}\"></a><a class=\"IconDeleteEncoded\" title=\"Delete &lt;c&gt; tag\" href=\"remove:code:{parent.Attributes.GetNamedItem("id").Value}\"></a>";
                    }
                }
            }
        }
        #endregion
    }
}
