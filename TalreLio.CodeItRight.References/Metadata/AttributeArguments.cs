using System.Collections.Generic;

namespace Metadata
{
    /// <summary>
    /// The arguments of a pseudo-attribute (DllImport, MarshalAs, ...), in the order they were added.
    /// </summary>
    internal sealed class AttributeArguments : List<AttributeArgument>
    {
    }
}
