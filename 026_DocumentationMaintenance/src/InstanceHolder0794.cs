using EnvDTE;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for typeRef.Rank.
    /// </summary>
    internal static class InstanceHolder0794
    {
        public static int GetRank(CodeTypeRef typeRef)
        {
            return typeRef.Rank;
        }
    }
}
