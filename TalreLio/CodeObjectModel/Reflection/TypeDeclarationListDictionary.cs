/*
 * Keeps type declarations in insertion order in an array. A HashIndexDictionary maps the interned
 * full name of each declaration's project file to its array position, or the empty string when
 * there is no project file. String lookups go through that index, while Remove and
 * RemoveByProjectFile build a new array, shift the survivors down and rewrite the stored
 * positions. The first Add creates the array and the index, and Clear drops both.
 */
using System;

namespace TalreLio.CodeObjectModel.Reflection
{
	public sealed class TypeDeclarationListDictionary
	{		
		/// <summary>
		/// Expand adds one slot per call, so capacity goes 1, 2, 3 and so on, and each add past
		/// capacity copies the whole array.
		/// </summary>
		const int DEFAULT_CAPACITY = 1;
		
		ITypeDeclaration[] _typeDeclarations;
		/// <summary>
		/// Number of used slots at the front of the array; the array itself can be longer.
		/// </summary>
		int _actualCount;
		
		HashIndexDictionary _hashIndexDictionary;
		
		public TypeDeclarationListDictionary()
		{
		}
		
		public TypeDeclarationListDictionary(int initialCapacity)
		{
			_typeDeclarations = new ITypeDeclaration[initialCapacity];
		}
		
		public ITypeDeclaration FirstDeclaration {
			get {
				if (_actualCount > 0) {
					return _typeDeclarations[0];
				}
				return null;
			}
		}
		
		public bool Contains(string key)
		{
			if (_hashIndexDictionary == null || key == null) {
				return false;
			}
			return _hashIndexDictionary.Contains(String.Intern(key));
		}
		
		public void Add(ITypeDeclaration typeDeclaration)
		{
			if (typeDeclaration == null) {
				return;
			}
			
			// The first add replaces any array from the capacity constructor with a one-slot array
			// and a new index, so the initial capacity is not kept.
			if (_actualCount == 0) {
				_typeDeclarations = new ITypeDeclaration[DEFAULT_CAPACITY];
				_hashIndexDictionary = new HashIndexDictionary();
			} else if (_actualCount == _typeDeclarations.Length) {
				Expand();
			}
				
			// The index key is the project file's name, not the type's own name. The position
			// stored is the slot about to be filled.
			_hashIndexDictionary.Add(typeDeclaration.ProjectFile == null ? String.Empty : String.Intern(typeDeclaration.ProjectFile.FullName), _actualCount);
			_typeDeclarations[_actualCount] = typeDeclaration;
			++_actualCount;
		}
				
		public int IndexOf(string typeName)
		{
			if (_hashIndexDictionary == null || typeName == null) {
				return -1;
			}
			// The given string is matched against the project-file names that Add stored, and the
			// stored position is returned as it is.
			return _hashIndexDictionary[String.Intern(typeName)];			
		}
		
		
		public int Count {
			get {
				return _actualCount;
			}
		}
		
		public ITypeDeclaration this[int index] {
			get {
				// Reads the array without checking Count: an index at or past Count but inside the
				// array gives null, and one past the array throws.
				return _typeDeclarations[index];
			}
		}
		
		public ITypeDeclaration this[string key] {
			get {
				if (_hashIndexDictionary == null || key == null) {
					return null;
				}
				
				int index = _hashIndexDictionary[String.Intern(key)];
				// A position outside 0 to Count - 1 is treated as not found.
				if (index >= 0 && index < _actualCount) {
					return _typeDeclarations[index];
				}
				return null;
			}
			set {
				// String.Intern throws on a null key. A key already in the index is replaced in
				// place; otherwise value is appended under its own project-file name, not under
				// key.
				key = String.Intern(key);
				if (_hashIndexDictionary != null) {
					if (_hashIndexDictionary.Contains(key)) {
						_typeDeclarations[_hashIndexDictionary[key]] = value;
						return;
					}
				}
				Add(value);
			}
		}
		
		public void Clear()
		{
			ClearInternal();
			_hashIndexDictionary = null;
			_actualCount = 0;
		}
		
		public void Remove(string key)
		{
			if (_actualCount == 0 || key == null) {
				return;
			}
			
			key = String.Intern(key);			
			// Example: with four entries and index 1 removed, slot 0 is copied, then slots 2 and 3
			// move to positions 1 and 2, and the last slot stays null.
			int removedItemIndex = _hashIndexDictionary[key];
			if (_typeDeclarations != null && removedItemIndex >= 0) {
				int l = _typeDeclarations.Length;
				ITypeDeclaration[] replacementTypeDeclarations = new ITypeDeclaration[l];
				if (removedItemIndex > 0) {
					Array.Copy(_typeDeclarations, 0, replacementTypeDeclarations, 0, removedItemIndex);
				}
				if (removedItemIndex < _actualCount - 1) {
					Array.Copy(_typeDeclarations, removedItemIndex + 1, replacementTypeDeclarations, removedItemIndex, l - removedItemIndex - 1);
				}
				// This empties the old array only after the survivors have been copied out of it.
				ClearInternal();
				_typeDeclarations = replacementTypeDeclarations;
				if (_hashIndexDictionary != null) {
					_hashIndexDictionary.Remove(key);
				}
				--_actualCount;
				// Entries after the removed one moved down a slot, so each remaining entry that
				// has a project-file name gets its position written again.
				for (int i = 0; i < _actualCount; ++i) {
					ITypeDeclaration cls = _typeDeclarations[i];
					if (cls != null) {
						if (cls.ProjectFile != null) {
							if (cls.ProjectFile.FullName != null) {
								_hashIndexDictionary[String.Intern(cls.ProjectFile.FullName)] = i;
							}
						}
					}
				}
			}
		}
		
		public void RemoveByProjectFile(IProjectFile projectFile)
		{
			// it is assumed that there are no collection changes
			// while enumerating the list (or this is considered undefined behaviour)
			if (_actualCount == 0 || projectFile == null) {
				return;
			}
			// Declarations are matched by reference to projectFile, not by name, and the survivors
			// keep their relative order.
			ITypeDeclaration[] replacementTypeDeclarations = new ITypeDeclaration[_typeDeclarations.Length];
			int actualCount = 0;
			for (int i = 0; i < _actualCount; ++i) {
				ITypeDeclaration cls = _typeDeclarations[i];
				if (!Object.ReferenceEquals(cls.ProjectFile, projectFile)) {
					replacementTypeDeclarations[actualCount++] = cls;	
				}
			}
			ClearInternal();
			_typeDeclarations = replacementTypeDeclarations;
			_actualCount = actualCount;			
			
			// now we need to rebuild the _hashIndexDictionary
			_hashIndexDictionary.Clear();
			for (int i = 0; i < _actualCount; ++i) {
				ITypeDeclaration cls = _typeDeclarations[i];
				if (cls.ProjectFile != null && cls.ProjectFile.FullName != null) {
					_hashIndexDictionary[String.Intern(cls.ProjectFile.FullName)] = i;
				}
			}
		}
		
		void Expand()
		{
			// Grows by exactly one slot and copies only the used entries.
			ITypeDeclaration[] replacementTypeDeclarations = new ITypeDeclaration[_typeDeclarations.Length + 1];
			Array.Copy(_typeDeclarations, 0, replacementTypeDeclarations, 0, _actualCount);
			ClearInternal();
			_typeDeclarations = replacementTypeDeclarations;
		}
		
		/// <summary>
		/// Releases some references. This method is called before a new array is assigned to
		/// the typeDeclarations array and before the arrays is nulled in the
		/// ClearInternal method.
		/// </summary>
		void ReleaseReferences()
		{
			// Sets every slot to null and then drops the array, so callers must copy anything they
			// keep before calling.
			if (_typeDeclarations != null) {
				int l = _typeDeclarations.Length;
				if (l > 0) {
					for (int i = 0; i < l; ++i) {
						_typeDeclarations[i] = null;
					}
				}
				_typeDeclarations = null;
			}
		}
		
		void ClearInternal()
		{
			ReleaseReferences();			
		}
	}
		
}
