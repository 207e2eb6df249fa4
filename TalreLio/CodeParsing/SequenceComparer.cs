/*
 * Orders two sequences lexicographically. Each three-argument Compare walks both sequences in step
 * up to the shorter length and returns the first nonzero element comparison; if there is none, it
 * returns the difference in counts, so a proper prefix sorts first. The two-argument overloads
 * supply Comparer.Default and forward to the three-argument form of the same type. The typed
 * overloads repeat this loop for one collection type each, and the SortedList form compares stored
 * values in index order. A null sequence or comparer yields -1 rather than an exception, so
 * Compare(null, x) and Compare(x, null) both give -1.
 */
namespace CodeParsing
{
    using System;
    using System.Collections;

    using TalreLio.CodeObjectModel.Reflection;

    internal sealed class SequenceComparer
    {
        /// <summary>
        /// Private so the class cannot be instantiated; every member is static.
        /// </summary>
        private SequenceComparer() { }

        public static Int32 Compare(IList a, IList b)
        {
            // Comparer.Default orders elements through their IComparable implementation, and
            // compares strings using the current culture.
            return Compare(a, b, Comparer.Default);
        }

        public static Int32 Compare(IList a, IList b, IComparer c)
        {
            // The nested checks let a null a, b or c fall through to the final return of -1.
            if(a != null)
            {
                if(b != null)
                    if(c != null)
                    {
                        Int32 result;
                        // i holds the shorter count and j the index, so only positions present in
                        // both lists are visited; for a = [1, 5] and b = [1, 3, 9], i is 2, j = 0
                        // compares equal, and j = 1 compares 5 with 3 and returns a positive
                        // value.
                        for(Int32 i=a.Count < b.Count ? a.Count : b.Count, j=0; j<i; j++)
                        {
                            // A pair where either element is not IComparable, including a null
                            // element, is skipped as if equal; because && short-circuits, the
                            // comparer runs only when both checks pass.
                            if(a[j] is IComparable && b[j] is IComparable && 
                                (result = c.Compare(a[j], b[j]))!=0)
                                return result;
                        }

                        // Reached when every shared position compared equal or was skipped: [1, 2,
                        // 3] against [1, 2] gives 3 - 2 = 1, and equal lengths give 0. The
                        // magnitude is not limited to 1, so callers should test only the sign.
                        return a.Count - b.Count;
                    }
            }
            // Reached when a, b or c is null.
            return -1;
        }

        public static Int32 Compare(ClassCollection a, ClassCollection b)
        {
            // Casting to object makes this a reference null test that ignores any equality
            // operator the collection type might overload.
            if ((object)a != null && (object)b != null)
                return Compare(a, b, Comparer.Default);
            return -1;
        }

        public static Int32 Compare(ClassCollection a, ClassCollection b, IComparer c)
        {
            if((object)a != null)
                if ((object)b != null)
                    if (c != null)
                    {
                        Int32 result;
                        // Same lexicographic walk as the IList form, bounded by the shorter Count.
                        for (Int32 i = a.Count < b.Count ? a.Count : b.Count, j = 0; j < i; j++)
                        {
                            // Unlike the IList form, elements go to the comparer without an
                            // IComparable check, so with Comparer.Default a pair where neither
                            // element implements IComparable makes Compare throw
                            // ArgumentException.
                            if ((result = c.Compare(a[j], b[j])) != 0)
                                return result;
                        }

                        return a.Count - b.Count;
                    }

            return -1;
        }

        public static Int32 Compare(ReturnTypeCollection a, ReturnTypeCollection b)
        {
            // Returns -1 without calling the three-argument form when either collection is null.
            if ((object)a != null && (object)b != null)
                return Compare(a, b, Comparer.Default);
            return -1;
        }

        public static Int32 Compare(ReturnTypeCollection a, ReturnTypeCollection b, IComparer c)
        {
            if ((object)a != null)
                if ((object)b != null)
                    if (c != null)
                    {
                        Int32 result;
                        for (Int32 i = a.Count < b.Count ? a.Count : b.Count, j = 0; j < i; j++)
                        {
                            if ((result = c.Compare(a[j], b[j])) != 0)
                                return result;
                        }

                        return a.Count - b.Count;
                    }

            return -1;
        }

        public static Int32 Compare(ConstantCollection a, ConstantCollection b)
        {
            // Null collections give -1 here, matching the three-argument form's own null result.
            if ((object)a != null && (object)b != null)
                return Compare(a, b, Comparer.Default);
            return -1;
        }

        public static Int32 Compare(ConstantCollection a, ConstantCollection b, IComparer c)
        {
            if ((object)a != null)
                if ((object)b != null)
                    if (c != null)
                    {
                        Int32 result;
                        for (Int32 i = a.Count < b.Count ? a.Count : b.Count, j = 0; j < i; j++)
                        {
                            if ((result = c.Compare(a[j], b[j])) != 0)
                                return result;
                        }

                        return a.Count - b.Count;
                    }

            return -1;
        }

        public static Int32 Compare(EventCollection a, EventCollection b)
        {
            // Same null guard and forwarding as the other two-argument overloads.
            if ((object)a != null && (object)b != null)
                return Compare(a, b, Comparer.Default);
            return -1;
        }

        public static Int32 Compare(EventCollection a, EventCollection b, IComparer c)
        {
            if ((object)a != null)
                if ((object)b != null)
                    if (c != null)
                    {
                        Int32 result;
                        for (Int32 i = a.Count < b.Count ? a.Count : b.Count, j = 0; j < i; j++)
                        {
                            if ((result = c.Compare(a[j], b[j])) != 0)
                                return result;
                        }

                        return a.Count - b.Count;
                    }

            return -1;
        }

        public static Int32 Compare(FieldCollection a, FieldCollection b)
        {
            // There is no null check here, but the three-argument form returns -1 for a null
            // collection, so the result is the same as in the guarded overloads.
            return Compare(a, b, Comparer.Default);
        }

        public static Int32 Compare(FieldCollection a, FieldCollection b, IComparer c)
        {
            if ((object)a != null)
                if ((object)b != null)
                    if (c != null)
                    {
                        Int32 result;
                        for (Int32 i = a.Count < b.Count ? a.Count : b.Count, j = 0; j < i; j++)
                        {
                            if ((result = c.Compare(a[j], b[j])) != 0)
                                return result;
                        }

                        return a.Count - b.Count;
                    }

            return -1;
        }

        public static Int32 Compare(IndexerCollection a, IndexerCollection b)
        {
            // Forwards unguarded like the FieldCollection overload; a null collection still ends
            // at -1 in the three-argument form.
            return Compare(a, b, Comparer.Default);
        }

        public static Int32 Compare(IndexerCollection a, IndexerCollection b, IComparer c)
        {
            if ((object)a != null)
                if ((object)b != null)
                    if (c != null)
                    {
                        Int32 result;
                        for (Int32 i = a.Count < b.Count ? a.Count : b.Count, j = 0; j < i; j++)
                        {
                            if ((result = c.Compare(a[j], b[j])) != 0)
                                return result;
                        }

                        return a.Count - b.Count;
                    }

            return -1;
        }

        public static Int32 Compare(MethodCollection a, MethodCollection b)
        {
            // Same null guard before forwarding with the default comparer.
            if ((object)a != null && (object)b != null)
                return Compare(a, b, Comparer.Default);
            return -1;
        }

        public static Int32 Compare(MethodCollection a, MethodCollection b, IComparer c)
        {
            if ((object)a != null)
                if ((object)b != null)
                    if (c != null)
                    {
                        Int32 result;
                        for (Int32 i = a.Count < b.Count ? a.Count : b.Count, j = 0; j < i; j++)
                        {
                            // The first unequal element decides the order, and later elements are
                            // never compared.
                            if ((result = c.Compare(a[j], b[j])) != 0)
                                return result;
                        }

                        return a.Count - b.Count;
                    }

            return -1;
        }

        public static Int32 Compare(PropertyCollection a, PropertyCollection b)
        {
            // Same null guard and forwarding as the other two-argument overloads.
            if ((object)a != null && (object)b != null)
                return Compare(a, b, Comparer.Default);
            return -1;
        }

        public static Int32 Compare(PropertyCollection a, PropertyCollection b, IComparer c)
        {
            if ((object)a != null)
                if ((object)b != null)
                    if (c != null)
                    {
                        Int32 result;
                        for (Int32 i = a.Count < b.Count ? a.Count : b.Count, j = 0; j < i; j++)
                        {
                            if ((result = c.Compare(a[j], b[j])) != 0)
                                return result;
                        }

                        return a.Count - b.Count;
                    }

            return -1;
        }

        public static Int32 Compare(ExpressionCollection a, ExpressionCollection b)
        {
            // Same pattern for expression sequences: -1 on null, otherwise the default comparer.
            if ((object)a != null && (object)b != null)
                return Compare(a, b, Comparer.Default);
            return -1;
        }

        public static Int32 Compare(ExpressionCollection a, ExpressionCollection b, IComparer c)
        {
            if ((object)a != null)
                if ((object)b != null)
                    if (c != null)
                    {
                        Int32 result;
                        for (Int32 i = a.Count < b.Count ? a.Count : b.Count, j = 0; j < i; j++)
                        {
                            if ((result = c.Compare(a[j], b[j])) != 0)
                                return result;
                        }

                        return a.Count - b.Count;
                    }

            return -1;
        }

        public static Int32 Compare(SortedList a, SortedList b)
        {
            // Neither check needs a cast because SortedList does not overload ==.
            if (a != null && b != null)
                return Compare(a, b, Comparer.Default);
            return -1;
        }

        public static Int32 Compare(SortedList a, SortedList b, IComparer c)
        {
            if (a != null)
                if (b != null)
                    if (c != null)
                    {
                        Int32 result;
                        // Positions run from 0 to the smaller Count minus one; two lists of 2 and
                        // 4 entries compare indexes 0 and 1 only.
                        for (Int32 i = a.Count < b.Count ? a.Count : b.Count, j = 0; j < i; j++)
                        {
                            // GetByIndex returns values in the list's key-sorted order, so this
                            // compares the values as ordered by their keys; the keys themselves
                            // are never compared.
                            if ((result = c.Compare(a.GetByIndex(j), b.GetByIndex(j))) != 0)
                                return result;
                        }

                        // When all shared values are equal, the count difference decides: 2
                        // entries against 4 gives -2.
                        return a.Count - b.Count;
                    }

            return -1;
        }
    }
}
