using EnvDTE;
using EnvDTE80;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for evt.GetStartPoint(part).
    /// </summary>
    internal static class Singleton134
    {
        public static TextPoint Invoke(CodeEvent evt, vsCMPart part)
        {
            return evt.GetStartPoint(part);
        }
    }
}
