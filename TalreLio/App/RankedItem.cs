/*
 * Holds a labelled item sorted only by its internal SortKey through non-generic IComparable;
 * Weight and Rank don't affect order, and ToString shows Label.
 */
using System;

namespace App
{
    internal class RankedItem : IComparable
        {
            int sortKey;
            int weight;
            int rank;
            /// <summary>
            /// Text fields start empty, so they read as non-null unless a caller assigns null.
            /// </summary>
            string name = string.Empty;
            string category = string.Empty;
            string label = string.Empty;

            public RankedItem()
            {
            }

            public int CompareTo(object obj)
            {
                // Keys 3 versus 7 give a negative result, so items sort ascending; obj must be a
                // RankedItem or the cast throws.
                int key = SortKey;
                return key.CompareTo(((RankedItem)obj).SortKey);
            }

            public string Name { get { return name; } set { name = value; } }
            public int Rank { get { return rank; } set { rank = value; } }
            public string Category { get { return category; } set { category = value; } }
            public string Label { get { return label; } set { label = value; } }
            internal int SortKey { get { return sortKey; } set { sortKey = value; } }
            internal int Weight { get { return weight; } set { weight = value; } }

            public override string ToString()
            {
                return label;
            }
        }
}
