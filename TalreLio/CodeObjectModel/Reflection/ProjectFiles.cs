using System;
using System.Collections.Generic;

using EnvDTE;

///////////////////////////////////////////////////////
// project file list dictionaries, member regions... //
///////////////////////////////////////////////////////

namespace TalreLio.CodeObjectModel.Reflection
{
	/// <summary>Strongly typed list/dictionary for project files</summary>
	[Serializable()]
	public sealed class ProjectFileListDictionary
	{
		/// <summary>Array of project files</summary>
		private IProjectFile[] _internalArray;

		/// <summary>Number of added project files</summary>
		private int _count;

		/// <summary>Index dictionary for quick access</summary>
		private HashIndexDictionary _hashIndexes;

		/// <summary>Constructor</summary>
		public ProjectFileListDictionary()
		{
		}

		/// <summary>
		/// The capacity is kept only until the first Add, because Add always starts over with a
		/// one-slot array when _count is 0.
		/// </summary>
		public ProjectFileListDictionary(int initialCapacity)
		{
			this._internalArray = new IProjectFile[initialCapacity];
		}

		/// <summary>Get array of project files</summary>
		/// <returns>Array of project files</returns>
		public IProjectFile[] GetArray()
		{
			// Null until the first Add, so callers get null rather than an empty array for a list
			// that never held an item.
			if (this._internalArray != null)
			{
				// When the array is exactly full a copy of the whole array is returned, so later
				// changes to this list do not affect the result.
				if (this._count == this._internalArray.Length)
				{
					return (IProjectFile[])this._internalArray.Clone();
				}

				// Capacity can exceed the count after Remove or a sized constructor, so only the
				// first _count slots are copied out.
				IProjectFile[] items = new IProjectFile[this._count];

				Array.Copy(this._internalArray, 0, items, 0, this._count);

				return items;
			}
			else
			{
				return null;
			}
		}

		/// <summary>Add project file to internal list</summary>
		/// <param name="key">project file name as a key</param>
		/// <param name="value">project file object</param>
		/// <param name="updateSolutionSize">determine if the solution size should be updated</param>
		public void Add(string key, IProjectFile value, bool updateSolutionSize)
		{
			// A list that is empty, whether new or cleared, gets a fresh one-slot array and index
			// map before anything is stored.
			if (this._count == 0)
			{
				this._internalArray = new IProjectFile[1];
				this._hashIndexes = new HashIndexDictionary();
			}
			else if (this._count == this._internalArray.Length)
			{
				// for performance improvement reasons it's better to create new array
				// and copy items from old array to new array
				this.IncreaseInternalArray();
			}

			// The key is indexed before the value is stored; a duplicate key that
			// HashIndexDictionary rejects therefore leaves the array and count unchanged.
			this._hashIndexes.Add(this.Convert(key), this._count);

			this._internalArray[this._count] = value;
			this._count++;

			if (updateSolutionSize == true)
			{
				this.UpdateSolutionSize(value);
			}
		}

		/// <summary>Update solution size</summary>
		/// <param name="projectFile">project file</param>
		private void UpdateSolutionSize(IProjectFile projectFile)
		{
			if (projectFile != null)
			{
				IProject project = projectFile.Project;

				if (project != null)
				{
					ISolution solution = project.Solution;

					if (solution != null)
					{
						// Any failure while reading the file's size is swallowed, so a bad path
						// only leaves the solution size unchanged.
						try
						{
							System.IO.FileInfo projectFileInfo = new System.IO.FileInfo(projectFile.FullName);

							// update solution size
							if (projectFileInfo.Exists == true)
							{
								// Only files that exist on disk are counted; removing a file never
								// subtracts its size again.
								solution.Size += projectFileInfo.Length;
							}
						}
						catch (Exception)
						{
						}
					}
				}
			}
		}

		#region Properties
		// Count
		public int Count
		{
			get
			{
				return this._count;
			}
		}

		// Contains
		public bool Contains(string key)
		{
			if (this._hashIndexes == null || key == null)
			{
				return false;
			}

			return this._hashIndexes.Contains(this.Convert(key));
		}
		#endregion

		#region Index Operators
		// default index operator
		public IProjectFile this[int index]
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
		public IProjectFile this[string key]
		{
			get
			{
				if (this._hashIndexes == null)
				{
					return null;
				}

				key = this.Convert(key);

				if (this._hashIndexes.Contains(key) && this._internalArray != null)
				{
					int itemPosition = this._hashIndexes[key];

					// A negative position is treated as not found, the same as a missing key.
					if (itemPosition >= 0)
					{
						return this._internalArray[itemPosition];
					}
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

		/// <summary>Rename key in hash index dictionary</summary>
		/// <param name="oldKey">old key</param>
		/// <param name="newKey">new key</param>
		public void RenameKey(string oldKey, string newKey)
		{
			// Only the key moves: the item keeps its slot and its own FullName is not changed
			// here.
			oldKey = this.Convert(oldKey);

			// Before the first Add there is no index, so nothing is renamed.
			if (this._hashIndexes != null && this._hashIndexes.Contains(oldKey) == true)
			{
				int itemPosition = this._hashIndexes[oldKey];

				// The new key is added before the old one is removed, so the position stays
				// reachable throughout; renaming to the same key relies on HashIndexDictionary
				// accepting the duplicate.
				this._hashIndexes.Add(this.Convert(newKey), itemPosition);
				this._hashIndexes.Remove(oldKey);
			}
		}

		/// <summary>Remove multiple items from dictionary</summary>
		/// <param name="indexesRemove">list with items to remove</param>
		public void RemoveMany(List<int> indexesRemove)
		{
			// Array.BinarySearch below needs the positions sorted ascending and without
			// duplicates; the copy is not sorted here, so callers must pass them in that order.
			int[] indexes = (int[])(Array.CreateInstance(typeof(int), indexesRemove.Count));

			indexesRemove.CopyTo(indexes);

			if (this._hashIndexes != null)
			{
				this._hashIndexes.Clear();
			}

			// create new array
			IProjectFile[] newInternalArray = new IProjectFile[this._count - indexesRemove.Count];
			int newArrayPosition = 0;

			// fill in the new array
			for (int i = 0; i < this._count; i++)
			{
				// only items not in the list
				if (Array.BinarySearch(indexes, i) < 0)
				{
					IProjectFile item = this._internalArray[i];

					// add item to array
					newInternalArray[newArrayPosition] = item;

					// add item to hash index
					if (this._hashIndexes != null)
					{
						// Survivors are re-keyed by FullName, so a key set by RenameKey that
						// differs from FullName is not kept.
						string lowerKey = this.Convert(item.FullName);

						if (this._hashIndexes.Contains(lowerKey) == true)
						{
							this._hashIndexes[lowerKey] = newArrayPosition;
						}
						else
						{
							this._hashIndexes.Add(lowerKey, newArrayPosition);
						}
					}

					newArrayPosition++;
				}
			}

			this._count = newInternalArray.Length;
			this._internalArray = newInternalArray;
		}

		/// <summary>Get hash list dictionary as string</summary>
		/// <returns>string list</returns>
		public string Dump()
		{
			System.Text.StringBuilder _builder = new System.Text.StringBuilder();

			_builder.Append("_count=" + this._count).AppendLine();

			_builder.Append("_internalArray=" + ((this._internalArray == null) ? "NULL" : (this._internalArray.Length).ToString()))
				.AppendLine();

			_builder.Append("_hashIndexes=" + ((this._hashIndexes == null) ? "NULL" : (this._hashIndexes.Count.ToString())))
				.AppendLine();

			return _builder.ToString();
		}
		#region Remove
		/// <summary>Remove project file</summary>
		/// <param name="key">project file name</param>
		public void Remove(string key)
		{
			// if list is not empty, then ...
			if (this._count != 0 && key != null)
			{
				key = Convert(key);

				// get position for key
				int itemPosition = this._hashIndexes[key];

				// if key found, then ...
				if (itemPosition >= 0 && this._internalArray != null)
				{
					int arrayLength = this._internalArray.Length;

					// create new array
					IProjectFile[] newInternalArray = new IProjectFile[arrayLength];

					// copy items before item position
					if (itemPosition > 0)
					{
						Array.Copy(this._internalArray, 0, newInternalArray, 0, itemPosition);
					}

					// copy items after item position
					if (itemPosition < (this._count - 1))
					{
						// The tail is copied up to the array's full length, not just _count, so
						// spare capacity shifts down one slot as well.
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
						IProjectFile item = this._internalArray[i];

						// update indexe when item not null
						if (item != null)
						{
							this._hashIndexes[Convert(item.FullName)] = i;
						}
					}
				}
			}
		}
		#endregion

		#region Utilities
		/// <summary>Increase the size of the internal array</summary>
		private void IncreaseInternalArray()
		{
			// Grows by exactly one slot, so adding n items one at a time copies the array n times.
			IProjectFile[] newInternalArray = new IProjectFile[this._internalArray.Length + 1];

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

		/// <summary>Convert string to key for hash index dictionary</summary>
		/// <param name="text">text value</param>
		/// <returns>string value</returns>
		private string Convert(string text)
		{
			// The key is returned unchanged; lookups are case-sensitive and the try block never
			// throws.
			string fpath = text;

			if (text != null)
			{
				if (text.Length > 0)
				{
					try
					{
						fpath = text;
					}
					catch (Exception)
					{
					}
				}
			}

			return fpath;
		}
		#endregion
	}

	/// <summary>Strongly typed list/dictionary for member regions of project files</summary>
	public sealed class ProjectFileMemberRegionsListDictionary
	{
		/// <summary>Array of project file regions</summary>
		private ProjectFileMemberRegions[] _internalArray;

		/// <summary>Number of added project files</summary>
		private int _count;

		/// <summary>Index dictionary for quick access</summary>
		private HashIndexDictionary _hashIndexes;

		/// <summary>Constructor</summary>
		public ProjectFileMemberRegionsListDictionary()
		{
		}

		/// <summary>
		/// Like the file list, this capacity is discarded on the first Add.
		/// </summary>
		public ProjectFileMemberRegionsListDictionary(int initialCapacity)
		{
			this._internalArray = new ProjectFileMemberRegions[initialCapacity];
		}

		/// <summary>Add project file regions to list</summary>
		/// <param name="key">project file regions with file name as key</param>
		/// <param name="regions">project file members</param>
		public void Add(string key, ProjectFileMemberRegions regions)
		{
			if (this._count == 0)
			{
				this._internalArray = new ProjectFileMemberRegions[1];
				this._hashIndexes = new HashIndexDictionary();
			}
			else if (this._count == this._internalArray.Length)
			{
				// for performance improvement reasons it's better to create new array
				// and copy items from old array to new array
				this.IncreaseInternalArray();
			}

			// A repeated key merges its regions into the stored entry instead of adding a second
			// entry; a null regions object under a repeated key falls through to the index add.
			if (regions != null && this.Contains(key) == true)
			{
				ProjectFileMemberRegions projectFileMembers = this._internalArray[this._hashIndexes[key]];

				projectFileMembers.MemberRegions.AddRange(regions.MemberRegions);
				// skip adding project file members for duplicate key (-> already exists!)

				return;
			}

			this._hashIndexes.Add(key, this._count);
			this._internalArray[this._count] = regions;
			this._count++;
		}

		#region Properties
		// Count
		public int Count
		{
			get
			{
				return this._count;
			}
		}

		// Contains
		public bool Contains(string key)
		{
			if (this._hashIndexes == null || key == null)
			{
				return false;
			}

			return this._hashIndexes.Contains(key);
		}
		#endregion

		#region Index Operators
		// string index operator
		public ProjectFileMemberRegions this[string key]
		{
			get
			{
				if (this._hashIndexes != null && this._hashIndexes.Contains(key) == true)
				{
					return this._internalArray[this._hashIndexes[key]];
				}
				else
				{
					return null;
				}
			}
		}

		// default index operator
		public ProjectFileMemberRegions this[int index]
		{
			get
			{
				return this._internalArray[index];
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

		/// <summary>Increase the size of the internal array</summary>
		private void IncreaseInternalArray()
		{
			ProjectFileMemberRegions[] newInternalArray = new ProjectFileMemberRegions[this._internalArray.Length + 1];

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
	}

	/// <summary>Strongly typed list/dictionary for regions of project files</summary>
	public sealed class ProjectFileSortedRegionsDictionary
	{
		/// <summary>Array of project file regions</summary>
		private ProjectFileSortedRegions[] _internalArray;

		/// <summary>Number of added project files</summary>
		private int _count;

		/// <summary>Index dictionary for quick access</summary>
		private HashIndexDictionary _hashIndexes;

		/// <summary>Constructor</summary>
		public ProjectFileSortedRegionsDictionary()
		{
		}

		/// <summary>
		/// Returns the live array including spare capacity; read only the first Count entries.
		/// </summary>
		internal ProjectFileSortedRegions[] GetRegionArray()
		{
			return this._internalArray;
		}

		/// <summary>Add project file regions to list</summary>
		/// <param name="key">project file regions with file name as key</param>
		/// <param name="regions">project file members</param>
		public void Add(string key, ProjectFileSortedRegions regions)
		{
			// Null or region-less entries are dropped silently, so the list never holds empty
			// entries.
			if (regions == null)
			{
				return;
			}

			if (regions.SortedRegions.Count == 0)
			{
				return;
			}

			if (this._count == 0)
			{
				this._internalArray = new ProjectFileSortedRegions[1];
				this._hashIndexes = new HashIndexDictionary();
			}
			else if (this._count == this._internalArray.Length)
			{
				// for performance improvement reasons it's better to create new array
				// and copy items from old array to new array
				this.IncreaseInternalArray();
			}

			if (this.Contains(key) == true)
			{
				ProjectFileSortedRegions projectFileMembers = this._internalArray[this._hashIndexes[key]];

				// get project file sorted regions (file regions)
				projectFileMembers.AddRange(regions.SortedRegions);
				// skip adding project file regions for duplicate key (-> already exists!)

				return;
			}

			this._hashIndexes.Add(key, this._count);
			this._internalArray[this._count] = regions;
			this._count++;
		}

		public void AddRange(ProjectFileSortedRegionsDictionary projectFileRegions)
		{
			if (projectFileRegions != null)
			{
				ProjectFileSortedRegions[] newProjectRegions = projectFileRegions.GetRegionArray();

				if (newProjectRegions == null)
				{
					return;
				}

				int newProjectRegionCount = projectFileRegions.Count;

				if (newProjectRegionCount == 0)
				{
					return;
				}

				if (this._count == 0)
				{
					// From empty the array is sized to exactly the incoming count, but no index
					// map is created.
					this.IncreaseInternalArray(newProjectRegionCount);
				}
				else if (this._internalArray.Length < (this._count + newProjectRegionCount))
				{
					this.IncreaseInternalArray(this._count + newProjectRegionCount);
				}

				// Entries are appended without updating the key index, so items added by AddRange
				// are reachable by position only, and keys already present are not merged.
				Array.Copy(newProjectRegions, 0, this._internalArray, this._count, newProjectRegionCount);
				this._count = this._count + newProjectRegionCount;
			}
		}

		#region Properties
		// Count
		public int Count
		{
			get
			{
				return this._count;
			}
		}

		// Contains
		public bool Contains(string key)
		{
			if (this._hashIndexes == null || key == null)
			{
				return false;
			}

			return this._hashIndexes.Contains(key);
		}
		#endregion

		#region Index Operators
		// string index operator
		public ProjectFileSortedRegions this[string key]
		{
			get
			{
				if (this._hashIndexes == null)
				{
					return null;
				}

				if (this._hashIndexes.Contains(key) == true)
				{
					return this._internalArray[this._hashIndexes[key]];
				}
				else
				{
					return null;
				}
			}
		}

		// default index operator
		public ProjectFileSortedRegions this[int index]
		{
			get
			{
				return this._internalArray[index];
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

		/// <summary>Increase the size of the internal array</summary>
		private void IncreaseInternalArray()
		{
			ProjectFileSortedRegions[] newInternalArray = new ProjectFileSortedRegions[this._internalArray.Length + 1];

			Array.Copy(this._internalArray, 0, newInternalArray, 0, this._count);

			this.ClearArray();

			this._internalArray = newInternalArray;
		}

		/// <summary>Increase size of the internal array</summary>
		/// <param name="size">size</param>
		private void IncreaseInternalArray(int size)
		{
			// Precondition: size must be at least _count, or the copy below throws.
			ProjectFileSortedRegions[] newInternalArray = new ProjectFileSortedRegions[size];

			// ensure initialized internal array
			if (this._internalArray == null)
			{
				this._internalArray = new ProjectFileSortedRegions[size];
			}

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
	}
}
