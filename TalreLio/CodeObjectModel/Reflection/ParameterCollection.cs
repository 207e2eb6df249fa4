using System;
using System.Xml;

namespace TalreLio.CodeObjectModel.Reflection
{
	/// <summary>
	/// Growable, cloneable list of parameters backed by an array whose first count slots are in
	/// use.
	/// </summary>
	public sealed class ParameterCollection : ICloneable
	{
		const int defaultCapacity = 1;

		IParameter[] items;

		int count;

		/// <summary>
		/// Constructor for the ParameterCollection class.
		/// </summary>
		public ParameterCollection()
		{
		}

		/// <summary>
		/// Constructor for the ParameterCollection class that accepts the initial buffer size
		/// of the collection.
		/// </summary>
		public ParameterCollection(int initialCapacity)
		{
			items = new IParameter[initialCapacity];
		}
		
		public IParameter[] GetArray()
		{
			if (items != null)
			{
				if (count == items.Length)
				{
					return (IParameter[])items.Clone();
				}
				
				IParameter[] arr = new IParameter[count];
				Array.Copy(items, 0, arr, 0, count);
				return arr;
			}
			return null;
		}
		
		/// <summary>
		/// Adds a new parameter to the collection.
		/// </summary>
		public void Add(IParameter value)
		{
			if (value == null)
			{
				return;
			}
			
			if (count == 0)
			{
				items = new IParameter[defaultCapacity];
			}
			else if (count == items.Length)
			{
				Double();
			}
			items[count] = value;
			count++;
		}
		
		/// <summary>
		/// Adds a range of new parameters to the collection.
		/// </summary>
		public void AddRange(ParameterCollection parameters)
		{
			if (parameters != null)
			{
				int paramCount = parameters.Count;

				// GetArray always hands back a separate copy of the source's items, which is only
				// read here.
				IParameter[] arr = parameters.GetArray();
				if (arr == null)
				{
					return;
				}
				
				if (count == 0)
				{
					// Sized from arr.Length, which always equals the source count because GetArray
					// trims.
					EnsureCapacity(arr.Length);
				}
				else
				if (items.Length < count + paramCount)
				{
					EnsureCapacity(count + arr.Length);
				}
				// With count above zero and enough room, no reallocation happens and the copy goes
				// into the current array.
				Array.Copy(arr, 0, this.items, count, paramCount);
				count += paramCount;
			}
		}
		
		public int IndexOf(IParameter parameter)
		{
			if (items != null)
			{
				return Array.IndexOf(items, parameter);
			}
			return -1;
		}
		
		public int Count
		{
			get
			{
				return count;
			}
		}

		public IParameter this[int index]
		{
			get
			{
				return items[index];
			}
			set
			{
				// With no array yet, setting any index acts as Add and the index is ignored.
				if (items == null)
				{
					Add(value);
					return;
				}
				items[index] = value;
			}
		}
		
		/// <summary>
		/// Forwards PartialCleanup to each parameter in use; every slot below count must be
		/// non-null.
		/// </summary>
		public void PartialCleanup()
		{
			if (count > 0)
			{
				for (int i = 0; i < count; i++)
				{
					items[i].PartialCleanup();
				}
			}
		}

		public void Clear()
		{
			Cleanup();
			count = 0;
		}
		
		/// <summary>
		/// Removes all parameters from the collection that are associated with the
		/// specified project file.
		/// </summary>
		public void RemoveByProjectFile(IProjectFile projectFile)
		{
			if (count == 0 || items == null)
			{
				return;
			}
			
			IParameter[] newItems = new IParameter[items.Length];
			int index = 0;
			for (int i = 0; i < count; i++)
			{
				IParameter param = items[i];
				if (param != null)
				{
					// Parameters with no Parent or no parent ProjectFile are dropped as well as
					// those from projectFile.
					if (param.Parent != null)
					{
						if (param.Parent.ProjectFile != null)
						{
							if (!param.Parent.ProjectFile.Equals(projectFile))
							{
								newItems[index++] = param;
							}
						}
					}
				}
			}
			Cleanup();
			items = newItems;
			
			count = index;
		}

		void Double()
		{
			IParameter[] newItems = new IParameter[items.Length + 1];
			Array.Copy(items, 0, newItems, 0, items.Length);
			Cleanup();
			items = newItems;
		}
		
		void EnsureCapacity(int capacity)
		{
			IParameter[] newItems = new IParameter[capacity];
			if (items == null)
			{
				items = new IParameter[capacity];
			}
			Array.Copy(items, 0, newItems, 0, count);
			Cleanup();
			items = newItems;
		}

		/// <summary>
		/// Nulls each slot before dropping the internal array; arrays returned by GetArray are
		/// copies and stay untouched.
		/// </summary>
		void Cleanup()
		{
			if (items != null)
			{
				int itemsCount = items.Length;
				if (itemsCount > 0)
				{
					for (int i = 0; i < itemsCount; i++)
					{
						items[i] = null;
					}
				}
				items = null;
			}
		}
		
		/// <summary>
		/// Returns 0 for a null argument, -1 for a different length, else the first nonzero element
		/// comparison; the argument's parameter is compared against this one's.
		/// </summary>
		public int CompareTo(ParameterCollection parameters)
		{
			int result = 0;
			if (parameters != null)
			{
				int paramCount = parameters.Count;
				if (paramCount != count)
				{
					result = -1;
				}
				else
				{
					for (int i = 0; i < paramCount; i++)
					{
						IParameter param = parameters[i];
						result = param.CompareTo(items[i]);
						if (result != 0)
						{
							break;
						}
					}
				}
			}
			return result;
		}
		
		public void WriteReflectionInfo(XmlWriter writer)
		{
			if (count > 0)
			{
				// Writes nothing at all for an empty list, not even an empty parameters element.
				writer.WriteStartElement("parameters");
				for (int i = 0; i < count; i++)
				{
					IParameter parameter = items[i];
					if (parameter != null)
					{
						parameter.WriteReflectionInfo(writer, true);
					}
				}
				writer.WriteEndElement();
			}
		}
		
		public object Clone()
		{
			// Deep copy: each parameter is cloned, so the copy shares no parameter objects with
			// this list.
			ParameterCollection coll = new ParameterCollection(count);
			if (items != null)
			{
				for (int i = 0; i < count; i++)
				{
					coll.Add((IParameter)items[i].Clone());
				}
			}
			return coll;
		}
	}
}
