using System;

namespace TalreLio.CodeObjectModel.Reflection {
	/// <summary>
	/// Constant list using the same one-slot growth as the comment list, but Clear keeps a one-slot
	/// array.
	/// </summary>
	public sealed class ConstantCollection {
		const int DEFAULT_CAPACITY = 1;
		IConstant[] items;
		int count;

		public ConstantCollection() { }

		public ConstantCollection(int initialCapacity) {
			this.items = new IConstant[initialCapacity];
		}//fin constructor


		/// <summary>
		/// Returns the backing array itself when it is exactly full, otherwise a copy trimmed to
		/// Count.
		/// </summary>
		internal IConstant[] GetInternalArray() {
			if (items != null) {
				if (count == this.items.Length) {
					return (this.items);
				}
				IConstant[] destinationArray = new IConstant[this.count];
				Array.Copy(this.items, 0, destinationArray, 0, this.count);
				return (destinationArray);
			}
			return (null);
		}//fin metodo GetInternalArray

		public void Add(IConstant value) {
			if (value == null)
				return;

			if (count == 0) {
				this.items = new IConstant[DEFAULT_CAPACITY];
			}
			else if (count == this.items.Length) {
				IncreaseCapacity();
			}
			this.items[count] = value;
			this.count++;
		}//end method Add

		public void AddRange(ConstantCollection items) {
			if (items != null) {
				int add = items.Count;
				if (add == 0)
					return;

				IConstant[] itemsSource = items.GetInternalArray();
				if (itemsSource == null)
					return;
				if (itemsSource == this.items)
					itemsSource = (IConstant[])itemsSource.Clone();

				if (count == 0) {
					IncreaseCapacity(add);
				}
				else if (this.items.Length < (this.count + add)) {
					IncreaseCapacity(count + add);
				}
				Array.Copy(itemsSource, 0, this.items, this.count, add);
				count += add;
			}
		}//fin metodo AddRange

		public int Count {
			get {
				return (this.count);
			}
		}//fin propiedad Count

		public IConstant this[int index] {
			get {
				return (this.items[index]);
			}
			set {
				this.items[index] = value;
			}
		}//fin propiedad this

		public int IndexOf(IMember member) {
			if (this.items != null) {
				// Searches the full backing array, so a null member can match an empty slot past
				// Count; Remove checks the index against Count for this reason.
				IMember[] array = this.items;
				return (Array.IndexOf(array, member));
			}
			return (-1);
		}//fin metodo IndexOf

		public void Remove(IMember member) {
			if (this.count == 0)
				return;

			int index = IndexOf(member);
			if (index < 0 || index >= count)
				return;

			int limit = this.items.Length;
			// Builds a new array of the same length with the removed slot closed up.
			IConstant[] newItems = new IConstant[limit];
			if (index > 0) {
				Array.Copy(this.items, 0, newItems, 0, index);
			}
			if (index < count - 1) {
				Array.Copy(this.items, index + 1, newItems, index, limit - index - 1);
			}
			ReleaseImplementerContent();
			this.items = newItems;
			count--;
		}//fin metodo Remove

		/// <summary>
		/// Constants with a null ProjectFile are dropped along with those in the given file, and a
		/// null projectFile drops only those with no file.
		/// </summary>
		public void RemoveByProjectFile(IProjectFile projectFile) {
			if (count == 0)
				return;

			IConstant[] newItems = new IConstant[this.items.Length];
			int current = 0;
			for (int i = 0; i < count; i++) {
				IConstant member = this.items[i];
				if (member == null)
					continue;

				if (member.ProjectFile != null) {
					if (!member.ProjectFile.Equals(projectFile)) {
						newItems[current++] = member;
					}
				}
			}
			ReleaseImplementerContent();
			this.items = newItems;
			count = current;
		}//end method RemoveByProjectFile

		//limpia la coleccion interna
		public void Clear() {
			ReleaseImplementerContent();
			this.items = new IConstant[DEFAULT_CAPACITY];
			this.count = 0;
		}//fin metodo Clear

		//incrementa la capacidad del array interno de items en 1 posicion
		//para colocar una nueva posicion
		private void IncreaseCapacity() {
			IConstant[] destinationArray = new IConstant[this.items.Length + 1];
			Array.Copy(items, 0, destinationArray, 0, this.count);
			ReleaseImplementerContent();
			this.items = destinationArray;
		}//fin metodo incrementCapacity

		private void IncreaseCapacity(int size) {
			IConstant[] destinationArray = new IConstant[size];
			if (this.items == null) {
				this.items = new IConstant[size];
			}
			Array.Copy(items, 0, destinationArray, 0, this.count);
			ReleaseImplementerContent();
			this.items = destinationArray;
		}//fin metodo incrementCapacity

		//dispose de los items del array interno que guarda la coleccion
		private void ReleaseImplementerContent() {
			if (this.items != null) {
				int limit = this.items.Length;
				if (limit > 0) {
					for (int i = 0; i < limit; i++) {
						this.items[i] = null;
					}//end for
				}//fin if
				this.items = null;
			}//fin if
		}//fin metodo dispose
	}//fin ConstantCollection
}//fin namespace
