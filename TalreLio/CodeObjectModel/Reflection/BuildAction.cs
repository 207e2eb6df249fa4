using System;
using System.Runtime.InteropServices;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// This enum defines the setting of an item's build actions (Properties-&gt;Build Action).
    /// </summary>
    [ComVisibleAttribute(true)]
    public enum BuildAction
    {
        /// <summary>
        /// Not defined.
        /// </summary>
        None = 0,

        /// <summary>
        /// Equal to 'Compile'.
        /// </summary>
        Compile = 1,

        /// <summary>
        /// Equal to 'Content'.
        /// </summary>
        Content = 2,

        /// <summary>
        /// Equal to 'Embedded Resource'.
        /// </summary>
        EmbeddedResource = 3
    }
}
