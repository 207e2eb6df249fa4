using System.Text.RegularExpressions;

namespace DocComments
{
    /// <summary>
    /// Stands for groups[index].
    /// </summary>
    internal static class InstanceHolder1162
    {
        public static Group Invoke(GroupCollection groups, int index)
        {
            return groups[index];
        }
    }
}
