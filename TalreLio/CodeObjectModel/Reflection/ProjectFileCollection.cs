using System;
using System.Collections;

using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeObjectModel.Reflection
{
	/// <summary>
	/// A <see cref="CollectionBase"/> of <see cref="IProjectFile"/> instances.
	/// </summary>
	public sealed class ProjectFileCollection : CollectionBase
	{
		#region ProjectFileEnumerator

		/// <summary>
		/// An <see cref="System.Collections.IEnumerator"/> of <see cref="IProjectFile"/> instances.
		/// </summary>
		public sealed class ProjectFileEnumerator : System.Collections.IEnumerator
		{
			private IEnumerator enumerator;
			private IEnumerable temp;

			/// <summary>
			/// Wraps the enumerator of the underlying CollectionBase and casts each element to
			/// IProjectFile. A null collection leaves the inner enumerator unset.
			/// </summary>
			public ProjectFileEnumerator(ProjectFileCollection mappings)
			{
				temp = mappings;
				if ((temp != null))
				{
					this.enumerator = temp.GetEnumerator();
				}
			}

			/// <summary>
			/// Gets the current element.
			/// </summary>
			/// <value>The current element.</value>
			public IProjectFile Current
			{
				get
				{
					return ((IProjectFile)(enumerator.Current));
				}
			}

			object IEnumerator.Current
			{
				get
				{
					return (enumerator.Current);
				}
			}

			/// <summary>
			/// Adbvances to the next element in this interator.
			/// </summary>
			/// <returns>
			/// <b>True</b> if the iterator can be advanced to the next
			/// element; otherwise <b>false</b>.
			/// </returns>
			public bool MoveNext()
			{
				return (enumerator.MoveNext());
			}

			/// <summary>
			/// The explicit interface members forward to the same inner enumerator, so typed and
			/// untyped callers share one position.
			/// </summary>
			bool IEnumerator.MoveNext()
			{
				return (enumerator.MoveNext());
			}

			/// <summary>
			/// Resets the iterator.
			/// </summary>
			public void Reset()
			{
				enumerator.Reset();
			}

			void IEnumerator.Reset()
			{
				enumerator.Reset();
			}
		}

		#endregion

		#region Constructors - public

		/// <summary>
		/// Creates a new, empty <see cref="ProjectFileCollection"/> instance.
		/// </summary>
		public ProjectFileCollection()
		{
		}

		/// <summary>
		/// Creates a new <see cref="ProjectFileCollection"/> instance that contains
		/// the elements of the specified collection.
		/// </summary>
		/// <param name="value">The collection whose elements are added.</param>
		public ProjectFileCollection(ProjectFileCollection value)
		{
			// A null collection adds nothing, because the collection overload of AddRange checks
			// for null.
			AddRange(value);
		}

		/// <summary>
		/// Creates a new <see cref="ProjectFileCollection"/> instance that contains
		/// the elements of the specified array.
		/// </summary>
		/// <param name="value">The array whose elements are added.</param>
		public ProjectFileCollection(IProjectFile[] value)
		{
			// Unlike the collection overload, this one reads value.Length without a null check, so
			// it needs a non-null array.
			AddRange(value);
		}

		#endregion

		#region Properties - public

		/// <summary>
		/// Gets or sets the <see cref="IProjectFile"/> at the specified index.
		/// </summary>
		public IProjectFile this[int index]
		{
			get
			{
				return ((IProjectFile)(List[index]));
			}
			set
			{
				List[index] = value;
			}
		}

		#endregion

		#region Methods - public

		/// <summary>
		/// Appends the specified object to the end
		/// of this <see cref="CollectionBase"/>.
		/// </summary>
		/// <param name="value">The <see cref="IProjectFile"/> to add.</param>
		/// <returns>The zero-based position of the added object.</returns>
		public int Add(IProjectFile value)
		{
			return (List.Add(value));
		}

		/// <summary>
		/// Appends all elements of the specified array to the end
		/// of this collection.
		/// </summary>
		/// <param name="value">The array of <see cref="IProjectFile"/> instances to add.</param>
		public void AddRange(IProjectFile[] value)
		{
			for (int i = 0; i < value.Length; i++)
			{
				Add(value[i]);
			}
		}

		/// <summary>
		/// Appends all elements of the specified collection to the end
		/// of this collection.
		/// </summary>
		/// <param name="projectFiles">The collection of <see cref="IProjectFile"/> instances to add.</param>
		public void AddRange(ProjectFileCollection projectFiles)
		{
			if (projectFiles != null)
			{
				// Count is read once before the loop, so adding a collection to itself copies only
				// its original elements. For example, 3 items become 6.
				for (int count = projectFiles.Count, i = 0; i < count; i++)
				{
					Add(projectFiles[i]);
				}
			}
		}

		/// <summary>
		/// Determines whether this collection
		/// contains a specified value.
		/// </summary>
		/// <param name="value">The object to locate.</param>
		/// <returns>
		/// <b>True</b> if the specified object is
		/// found within this <see cref="CollectionBase"/>;
		/// otherwise <b>false</b>.
		/// </returns>
		public bool Contains(IProjectFile value)
		{
			return (List.Contains(value));
		}

		/// <summary>
		/// Gets a new array that contains all the
		/// underlying <see cref="IProjectFile"/> instances.
		/// </summary>
		public IProjectFile[] ToArray()
		{
			// The array is sized to Count, so CopyTo fills it exactly from index 0.
			IProjectFile[] array = new IProjectFile[Count];
			CopyTo(array, 0);
			return array;
		}

		/// <summary>
		/// Copies the elements of this collection to the specified array,
		/// starting at the specified index of the array.
		/// </summary>
		/// <param name="array">The destination array.</param>
		/// <param name="index">The index in <b>array</b> at which copying begins.</param>
		public void CopyTo(IProjectFile[] array, int index)
		{
			List.CopyTo(array, index);
		}

		/// <summary>
		/// Retrieves an new <see cref="System.Collections.IEnumerator"/>
		/// instance for this collection.
		/// </summary>
		/// <returns>
		/// A <see cref="System.Collections.IEnumerator"/> instance for this collection.
		/// </returns>
		public ProjectFileEnumerator GetEnumerator()
		{
			// Each call returns a new enumerator starting before the first element. foreach uses
			// this typed method by pattern.
			return new ProjectFileEnumerator(this);
		}

		/// <summary>
		/// Gets the zero-based index of the
		/// specified object within this collection.
		/// </summary>
		/// <param name="value">The object to locate.</param>
		/// <returns>
		/// The zero-based index of <b>value</b> within this
		/// collection; or <b>-1</b> if <b>value</b> could not be found.
		/// </returns>
		public int IndexOf(IProjectFile value)
		{
			return (List.IndexOf(value));
		}

		/// <summary>
		/// Inserts an object into this collection at
		/// the specified index.
		/// </summary>
		/// <param name="index">The index of where to insert <b>value</b>.</param>
		/// <param name="value">The object to insert.</param>
		public void Insert(int index, IProjectFile value)
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// Removes the specified object from this collection.
		/// </summary>
		/// <param name="value">The object to remove.</param>
		public void Remove(IProjectFile value)
		{
			List.Remove(value);
		}

		#endregion
	}
}
