using System.Text.RegularExpressions;

namespace DocComments
{
    /// <summary>
    /// Stands for groups[name].
    /// </summary>
    internal static class InstanceHolder0492
    {
        public static Group Invoke(GroupCollection groups, string name)
        {
            return groups[name];
        }
    }
}
