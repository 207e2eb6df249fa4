/*
 * Stores ITag items in a growable array and finds them by name ignoring case. A search can return
 * the first match, all matches, or the first tag matching any of several names. Resizing copies
 * items slot by slot into a new array, then ClearList nulls and drops the old one.
 */
using System;

namespace TalreLio.CodeObjectModel.Reflection
{
	public sealed class TagCollection
	{
		private ITag[] _internalArray;
		private int _count;
		private const int GrowSize= 1;

		public TagCollection()
		{
		}

		public TagCollection(int initialCapacity)
		{
			_internalArray= new ITag[initialCapacity];
		}

		/// <summary>
		/// Returns the backing array itself, including unused slots past Count. AddRange therefore
		/// copies only Count entries from it, and clones it when a collection is added to itself.
		/// </summary>
		internal ITag[] GetArray()
		{
			return _internalArray;
		}

		public void Add(ITag value)
		{
			if(value== null)
				return;

			if(_count== 0)
			{
				_internalArray= new ITag[1];
			}
			else if(_count== _internalArray.Length)
			{
				IncreaseCapacity();
			}
				
			_internalArray[_count]= value;
			_count++;
		}
		
		public void AddRange(TagCollection items)
		{
			if(items!= null)
			{
				int			itemsLength= items.Count;

				if(itemsLength== 0)
					return;

				ITag[]			range= items.GetArray();

				if(range== null)
					return;
				if(range== _internalArray)
					range = (ITag[])range.Clone();

				if(_count== 0)
				{
					IncreaseCapacity(itemsLength);
				}
				else if(_internalArray.Length < (_count + itemsLength))
				{
					IncreaseCapacity(_count + itemsLength);
				}
				
				Array.Copy(
					range,
					0,
					_internalArray,
					_count,
					itemsLength);
				
				_count += itemsLength;
			}
		}

        public int Count
		{
			get
			{
				return _count;
			}
		}
		
        /// <summary>
        /// The index is checked only against the array length, not against Count.
        /// </summary>
        public ITag this[int index]
        {
            get
            {
                return _internalArray[index];
            }
            set
            {
                _internalArray[index]= value;
            }
        }

		public int IndexOf(ITag tag)
		{
			if(_internalArray!= null)
			{
				return Array.IndexOf<ITag>(_internalArray,tag);
			}

			return -1;
		}

		public ITag FindTagByName(string tagName)
		{
			if(tagName== null)
				return null;

			for(int i= 0; i< _count; i++)
			{
				ITag	item= _internalArray[i];

				if(tagName.Equals(item.Name, StringComparison.OrdinalIgnoreCase))
				{
					return item;
				}
			}

			return null;
		}

		public TagCollection FindTagsByName(string tagName)
		{
			if(tagName== null)
				return null;

			TagCollection	result= new TagCollection();

			if(_internalArray!= null)
			{
				for(int i= 0; i< _count; i++)
				{
					ITag	item= _internalArray[i];

					if(tagName.Equals(item.Name, StringComparison.OrdinalIgnoreCase))
					{
						result.Add(item);
					}
				}
			}

			// Returns null, not an empty collection, when no tag matches.
			return result.Count > 0 ? result : null;
		}

		/// <summary>
		/// Walks the tags in order and tests each against every name, so the earliest matching tag
		/// wins, not the earliest name. For example, tags [see, param] with names [param, see]
		/// returns see.
		/// </summary>
		public ITag FindTagByNames(string[] tagNames)
		{
			if(tagNames!= null)
			{
				if(_internalArray!= null)
				{
					for(int i= 0; i< _count; i++)
					{
						ITag	item= _internalArray[i];

						string	itemName= item.Name;

						if(itemName!= null)
						{
							for(int j= 0, i2loopSmtVar1= tagNames.Length; j< i2loopSmtVar1; j++)
							{
								if(itemName.Equals(tagNames[j], StringComparison.OrdinalIgnoreCase))
								{
									return item;
								}
							}
						}
					}
				}
			}

			return null;
		}
		
		public void Clear()
		{
			ClearList();

			_count= 0;
		}
		
		/// <summary>
		/// Reached only when the array is full. It grows the array by GrowSize and copies the items
		/// before ClearList nulls the old slots.
		/// </summary>
		private void IncreaseCapacity()
		{
			ITag[]	newArray= new ITag[_internalArray.Length+GrowSize];

			for(int i=0; i < _count; i++)
				newArray[i]= _internalArray[i];

			ClearList();

			_internalArray= newArray;			
		}
		
		/// <summary>
		/// Sizes the array to exactly growSize and keeps the first _count tags.
		/// </summary>
		private void IncreaseCapacity(int growSize)
		{
			ITag[]	newArray= new ITag[growSize];

			if(_internalArray== null)
				_internalArray= new ITag[growSize];

			for(int i=0; i < _count; i++)
				newArray[i]= _internalArray[i];

			ClearList();

			_internalArray= newArray;
		}

		private void ClearList()
		{
 			if(_internalArray!= null)
			{
				int		arrayLength= _internalArray.Length;

				if(arrayLength > 0)
				{
					for(int i=0; i < arrayLength; i++)
						_internalArray[i]= null;
				}
				
				_internalArray= null;
			}
		}
	}
}
