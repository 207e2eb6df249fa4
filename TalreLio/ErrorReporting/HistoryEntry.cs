/*
 * Keeps history records in a growable array, along with one operation value. Add appends at the
 * end. When the array is full, Grow first copies the filled slots into an array ten slots longer
 * and then clears the old array. The indexer reads any slot of the backing array by position,
 * including unfilled slots, which hold null.
 */
namespace ErrorReporting
{
   using TalreLio.CodeObjectModel.Reflection;
   using System;

   internal sealed class HistoryEntry
   {
      private const int DefaultCapacity = 10;
      private HistoryRecord[] items;
      private int count;
      private HistoryItemOperation operation;

      public HistoryEntry() : this(10)
      {
      }

      /// <summary>
      /// The capacity is used as given. Zero works because Add grows before it writes, while a
      /// negative value makes the allocation throw.
      /// </summary>
      public HistoryEntry(int capacity)
      {
         this.items = new HistoryRecord[capacity];
      }

      public HistoryItemOperation Operation
      {
         get
         {
            return this.operation;
         }
         set
         {
            this.operation = value;
         }
      }

      public void Add(HistoryRecord record)
      {
         // Growth is checked before the write, so with capacity 10 the eleventh record resizes the
         // array to 20.
         if (this.count == this.items.Length)
         {
            this.Grow();
         }
         this.items[this.count] = record;
         this.count++;
      }

      public int Count
      {
         get
         {
            return this.count;
         }
      }

      public HistoryRecord this[int index]
      {
         get
         {
            return this.items[index];
         }
      }

      private void Grow()
      {
         // The array grows by a fixed step of ten rather than by doubling.
         HistoryRecord[] destinationArray = new HistoryRecord[this.items.Length + DefaultCapacity];
         Array.Copy(this.items, 0, destinationArray, 0, this.count);
         // ClearItems nulls every slot of the old array and drops it, so the copy must come first.
         this.ClearItems();
         this.items = destinationArray;
      }

      private void ClearItems()
      {
         if (this.items != null)
         {
            int num = this.items.Length;
            if (num > 0)
            {
               for (int i = 0; i < num; i++)
               {
                  this.items[i] = null;
               }
            }
            this.items = null;
         }
      }
   }
}
