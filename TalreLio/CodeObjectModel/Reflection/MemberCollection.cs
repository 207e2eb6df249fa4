/*
 * Holds members in a growable array, where count marks the used leading slots and each growth
 * copies into a new array before Release clears the old one. Lookups run by region or position, by
 * name and runtime type, and by project file for removal. Sort puts the array in region order, and
 * SearchByRegion stops at the first miss after a run of hits, so it expects that order. The write
 * methods emit one XML element per member; the overloaded variant groups own and inherited members
 * by name and wraps names with several members in an Overload element.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
	using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Xml;

    public sealed class MemberCollection
	{
		private const int defaultCapacity = 1;
		private IMember[] items;
        private int count;
		
		public MemberCollection() : base()
		{
		}
		
		public MemberCollection(int initialCapacity) : base()
		{
			items = new IMember[initialCapacity];
		}
		
		public void Add(IMember member)
		{
			if (member == null) {
				return;
			}
			
			// An empty collection always starts over with a one-slot array, even after the sized
			// constructor.
			if (count == 0) {
				items = new IMember[defaultCapacity];
			} else if (count == items.Length) {
				EnsureCapacity();
			}
			
			items[count] = member;
			count += 1;
		}

        public void AddRange(MemberCollection items)
        {
            if (items == null)
            {
                return;
            }
            
            int itemCount = items.Count;
            if (itemCount == 0)
            {
                return;
            }
            
            IMember[] targetSourceArray = items.GetEntries();
            if (targetSourceArray == null)
            {
                return;
            }
            // When a collection is added to itself, the old array is also the source, and
            // EnsureCapacity releases it, so it is cloned first to keep the entries readable.
            if (targetSourceArray == this.items)
            {
                targetSourceArray = (IMember[])targetSourceArray.Clone();
            }
            
            if (this.count == 0)
            {
                EnsureCapacity(itemCount);
            }
            else if (this.items.Length < this.count + itemCount)
            {
                EnsureCapacity(this.count + itemCount);
            }

            Array.Copy(targetSourceArray, 0, this.items, this.count, itemCount);
            this.count += itemCount;
        }
			
		/// <summary>
		/// Returns a copy trimmed to count, so changes to it do not reach this collection; it is
		/// null after Clear or before any array exists.
		/// </summary>
		public IMember[] GetArray()
		{
			if (items != null) {
				IMember[] tmpIMembers = new IMember[count];
				Array.Copy(items, 0, tmpIMembers, 0, count);
				return tmpIMembers;
			}
			return null;
		}

        public MemberCollection SearchByRegion(IRegion region)
        {
            var results = new MemberCollection();

            // An empty collection gives null here, while a non-empty one with no match gives an
            // empty collection.
            if (count == 0)
            {
                return null;
            }

            bool found = false;
            for (int i = 0; i < count; i++)
            {
                IMember mem = items[i];

                // Tests overlap in both directions, each region asked whether the other's bounds
                // intersect it; a match holds if either side reports one.
                if (mem.Region.IsIntersectRegion(region.StartLine,
                    region.StartColumn, region.EndLine, region.EndColumn) ||
                    region.IsIntersectRegion(mem.Region.StartLine,
                    mem.Region.StartColumn, mem.Region.EndLine,
                    mem.Region.EndColumn))
                {
                    found = true;

                    results.Add(mem);
                }
                else if (found)
                {
                    // Once a run of matches has ended, later members are not checked, because in
                    // region order the matching members sit next to each other.
                    break;
                }
            }

            if (results.Count > 0)
            {
                return results;
            }

            // if no results were found, check the first item - if it is a
            // constructor, it's region might not be detected, as it is inserted
            // by the compiler and has no corresponding code in the file

            IMember first = items[0];
            // Start and end offsets of -1 mark a region with no position in the file, and only
            // then is the first member tested for being a constructor.
            if (first.Region.StartOffset == -1 && first.Region.EndOffset == -1)
            {
                if (first is IMethod method && method.IsConstructor)
                {
                    results.Add(first);
                }
            }

            return results;
        }

        /// <summary>
        /// Searches for the member at the specified line and column.
        /// </summary>
        /// <param name="line">The line to check.</param>
        /// <param name="column">The column to check.</param>
        /// <returns>The member at the specified line and column.</returns>
        public IMember SearchByLineAndColumn(int line, int column)
        {
            if (count == 0)
            {
                return null;
            }

            int i;
            for (i = 0; i < count; i++)
            {
                // A linear scan returns the first member whose region reports 0 for this column
                // and line, so no ordering is needed here.
                if (items[i].Region.IsInsideRegion(column, line) == 0)
                {
                    return items[i];
                }
            }

            // a constructor might not have a valid region - if the first
            // member has an invalid region and is a constructor, it is returned
            IMember first = items[0];
            if (first.Region.StartOffset == -1 && first.Region.EndOffset == -1)
            {
                if (first is IMethod method && method.IsConstructor)
                {
                    return first;
                }
            }

            return null;
        }
		
		public int Count
		{
			get
			{
				return count;
			}
		}

		public IMember this[int index]
		{
			get
			{
				return items[index];
			}
		}
		
		public void Clear()
		{
			Release();
			// Leaves items null, so IndexOf returns -1 and GetArray returns null until the next
			// Add.
			count = 0;
		}
		
		public int IndexOf(IMember member)
		{
			return items == null ? -1 : Array.IndexOf(items, member);
		}
		
		public void Remove(IMember member)
		{
			if (count == 0) {
				return;
			}

			int i = IndexOf(member);
			// IndexOf scans the whole array, so a hit at or past count is rejected.
			if (i < 0 || i >= count) {
				return;
			}

			int length = items.Length;
			// Builds a same-length array with the gap closed. Example: [A, B, C, null] with count
			// 3, removing B (i = 1), copies A to slot 0, then moves the two slots from index 2 (C,
			// null) into slots 1 and 2, giving [A, C, null, null] and count 2.
			IMember[] newItems = new IMember[length];
			if (i > 0) {
				Array.Copy(items, 0, newItems, 0, i);
			}

			if (i < count - 1) {
				Array.Copy(items, i + 1, newItems, i, length - i - 1);
			}
			
			Release();
			
			items = newItems;
			count -= 1;
		}

        /// <summary>
        /// Removes all members with the specified project file.
        /// </summary>
        /// <param name="projectFile">The project file whose members are removed.</param>
        public void RemoveByProjectFile(IProjectFile projectFile)
        {
            if (count == 0 || items == null)
            {
                return;
            }

            IMember[] newItems = null;
            int newCount = 0;
            // Only the copy into the new array runs under the lock; Release and the swap of items
            // and count happen after it.
            lock (this)
            {
                newItems = new IMember[items.Length];
                for (int i = 0; i < count; i++)
                {
                    IMember mem = items[i];
                    // Only members whose project file matches the given file are dropped.
                    if (mem != null && !object.Equals(mem.ProjectFile, projectFile))
                    {
                        // Null entries are dropped as well, and the members kept stay in their
                        // order at the front of the new array.
                        newItems[newCount++] = mem;
                    }
                }                
            }

            Release();
            
            items = newItems;
            count = newCount;
        }

        public void Sort()
		{
			if (items == null) {
				return;
			}
			// Sorts every slot, not only the first count; RegionComparer places null after any
			// member, so empty slots end up behind the used ones.
			Array.Sort(items, new RegionComparer());
		}

        /// <summary>
        /// Writes the reflection info for the specified classes members as xml.
        /// </summary>
        /// <param name="writer">The writer that receives the xml.</param>
        public void WriteReflectionInfo(XmlWriter writer)
        {
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    IMember member = items[i];
                    // Null entries are skipped; every other member becomes an element whose api
                    // attribute is its ReflectionName.
                    if (member != null)
                    {
                        writer.WriteStartElement("element");
                        writer.WriteAttributeString("api", member.ReflectionName);
                        writer.WriteEndElement();
                    }
                }
            }
        }

        public void WriteOverloadedReflectionInfo(HelpFileNamingMethod method,
            XmlWriter writer, IClassBase type, MemberCollection inheritedMembers)
        {
            if (count > 0 || (inheritedMembers != null && inheritedMembers.Count > 0))
            {
                // Keys are member names, with operators keyed by OperatorName and any suffix from
                // a backtick on removed, so Add and Add`1 share the key Add and count as
                // overloads.
                var overloads = new Dictionary<string, MemberCollection>();

                AddToDictionary(overloads, this);
                AddToDictionary(overloads, inheritedMembers);

                Dictionary<IMember, IMember> inheritedDict =
                    GetInheritedMemberDictionary(inheritedMembers);

                foreach (string name in overloads.Keys)
                {
                    MemberCollection coll = overloads[name];

                    // A name with more than one member, own or inherited, is wrapped in an
                    // Overload element built from the type's fully qualified name; a single member
                    // is written bare.
                    if (coll.Count > 1)
                    {
                        writer.WriteStartElement("element");
                        writer.WriteAttributeString("api", "Overload:" + type.FullyQualifiedName + "." +
                            (name.IndexOf('`') > 0 ? name.Substring(0, name.IndexOf('`')) : name));

                        int countMembers = coll.Count;
                        for (int i = 0; i < countMembers; i++)
                        {
                            IMember mem = coll[i];

                            WriteMemberInfo(method, writer, inheritedDict, mem);
                        }

                        writer.WriteEndElement();
                    }
                    else
                    {
                        WriteMemberInfo(method, writer, inheritedDict, coll[0]);
                    }
                }
            }
        }

        private static void WriteMemberInfo(HelpFileNamingMethod method,
            XmlWriter writer, Dictionary<IMember, IMember> inheritedDict, IMember coll)
        {
            // Inherited members write their own element content through
            // WriteInheritedReflectionInfo, while own members get only an api attribute with their
            // ReflectionName.
            if (inheritedDict.ContainsKey(coll))
            {
                writer.WriteStartElement("element");
                coll.WriteInheritedReflectionInfo(method, writer);
                writer.WriteEndElement();
            }
            else
            {
                writer.WriteStartElement("element");
                writer.WriteAttributeString("api", coll.ReflectionName);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Adds the specified members to the dictionary, by their name.
        /// </summary>
        /// <param name="overloads">A dictionary containing member names.</param>
        /// <param name="members">A list of members to add.</param>
        private static void AddToDictionary(Dictionary<string, MemberCollection> overloads, MemberCollection members)
        {
            if (members == null || members.Count <= 0)
            {
                return;
            }

            int countMembers = members.Count;
            for (int i = 0; i < countMembers; i++)
            {
                IMember mem = members[i];

                if (mem == null)
                {
                    continue;
                }

                string name = mem.Name;
                if (mem is IOperator)
                {
                    name = ((IOperator)mem).OperatorName;
                }

                if (name.IndexOf('`') > 0)
                {
                    name = name.Substring(0, name.IndexOf('`'));
                }

                // The first member seen under a name creates its collection, and later ones join
                // it in the order they are met, with own members first because this collection is
                // added before the inherited one.
                if (!overloads.ContainsKey(name))
                {
                    overloads.Add(name, new MemberCollection());
                    overloads[name].Add(mem);
                }
                else
                {
                    overloads[name].Add(mem);
                }
            }
        }

        /// <summary>
        /// Creates a dictionary for quickly detecting whether a
        /// specific member is inherited from a base class.
        /// </summary>
        /// <param name="inheritedMembers">The inherited members.</param>
        Dictionary<IMember, IMember> GetInheritedMemberDictionary(MemberCollection inheritedMembers)
        {
            if (inheritedMembers == null || inheritedMembers.Count <= 0)
            {
                return new Dictionary<IMember, IMember>();
            }

            var inheritedDict = new Dictionary<IMember, IMember>(inheritedMembers.Count);

            int countMembers = inheritedMembers.Count;
            for (int i = 0; i < countMembers; i++)
            {
                IMember mem = inheritedMembers[i];
                // Dictionary.Add throws on a null key or on a member that is already present, so
                // the inherited list must hold distinct non-null entries.
                inheritedDict.Add(mem, mem);
            }

            return inheritedDict;
        }

        /// <summary>
        /// Returns the live array, not a copy; AddRange reads another collection's entries through
        /// it.
        /// </summary>
        internal IMember[] GetEntries()
		{
			return items;
		}

		private void EnsureCapacity()
		{
			// Only called when count equals the array length, so copying items.Length entries
			// copies exactly the used ones.
			IMember[] newArray = new IMember[items.Length + 1];
            Array.Copy(items, 0, newArray, 0, items.Length);

			Release();
			items = newArray;
		}
		
        private void EnsureCapacity(int num)
		{
			IMember[] newArray = new IMember[num];

			// With no array yet, an empty one is made so the copy of count entries, zero here, has
			// a source.
			if (items == null) {
				items = new IMember[num];
			}

            Array.Copy(items, 0, newArray, 0, count);
			
			Release();
			
			items = newArray;
		}
		
		/// <summary>
		/// Nulls every slot and drops the array, so items is null on return until a caller assigns
		/// a new one.
		/// </summary>
		private void Release()
		{
			if (items != null) {
				int length = items.Length;
				if (length > 0) {
					for (int i = 0; i < length; i++) {
						items[i] = null;
					}
				}
				items = null;
			}
		}

		public MethodCollection FilterMethods(string memberName,
		                                      bool isCaseSensitive)
		{
			var results = new MethodCollection();
			for(int i=0; i < count; i++) {
				// Matches the exact Name with invariant-culture rules, ignoring case on request,
				// and keeps only methods.
				if(string.Equals(items[i].Name, memberName,
					isCaseSensitive ? StringComparison.InvariantCulture :
					StringComparison.InvariantCultureIgnoreCase)) {
					if (items[i] is IMethod) {
						results.Add(items[i] as IMethod);
					}
				}
			}
			return results;
		}

		public MemberCollection Filter(IClassContent member,
		                               bool isCaseSensitive)
		{
			var results = new MemberCollection();
			if (member != null) {
				Type type = member.GetType();
				string memberName = member.Name;
				// Methods are compared by DisplayName and other members by Name, on both sides of
				// the comparison.
				if (member is IMethod) {
					memberName = ((IMethod)member).DisplayName;
				}
				for(int i=0; i < count; i++) {
					string name = items[i].Name;
					if (items[i] is IMethod) {
						name = ((IMethod)items[i]).DisplayName;
					}

					if(string.Equals(name, memberName,
					                 isCaseSensitive
					                 ? StringComparison.InvariantCulture
					                 : StringComparison.InvariantCultureIgnoreCase)) {
						// The candidate must have exactly the same runtime type as the given
						// member, so a subtype does not match.
						if(items[i].GetType() == type) {
							results.Add(items[i]);
						}
					}
				}
			}
			return results;
		}

		private sealed class RegionComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				// A null x sorts after y, and a member x sorts before a null y; two members defer
				// to IRegion.CompareTo.
				if (x == null) {
					return 1;
				}
				if (y == null) {
					return -1;
				}
				
				IRegion reg1 = ((IMember)x).Region;
				IRegion reg2 = ((IMember)y).Region;
				
				return reg1.CompareTo(reg2);
			}
		}
	}
}
