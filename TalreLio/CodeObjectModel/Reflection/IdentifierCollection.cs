/*
 * Holds identifiers in an array that grows on demand, next to a count of used slots, and offers
 * bulk edits, position and name searches, and serialization over them. Add grows the array one
 * slot at a time, while AddRange resizes once to the exact total through the private Add(int).
 * Both copy into a fresh array and then null out and drop the old one. Every loop works on the
 * first Count entries only, since the array can be longer. Filters return new collections that
 * share the same identifier objects, whereas Clone and SearchByLineAndColumn hand back cloned
 * identifiers.
 */
#region Using Directives

using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Text;

#endregion // Using Directives

namespace TalreLio.CodeObjectModel.Reflection
{
	#region IdentifierCollection class

	public sealed class IdentifierCollection : ICloneable
	{
		/// <summary>
		/// Backing store; null until the first add and again after Clear, and it may hold more
		/// slots than count.
		/// </summary>
		private IIdentifier[]	types	= null;
		/// <summary>
		/// Number of slots in use; only indices below this hold added items.
		/// </summary>
		private int				count	= 0;

		#region Construction

		// Constructors

		public IdentifierCollection()
		{
		}

		public IdentifierCollection(int initialCapacity)
		{
			// Only the array is preallocated; count stays zero, so the first Add replaces this
			// array with a one-slot array.
			this.types = new IIdentifier[initialCapacity];
		}

		#endregion // Construction

		#region Collection specific

		/// <summary>
		/// Copy operation (not speed optimized!)
		/// </summary>
		/// <returns></returns>
		public IIdentifier[] GetArray()
		{
			// Returns null when nothing was ever added or after Clear; otherwise a new array of
			// exactly count items, e.g. 3 items in a 5-slot store give a 3-element copy.
			if (this.types != null)
			{
				if (count == this.types.Length)
				{
					return (IIdentifier[])this.types.Clone();
				}
				else
				{
					IIdentifier[] retTypes = new IIdentifier[count];
					Array.Copy(types, 0, retTypes, 0, count);
					return retTypes;
				}
			}
			return null;
		}
	
		/// <summary>
		/// Adds an object at the end of the collection
		/// </summary>
		/// <param name="value"></param>

		public void Add(IIdentifier value)
		{
			// Null values are not stored, so Count only counts real items.
			if (value == null)
			{
				return;
			}
			if (count == 0)
			{
				// Starting from empty, a new one-slot array is made, whatever array existed
				// before.
				types = new IIdentifier[1];
			}
			else if (count == types.Length)
			{
				// A full array grows by exactly one slot, so every Add past the first copies the
				// whole array.
				IIdentifier[] newTypes = new IIdentifier[types.Length + 1];
				
				types.CopyTo(newTypes, 0); 
				// ClearArray nulls the old slots and sets types to null, which the next line
				// replaces.
				ClearArray();
				types = newTypes;
			}
			types[count] = value; 
			count++;
		}
        
        /// <summary>
        /// Adds jus count element from items
        /// </summary>
        /// <param name="items"></param>
        /// <param name="count"></param>
        public void AddRange(IIdentifier[] items, int count)
        {
            // Appends the first count entries of items after the current ones; count must not
            // exceed items.Length, or Array.Copy throws. Example: 3 items in 3 slots plus 2 new
            // gives a 5-slot array, with the new ones at indices 3 and 4.
            int bufSize = count;
		    if(items == null)
            {
                return;
            }
            if(this.count == 0)
            {
                // From empty, the array is sized to exactly the incoming count.
                Add(bufSize);
            }
            else if(types.Length < (this.count + bufSize))
            {
                Add(this.count + bufSize);
            }
            // References are copied, so both arrays point at the same identifier objects.
            Array.Copy(items, 0, types, this.count, bufSize); 
            this.count += bufSize;
        }

		/// <summary>
		/// Resizes to exactly count slots, keeping the first this.count items; callers pass at
		/// least this.count.
		/// </summary>
		private void Add(int count)
		{
			IIdentifier[] newTypes = new IIdentifier[count];
			// A missing array is created first so Array.Copy has a source; with nothing stored it
			// copies zero items.
			if (this.types == null)
			{
				this.types = new IIdentifier[count];
			}
			Array.Copy(this.types, 0, newTypes, 0, this.count);
			ClearArray();
			this.types = newTypes;
		}

		public void AddRange(IdentifierCollection items)
		{
			if (items != null)
            {
				// GetArray trims to the source's Count and is null when the source holds nothing,
				// in which case nothing is added.
				IIdentifier[] source = items.GetArray();
				if (source != null)
				{
					AddRange(source, items.Count);
				}
            }
		}

		public int IndexOf(IIdentifier identifier)
		{
			if (this.types != null)
			{
				// Uses Array.IndexOf over the backing array; -1 when no array exists.
				return Array.IndexOf(this.types, identifier);
			}
			return -1;
		}
		public int Count
		{
			get
			{
				return this.count; 
			}
		}

		/// <summary>
		/// Reads and writes the backing array directly, with no check against Count.
		/// </summary>
		public IIdentifier this[int index]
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

		public void Clear()
		{
			ClearArray();
			count = 0;
		}

		/// <summary>
		/// Nulls every slot, used or not, then drops the array, so the next Add begins again from a
		/// one-slot array.
		/// </summary>
		private void ClearArray()
		{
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
        
        /// <summary>
        /// Compares an identifier x against a Point y by passing the point's X and Y to x's region;
        /// a null x gives -1, otherwise the IsInsideRegion result is returned as is.
        /// </summary>
        private sealed class PointComparer : IComparer 
        {
            int IComparer.Compare(object x, object y) 
            {
                if (x == null)
                {                        
                    return -1;
                }
                IIdentifier item = x as IIdentifier;
                IRegion region = item.Region;
                return region.IsInsideRegion(((Point)y).X, ((Point)y).Y); 
            }
        }

		/// <summary>
		/// Cleans up identifiers, so they does not have a reverence to outer world.
		/// </summary>
		
		public void PartialCleanup()
		{
            if (this.count > 0)
			{
                for(int i = 0; i < this.count; i++)
                {
                    // Forwards PartialCleanup to each stored identifier in order; Cleanup below
                    // walks the same way.
                    types[i].PartialCleanup(); 
                }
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
			// Writes the count as an Int32 and then each identifier in order; an empty collection
			// writes nothing, not even a zero.
			if (this.count > 0)
			{
				writer.Write(this.count); 
				for(int i = 0; i < this.count; i++)
				{
					types[i].Serialize(writer); 
				}
			}
		}

		public IIdentifier LastItem
		{
			get
			{
				if (count > 0)
				{
					return types[count - 1];
				}
				return null;
			}
		}
		public IIdentifier FirstItem
		{
			get
			{
				if (count > 0)
				{
					return types[0];
				}
				return null;
			}
		}

		public void SetIdentifierParent(object parent)
		{
			for(int i = 0; i < count; i++)
			{
				IIdentifier id = types[i]; 
				
				id.Parent = parent; 
			}          
		}

		public void SetIdentifierType(IdentifierType type)
		{
			for(int i = 0; i < count; i++)
			{
				// Only identifiers whose Type equals Global keep it; a value combining Global with
				// other flags is still overwritten.
				if (types[i].Type != IdentifierType.Global)
                {
                    types[i].Type = type;
                }
			}          
		}

		public void SetIdentifierDefinition(object definition)
		{
			for(int i = 0; i < count; i++)
			{
				types[i].Definition = definition;
			}          
		}

		/// <summary>
		/// Returns the Identifier name
		/// </summary>
		/// <returns></returns>

		public override string ToString() 
		{
			// Joins names with dots, e.g. names A, B and C give "A.B.C"; an empty collection gives
			// an empty string.
			StringBuilder sb = new StringBuilder();
			
			// Append as string

			for(int i = 0; i < count; i++) 
			{
				IIdentifier type = types[i]; 
				
				sb.Append(type.Name);
				
				if(i != count - 1) 
				{
					sb.Append('.');
				}
			} 	

			return sb.ToString();
		}
		#endregion // Collection specific

		#region Search/Filter methods

		/// <summary>
		/// Returns a clone of the first identifier whose region contains the position, or null;
		/// identifiers without a region are skipped.
		/// </summary>
		public IIdentifier SearchByLineAndColumn(int line, int column)
		{
            if (count == 0) 
			{
				return null;
			}
			for(int i = 0; i < count; i++) 
			{
                IIdentifier type = types[i];
                if (types[i].Region != null)
				{

                    // IsInsideRegion takes the column before the line and returns 0 for a position
                    // inside the region.
                    if (types[i].Region.IsInsideRegion(column, line) == 0)
                    {
                        IIdentifier returnVal = types[i];
                        if (returnVal != null)
                        {
                            // A clone is returned, so edits by the caller do not reach the stored
                            // identifier.
                            return (IIdentifier)returnVal.Clone();
                        }
                    }
				}
            }
			return null; 
        }


        public IdentifierCollection Filter(string identifierName, 
			bool isCaseSensitive)
		{
			// Keeps identifiers whose whole name matches, by ordinal comparison with or without
			// case; the result shares the same identifier objects.
			IdentifierCollection newCollection = new IdentifierCollection();
			
			for(int i=0; i< count; i++)
			{
				if (String.Compare(types[i].Name, identifierName, 
					(isCaseSensitive) ? StringComparison.Ordinal: 
					StringComparison.OrdinalIgnoreCase) == 0)
				{
					newCollection.Add(types[i]);
				}
			}
			return newCollection; 
		}
	

		public IdentifierCollection Filter(IRegion region)
		{
			IdentifierCollection newCollection = new IdentifierCollection();

			// A null region gives an empty collection; containment uses the IRegion overload of
			// IsInsideRegion.
			if(region != null)
			{
				for(int i = 0; i < count; i++)
				{
					if (region.IsInsideRegion(types[i].Region))
					{
						newCollection.Add(types[i]);
					}
				}
			}
			return newCollection; 
        }
        

        public IdentifierCollection Filter(int line, int column)
		{
			IdentifierCollection newCollection = new IdentifierCollection();
            
			for(int i = 0; i < count; i++)
			{
					// Same containment test as SearchByLineAndColumn, but every match is kept and
					// none is cloned.
					if (types[i].Region != null && types[i].Region.IsInsideRegion(column, line) == 0)
					{
						newCollection.Add(types[i]);
					}
			}
			return newCollection; 
		}

		public IdentifierCollection Filter(IdentifierType identifierType)
		{
			IdentifierCollection newCollection = new IdentifierCollection();
			
			for(int i = 0; i < count; i++)
			{
				// Plain equality, so an identifier with combined flags matches only that exact
				// combination.
				if (types[i].Type == identifierType)
				{
					newCollection.Add(types[i]);
				}
			}
			return newCollection; 
		}
		
		public IdentifierCollection Filter(string identifierName, 
			IdentifierType identifierType,
			bool isCaseSensitive)
		{
			IdentifierCollection newCollection = new IdentifierCollection();
			
			for(int i = 0; i < count; i++)
			{
				if (String.Compare(types[i].Name, identifierName, 
					(isCaseSensitive) ? StringComparison.Ordinal: 
					StringComparison.OrdinalIgnoreCase) == 0)
				{
					// Both the name and the exact Type must match.
					if (types[i].Type == identifierType)
					{
						newCollection.Add(types[i]);
					}
				}
			}
			return newCollection; 
		}
#endregion // Search/Filter methods

#region ICloneable interface

		public object Clone()
		{
			// Deep copy: each identifier is cloned, so the copy and the original share no items.
			IdentifierCollection retColl = new IdentifierCollection(count); 
			if (this.types != null)
			{
				for(int i = 0; i < count; i++)
				{
					retColl.Add((IIdentifier)types[i].Clone());
				}
			}
			return retColl; 
		}

		#endregion // ICloneable interface
	}

	#endregion // IdentifierCollection class
}
