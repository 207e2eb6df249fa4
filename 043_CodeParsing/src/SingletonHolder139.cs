using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: the number of attribute sections.
    /// </summary>
    internal static class SingletonHolder139
    {
        public static int GetCount(AttributeSectionCollection sections)
        {
            return sections.Count;
        }

        public static int GetSize(AttributeSectionCollection sections)
        {
            return sections.Count;
        }
    }
}
