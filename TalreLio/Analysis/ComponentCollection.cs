/*
 * Stores grid rule handlers in an insertion-ordered array, with a Hashtable mapping each uint key
 * to its array slot, so key lookups go through the table and then index the array. Storage is
 * created by the first Add and doubles when full. Clear disposes each stored handler and returns
 * the collection to its empty state.
 */
using System.Collections;
using System.ComponentModel;
using System;

namespace Analysis
{
	internal sealed class ComponentCollection
	{
		private const int InitialCapacity = 10;
		private GridRuleHandlerBase[] items;
		private int count;
		private Hashtable indexLookup;

		public ComponentCollection()
		{
		}

	    public ComponentCollection(int capacity)
		{
			items = new GridRuleHandlerBase[capacity];
		}
		
		internal GridRuleHandlerBase[] Items
		{
			get { return items; }
		}
		
		public bool ContainsKey(uint key)
		{
			if (indexLookup == null) {
				return false;
			}

		    return indexLookup.ContainsKey(key);
		}
		
		public void Add(uint key, GridRuleHandlerBase handler)
		{
			// An empty collection always gets a fresh 10-slot array and table, replacing any array
			// made by the capacity constructor.
			if (count == 0) {
				items = new GridRuleHandlerBase[InitialCapacity];
				indexLookup = new Hashtable();
			} else if (count == items.Length) {
				Grow();
			}
			// A repeated key is remapped to the new slot; the earlier handler stays in the array
			// and in Count but can no longer be reached by key.
			indexLookup[key] = count;
			items[count] = handler;
			count++;
		}
		
		public void Add(GridRuleHandlerBase handler)
		{
			Add(handler.WindowHandle(), handler);
		}
		
		public int Count
		{
			get { return count; }
		}
		
		public GridRuleHandlerBase this[uint key]
		{
			get {
				if (indexLookup == null) {
					return null;
				}
				
				if (indexLookup.ContainsKey(key)) {
					return items[(int) indexLookup[key]];
				}
				return null;
			}
			set {
				if (indexLookup.ContainsKey(key)) {
					items[(int) indexLookup[key]] = value;
				} else {
					Add(value.WindowHandle(), value);
				}
			}
		}
		
		public void Clear()
		{
			indexLookup = null;
			if (items != null) {
				for (int index = 0; index < count; index++) {
					items[index].Dispose();
				}
			}
			
			ClearItems();
			count = 0;
		}

		private void Grow()
		{
			// Doubling, e.g. 10 to 20 slots, copies only the first count entries.
			GridRuleHandlerBase[] grown = new GridRuleHandlerBase[(items.Length * 2)];
			Array.Copy(items, 0, grown, 0, count);
			ClearItems();
			items = grown;
		}

		private void ClearItems()
		{
			if (items != null) {
				int length = items.Length;
				if (length > 0) {
					for (int index = 0; index < length; index++) {
						items[index] = null;
					}
				}
				items = null;
			}
		}
	}
}
