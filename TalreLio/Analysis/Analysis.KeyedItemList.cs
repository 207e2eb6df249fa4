/*
 * Keeps PendingChange items in insertion order and also lets each one be found by a string key.
 * The items live in an array that grows by ten slots at a time. A HashIndexDictionary maps every
 * key to its slot in that array. Both structures are created on the first add and are dropped by
 * Clear, so count is the only record of how many slots are in use.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;

namespace Analysis;

internal sealed class KeyedItemList
{
    /// <summary>
    /// Capacity starts at ten and rises by ten whenever it fills; for example, adding the eleventh
    /// new key grows the array from 10 to 20 slots.
    /// </summary>
    private const int GrowthStep = 10;

    private PendingChange[] items;

    private int count;

    private HashIndexDictionary indexes;

    public KeyedItemList()
    {
    }

    public void Add(string key, PendingChange item)
    {
        // Storage is created here again after Clear, because Clear sets both the array and the
        // index to null.
        if (count == 0)
        {
            items = new PendingChange[GrowthStep];
            indexes = new HashIndexDictionary();
        }
        else
        {
            int length = items.Length;
            if (count == length)
            {
                Grow();
            }
        }
        // A repeated key overwrites the item in its existing slot and leaves count unchanged, so
        // positions keep their first insertion order.
        if (indexes.Contains(key))
        {
            int index = indexes[key];
            items[index] = item;
            return;
        }
        indexes.Add(key, count);
        items[count] = item;
        count++;
    }

    public int GetCount()
    {
        return count;
    }

    public PendingChange this[int index]
    {
        get
        {
            if (items != null)
            {
                return items[index];
            }
            return null;
        }
    }

    public PendingChange this[string key]
    {
        get
        {
            if (indexes == null)
            {
                return null;
            }
            if (indexes.Contains(key) && items != null)
            {
                return items[indexes[key]];
            }
            return null;
        }
        set
        {
            // Before the first add, even a null value is stored; once storage exists, setting an
            // unknown key to null adds nothing.
            if (indexes == null)
            {
                Add(key, value);
            }
            else if (indexes.Contains(key))
            {
                items[indexes[key]] = value;
            }
            else if (value != null)
            {
                Add(key, value);
            }
        }
    }

    public void Clear()
    {
        ReleaseItems();
        indexes = null;
        count = 0;
    }

    private void Grow()
    {
        // Only the first count slots are copied into the new array; the old array is then emptied
        // by ReleaseItems.
        PendingChange[] array = new PendingChange[items.Length + GrowthStep];
        Array.Copy(items, 0, array, 0, count);
        ReleaseItems();
        items = array;
    }

    private void ReleaseItems()
    {
        if (items != null)
        {
            int length = items.Length;
            if (length > 0)
            {
                for (int i = 0; i < length; i++)
                {
                    items[i] = null;
                }
            }
            items = null;
        }
    }
}
