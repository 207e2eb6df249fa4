using System.Collections.Generic;
using System.Xml;

namespace DocComments
{
    /// <summary>
    /// The doc comments of an assembly's XML documentation file, by documentation id. The loaded
    /// files are kept in the cache the callers share.
    /// </summary>
    internal sealed class DocCommentIndex
    {
        private readonly XmlDocument document;

        public DocCommentIndex(Dictionary<string, XmlDocument> cache, string file)
        {
            if (!cache.TryGetValue(file, out document))
            {
                document = new XmlDocument();
                document.Load(file);
                cache[file] = document;
            }
        }

        /// <summary>
        /// The member element documenting the id ("M:N.Type.Method(System.Int32)"); null when the
        /// file does not document it.
        /// </summary>
        public string GetDocComments(string id)
        {
            foreach (XmlElement member in document.SelectNodes("/doc/members/member"))
            {
                if (member.GetAttribute("name") == id)
                {
                    return member.OuterXml;
                }
            }
            return null;
        }
    }
}
