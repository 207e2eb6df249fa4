namespace CodeParsing
{
	using System.IO;
	using System.Collections;
	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.Core.Services;
	/// <summary>
	/// Type reference built from a reflection type or from the cache, recording pointer depth and
	/// array ranks apart from the bare name.
	/// </summary>
	internal sealed class TypeReference2 : ReturnTypeBase
	{
		private ArrayList dimensions = new ArrayList();

		public TypeReference2()
		{
			FullNameText = string.Empty;
		}

		public TypeReference2(System.Type type)
		{
			if (type != null)
			{
				if (InstanceHolder04.Invoke(type))
				{
					// generics support
					int position = InstanceHolder05.Invoke(type);
					// Generic parameters are named by a backtick followed by their position.
					FullNameText = ReferenceIdBuilder.Run("`", SingletonHolder100.Run(ref position));
				}
				else
				{
					// A type built on a generic parameter (T[], IEnumerable<T>) has no full name; its name stands in.
					FullNameText = TypeNameHelper.Invoke(type) ?? type.Name;
					// Trailing array, rank and pointer suffixes are stripped one character at a
					// time; for example "Int32[,]*" becomes "Int32".
					while (
						SingletonHolder069.Invoke(FullNameText, "[", System.StringComparison.Ordinal) ||
						(SingletonHolder069.Invoke(FullNameText, "]", System.StringComparison.Ordinal) ||
						(SingletonHolder069.Invoke(FullNameText, ",", System.StringComparison.Ordinal) ||
						SingletonHolder069.Invoke(FullNameText, "*", System.StringComparison.Ordinal)))
					)
					{
						FullNameText = StringRangeHelper.Invoke(FullNameText, 0, SingletonHolder088.Invoke(FullNameText) - 1);
					}
				}

				// A by-ref suffix is removed once, after the array and pointer suffixes.
				if (SingletonHolder069.Invoke(FullNameText, "&", System.StringComparison.Ordinal))
				{
					FullNameText = StringRangeHelper.Invoke(FullNameText, 0, SingletonHolder088.Invoke(FullNameText) - 1);
				}

				CountPointerLevel(type);
				CollectArrayRanks(type);
				if (WeightTable.Invoke(dimensions) > 0)
				{
					ArrayDimensions = (int[])FlagSet.Invoke((ArrayList)dimensions, ServiceTypeHelper.Run(typeof(int).TypeHandle));
				}
			}
		}

		/// <summary>
		/// Reads in this order: name, pointer level, ranks, optional parent type, generic arguments
		/// and generic position. Serialize10 writes only the first three, so a record from it alone
		/// does not contain the later fields.
		/// </summary>
		public TypeReference2(BinaryReader reader)
		{
			dimensions = new ArrayList();
			if (reader != null)
			{
				FullNameText = NoteBook.Invoke((BinaryReader)reader);
				PointerLevel = InstanceHolder47.Invoke((BinaryReader)reader);
				uint count = QuotaLimit.Invoke((BinaryReader)reader);
				if (count > 0)
				{
					ArrayDimensions = new int[count];
				}
				for (uint i = 0; i < count; i++)
				{
					ArrayDimensions[i] = InstanceHolder47.Invoke((BinaryReader)reader);
				}
				count = QuotaLimit.Invoke((BinaryReader)reader);
				if (count > 0)
				{
					ParentType = new TypeReference2(reader);
				}
				count = QuotaLimit.Invoke((BinaryReader)reader);
				for (uint index = 0; index < count; index++)
				{
					GenericArguments.Add((IReturnType)new TypeReference2(reader));
				}
				GenericPosition = (int)QuotaLimit.Invoke((BinaryReader)reader);
			}
		}

		private void CollectArrayRanks(System.Type type)
		{
			// Recursion reaches the innermost element first and inserts each rank at the front, so
			// the outermost array's rank ends up first.
			if (SingletonHolder067.Invoke(type))
			{
				// System.Array itself is excluded so it is not given a rank.
				if (type != ServiceTypeHelper.Run(typeof(System.Array).TypeHandle))
				{
					CollectArrayRanks(InstanceHolder01.Invoke(type));
					ListInsertHelper.Invoke((ArrayList)dimensions, 0, (object)ArrayRankHelper.Invoke(type));
				}
			}
		}

		private void CountPointerLevel(System.Type type)
		{
			// Each pointer level adds one, so int** gives 2.
			if (PointerTypeHelper.Invoke(type))
			{
				CountPointerLevel(InstanceHolder01.Invoke(type));
				PointerLevel++;
			}
		}

		public override IClassBase FindType(ITypeDeclaration typeDeclaration, IMember member, bool isCaseSensitive, bool throwException)
		{
			IClassBase returnType = null;
			IParserService parserService = (IParserService)ServiceManager.Services.GetService(ServiceTypeHelper.Run(typeof(IParserService).TypeHandle));
			// Known system classes are tried first; generic parameters are resolved only when that
			// lookup fails.
			returnType = parserService.GetSystemClass(FullyQualifiedName, isCaseSensitive);
			if (returnType == null)
			{
				if (FullNameText != null)
				{
					if (SingletonHolder088.Invoke((string)FullNameText) > 0)
					{
						if (CharIndexFinder.Invoke((string)FullNameText, '`') > 0)
						{
							// A backtick name with no generic arguments is treated as a type
							// parameter, searched by its owning class or method named before the
							// first dot.
							if (GenericArguments.Count == 0)
							{
								int dotIndex = StringIndexOfHelper.Invoke((string)FullNameText, '.');
								if (dotIndex > 0)
								{
									string genclass = StringRangeHelper.Invoke(FullNameText, 0, dotIndex);
									returnType = parserService.GetSystemClass(genclass, isCaseSensitive);
									if (returnType != null)
									{
										if (((IClassBase)returnType) is IClassInterface)
										{
											IClassInterface classInterface = (IClassInterface)returnType;
											return ((ITypeParameters)classInterface).TypeParameters.SearchByFullName(this.FullyQualifiedName, isCaseSensitive);
										}
									}
									else
									{
										if (member is IMethod method)
										{
											if (SingletonHolder051.Run(genclass, ((IClassContent)method).FullyQualifiedName))
											{
												return ((ITypeParameters)method).TypeParameters.SearchByFullName(this.FullyQualifiedName, isCaseSensitive);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return returnType;
		}

		public void Serialize10(BinaryWriter writer)
		{
			if (writer != null)
			{
				((BinaryWriter)writer).Write(FullNameText);
				SingletonHolder075.Invoke((BinaryWriter)writer, (int)PointerLevel);
				if (ArrayDimensions == null)
				{
					InstanceHolder68.Invoke((BinaryWriter)writer, 0U);
				}
				else
				{
					int length = ArrayDimensions.Length;
					InstanceHolder68.Invoke((BinaryWriter)writer, (uint)length);
					// A zero count stands for no array dimensions, which the reader maps back to a
					// null array.
					for (uint i = 0; i < length; i++)
					{
						SingletonHolder075.Invoke((BinaryWriter)writer, ArrayDimensions[i]);
					}
				}
			}
		}
	}
}
