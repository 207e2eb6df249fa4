using System.Collections.Generic;

namespace TalreLio.Parser.TypeScript.TSObjectModel
{
    /// <summary>
    /// A JSDoc comment block attached to a node: its comment text and tags.
    /// </summary>
    public class JsDoc : TSNode
    {
        public string comment;
        public List<Tag> tags;
    }
}
