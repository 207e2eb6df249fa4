/*
 * Builds a type description that can be written to a binary stream, either from a reflection Type
 * or from an IMetaType, and writes it with WriteTo. Both constructors strip trailing '[', ']',
 * ',', '*' and '&' from the name, turn '+' into '.', count element-type nesting into _argsCount
 * and collect ranks into _argumentsLengths. Those ranks are then frozen into
 * _argumentLengthsArray. The IMetaType path also builds TypeName objects for its parent and
 * children recursively, and WriteTo emits them depth-first.
 */
using System;
using System.Collections;
using System.IO;

namespace Catalog
{
	#region Class names

	/// <summary>
	/// Class names
	/// </summary>  
	internal sealed class TypeName : IBinaryWritable
	{
		private ArrayList _argumentsLengths;
		private string _name;
		private int _argsCount;
		private int[] _argumentLengthsArray;
		private AttributeList _children;
		private TypeName _baseType;
		private int _rank;

		#region Constructors

		public TypeName()
		{
			_argumentsLengths = new ArrayList();
			_name = string.Empty;
			_children = new AttributeList();
			// -1 is the default rank; WriteTo casts it to uint, so it is written as 4294967295.
			_rank = -1;
		}

		public TypeName(Type t) : this()
		{
			if (t != null)
			{
				if (t.IsGenericParameter)
				{
					if (t.DeclaringMethod == null)
					{
						// Type-level generic parameters become a single backtick plus their
						// position, for example "`0"; method-level ones get a double backtick, for
						// example "``1".
						_name = "`" + t.GenericParameterPosition.ToString();
					}
					else
					{
						_name = "``" + t.GenericParameterPosition.ToString();
					}
				}
				else
				{
					_name = t.FullName != null ? t.FullName : t.Name;
					// Strips array and pointer marks one character at a time, for example
					// "System.Int32[,]" becomes "System.Int32[," then "System.Int32[" then
					// "System.Int32".
					while (_name.EndsWith("[", StringComparison.Ordinal) || _name.EndsWith("]", StringComparison.Ordinal) || _name.EndsWith(",", StringComparison.Ordinal) || _name.EndsWith("*", StringComparison.Ordinal) || _name.EndsWith("&", StringComparison.Ordinal))
					{
						_name = _name.Substring(0, _name.Length - 1);
					}
				}

				if (_name.IndexOf('+') > -1)
				{
					_name = _name.Replace("+", ".");
				}

				if (_name.EndsWith("&", StringComparison.Ordinal))
				{
					_name = _name.Substring(0, _name.Length - 1);
				}

				// For int[][], _argsCount ends at 2 and the collected ranks are [1, 1].
				AddArgumentsLength(t);
				AddArgumentsLengthFromNameSpace(t);

				if (_argumentsLengths.Count > 0)
				{
					// The array is only created when ranks were found; otherwise it stays null and
					// WriteTo writes a count of 0.
					_argumentLengthsArray = (int[])_argumentsLengths.ToArray(typeof(int));
				}
			}
		}

		public TypeName(IMetaType type) : this()
		{
			if (type != null)
			{
				_rank = type.Rank();
				IMetaType baseType;
				// If Namespace() is null or empty, _name stays string.Empty and only the rank,
				// counts and children are filled.
				if (type.Namespace() != null)
				{
					if (type.Namespace().Length > 0)
					{
						// With a parent, the name comes from Label() and the parent is described
						// recursively; without one, the namespace string itself is the name.
						baseType = type.Parent();
						if (baseType != null)
						{
							_baseType = new TypeName(baseType);
							_name = type.Label();
						}
						else
						{
							_name = type.Namespace();
						}

						char c = _name[_name.Length - 1];
						while (c == '[' || c == ']' || c == ',' || c == '*' || c == '&')
						{
							_name = _name.Substring(0, _name.Length - 1);
							if (_name.Length == 0)
							{
								// Stops before indexing an empty string if every character was a
								// stripped mark.
								break;
							}

							c = _name[_name.Length - 1];
						}
					}
				}

				if (_name != null)
				{
					if (_name.IndexOf('+') > -1)
					{
						_name = _name.Replace("+", ".");
					}
				}

				if (_name != null)
				{
					if (_name.Length > 0)
					{
						if (_name[_name.Length - 1] == '&')
						{
							_name = _name.Substring(0, _name.Length - 1);
						}
					}
				}

				AddArgumentsLength(type);
				AddArgumentsLengthFromNameSpace(type);

				if (_argumentsLengths.Count > 0)
				{
					_argumentLengthsArray = (int[])_argumentsLengths.ToArray(typeof(int));
				}

				IMetaType[] types = type.Children();
				if (types != null && types.Length != 0)
				{
					for (int i = 0, n = types.Length; i < n; i++)
					{
						IMetaType child = types[i];
						_children.Add(new TypeName(child));
					}
				}
			}
		}

		#endregion

		#region Functions - Public

		/// <summary>
		/// A null writer writes nothing. The field order is name, _argsCount, ranks, base flag and
		/// base, children and rank, so any reader must consume them in this order.
		/// </summary>
		public void WriteTo(BinaryWriter bw)
		{
			if (bw != null)
			{
				bw.Write(_name);
				bw.Write(_argsCount);
				if (_argumentLengthsArray == null)
				{
					bw.Write((uint)0);
				}
				else
				{
					int length = _argumentLengthsArray.Length;
					bw.Write((uint)length);
					for (uint i = 0; i < length; i++)
					{
						bw.Write(_argumentLengthsArray[i]);
					}
				}

				if (_baseType == null)
				{
					bw.Write((uint)0);
				}
				else
				{
					bw.Write((uint)1);
					_baseType.WriteTo(bw);
				}

				int count = _children.GetCount();
				bw.Write((uint)count);
				for (int i = 0; i < count; i++)
				{
					TypeName child = _children.GetItem(i) as TypeName;
					if (child != null)
					{
						child.WriteTo(bw);
					}
				}

				bw.Write((uint)_rank);
			}
		}

		#endregion

		#region Functions - Private

		private void AddArgumentsLengthFromNameSpace(Type t)
		{
			if (t.IsArray)
			{
				if (t != typeof(Array))
				{
					AddArgumentsLengthFromNameSpace(t.GetElementType());
					// The element's ranks are inserted first, so the outermost array's rank ends
					// up at index 0.
					_argumentsLengths.Insert(0, t.GetArrayRank());
				}
			}
		}

		private void AddArgumentsLengthFromNameSpace(IMetaType type)
		{
			if (type.IsSerializable())
			{
				if (string.Compare(type.Namespace(), "System.Array", StringComparison.Ordinal) != 0)
				{
					AddArgumentsLengthFromNameSpace(type.ElementType());
					// Recurses on ElementType() before inserting, so the outer value comes first,
					// matching the Type overload.
					_argumentsLengths.Insert(0, type.GenericDefinition().GetCount());
				}
			}
		}

		private void AddArgumentsLength(Type t)
		{
			if (t.HasElementType)
			{
				AddArgumentsLength(t.GetElementType());
				// Increments once per level that has an element type, so the innermost non-element
				// type adds nothing.
				_argsCount++;
			}
		}

		private void AddArgumentsLength(IMetaType type)
		{
			if (type.IsReadOnly())
			{
				AddArgumentsLength(type.ElementType());
				_argsCount++;
			}
		}

		#endregion
	}

	#endregion
}
