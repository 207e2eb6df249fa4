using System;
using System.Collections.Generic;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Implements a project file collection object.
    /// </summary>
    public sealed class ProjectFileCollection : System.Collections.CollectionBase
    {
        /// <summary>
        /// The ProjectFileCollection constructor.
        /// </summary>
        public ProjectFileCollection()
        {
            // Do nothing.
        }

        /// <summary>
        /// The ProjectFileCollection constructor.
        /// </summary>
        /// <param name="value">A ProjectFileCollection object that is used to initialize the values of a ProjectFileCollection object.</param>
        public ProjectFileCollection(ProjectFileCollection value)
        {
            // A null source collection is skipped, so this constructor yields an empty collection
            // rather than throwing.
            this.AddRange(value);
        }

        /// <summary>
        /// The ProjectFileCollection constructor.
        /// </summary>
        /// <param name="value">An array that of ProjectFile objects with which to initialize the ProjectFileCollection object.</param>
        public ProjectFileCollection(IProjectFile[] value)
        {
            // Unlike the collection overload, a null array throws here, because AddRange reads
            // value.Length without a check.
            this.AddRange(value);
        }

        /// <summary>
        /// Provides access to a specified element index in the ProjectFileCollection object.
        /// </summary>
        public IProjectFile this[int index]
        {
            get
            {
                // The cast throws InvalidCastException if the underlying list ever holds a
                // non-IProjectFile item.
                return ((IProjectFile)(this.List[index]));
            }
            set
            {
                // The typed setter only admits IProjectFile values, though null can still be
                // stored.
                this.List[index] = value;
            }
        }

        /// <summary>
        /// Adds an ProjectFile object to the end of the ProjectFileCollection object.
        /// </summary>
        public int Add(IProjectFile value)
        {
            // Returns the zero-based index at which the item was placed, which is the old Count.
            return this.List.Add(value);
        }

        /// <summary>
        /// Adds an array of ProjectFile objects to the end of the ProjectFileCollection object.
        /// </summary>
        public void AddRange(IProjectFile[] value)
        {
            // Items are added one at a time in array order, so each one goes through
            // CollectionBase's insert hooks.
            for (int i = 0; (i < value.Length); i = (i + 1))
            {
                this.Add(value[i]);
            }
        }

        /// <summary>
        /// Adds the contents of another ProjectFileCollection object to the end of this ProjectFileCollection object instance.
        /// </summary>
        public void AddRange(ProjectFileCollection projectFiles)
        {
            // A null source is ignored, so appending nothing is a no-op rather than an error.
            if ((projectFiles != null))
            {
                // Count is read once before the loop, so appending a collection to itself doubles
                // it instead of looping forever.
                int count = projectFiles.Count;
                for (int i = 0; (i < count); i = (i + 1))
                {
                    this.Add(projectFiles[i]);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the ProjectFileCollection object contains the specified IProjectFile object.
        /// </summary>
        public bool Contains(IProjectFile value)
        {
            return this.List.Contains(value);
        }

        /// <summary>
        /// Copies the ProjectFileCollection object instance to a new array.
        /// </summary>
        public IProjectFile[] ToArray()
        {
            // The array is sized to Count, so an empty collection returns a zero-length array,
            // never null.
            IProjectFile[] newArray = new IProjectFile[this.Count];
            this.CopyTo(newArray, 0);
            return newArray;
        }

        /// <summary>
        /// Copies the ProjectFileCollection object instance to a one-dimensional array.
        /// </summary>
        public void CopyTo(IProjectFile[] array, int index)
        {
            this.List.CopyTo(array, index);
        }

        /// <summary>
        /// Returns the index of a specified IProjectFile object.
        /// </summary>
        public int IndexOf(IProjectFile value)
        {
            // Returns -1 when the item is absent; equality follows the items' Equals.
            return this.List.IndexOf(value);
        }

        /// <summary>
        /// Inserts an item into the collection at the specified index.
        /// </summary>
        public void Insert(int index, IProjectFile value)
        {
            this.List.Insert(index, value);
        }

        /// <summary>
        /// Returns a strongly typed IProjectFile enumerator.
        /// </summary>
        public new ProjectFileEnumerator GetEnumerator()
        {
            // This hides CollectionBase.GetEnumerator so foreach over the typed collection yields
            // IProjectFile without a cast.
            return new ProjectFileEnumerator(this);
        }

        /// <summary>
        /// Removes a specific IProjectFile object from the ProjectFileCollection object.
        /// </summary>
        public void Remove(IProjectFile value)
        {
            // Removes only the first match, and does nothing if the item is absent.
            this.List.Remove(value);
        }

        /// <summary>
        /// Implements a project file enumerator.
        /// </summary>
        public sealed class ProjectFileEnumerator : System.Collections.IEnumerator
        {
            private System.Collections.IEnumerator baseEnumerator;

            private System.Collections.IEnumerable temp;

            /// <summary>
            /// Initializes a new instance of the ProjectFileEnumerator class.
            /// </summary>
            public ProjectFileEnumerator(ProjectFileCollection mappings)
            {
                this.temp = mappings;
                // With a null collection no inner enumerator is created, so any later call on this
                // enumerator throws NullReferenceException.
                if ((this.temp != null))
                {
                    this.baseEnumerator = temp.GetEnumerator();
                }
            }

            /// <summary>
            /// Gets the current element in the collection. 
            /// </summary>
            public IProjectFile Current
            {
                get
                {
                    // This throws if read before the first MoveNext or after the last, as the
                    // inner enumerator does.
                    return ((IProjectFile)(this.baseEnumerator.Current));
                }
            }

            /// <summary>
            /// Gets the current element in the collection.
            /// </summary>
            object System.Collections.IEnumerator.Current
            {
                get
                {
                    return this.baseEnumerator.Current;
                }
            }

            /// <summary>
            /// Advances the enumerator to the next element in the collection. 
            /// </summary>
            public bool MoveNext()
            {
                return this.baseEnumerator.MoveNext();
            }

            /// <summary>
            /// Advances the enumerator to the next element in the collection.
            /// </summary>
            bool System.Collections.IEnumerator.MoveNext()
            {
                return this.baseEnumerator.MoveNext();
            }

            /// <summary>
            /// Sets the enumerator to its initial position, which is before the first element in the collection.
            /// </summary>
            public void Reset()
            {
                this.baseEnumerator.Reset();
            }

            /// <summary>
            /// Sets the enumerator to its initial position, which is before the first element in the collection.
            /// </summary>
            void System.Collections.IEnumerator.Reset()
            {
                this.baseEnumerator.Reset();
            }
        }
    }
}
