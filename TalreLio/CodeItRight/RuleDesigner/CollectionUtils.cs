using System.Collections;

namespace TalreLio.CodeItRight.RuleDesigner
{
    /// <summary>
    /// Keeps a list in order as items are added.
    /// </summary>
    internal static class CollectionUtils
    {
        /// <summary>Inserts <paramref name="item"/> before the first item of <paramref name="list"/> that sorts after it.</summary>
        public static void InsertSorted(object item, IList list, IComparer comparer)
        {
            int index = 0;
            while (index < list.Count && comparer.Compare(list[index], item) <= 0)
            {
                index++;
            }

            list.Insert(index, item);
        }
    }
}
