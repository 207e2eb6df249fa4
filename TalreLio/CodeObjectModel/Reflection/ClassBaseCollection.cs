/*
 * Holds analyzed types in a growable array where only the first _count slots are live, and looks
 * them up by source region, by line and column, or by fully qualified name. Every resize or
 * removal builds a new array, copies the live items into it, then calls ClearList to null out and
 * drop the old array. Deserialize and Cleanup first use GetCompilationUnitDictionary to gather the
 * distinct compilation units behind the items, so each unit is processed once no matter how many
 * types it declares.
 */
using System;
using System.Xml;

using TalreLio.CodeObjectModel.Parser.RegionParser;

namespace TalreLio.CodeObjectModel.Reflection
{
	/// <summary>
	/// Class reflection objects collection represents a collection of all analyzed artifats - classes, interfaces, ecs.
	/// </summary>
	[Serializable]
	public sealed class ClassBaseCollection
	{
		private IClassBase[] _internalArray;
		private int _count;
		private const int GrowSize= 1;

		public ClassBaseCollection()
		{
		}

		public ClassBaseCollection(int initialCapacity)
		{
			_internalArray= new IClassBase[initialCapacity];
		}

		/// <summary>
		/// Returns the backing array itself when it is exactly full, otherwise a trimmed copy of
		/// the first _count items. A caller may therefore hold shared storage that a later resize
		/// or Clear will null out.
		/// </summary>
		public IClassBase[] GetArray()
		{
			if(_internalArray!= null)
			{
				if(_count== _internalArray.Length)
					return _internalArray;

				IClassBase[]		array= new IClassBase[_count];

				Array.Copy(_internalArray,
					0,
					array,
					0,
					_count);

				return array;
			}
				
			return null;
		}

		public void Add(IClassBase value)
		{
			if(value== null)
				return;

			// An empty collection gets a fresh one-slot array here, which replaces any array sized
			// by the constructor. A full one grows by GrowSize, so 3 items in 3 slots become 3
			// items in 4 slots.
			if(_count== 0)
			{
				_internalArray= new IClassBase[1];
			}
			else if(_count== _internalArray.Length)
			{
				IncreaseCapacity();
			}
				
			_internalArray[_count]= value;
			_count++;
		}
		
		public void AddRange(ClassBaseCollection items)
		{
			if(items!= null)
			{
				int		itemsLength= items.Count;

				if(itemsLength== 0)
					return;

				IClassBase[]	range= items.GetArray();

				if(range== null)
					return;
				// When items is this collection, GetArray can return our own array. Cloning it
				// keeps the source intact, because IncreaseCapacity clears that array before the
				// copy below.
				if(range== _internalArray)
					range = (IClassBase[])range.Clone();

				// Capacity becomes exactly the needed total. For example, 2 items in 2 slots plus
				// 3 incoming gives a 5-slot array: the old 2 are kept and the new 3 are written
				// from index 2.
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

		public int IndexOf(IClassBase key)
		{
			if(_internalArray!= null)
			{
				return Array.IndexOf<IClassBase>(_internalArray,key);
			}

			return -1;
		}
		
        /// <summary>
        /// Reads are bounded only by the array length, not by Count. Writes at or beyond Count are
        /// ignored without error.
        /// </summary>
        public IClassBase this[int index]
        {
            get
            {
                return _internalArray[index];
            }
            set
            {
                if(_internalArray != null)
                {
                    if((_count > index))
                    {
                        _internalArray[index]= value;
                    }
                }
            }
        }

		public void Clear()
		{
			ClearList();

			_count= 0;
		}

        private void IncreaseCapacity()
        {
            IClassBase[] newArray= new IClassBase[_internalArray.Length + GrowSize];

            Array.Copy(
                _internalArray,
                0,
                newArray,
                0,
                _count);
                
            // The copy above must come before ClearList, which nulls every slot of the old array.
            ClearList();

            _internalArray = newArray;
        }

        /// <summary>
        /// Allocates exactly growSize slots and keeps the first _count items. When no array exists
        /// yet, an empty one is made so the zero-length copy has a source.
        /// </summary>
        private void IncreaseCapacity(int growSize)
        {
            IClassBase[] newArray= new IClassBase[growSize];

			if(_internalArray== null)
				_internalArray= new IClassBase[growSize];

			Array.Copy(
				_internalArray,
				0,
				newArray,
				0,
				_count);

			ClearList();

			_internalArray= newArray;
        }

		/// <summary>
		/// Nulls each slot before dropping the array, so anyone still holding it, for example from
		/// GetArray, sees null entries.
		/// </summary>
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

		/// <summary>
		/// Collects the items that have a declaration in projectFile whose region overlaps region,
		/// testing the overlap from both sides. Returns null for an empty collection, but an empty
		/// result when nothing matches. An item is added once per overlapping declaration.
		/// </summary>
		public ClassBaseCollection SearchByRegion(IProjectFile projectFile, IRegion region)
		{
			ClassBaseCollection	list= new ClassBaseCollection();

			if(_count== 0)
				return null;

			// found is never reset between items. After the first overlap, each later item stops
			// scanning at its first declaration in this file that does not overlap or has no
			// region.
			bool	found= false;

			for(int i= 0; i< _count; i++)
			{
				IClassBase			item= _internalArray[i];

				if(item is ITypeParameter)
					continue;

				TypeDeclarationListDictionary	declarations= item.TypeDeclarations;

				for(int j= 0, iloopSmtVar1= declarations.Count; j< iloopSmtVar1; j++)
				{
					ITypeDeclaration	typeDeclaration= declarations[j];

					if(!typeDeclaration.ProjectFile.Equals(projectFile))
						continue;

					if(typeDeclaration.Region!= null)
					{
						if(typeDeclaration.Region.IsIntersectRegion(
								region.StartLine,
								region.StartColumn,
								region.EndLine,
								region.EndColumn) ||
							region.IsIntersectRegion(
								typeDeclaration.Region.StartLine,
								typeDeclaration.Region.StartColumn,
								typeDeclaration.Region.EndLine,
								typeDeclaration.Region.EndColumn))
						{
							found= true;

							if(item is IClassInterface ||
								item is IEnum)
							{
								if(typeDeclaration.Region.StartLine<region.StartLine)
								{
									if(typeDeclaration.DeclarationIdentifier!= null)
									{
										if(typeDeclaration.DeclarationIdentifier.Region.StartLine<region.StartLine)
										{
											continue;
										}
									}
								}
							}

							list.Add(item);
						}
						else
						{
							if(found)
								break;
						}
					}
					else if(found)
					{
						break;
					}
				}
			}

			return list;
		}

		/// <summary>
		/// Returns the first item, in collection order, that has a declaration in projectFile whose
		/// region gives 0 from IsInsideRegion. The call passes column before line.
		/// </summary>
		public IClassBase SearchByLineAndColumn(IProjectFile projectFile, int line, int column)
		{
			if(_count== 0 || _internalArray== null)
				return null;

			for(int i= 0; i< _count; i++)
			{
				IClassBase	type= _internalArray[i];

				if(type== null)
					continue;

				if(type is ITypeParameter)
					continue;

				TypeDeclarationListDictionary	declarations= type.TypeDeclarations;

				if(declarations== null)
					continue;

				int	declarationLoopCount= declarations.Count;

				for(int j= 0; j< declarationLoopCount; j++)
				{
					ITypeDeclaration	declaration= declarations[j];

					if(declaration== null)
						continue;

					if(declaration.ProjectFile== null)
						continue;

					if(!declaration.ProjectFile.Equals(projectFile))
						continue;

					if(declaration.Region== null)
						continue;

					if(declaration.Region.IsInsideRegion(column, line)== 0)
						return type;
				}
			}
			
			return null;
		}

		/// <summary>
		/// Returns the first item whose FullyQualifiedName matches, compared ordinally with or
		/// without case. The length test only skips names that cannot be equal.
		/// </summary>
		public IClassBase SearchByFullName(string fullName, bool isCaseSensitive)
		{
			if(_count== 0)
				return null;

			for(int i= 0; i< _count; i++)
			{
				IClassBase	type= _internalArray[i];

				string	reflectionInfoName= type.FullyQualifiedName;

				if(reflectionInfoName!= null)
				{
					if(reflectionInfoName.Length==
						fullName.Length)
					{
						if(string.Compare(
								fullName,
								reflectionInfoName,
								isCaseSensitive ? 
									StringComparison.Ordinal : 
									StringComparison.OrdinalIgnoreCase)== 0)
						{
							return type;
						}
					}
				}
			}

			return null;
		}
		
		public bool Contains(IClassBase type)
		{
			return IndexOf(type) >= 0;
		}

		/// <summary>
		/// An out-of-range index is ignored. A new array of the same length gets the items before
		/// index and, shifted down one, those after it. For example, with 3 items in 4 slots,
		/// removing index 1 copies slot 0, then slots 2-3 into 1-2.
		/// </summary>
		public void Remove(int index)
		{
			if(_count== 0)
				return;

			if(index< 0 || index>= _count)
				return;

			int				oldArrayLenght= _internalArray.Length;
			IClassBase[]	newArray= new IClassBase[oldArrayLenght];

			// if the index is not the first one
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

			// if the index is not the last one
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

			_internalArray=	newArray;
			_count--;
		}
		
		public void Remove(IClassBase type)
		{
			if(type== null || _count== 0)
				return;

			// Searches the whole array and removes only the first equal entry.
			int		index= Array.IndexOf<IClassBase>(_internalArray,type);

			if(index >= 0)
			{
				Remove(index);
			}
		}

		/// <summary>
		/// Keeps, in order, the items with no declaration keyed by projectFile.FullName, in a new
		/// array of the old length.
		/// </summary>
		public void RemoveByProjectFile(IProjectFile projectFile)
		{
			if(_count== 0 || projectFile== null)
				return;

			IClassBase[]	filteredList= new IClassBase[_internalArray.Length];
			int				filteredListCount= 0;

			for(int i= 0; i< _count; i++)
			{
				IClassBase	item= _internalArray[i];

				if(item.TypeDeclarations[projectFile.FullName]== null)
				{
					filteredList[filteredListCount++]= item;
				}
			}

			ClearList();
			_internalArray= filteredList;
			_count= filteredListCount;
		}
		
		public void Deserialize(ClassListDictionary analyzedTypes, bool isCaseSensitive)
		{
			CompilationUnitListDictionary	files= GetCompilationUnitDictionary(
				analyzedTypes, isCaseSensitive);

			if(files!= null)
			{
				for(int i= 0, i2loopSmtVar1= files.Count; i< i2loopSmtVar1; i++)
					files[i].Deserialize();
			}
		}

		/// <summary>
		/// Cleans up the same units that Deserialize uses. It then runs PartialCleanup on the
		/// attributes of every item, including items whose units were excluded.
		/// </summary>
		public void Cleanup(ClassListDictionary analyzedTypes, bool isCaseSensitive)
		{
			CompilationUnitListDictionary	files= GetCompilationUnitDictionary(
				analyzedTypes, isCaseSensitive);

			if(files!= null)
			{
				for(int i= 0, i2loopSmtVar1= files.Count; i< i2loopSmtVar1; i++)
					files[i].Cleanup();
			}

			if(_internalArray!= null)
			{
				for(int i= 0; i< _count; i++)
				{
					IClassBase	item= _internalArray[i];

					if(item.Attributes!= null)
					{
						item.Attributes.PartialCleanup();
					}
				}
			}
		}

		/// <summary>
		/// Writes only the items that are ITypeParameter.
		/// </summary>
		public void WriteReflectionInfo(HelpFileNamingMethod method, XmlWriter writer, bool includeParent)
		{
			if(_count > 0)
			{
				for(int i= 0; i< _count; i++)
				{
					ITypeParameter	typeParameter= _internalArray[i] as ITypeParameter;

					if(typeParameter!= null)
					{
						typeParameter.WriteReflectionInfo(method, writer, includeParent);
					}
				}
			}
		}

		/// <summary>
		/// Maps each project file full name to the first compilation unit seen for it. Skips
		/// IClassInterface items whose Key analyzedTypes contains, and units with no project file
		/// or an empty name.
		/// </summary>
		private CompilationUnitListDictionary GetCompilationUnitDictionary(
			ClassListDictionary analyzedTypes, bool isCaseSensitive)
		{
			CompilationUnitListDictionary	uniqueFiles= new CompilationUnitListDictionary();

			if(_internalArray!= null)
			{
				for(int i= 0; i< _count; i++)
				{
					IClassBase			type= _internalArray[i];
					IClassInterface		interfacer= type as IClassInterface;

					if(interfacer!= null && analyzedTypes!= null)
					{
						if(analyzedTypes.Contains(interfacer.Key, isCaseSensitive))
							continue;
					}

					TypeDeclarationListDictionary	declarations= type.TypeDeclarations;

					if(declarations!= null)
					{
						for(int j= 0, iloopSmtVar1= declarations.Count; j< iloopSmtVar1; j++)
						{
							ITypeDeclaration	declaration= declarations[j];
							ICompilationUnit	file= declaration.Unit;

							if(file!= null)
							{
								IProjectFile	projectFile= file.ProjectFile;
								if(projectFile!= null)
								{
									if(projectFile.FullName!= null)
									{
										if(projectFile.FullName.Length> 0)
										{
											if(!uniqueFiles.Contains(projectFile.FullName))
											{
												uniqueFiles.Add(projectFile.FullName, file);
											}
										}
									}
								}
							}
						}
					}
				}
			}

			return uniqueFiles;
		}
	}
}
