/*
 * Represents a type reference built from a reflected type or from a binary record, and resolves it
 * to a class model through the parser service. The reflection constructor strips array, pointer
 * and by-ref marks from the name and records them as array ranks and a pointer level. Serialize10
 * and the reader constructor share one layout, recursing through the parent type and the generic
 * arguments.
 */
namespace CodeParsing
{
	using System.IO;
	using System.Collections;
	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.Core.Services;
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
				if (type.IsGenericParameter)
				{
					// generics support
					int position = type.GenericParameterPosition;
					// Generic parameters are named by their position; for example, position 1
					// gives "`1".
					FullNameText = string.Concat("`", position.ToString());
				}
				else
				{
					// A type built on a generic parameter (T[], IEnumerable<T>) has no full name; its name stands in.
					FullNameText = type.FullName ?? type.Name;
					// Each pass drops one trailing mark, so "System.Int32[,]" becomes
					// "System.Int32" and "System.Byte**" becomes "System.Byte".
					while (
						FullNameText.EndsWith("[", System.StringComparison.Ordinal) ||
						(FullNameText.EndsWith("]", System.StringComparison.Ordinal) ||
						(FullNameText.EndsWith(",", System.StringComparison.Ordinal) ||
						FullNameText.EndsWith("*", System.StringComparison.Ordinal)))
					)
					{
						FullNameText = FullNameText.Substring(0, FullNameText.Length - 1);
					}
				}

				// The loop stops at a trailing by-ref '&', so that mark is removed here once.
				if (FullNameText.EndsWith("&", System.StringComparison.Ordinal))
				{
					FullNameText = FullNameText.Substring(0, FullNameText.Length - 1);
				}

				CountPointerLevel(type);
				CollectArrayRanks(type);
				// ArrayDimensions stays null for non-array types, and Serialize10 writes null as a
				// zero count.
				if (dimensions.Count > 0)
				{
					ArrayDimensions = (int[])dimensions.ToArray(typeof(int));
				}
			}
		}

		/// <summary>
		/// Reads in this order: name, pointer level, ranks, optional parent type, generic arguments
		/// and generic position, as Serialize10 writes them.
		/// </summary>
		public TypeReference2(BinaryReader reader)
		{
			dimensions = new ArrayList();
			if (reader != null)
			{
				FullNameText = reader.ReadString();
				PointerLevel = reader.ReadInt32();
				uint count = reader.ReadUInt32();
				if (count > 0)
				{
					// With a zero count ArrayDimensions stays null, so a round trip keeps it null.
					ArrayDimensions = new int[count];
				}
				for (uint i = 0; i < count; i++)
				{
					ArrayDimensions[i] = reader.ReadInt32();
				}
				count = reader.ReadUInt32();
				if (count > 0)
				{
					ParentType = new TypeReference2(reader);
				}
				count = reader.ReadUInt32();
				for (uint index = 0; index < count; index++)
				{
					GenericArguments.Add(new TypeReference2(reader));
				}
				GenericPosition = (int)reader.ReadUInt32();
			}
		}

		/// <summary>
		/// Recursing before inserting at index 0 puts the outermost rank first. For int[][,], the
		/// inner call adds 2 and the outer call then inserts 1, giving [1, 2].
		/// </summary>
		private void CollectArrayRanks(System.Type type)
		{
			if (type.IsArray)
			{
				if (type != typeof(System.Array))
				{
					CollectArrayRanks(type.GetElementType());
					((ArrayList)dimensions).Insert(0, (object)type.GetArrayRank());
				}
			}
		}

		/// <summary>
		/// Counts only consecutive pointers from the outside: int** gives 2, while an array of
		/// pointers gives 0.
		/// </summary>
		private void CountPointerLevel(System.Type type)
		{
			if (type.IsPointer)
			{
				CountPointerLevel(type.GetElementType());
				PointerLevel++;
			}
		}

		/// <summary>
		/// First tries the system classes by full name. Otherwise, for a name with a backtick after
		/// its first character and no generic arguments, the part before the first dot names the
		/// owner. For example, "Outer`1.T" looks up "Outer`1" and searches its type parameters; if
		/// no such class exists and the member is a method with that full name, the method's type
		/// parameters are searched instead. Names starting with a backtick, as the reflection
		/// constructor gives generic parameters, are not searched.
		/// </summary>
		public override IClassBase FindType(ITypeDeclaration typeDeclaration, IMember member, bool isCaseSensitive, bool throwException)
		{
			IClassBase returnType = null;
			IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			returnType = parserService.GetSystemClass(FullyQualifiedName, isCaseSensitive);
			if (returnType == null)
			{
				if (FullNameText != null)
				{
					if (FullNameText.Length > 0)
					{
						if (FullNameText.IndexOf('`') > 0)
						{
							if (GenericArguments.Count == 0)
							{
								int dotIndex = FullNameText.IndexOf('.');
								if (dotIndex > 0)
								{
									string genclass = FullNameText.Substring(0, dotIndex);
									returnType = parserService.GetSystemClass(genclass, isCaseSensitive);
									if (returnType != null)
									{
										if (returnType is IClassInterface)
										{
											IClassInterface classInterface = (IClassInterface)returnType;
											return classInterface.TypeParameters.SearchByFullName(this.FullyQualifiedName, isCaseSensitive);
										}
									}
									else
									{
										if (member is IMethod method)
										{
											if (string.Equals(genclass, method.FullyQualifiedName))
											{
												return method.TypeParameters.SearchByFullName(this.FullyQualifiedName, isCaseSensitive);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// A class that is found but is not an IClassInterface, or no match at all, is returned
			// as is, possibly null.
			return returnType;
		}

		public void Serialize10(BinaryWriter writer)
		{
			if (writer != null)
			{
				writer.Write(FullNameText);
				((BinaryWriter)writer).Write((int)PointerLevel);
				if (ArrayDimensions == null)
				{
					writer.Write(0U);
				}
				else
				{
					int length = ArrayDimensions.Length;
					writer.Write((uint)length);
					for (uint i = 0; i < length; i++)
					{
						writer.Write(ArrayDimensions[i]);
					}
				}
				if (ParentType == null)
				{
					writer.Write(0U);
				}
				else
				{
					writer.Write(1U);
					((TypeReference2)ParentType).Serialize10(writer);
				}
				int count = GenericArguments.Count;
				writer.Write((uint)count);
				for (int index = 0; index < count; index++)
				{
					((TypeReference2)GenericArguments[index]).Serialize10(writer);
				}
				writer.Write((uint)GenericPosition);
			}
		}
	}
}
