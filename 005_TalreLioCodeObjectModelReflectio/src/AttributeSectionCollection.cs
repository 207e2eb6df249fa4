/*
 * Holds the attribute sections attached to a code element as a typed list over CollectionBase,
 * along with the source region that covers them. Besides the list operations, it passes
 * PartialCleanup, SetParent and Serialize down to each section in index order, and it filters out
 * the sections that belong to one project file. It also searches the attributes inside all
 * sections by their short name. GetSuppressMessageAttributes builds on FindAttributesByName to
 * turn each SuppressMessage attribute into a row of strings, using RemoveQuotations to strip
 * literal quotes from named arguments.
 */
using System;
using System.Collections;
using System.IO;

namespace TalreLio.CodeObjectModel.Reflection {
	[Serializable]
	public sealed class AttributeSectionCollection : CollectionBase
	{
		private IRegion _attributeRegion;
		public AttributeSectionCollection()
		{
		}
		
		/// <summary>
		/// Copies the entries of another collection one by one; a null argument leaves the new
		/// collection empty, since AddRange skips it.
		/// </summary>
		public AttributeSectionCollection(AttributeSectionCollection value)
		{
			this.AddRange(value);
		}
		
		public AttributeSectionCollection(IAttributeSection[] value)
		{
			this.AddRange(value);
		}		
		
		public IRegion AttributeRegion
		{
			get { return _attributeRegion; }
			set { _attributeRegion = value; }
		}

		public IAttributeSection this[int index]
		{
			get { return ((IAttributeSection)(this.List[index])); }
			set { this.List[index] = value; }
		}
		
		public int Add(IAttributeSection value)
		{
			return (this.List.Add(value));
		}
		
		/// <summary>
		/// Adds the sections in array order through Add, so each keeps its position relative to the
		/// others.
		/// </summary>
		public void AddRange(IAttributeSection[] value)
		{
			for (int i = 0; (i < value.Length); i = (i + 1))
			{
				this.Add(value[i]);
			}
		}
		
		public void AddRange(AttributeSectionCollection sections)
		{
			if (sections != null)
			{
				int count = sections.Count;
				for (int i = 0; i < count; i++)
				{
					this.Add(sections[i]);
				}
			}
		}		
		
		public bool Contains(IAttributeSection value)
		{
			return (this.List.Contains(value));
		}
		
		public void CopyTo(IAttributeSection[] array, int index)
		{
			this.List.CopyTo(array, index);
		}
		
		public int IndexOf(IAttributeSection value)
		{
			return (this.List.IndexOf(value));
		}
		
		public void Insert(int index, IAttributeSection value)
		{
			this.List.Insert(index, value);
		}
		
		/// <summary>
		/// Hides the base GetEnumerator so that foreach over this type yields IAttributeSection
		/// values without casts.
		/// </summary>
		public new AttributeSectionEnumerator GetEnumerator()
		{
			return (new AttributeSectionEnumerator(this));
		}
		
		public IAttributeSection[] GetArray()
		{
			IAttributeSection[] temp = new IAttributeSection[this.Count];
			for(int i = 0; i < this.Count; i++)  {
				temp[i] = this[i];
			}
			return temp;
		}
		
		public void PartialCleanup()
		{
			int count = this.Count;
			if (count > 0) {
				for (int i = 0; i < count; i++) {
					this[i].PartialCleanup();
				}
			}
		}

		public void Remove(IAttributeSection value)
		{
			this.List.Remove(value);
		}

		/// <summary>
		/// Writes the section count, then each section in index order; an empty collection writes
		/// nothing at all, not even a zero count.
		/// </summary>
		public void Serialize(BinaryWriter writer)
		{
			int count = this.Count;
			if (count > 0) {
				writer.Write(count);
				for (int i = 0; i < count; i++) {
					this[i].Serialize(writer);
				}
			}
		}

		/// <summary>
		/// Rebuilds the list from the sections whose ProjectFile is set and differs from
		/// projectFile, so null entries and sections with a null ProjectFile are dropped as well.
		/// Survivors are gathered before the list is cleared and refilled, so their order is kept.
		/// </summary>
		public void RemoveByProjectFile(IProjectFile projectFile)
		{
			if (Count == 0 || projectFile == null)
				return;

			ArrayList items = new ArrayList();
			for (int i = 0; i < Count; i++)
			{
				IAttributeSection section = this[i];
				if (section == null)
					continue;

				if (section.ProjectFile != null)
				{
					if (!section.ProjectFile.Equals(projectFile))
						items.Add(section);
				}
			}
			IAttributeSection[] items1 = new IAttributeSection[items.Count];
			items.CopyTo(items1, 0);
			Clear();
			AddRange(items1);
		}

		public void SetParent(object parent)
		{
			if (Count > 0)
			{
				int count = Count;
				for (int i = 0; i < count; i++)
				{
					((IAttributeSection)(this[i])).SetParent(parent);
				}
			}
		}

		/// <summary>
		/// For each requested name in turn, walks every section's attributes and keeps those whose
		/// short name equals the name or the name plus the Attribute suffix, compared ordinally
		/// with or without case. With Obsolete, both System.Obsolete and ObsoleteAttribute match.
		/// Results are grouped by requested name, and an attribute that matches two requested names
		/// is added twice.
		/// </summary>
		public AttributeCollection FindAttributesByName(string[] attributeNames, bool isCaseSensitive)
		{
			AttributeCollection attributes1 = new AttributeCollection();
			if (attributeNames != null)
			{
				int num1 = attributeNames.Length;
				for (int index1 = 0; index1 < num1; index1++)
				{
					string name1 = attributeNames[index1];
					int num2 = Count;
					for (int index2 = 0; index2 < num2; index2++)
					{
						AttributeCollection attributes2 = this[index2].Attributes;
						if (attributes2 != null)
						{
							int num3 = attributes2.Count;
							for (int index3 = 0; index3 < num3; index3++)
							{
								IAttribute attribute = attributes2[index3];
								string name2 = attribute.Name;
								// Only the part after the last dot is kept: "System.Obsolete"
								// becomes "Obsolete", and "A.B.C" becomes "C". A name whose only
								// dot leads is left as is.
								int index4 = name2.LastIndexOf('.');
								if (index4 > 0)
								{
									if (index4 < name2.Length)
									{
										name2 = name2.Substring(index4 + 1);
									}
								}
								string name3 = name1 + "Attribute";
								// The length check only skips the compare when the lengths differ;
								// an ordinal compare can only report equality for strings of equal
								// length, so the result is the same.
								if (name2.Length == name1.Length)
								{
									if (string.Compare(name2, name1, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
									{
										attributes1.Add(attribute);
										// Skipping the suffix test here adds one attribute at most
										// once per requested name.
										continue;
									}
								}
								if (name2.Length == name3.Length)
								{
									if (string.Compare(name2, name3, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
									{
										attributes1.Add(attribute);
										continue;
									}
								}
							}
						}
					}
				}
			}
			return attributes1;
		}

		/// <summary>
		/// Returns one row per SuppressMessage attribute, laid out as category, scope, target,
		/// messageId, checkId, or null when there are no sections or no match. Category and check
		/// id come from parameters 0 and 1. The other three come from named assignments after them,
		/// matched by name without regard to case, and stay null when absent.
		/// </summary>
		public string[][] GetSuppressMessageAttributes(bool isCaseSensitive)
		{
			if (Count > 0)
			{
				AttributeCollection attributes = FindAttributesByName(new string[]{"SuppressMessage"}, isCaseSensitive);
				if (attributes != null)
				{
					int count = attributes.Count;
					if (count > 0)
					{
						string[][] result = new string[count][];
						for (int i = 0; i < count; i++)
						{
							IAttribute attribute = attributes[i] as IAttribute;
							string category = attribute.GetParameterLiteral(0);
							string checkId = attribute.GetParameterLiteral(1);
							string attributeScope = null;
							string attributeTarget = null;
							string messageId = null;
							ExpressionCollection arguments = attribute.PositionalArguments;
							if (arguments != null)
							{
								int argumentsCount = arguments.Count;
								if (argumentsCount > 2)
								{
									// Arguments from index 2 on are scanned. An assignment such as
									// Scope = "member" has two inner expressions, the name and the
									// value, whose text is trimmed and unquoted; a later
									// assignment to the same name overwrites an earlier one.
									for (int iArgument = 2; iArgument < argumentsCount; iArgument++)
									{
										IExpression argument = arguments[iArgument] as IExpression;
										if (argument != null)
										{
											if (argument.ExpressionType == ExpressionType.Assignment)
											{
												if (argument.InnerExpressions != null)
												{
													if (argument.InnerExpressions.Count == 2)
													{
														string name = argument.InnerExpressions[0].ToString();
														if (name != null)
														{
															name = name.Trim();
															if (string.Compare(name, "Scope", StringComparison.OrdinalIgnoreCase) == 0)
															{
																attributeScope = RemoveQuotations(argument.InnerExpressions[1].ToString());
															}
															else if (string.Compare(name, "Target", StringComparison.OrdinalIgnoreCase) == 0)
															{
																attributeTarget = RemoveQuotations(argument.InnerExpressions[1].ToString());
															}
															else if (string.Compare(name, "MessageId", StringComparison.OrdinalIgnoreCase) == 0)
															{
																messageId = RemoveQuotations(argument.InnerExpressions[1].ToString());
															}
														}
													}
												}
											}
										}
									}
								}
							}
							result[i] = new string[]{category, attributeScope, attributeTarget, messageId, checkId};
						}
						return result;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Trims white space, then drops at most one leading and one trailing double quote, so
		/// "Type" becomes Type. The length is re-read after the first cut, so a lone quote becomes
		/// empty without a second index check.
		/// </summary>
		private string RemoveQuotations(string text)
		{
			if (text != null)
			{
				text = text.Trim();
				int length = text.Length;
				if (length > 0)
				{
					if (text[0] == '"')
					{
						text = text.Substring(1);
						length = text.Length;
					}
				}
				if (length > 0)
				{
					if (text[length - 1] == '"')
					{
						text = text.Substring(0, length - 1);
					}
				}
			}
			return text;
		}

		/// <summary>
		/// Wraps the base list enumerator and casts Current to IAttributeSection; the public and
		/// explicit members forward to the same inner enumerator, so they share one position.
		/// </summary>
		public sealed class AttributeSectionEnumerator : IEnumerator
		{
			private IEnumerator _enumerator;
			private IEnumerable _temp;
			
			public AttributeSectionEnumerator(AttributeSectionCollection mappings)
			{
				this._temp = mappings;
				if ((this._temp != null))
				{
					this._enumerator = _temp.GetEnumerator();
				}
			}
			
			public IAttributeSection Current
			{
				get { return ((IAttributeSection)(this._enumerator.Current)); }
			}

			object IEnumerator.Current
			{
				get { return _enumerator.Current; }
			}

			public bool MoveNext()
			{
				return this._enumerator.MoveNext();
			}

			bool IEnumerator.MoveNext()
			{
				return _enumerator.MoveNext();
			}

			public void Reset()
			{
				this._enumerator.Reset();
			}

			void IEnumerator.Reset()
			{
				_enumerator.Reset();
			}
		}
	}
}
