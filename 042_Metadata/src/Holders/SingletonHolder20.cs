using System;
using System.Reflection;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class SingletonHolder20
    {
        public static Type Invoke(EventInfo eventInfo)
        {
            return eventInfo.EventHandlerType;
        }
    }
}
