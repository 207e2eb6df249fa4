using System;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// The <see cref="ClassType"/> is used for the enumeration of the different
    /// types the <see cref="CodeObjectModel"/> supports in maintaining 
    /// valid unit's classes contents.
    /// </summary>
    public enum ClassType
    {
        /// <summary>
        /// The class is normal (reference) type.
        /// </summary>
        Class,

        /// <summary>
        /// The class is an enum.
        /// </summary>
        Enum,

        /// <summary>
        /// The class is an interface.
        /// </summary>
        Interface,

        /// <summary>
        /// The class is a value (struct) type.
        /// </summary>
        Struct,

        /// <summary>
        /// The class is a delegate.
        /// </summary>
        Delegate,

        /// <summary>
        /// The class is a <c>System</c> class.
        /// </summary>
        SystemClass,

        /// <summary>
        /// The class is module (only available in Visual Basic code).
        /// </summary>
        Module,

        /// <summary>
        /// The class is a Type Parameter.
        /// </summary>
        TypeParameter
    }
}
