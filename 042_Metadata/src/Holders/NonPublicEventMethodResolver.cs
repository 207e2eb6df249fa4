using System.Reflection;

namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class NonPublicEventMethodResolver
    {
        public static MethodInfo Invoke(EventInfo eventInfo, bool nonPublic)
        {
            return eventInfo.GetRemoveMethod(nonPublic);
        }
    }
}
