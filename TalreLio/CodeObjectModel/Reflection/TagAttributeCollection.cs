/*
 * Stores ITagAttribute items in a growable array where only the first _count slots are live, and
 * looks them up by name ignoring case. Growth, removal and clearing all build a new array, copy
 * the items, then null out and drop the old one through ClearList. Remove(string) uses the string
 * indexer and then IndexOf to find the slot before shifting the later slots down.
 */
using System;

namespace TalreLio.CodeObjectModel.Reflection
{
	public sealed class TagAttributeCollection
	{
		private				ITagAttribute[]				_internalArray;
		private				int							_count;
		private const		int							GrowSize = 1;

		public TagAttributeCollection()
		{
		}

		public TagAttributeCollection(int initialCapacity)
		{
			_internalArray= new ITagAttribute[initialCapacity];
		}

		/// <summary>
		/// Returns shared storage when it is exactly full, otherwise a copy of the first _count
		/// items.
		/// </summary>
		internal ITagAttribute[] GetArray()
		{
			if(_internalArray!= null)
			{
				if(_count== _internalArray.Length)
					return _internalArray;

				ITagAttribute[]		array= new ITagAttribute[_count];

				Array.Copy(_internalArray,
					0,
					array,
					0,
					_count);

				return array;
			}
				
			return null;
		}

		public void Add(ITagAttribute value)
		{
			if(value== null)
				return;

			if(_count== 0)
			{
				_internalArray= new ITagAttribute[1];
			}
			else if(_count== _internalArray.Length)
			{
				IncreaseCapacity();
			}
				
			_internalArray[_count]= value;
			_count++;
		}

		public void AddRange(TagAttributeCollection items)
		{
			if(items!= null)
			{
				int			itemsLength= items.Count;

				if(itemsLength== 0)
					return;

				ITagAttribute[]	range= items.GetArray();

				if(range== null)
					return;
				// When a collection is added to itself, GetArray may return our own array, and
				// resizing would null it before the copy. Cloning it prevents that.
				if(range== _internalArray)
					range = (ITagAttribute[])range.Clone();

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
		
        public ITagAttribute this[int index]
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

		/// <summary>
		/// Returns the first attribute whose Name matches key, compared ordinally ignoring case.
		/// Returns null for a null key or when nothing matches.
		/// </summary>
		public ITagAttribute this[string key]
		{
			get
			{
				if(key== null)
					return null;

				for(int i= 0; i< _count; i++)
				{
					ITagAttribute	item= _internalArray[i];

					if(key.Equals(item.Name, StringComparison.OrdinalIgnoreCase))
					{
						return item;
					}
				}

				return null;
			}
		}

		/// <summary>
		/// The static string.Equals lets a null key match an attribute whose Name is null.
		/// </summary>
		public bool Contains(string key)
		{
			for(int i= 0; i< _count; i++)
			{
				ITagAttribute	item= _internalArray[i];

				if(string.Equals(key, item.Name, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}

			return false;
		}

		public int IndexOf(ITagAttribute tag)
		{
			if(_internalArray!= null)
			{
				return Array.IndexOf<ITagAttribute>(_internalArray,tag);
			}

			return -1;
		}

		/// <summary>
		/// Name and Value must both match, each compared ordinally ignoring case. A null argument
		/// returns null.
		/// </summary>
		public ITagAttribute FindAttribute(string name, string value)
		{
			if(name== null)
				return null;

			if(value== null)
				return null;

			for(int i= 0; i< _count; i++)
			{
				ITagAttribute	item= _internalArray[i];

				if(name.Equals(item.Name, StringComparison.OrdinalIgnoreCase))
				{
					if(value.Equals(item.Value, StringComparison.OrdinalIgnoreCase))
					{
						return item;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// This overload compares with the current culture ignoring case, unlike the ordinal
		/// comparisons used by the indexer and the two-argument overload. Some names may match
		/// differently.
		/// </summary>
		public ITagAttribute FindAttribute(string name)
		{
			if(name== null)
				return null;

			for(int i= 0; i< _count; i++)
			{
				ITagAttribute	item= _internalArray[i];

				if(name.Equals(item.Name, StringComparison.CurrentCultureIgnoreCase))
				{
					return item;
				}
			}

			return null;
		}

		/// <summary>
		/// An empty collection or an unknown name leaves everything unchanged. Otherwise the first
		/// match is removed, and later slots shift down one in a new array of the same length.
		/// </summary>
		public void Remove(string attributeName)
		{
			if(_count== 0)
				return;

			ITagAttribute	atg= this[attributeName];

			if(atg== null)
				return;

			int index= IndexOf(atg);

			if(index< 0 || index>= _count)
				return;
			
			int				oldArrayLenght= _internalArray.Length;
			ITagAttribute[]	newArray= new ITagAttribute[oldArrayLenght];

			if(index > 0)
			{
				// copy items from the old array to the new one before the index position
				Array.Copy(
					_internalArray,
					0,
					newArray,
					0,
					index);
			}

			if(index < _count - 1)
			{
				// copy items from the old array to the new one after the index position
				Array.Copy(_internalArray,	
					index + 1,
					newArray,		
					index,		
					oldArrayLenght - index - 1);
			}
			
			ClearList();

			_internalArray= newArray;
			_count--;
		}

		public void Clear()
		{
			ClearList();
			
			_count= 0;
		}
		
		public void SetParentTag(ITag parent)
		{
			for(int i= 0; i< _count; i++)
			{
				ITagAttribute	item= _internalArray[i];

				item.Parent= parent;
			}
		}

		/// <summary>
		/// Runs only when Add finds the array full, so copying its whole length is the same as
		/// copying _count items. For example, 2 of 2 slots becomes 2 of 3.
		/// </summary>
		private void IncreaseCapacity()
		{
			ITagAttribute[]	newArray= new ITagAttribute[_internalArray.Length + GrowSize];
			
			Array.Copy(
				_internalArray,
				0,
				newArray,
				0,
				_internalArray.Length);
			
			ClearList();

			_internalArray= newArray;
		}
		
		/// <summary>
		/// Sizes the array to exactly growSize and keeps the first _count items. A missing array is
		/// replaced by an empty one first, so the copy has a source.
		/// </summary>
		private void IncreaseCapacity(int growSize)
		{
			ITagAttribute[]	newArray= new ITagAttribute[growSize];

			if(_internalArray== null)
				_internalArray= new ITagAttribute[growSize];

			Array.Copy(
				_internalArray,
				0,
				newArray,
				0,
				_count);
			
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
