using TalreLio.Core;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Constants.CompanyShortName.
    /// </summary>
    internal static class InstanceHolder052
    {
        public static string GetCompanyName()
        {
            return Constants.CompanyShortName;
        }
    }
}
