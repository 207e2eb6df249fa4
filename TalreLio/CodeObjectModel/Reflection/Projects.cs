using System;
using System.Collections;
using System.Collections.Generic;

using EnvDTE;

////////////////////////////
// project list and types //
////////////////////////////

namespace TalreLio.CodeObjectModel.Reflection
{
	/// <summary>Strongly typed list/dictionary for projects</summary>
	[Serializable()]
	public sealed class ProjectListDictionary
	{
		/// <summary>Array of projects</summary>
		private IProject[] _internalArray;

		/// <summary>Number of added projects</summary>
		private int _count;

		/// <summary>Index dictionary for quick access</summary>
		private HashIndexDictionary _hashIndexes;

		/// <summary>Constructor</summary>
		public ProjectListDictionary()
		{
		}

		public ProjectListDictionary(int initialCapacity)
		{
			this._internalArray = new IProject[initialCapacity];
		}

		/// <summary>Get array of objects</summary>
		/// <returns>Array of objects</returns>
		public IProject[] GetArray()
		{
			if (this._internalArray != null)
			{
				if (this._count == this._internalArray.Length)
				{
					return (IProject[])this._internalArray.Clone();
				}

				IProject[] items = new IProject[this._count];

				Array.Copy(this._internalArray, 0, items, 0, this._count);

				return items;
			}
			else
			{
				return null;
			}
		}

		#region Add
		/// <summary>Add project to internal list</summary>
		/// <param name="project">project</param>
		public void Add(IProject project)
		{
			if (this._count == 0)
			{
				this._internalArray = new IProject[1];
				this._hashIndexes = new HashIndexDictionary();
			}
			else if (this._count == this._internalArray.Length)
			{
				// for performance improvement reasons it's better to create new array
				// and copy items from old array to new array
				this.IncreaseInternalArray();
			}

			if (project != null)
			{
				// Projects are keyed by FileName, not by Name; a null project is ignored, though
				// the array may still have grown by a slot.
				this._hashIndexes.Add(project.FileName, this._count);
				this._internalArray[this._count] = project;
				this._count++;
			}
		}
		#endregion

		#region IndexOf
		/// <summary>Index of project</summary>
		/// <param name="project">project</param>
		/// <returns>index</returns>
		public int IndexOf(IProject project)
		{
			if (project != null && this._hashIndexes != null)
			{
				if (this._hashIndexes.Contains(project.FileName) == true)
				{
					return this._hashIndexes[project.FileName];
				}
			}

			return -1;
		}
		#endregion

		#region Properties
		// Count
		public int Count
		{
			get
			{
				return this._count;
			}
		}
		#endregion

		#region Index Operators
		// default index operator
		public IProject this[int index]
		{
			get
			{
				if (this._internalArray != null)
				{
					return this._internalArray[index];
				}
				else
				{
					return null;
				}
			}
		}

		// string index operator
		public IProject this[string key]
		{
			get
			{
				// An empty or cleared list has no index map, so the count check stands in for the
				// null check.
				if (this._count == 0)
				{
					return null;
				}

				if (this._hashIndexes.Contains(key) == true && this._internalArray != null)
				{
					return this._internalArray[this._hashIndexes[key]];
				}

				return null;
			}
		}
		#endregion

		#region Clear
		public void Clear()
		{
			this.ClearArray();

			this._hashIndexes = null;
			this._count = 0;
		}
		#endregion

		#region Remove
		/// <summary>Remove project</summary>
		/// <param name="key">project key</param>
		public void Remove(string key)
		{
			// if list is not empty, then ...
			if (this._count != 0 && key != null)
			{
				// get position for key
				int itemPosition = this._hashIndexes[key];

				// if key found, then ...
				if (itemPosition >= 0 && this._internalArray != null)
				{
					int arrayLength = this._internalArray.Length;

					// create new array
					IProject[] newInternalArray = new IProject[arrayLength];

					// copy items before item position
					if (itemPosition > 0)
					{
						Array.Copy(this._internalArray, 0, newInternalArray, 0, itemPosition);
					}

					// copy items after item position
					if (itemPosition < (this._count - 1))
					{
						Array.Copy(this._internalArray, (itemPosition + 1), newInternalArray, itemPosition, (arrayLength - itemPosition - 1));
					}

					// clear internal array
					this.ClearArray();

					// save new internal array
					this._internalArray = newInternalArray;

					// remove item from hash index and update index positions
					this._hashIndexes.Remove(key);
					this._count--;

					// update indexes
					for (int i = 0; i < this._count; i++)
					{
						IProject item = this._internalArray[i];

						// update indexe when item not null
						if (item != null)
						{
							this._hashIndexes[item.FileName] = i;
						}
					}
				}
			}
		}
		#endregion

		#region Sort
		/// <summary>Sort list by name</summary>
		public void Sort()
		{
			// The whole array is sorted, so null spare slots sort to the end, after the counted
			// projects.
			if (this._internalArray != null)
			{
				// sort array by name property
				Array.Sort(this._internalArray, new ProjectListDictionary.ProjectNameComparer());

				// update indexes
				for (int i = 0; i < this._count; i++)
				{
					IProject item = this._internalArray[i];

					// Positions change after sorting, so every FileName key is pointed at its new
					// slot.
					this._hashIndexes[item.FileName] = i;
				}
			}
		}
		#endregion

		#region Utilities
		/// <summary>Increase the size of the internal array</summary>
		private void IncreaseInternalArray()
		{
			IProject[] newInternalArray = new IProject[this._internalArray.Length + 1];

			Array.Copy(this._internalArray, 0, newInternalArray, 0, this._count);

			this.ClearArray();

			this._internalArray = newInternalArray;
		}

		/// <summary>Clear internal array</summary>
		private void ClearArray()
		{
			if (this._internalArray != null)
			{
				int size = this._internalArray.Length;

				// delete content of internal array
				if (size > 0)
				{
					for (int i = 0; i < size; i++)
					{
						this._internalArray[i] = null;
					}
				}

				// delete internal array
				this._internalArray = null;
			}
		}
		#endregion

		#region ProjectNameComparer
		/// <summary>Represents project objects</summary>
		private sealed class ProjectNameComparer : IComparer
		{
			/// <summary>Yielding a value below zero means the first argument precedes the second in the sort order.
			/// Yielding zero means the two arguments occupy the same position in the sorted order.
			/// A value greater than zero means the first argument follows the second in the sort order.</summary>
			/// <param name="projectObject1">first projekt</param>
			/// <param name="projectObject2">second project</param>
			/// <returns>zero, less than zero, greater than zero</returns>
			int IComparer.Compare(object projectObject1, object projectObject2)
			{
				// Nulls compare greater than any project, which keeps unused slots behind real
				// ones.
				if (projectObject1 == null)
				{
					return 1;
				}

				if (projectObject2 == null)
				{
					return -1;
				}

				string name1 = ((IProject)projectObject1).Name;
				string name2 = ((IProject)projectObject2).Name;

				// A project without a name stops the sort with an exception instead of being
				// placed anywhere.
				if (name1 == null)
				{
					throw new ArgumentNullException("projectObject1 name");
				}
				if (name2 == null)
				{
					throw new ArgumentNullException("projectObject2 name");
				}

				try
				{
					// Ordinal-versus-culture ordering follows String.CompareTo, which is
					// culture-sensitive.
					return name1.CompareTo(name2);
				}
				catch (System.InvalidOperationException)
				{
				}

				return -1;
			}
		}
		#endregion
	}

	/// <summary>Strongly typed dictionary for project references</summary>
	[Serializable()]
	public sealed class ProjectReferenceDictionary : DictionaryBase
	{
		/// <summary>Constructor</summary>
		public ProjectReferenceDictionary()
		{
		}

		public void Add(string key, IProjectReference value)
		{
			// DictionaryBase throws on a duplicate or null key, unlike the list dictionaries
			// above.
			this.Dictionary.Add(key, value);
		}

		public void Remove(string key)
		{
			this.Dictionary.Remove(key);
		}

		public IProjectReference this[string key]
		{
			get
			{
				return (IProjectReference)this.Dictionary[key];
			}
		}

		public bool Contains(string key)
		{
			return this.Dictionary.Contains(key);
		}

		public ICollection Values
		{
			get
			{
				return this.Dictionary.Values;
			}
		}
	}

	/// <summary>Strongly typed list/dictionary for bitmap indexes</summary>
	public sealed class BitmapIndexDictionary : DictionaryBase
	{
		/// <summary>Constructor</summary>
		public BitmapIndexDictionary()
		{
		}

		public void Add(string key, int value)
		{
			this.Dictionary.Add(key, value);
		}

		public void Remove(string key)
		{
			this.Dictionary.Remove(key);
		}

		public int this[string key]
		{
			get
			{
				return (int)this.Dictionary[key];
			}

			set
			{
				// The setter adds a missing key rather than failing, while the getter throws when
				// an absent key is cast to int.
				if (this.Dictionary.Contains(key) == false)
				{
					this.Dictionary.Add(key, value);
				}
				else
				{
					this.Dictionary[key] = value;
				}
			}
		}

		public bool Contains(string key)
		{
			return this.Dictionary.Contains(key);
		}

		public ICollection Values
		{
			get
			{
				return this.Dictionary.Values;
			}
		}
	}

	/// <summary>Strongly typed list/dictionary for resouces</summary>
	public sealed class ResourceDictionary : DictionaryBase
	{
		/// <summary>Constructor</summary>
		public ResourceDictionary()
		{
		}

		public void Add(string key, System.Resources.ResourceManager value)
		{
			this.Dictionary.Add(key, value);
		}

		public void Remove(string key)
		{
			this.Dictionary.Remove(key);
		}

		public System.Resources.ResourceManager this[string key]
		{
			get
			{
				return (System.Resources.ResourceManager)this.Dictionary[key];
			}
		}

		public bool Contains(string key)
		{
			return this.Dictionary.Contains(key);
		}

		public ICollection Values
		{
			get
			{
				return this.Dictionary.Values;
			}
		}
	}
}
