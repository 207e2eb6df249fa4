/*
 * Keeps comment objects in a hand-grown array whose count can be smaller than its length, and
 * offers lookups by region, by line and column, or by parent, each copying the matches into a new
 * collection. Storage grows by one slot per Add, or straight to the needed size in AddRange. Each
 * resize clears and drops the old array through ReleaseImplementerContent. Clear also cuts each
 * held comment's Parent link, while resizes and Trim leave parents untouched.
 */
using System;
using System.Text;

namespace TalreLio.CodeObjectModel.Reflection {
	public sealed class CommentCollection {
		const int DefaultCapacity = 1;
		IComment[] items;
		int count;

		public CommentCollection() {}

		public CommentCollection(int initialCapacity) {
			this.items = new IComment[initialCapacity];
		}//end constructor

		internal IComment[] GetInternalArray() {
			return (this.items);
		}//end method GetInternalArray

		/// <summary>
		/// Null values are ignored. When count is zero the array is replaced with a one-slot array,
		/// which also covers the null array left by Clear and discards any capacity given to the
		/// constructor. After that each Add past capacity grows the array by exactly one slot, so
		/// adding n comments makes n-1 copies.
		/// </summary>
		public void Add(IComment value) {
			if (value == null)
				return;

			if (this.count == 0) {
				this.items = new IComment[DefaultCapacity];
			}
			else if (this.count == this.items.Length) {
				this.IncreaseCapacity();
			}
			this.items[this.count] = value;
			this.count++;
		}//end method Add

		public void AddRange(CommentCollection items) {
			if (items != null) {
				int add = items.Count;
				if (add == 0)
					return;

				IComment[] commentsSource = items.GetInternalArray();
				if (commentsSource == null)
					return;
				// Adding a collection to itself needs a copy: a resize clears the old array after
				// copying from it, and the source would then read only nulls.
				if (commentsSource == this.items)
					commentsSource = (IComment[])commentsSource.Clone();

				if (this.count == 0) {
					IncreaseCapacity(add);
				}
				else if (this.items.Length < (this.count + add)) {
					IncreaseCapacity(this.count + add);
				}
				// Only the first add entries of the source are copied, since its internal array
				// may be longer than its count.
				Array.Copy(commentsSource, 0, this.items, this.count, add);
				this.count += add;
			}
		}//end method AddRange

		public int Count {
			get {
				return (this.count);
			}//end get
		}//end property Count

		public IComment this[int index] {
			get {
				return this.items[index];
			}//end get
		}//end property

		public void Clear() {
			ReleaseImplementerContent(true);
			this.count = 0;
		}//end method Clear

		public CommentCollection SearchByRegion(IRegion region) {
			CommentCollection result = new CommentCollection();
			if (items != null) {
				int count = this.count;
				for (int i = 0; i < count; i++) {
					IComment comment = this.items[i];
					IRegion commentRegion = comment.Region;
					if (commentRegion == null)
						continue;

					// Keeps the comments whose region lies inside the given region; region must
					// not be null once any comment has a region.
					if (region.IsInsideRegion(comment.Region)) {
						result.Add(comment);
					}
				}
			}

			return (result);
		}

		public CommentCollection SearchByLineColumn(int line, int column) {
			CommentCollection result = new CommentCollection();
			if (items != null) {
				int count = this.count;
				for (int i = 0; i < count; i++) {
					IComment comment = this.items[i];
					IRegion commentRegion = comment.Region;
					if (commentRegion == null)
						continue;

					// IsInsideRegion takes column before line, and a result of 0 counts as a hit.
					if (commentRegion.IsInsideRegion(column, line) == 0) {
						result.Add(comment);
					}
				}
			}

			return (result);
		}

		public CommentCollection SearchByParent(object parent) {
			CommentCollection result = new CommentCollection();
			if (items != null) {
				int count = this.count;
				for (int i = 0; i < count; i++) {
					IComment comment = this.items[i];
					ITypeDeclaration typeDeclaration = comment.Parent as ITypeDeclaration;
					if (typeDeclaration != null) {
						if (typeDeclaration == parent)
						{
							result.Add(comment);
						}
					}
					else {
						if (comment.Parent == parent)
						{
							result.Add(comment);
						}
					}
				}//next
			}

			return (result);
		}

		private void IncreaseCapacity() {
			IComment[] destinationArray = new IComment[this.items.Length + 1];
			Array.Copy(this.items, 0, destinationArray, 0, this.count);
			ReleaseImplementerContent(false);
			this.items = destinationArray;
		}//end method IncreaseCapacity

		/// <summary>
		/// When items is null, count is zero and a temporary array stands in so the copy of zero
		/// elements succeeds.
		/// </summary>
		private void IncreaseCapacity(int size) {
			IComment[] destinationArray = new IComment[size];
			if (this.items == null) {
				this.items = new IComment[size];
			}
			Array.Copy(this.items, 0, destinationArray, 0, this.count);
			ReleaseImplementerContent(false);
			this.items = destinationArray;
		}//end method IncreaseCapacity

		//dispose de los items del array interno que guarda la coleccion
		private void ReleaseImplementerContent(bool removeParent) {
			if (this.items != null) {
				int limit = this.items.Length;
				if (limit > 0) {
					for (int i = 0; i < limit; i++) {
						IComment val = this.items[i];
						if (val != null) {
							if (removeParent)
								val.Parent = null;//rompe la referencia circular
						}
						this.items[i] = null;
					}//end for
				}//fin if
				this.items = null;
			}//fin if
		}//end method ReleaseImplementerContent

		/// <summary>
		/// Keeps only the first commentsCount comments in a new, exactly sized array; a value not
		/// below count leaves the collection unchanged.
		/// </summary>
		public void Trim(int commentsCount) {
			if (items != null) {
				if (commentsCount < count) {
					if (count > 0) {
						IComment[] items = new IComment[commentsCount];
						Array.Copy(this.items, 0, items, 0, commentsCount);
						ReleaseImplementerContent(false);
						this.items = items;
						this.count = commentsCount;
					}
				}
			}
		}

		/// <summary>
		/// Joins the trimmed text of each comment with Environment.NewLine, skipping comments whose
		/// text is null.
		/// </summary>
		public string GetText() {
			StringBuilder sb = new StringBuilder();
			if (items != null) {
				int count = this.count;
				for (int i = 0; i < count; i++) {
					string text = items[i].Text;
					if (text != null) {
						if (sb.Length > 0) {
							sb.Append(Environment.NewLine);
						}
						sb.Append(text.Trim());
					}
				}
			}
			return (sb.ToString());
		}

	}//end class

}//end namespace TalreLio.CodeObjectModel.Reflection
