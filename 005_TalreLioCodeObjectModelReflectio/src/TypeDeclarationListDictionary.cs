/*
 * Holds type declarations in an array in insertion order, plus a HashIndexDictionary that maps an
 * interned string key to each item's array position. Add keys each declaration by its project
 * file's full name, or by an empty string when it has no project file. String lookups first go
 * through that map and then into the array. Every removal builds a new array, clears the old one
 * through CleanupItems, and rewrites the map so each remaining key points at its shifted position.
 */
using System;
using Microsoft.VisualStudio.TextManager.Interop;

namespace TalreLio.CodeObjectModel.Reflection
{
	/// <summary>
	/// Represents list of type declarations.
	/// </summary>
	public sealed class TypeDeclarationListDictionary
	{
		private const int BUCKET = 0x1;
		private ITypeDeclaration[] items;
		private int count;
		private HashIndexDictionary keys;

		public TypeDeclarationListDictionary()
		{
		}

		public TypeDeclarationListDictionary(int initialCapacity)
		{
			this.items = new ITypeDeclaration[initialCapacity];
		}

		public ITypeDeclaration FirstDeclaration
		{
			get
			{
				if (this.count > 0)
				{
					return this.items[0];
				}

				return null;
			}
		}

		/// <summary>
		/// Indicates that specified type declaration exists in dictionary.
		/// </summary>
		/// <param name="key">Key of type declaration.</param>
		public bool Contains(String key)
		{
			if (this.keys == null || key == null)
			{
				return false;
			}

			return this.keys.Contains(String.Intern(key));
		}

		/// <summary>
		/// Add new type declaration to dictionary.
		/// </summary>
		/// <param name="typeDeclaration"></param>
		public void Add(ITypeDeclaration typeDeclaration)
		{
			if (typeDeclaration != null)
			{
				// The first add always starts a fresh one-slot array and a new key map, so any
				// array made by the capacity constructor is replaced here. Later adds grow the
				// array by one slot through Enlarge when it is full.
				if (this.count == 0)
				{
					this.items = new ITypeDeclaration[1];
					this.keys = new HashIndexDictionary();
				}
				else if (this.count == this.items.Length)
				{
					Enlarge();
				}

				// The key is interned so it matches the interned strings that Contains, IndexOf
				// and the indexers pass to the map.
				this.keys.Add(typeDeclaration.ProjectFile == null ?
					String.Empty : String.Intern(typeDeclaration.ProjectFile.FullName), this.count);
				this.items[this.count++] = typeDeclaration;
			}
		}

		public int IndexOf(string typeName)
		{
			if (this.keys == null || typeName == null)
			{
				return -1;
			}

			return this.keys[String.Intern(typeName)];
		}
		
		public int Count
		{
			get
			{
				return this.count;
			}
		}

		public ITypeDeclaration this[int index]
		{
			get
			{
				return this.items[index];
			}
		}

		public ITypeDeclaration this[string key]
		{
			get
			{
				if (this.keys == null || key == null)
				{
					return null;
				}
				else
				{
					int i = this.keys[String.Intern(key)];
					if (i >= 0 && i < this.count)
					{
						return this.items[i];
					}
				}

				return null;
			}

			// When the key is already mapped, the item is replaced in place. Otherwise the value
			// goes through Add, which keys it by its own project file rather than by the key given
			// here.
			set
			{
				key = String.Intern(key);
				if (this.keys != null)
				{
					if (this.keys.Contains(key))
					{
						this.items[this.keys[key]] = value;
						return;
					}
				}

				Add(value);
			}
		}

		public void Clear()
		{
			CleanupItems();
			this.keys = null;
			this.count = 0;
		}

		/// <summary>
		/// Remove type declaration from dictionary by its key
		/// </summary>
		/// <param name="key">Key of type declaration</param>
		public void Remove(string key)
		{
			if (this.count == 0 || key == null)
			{
				return;
			}

			key = String.Intern(key);
			int index = this.keys[key];

			// Example: with items A, B, C and index 1, A is copied into slot 0 and a one-element
			// copy puts C into slot 1, leaving the last slot null.
			if (this.items != null && index >= 0)
			{
				int i = this.items.Length;
				ITypeDeclaration[] newList = new ITypeDeclaration[i];

				if (index > 0)
				{
					Array.Copy(this.items, 0, newList, 0, index);
				}

				if (index < this.count - 1)
				{
					Array.Copy(this.items, index + 1, newList, index, (i - index - 1));
				}

				CleanupItems();

				this.items = newList;

				if (this.keys != null)
				{
					this.keys.Remove(key);
				}

				// After the shift, every later item sits one slot lower, so the map entries of all
				// remaining items are rewritten from their project file names. Items without a
				// project file get no fresh entry.
				this.count--;

				// update the key-index dictionary
				for (int j = 0; j < this.count; j++)
				{
					ITypeDeclaration tp = this.items[j];
					if (tp != null)
					{
						if (tp.ProjectFile != null)
						{
							if (tp.ProjectFile.FullName != null)
							{
								this.keys[String.Intern(tp.ProjectFile.FullName)] = j;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Remove all stored type declarations that are declared in specified project file
		/// </summary>
		/// <param name="projectFile"></param>
		public void RemoveByProjectFile(IProjectFile projectFile)
		{
			if (this.count == 0 || projectFile == null)
			{
				return;
			}

			ITypeDeclaration[] newItems = new ITypeDeclaration[this.items.Length];
			int newCount = 0;

			for (int i = 0; i < this.count; i++)
			{
				ITypeDeclaration tp = this.items[i];
				// Uses the static object.Equals, so two project files match when both are null or
				// when the first one's Equals accepts the second.
				if (!Equals(tp.ProjectFile, projectFile))
				{
					newItems[newCount++] = tp;
				}
			}

			CleanupItems();

			this.items = newItems;
			this.count = newCount;

			// keys is not null here, because count was above zero and only Add raises it, creating
			// the map on the first add.
			this.keys.Clear();

			for (int i = 0; i < this.count ; i++)
			{
				ITypeDeclaration tp = this.items[i];
				if (tp.ProjectFile != null && tp.ProjectFile.FullName != null)
				{
					this.keys[String.Intern(tp.ProjectFile.FullName)] = i;
				}
			}
		}

		private void Enlarge()
		{
			ITypeDeclaration[] enlargedItems = new ITypeDeclaration[this.items.Length + 1];
			// The copy must run before CleanupItems, which nulls every slot of the old array and
			// then drops it.
			Array.Copy(this.items, 0, enlargedItems, 0, this.count);

			CleanupItems();

			this.items = enlargedItems;
		}

		private void CleanupItems()
		{
			// Nulls every slot, including those at or beyond count, before dropping the array
			// reference.
			if (this.items != null)
			{
				int n = this.items.Length;
				if (n > 0)
				{
					for (int i = 0; i < n; i++)
					{
						this.items[i] = null;
					}
				}

				this.items = null;
			}
		}
	}
}
