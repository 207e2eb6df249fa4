// Stand-in for one of Sandcastle's build components (the help compiler's topic build steps, an outside program not on
// this machine), as the help build configures it; it leaves the topic document as it is.
using System.Xml.XPath;

namespace DocComments
{
    public class ParameterTransform : DocumentTransform
    {
        public ParameterTransform(DocumentContext context, XPathNavigator configuration)
            : base(context, configuration)
        {
        }
    }
}
