/*
 * Keeps IdentifierCollection objects in an array that grows on demand, with the same layout and
 * growth rules as IdentifierCollection: a count of used slots, growth by one slot per Add, and one
 * exact resize per AddRange. Collections are stored by reference, never cloned. Cleanup, Serialize
 * and ToString forward to each stored collection in order.
 */
#region Using Directives

using System;
using System.IO;
using System.Text;

#endregion // Using Directives

namespace TalreLio.CodeObjectModel.Reflection
{
	#region IdentifierCollectionList class

	public sealed class IdentifierCollectionList
	{
		private IdentifierCollection[]	types	= null;
		private int						count	= 0;
		
		#region Construction

		// Constructors

		public IdentifierCollectionList()
		{
		}

		#endregion // Construction

		#region Collection specific

		internal IdentifierCollection[] GetItems()
		{
			// Hands out the backing array itself, which may be longer than Count; AddRange reads
			// it together with the source's Count to know how many slots hold collections.
			return this.types;
		}
	
		/// <summary>
		/// Adds an object at the end of the collection
		/// </summary>
		/// <param name="value"></param>

		public void Add(IdentifierCollection value)
		{
			// Null is not stored; a full array is grown by one slot through Add().
			if (value == null)
			{
				return;
			}
			if (count == 0)
			{
				types = new IdentifierCollection[1];
			}
			else if (count == types.Length)
			{
				Add();
			}
			types[count] = value; 
			count++;
		}
		private void Add()
		{
			// Copies into an array one slot larger, then nulls and drops the old one.
			IdentifierCollection[] newTypes = new IdentifierCollection[types.Length + 1];
				
			types.CopyTo(newTypes, 0); 
			ClearArray();
			types = newTypes;
		}

		public void AddRange(IdentifierCollectionList items)
		{
			if (items != null)
            {
                // Returns early for an empty or null source; otherwise resizes once to the exact
                // total and copies the source's collections by reference. Example: 2 stored plus 3
                // incoming gives a 5-slot array with the new ones at indices 2 to 4.
                int bufSize = items.Count;
                if( bufSize == 0 )
                {
                    return;
                }
                IdentifierCollection[] bufArr = items.GetItems();
                if (bufArr == null)
                {
                    return;
                }
                if(this.count == 0)
                {
                    Add(bufSize);
                }
                else if(types.Length < (this.count + bufSize))
                {
                    Add(this.count + bufSize);
                }
                    
                Array.Copy(bufArr, 0, types, this.count, bufSize); 
                this.count += bufSize;
            }
		}
		private void Add(int count)
		{
			// Resizes to exactly count slots, keeping the first this.count entries; a missing
			// array is created first so Array.Copy has a source.
			IdentifierCollection[] newTypes = new IdentifierCollection[count];
			if (this.types == null)
			{
				this.types = new IdentifierCollection[count];
			}
			Array.Copy(this.types, 0, newTypes, 0, this.count);
			ClearArray();
			this.types = newTypes;
		}

		public int Count
		{
			get
			{
				return this.count; 
			}
		}

		public IdentifierCollection this[int index]
		{
			get
			{
				return types[index];
			}
			set
			{
				types[index] = value;
			}
		}
		public IdentifierCollection LastItem
		{
			get
			{
				// Null when the list is empty.
				if (count > 0)
				{
					return types[count - 1];
				}
				return null;
			}
		}
		public void Clear()
		{
			ClearArray();
			count = 0;
		}

		private void ClearArray()
		{
			// Nulls every slot and drops the array, so the next Add begins from a one-slot array.
			if (types != null)
			{
				int size = types.Length;
				
				if (size > 0)
				{
					for(int i = 0; i < size; i++)
					{
						types[i] = null;
					}
				}
				types = null;
			}
		}

		public void Cleanup()
		{
            if (this.count > 0)
			{
                for(int i = 0; i < this.count; i++)
                {
                    types[i].Cleanup(); 
                }
            }          
        }
		
		public void Serialize(BinaryWriter writer)
		{
			// Writes the count as an Int32 and then each collection, which writes its own count;
			// an empty collection, like an empty list, writes nothing.
			if (this.count > 0)
			{
				writer.Write(this.count); 
				for(int i = 0; i < this.count; i++)
				{
					types[i].Serialize(writer); 
				}
			}
		}
		
		/// <summary>
		/// Returns the Identifier names from all collections in the list
		/// </summary>
		/// <returns></returns>

		public override string ToString() 
		{
			// Joins each collection's dotted string with ", ", e.g. collections A.B and C give
			// "A.B, C".
			StringBuilder sb	= new StringBuilder();
			
			// Append as string

			for(int i = 0; i < count; i++) 
			{
				sb.Append(types[i].ToString()); 
				
				if(i != count - 1) 
				{
					sb.Append(", ");
				}
			}

			return sb.ToString();
		}

		#endregion // Collection specific
	}

	#endregion // IdentifierCollectionList class
}
