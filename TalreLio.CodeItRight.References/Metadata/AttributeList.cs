using System.Collections.Generic;

namespace Metadata
{
    /// <summary>
    /// The nodes one data-file node holds (attributes, parameters, members), written in order.
    /// </summary>
    internal sealed class AttributeList : List<IBinaryWritable>
    {
    }
}
