using System.Text.RegularExpressions;

namespace DocComments
{
    /// <summary>
    /// Stands for group.Value.
    /// </summary>
    internal static class InstanceHolder1235
    {
        public static string Invoke(Group group)
        {
            return group.Value;
        }
    }
}
