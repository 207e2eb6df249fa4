// Stand-in for Sandcastle's BuildComponent (the help compiler's topic build step, an outside program not on this
// machine): a step made from its configuration node that transforms a topic document. The stand-in's steps leave the
// document as it is.
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace DocComments
{
    public class DocumentTransform
    {
        private static readonly Dictionary<string, object> SharedCache = new Dictionary<string, object>();

        public DocumentTransform(DocumentContext context, XPathNavigator configuration)
        {
        }

        /// <summary>The data the steps share across topics (the index caches).</summary>
        public static Dictionary<string, object> GetSharedCache()
        {
            return SharedCache;
        }

        public virtual void Apply(XmlDocument document, string key)
        {
        }
    }
}
