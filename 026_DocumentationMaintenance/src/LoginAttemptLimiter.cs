using EnvDTE80;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for evt.DocComment.
    /// </summary>
    internal static class LoginAttemptLimiter
    {
        public static string Invoke(CodeEvent evt)
        {
            return evt.DocComment;
        }
    }
}
