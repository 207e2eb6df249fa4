using Microsoft.VisualStudio;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for ErrorHandler.ThrowOnFailure(hr).
    /// </summary>
    internal static class FeatureToggleRegistry
    {
        public static int CheckResult(int hr)
        {
            return ErrorHandler.ThrowOnFailure(hr);
        }
    }
}
