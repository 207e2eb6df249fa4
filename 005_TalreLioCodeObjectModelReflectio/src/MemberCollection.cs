/*
 * Stores members in an array plus a count and offers lookups by region, position, name and runtime
 * type, removal by member or project file, sorting by region, and XML output. Writing emits one
 * "element" with an "api" attribute per member. The overload writer first groups its own and
 * inherited members by name through FillDictionaryForMembers, with any backtick arity suffix cut
 * off. It then marks inherited ones through FillInheritedMemberDictionary and writes each member
 * through WriteFilteredMember. Groups with more than one member are wrapped in an Overload
 * element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace TalreLio.CodeObjectModel.Reflection
{
	public sealed class MemberCollection
	{
		public MemberCollection()
		{
		}

		public MemberCollection(int initialCapacity)
		{
			members = new IMember[initialCapacity];
		}

		public void Add(IMember member)
		{
			if (member == null)
				return;

			// The first Add recreates a one-slot array; afterwards a full array grows one slot per
			// Add.
			if (this.count == 0)
				this.members = new IMember[InitialArrayCapacity];
			else if (count == this.members.Length)
				ResizeArray();

			this.members[count] = member;
			count++;
		}

		public void AddRange(MemberCollection items)
		{
			if (items == null)
				return;

			int newItemCount = items.Count;
			if (newItemCount == 0)
				return;

			IMember[] newMembers = items.GetInternalArray();
			if (newMembers == null)
				return;
			// Self-append clones the source, since the resize below nulls the array being read.
			if (newMembers == this.members)
				newMembers = (IMember[])newMembers.Clone();

			if (this.count == 0)
				ResizeArray(newItemCount);
			else if (this.members.Length < this.count + newItemCount)
				ResizeArray(this.count + newItemCount);

			Array.Copy(newMembers, 0, this.members, this.count, newItemCount);
			this.count += newItemCount;
		}

		/// <summary>
		/// Copies only the first count members; returns null when no array exists, as after Clear.
		/// </summary>
		public IMember[] GetArray()
		{
			if (this.members != null)
			{
			    IMember[] result = new IMember[this.count];
				Array.Copy(this.members, 0, result, 0, this.count);
                return result;                
			}
			
			return null;
		}

		public MemberCollection SearchByRegion(IRegion region)
		{
			MemberCollection collection = new MemberCollection();
			// An empty collection yields null; a search with no match yields an empty collection
			// or the constructor fallback below.
			if (this.count == 0)
				return null;

			bool foundInRange = false;
			// The scan stops at the first miss after a run of hits, so matching members are
			// expected to sit next to each other, as after Sort by region.
			for (int l = 0; l < this.count; l++)
			{
				IMember member = this.members[l];
				// Intersection is tested in both directions, member region against the search
				// region and the reverse.
				if (member.Region.IsIntersectRegion(region.StartLine, region.StartColumn, region.EndLine, region.EndColumn) || region.IsIntersectRegion(member.Region.StartLine, member.Region.StartColumn, member.Region.EndLine, member.Region.EndColumn))
				{
					foundInRange = true;
					collection.Add(member);
				}
                else if (foundInRange)
                {
                    break;
                }
			}

			if (collection.Count > 0)
			    return collection;
			
			// Fallback: a first member whose start and end offsets are both -1 and that is a
			// constructor is returned when nothing matched.
			IMember member2 = this.members[0];
		    if (member2.Region.StartOffset == -1 && member2.Region.EndOffset == -1)
		    {
		        IMethod method = member2 as IMethod;
		        if (method != null && method.IsConstructor)
		            collection.Add(member2);
		    }

		    return collection;
		}

		public IMember SearchByLineAndColumn(int line, int column)
		{
			if (this.count == 0)
				return null;

			for (int i = 0; i < this.count; i++)
            {
                // IsInsideRegion takes the column before the line and returns 0 when the point is
                // inside.
                if (this.members[i].Region.IsInsideRegion(column, line) == 0)
                    return this.members[i];
            }

		    // Same constructor fallback as in SearchByRegion, for a first member with both offsets
		    // at -1.
		    IMember member = this.members[0];
		    if (member.Region.StartOffset == -1 && member.Region.EndOffset == -1)
		    {
		        IMethod method = member as IMethod;
		        if (method != null && method.IsConstructor)
		            return member;
		    }

		    return null;
		}

		public int Count
		{
			get { return this.count; }
		}

		public IMember this[int index]
		{
			get { return this.members[index]; }
		}

		public void Clear()
		{
			// Leaves members null; the next Add recreates the array because count is 0.
			DropArray();
			this.count = 0;
		}

		public int IndexOf(IMember member)
		{
			if (this.members != null)
				return System.Array.IndexOf(this.members, member);
			
			return -1;
		}

		public void Remove(IMember member)
		{
			if (this.count == 0)
				return;

			int index = IndexOf(member);
			// IndexOf scans the whole array, so the index is checked against count as well.
			if (index < 0 || index >= this.count)
				return;

			// Builds a same-length array with the later items shifted down one; e.g. removing
			// index 1 of 4 copies slot 0, then slots 2..3 into 1..2, leaving count 3.
			int length = this.members.Length;
			IMember[] newArray = new IMember[length];
			if (index > 0)
				Array.Copy(this.members, 0, newArray, 0, index);

			if (index < this.count - 1)
				Array.Copy(this.members, index + 1, newArray, index, length - index - 1);

			DropArray();
			this.members = newArray;
			this.count--;
		}

	    public MethodCollection FilterMethods(string memberName, bool isCaseSensitive)
		{
			MethodCollection collection = new MethodCollection();
			for (int i = 0; i < this.count; i++)
			{
				string name = this.members[i].Name;
                // Ordinal or OrdinalIgnoreCase comparison by the flag; only names that match and
                // belong to an IMethod are kept.
                if (string.Compare(name, memberName, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0 && this.members[i] is IMethod)
                    collection.Add(this.members[i] as IMethod);
			}

			return collection;
		}

        /// <summary>
        /// Methods are compared by DisplayName rather than Name, and a match must also have exactly
        /// the same runtime type as the given member.
        /// </summary>
        public MemberCollection Filter(IClassContent member, bool isCaseSensitive)
        {
            MemberCollection collection = new MemberCollection();
            if (member != null)
            {
                Type memberType = member.GetType();

                string name = member.Name;
                IMethod method = member as IMethod;
                if (method != null)
                    name = method.DisplayName;

                for (int i = 0; i < this.count; i++)
                {
                    IMember current = this.members[i];

                    string currentName = current.Name;
                    IMethod method2 = current as IMethod;
                    if (method2 != null)
                        currentName = method2.DisplayName;

                    if (string.Compare(currentName, name, isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (this.members[i].GetType() == memberType)
                            collection.Add(this.members[i]);
                    }
                }
            }

            return collection;
        }

	    public void RemoveByProjectFile(IProjectFile projectFile)
		{
			if (this.count == 0 || this.members == null)
				return;

			IMember[] newMembers = null;
			int newMembersCount = 0;
			// The lock covers the copy loop only; DropArray and the swap below run after it.
			lock (this)
			{
				newMembers = new IMember[this.members.Length];
				for (int i = 0; i < this.count; i++)
				{
					IMember member = this.members[i];
					// Only members of the given file are dropped.
					if (member != null && !object.ReferenceEquals(member.ProjectFile, projectFile))
						newMembers[newMembersCount++] = member;
				}
			}

			DropArray();
			this.members = newMembers;
			this.count = newMembersCount;
		}

		public void Sort()
		{
			if (members == null)
				return;
			// Sorts the whole array, slots beyond count included; the comparer ranks null after
			// any member, so empty slots move to the end.
			Array.Sort(members, new MemberRegionComparer());
		}

		public void WriteReflectionInfo(XmlWriter writer)
		{
		    if (this.count <= 0)
		        return;

		    for (int i = 0; i < this.count; i++)
		    {
		        IMember member = this.members[i];
		        if (member == null)
		            continue;

		        writer.WriteStartElement("element");
		        writer.WriteAttributeString("api", member.ReflectionName);
		        writer.WriteEndElement();
		    }
		}

		public void WriteOverloadedReflectionInfo(HelpFileNamingMethod method, XmlWriter writer, IClassBase type, MemberCollection inheritedMembers)
		{
			// Returns only when both this collection and the inherited members are empty.
			if (this.count <= 0 && (inheritedMembers == null || inheritedMembers.Count <= 0))
				return;

			Dictionary<string, MemberCollection> memberCollections = new Dictionary<string, MemberCollection>();
			FillDictionaryForMembers(memberCollections, this);
			FillDictionaryForMembers(memberCollections, inheritedMembers);
			Dictionary<IMember, IMember> inheritedMemberDictionary = FillInheritedMemberDictionary(inheritedMembers);

			foreach (string key in memberCollections.Keys)
			{
				MemberCollection currentCollection = memberCollections[key];
				// For example, a key "Add" holding two members writes "Overload:" plus the type's
				// full name plus ".Add", with both members nested inside; the backtick cut repeats
				// the one already made on keys.
				if (currentCollection.Count > 1)
				{
					writer.WriteStartElement("element");
					writer.WriteAttributeString("api", "Overload:" + type.FullyQualifiedName + "." + (key.IndexOf('`') > 0 ? key.Substring(0, key.IndexOf('`')) : key));
					int count = currentCollection.Count;
					for (int i = 0; i < count; i++)
					{
						IMember currentMember = currentCollection[i];
						WriteFilteredMember(method, writer, inheritedMemberDictionary, currentMember);
					}
					writer.WriteEndElement();
				}
				else
				{
					// A single-member group is written plainly, without an Overload wrapper.
					WriteFilteredMember(method, writer, inheritedMemberDictionary, currentCollection[0]);
				}
			}
		}

		static void WriteFilteredMember(HelpFileNamingMethod method, XmlWriter writer, Dictionary<IMember, IMember> inheritedMemberDictionary, IMember currentMember)
		{
			// Inherited members write their own content inside the element; others get only the
			// api attribute.
			if (inheritedMemberDictionary.ContainsKey(currentMember))
			{
				writer.WriteStartElement("element");
				currentMember.WriteInheritedReflectionInfo(method, writer);
				writer.WriteEndElement();
			}
			else
			{
				writer.WriteStartElement("element");
				writer.WriteAttributeString("api", currentMember.ReflectionName);
				writer.WriteEndElement();
			}
		}

		static void FillDictionaryForMembers(Dictionary<string, MemberCollection> reflectionNameDictionary, MemberCollection members)
		{
			if (members != null)
			{
				if (members.Count > 0)
				{
					int count = members.Count;
					for (int i = 0; i < count; i++)
					{
						IMember currentMember = members[i];
						if (currentMember != null)
						{
							string methodName = currentMember.Name;
							// Operators are grouped by OperatorName instead of Name.
							if (currentMember is IOperator)
								methodName = ((IOperator)currentMember).OperatorName;

							// A generic suffix is cut, e.g. "Map`2" becomes "Map" and groups with
							// a plain "Map"; a backtick at position 0 is kept.
							if (methodName.IndexOf('`') > 0)
								methodName = methodName.Substring(0, methodName.IndexOf('`'));

							if (!reflectionNameDictionary.ContainsKey(methodName))
							{
								reflectionNameDictionary.Add(methodName, new MemberCollection());
								reflectionNameDictionary[methodName].Add(currentMember);
							}
							else
							{
								reflectionNameDictionary[methodName].Add(currentMember);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds a lookup set of inherited members; Dictionary.Add throws if the same member
		/// appears twice.
		/// </summary>
		Dictionary<IMember, IMember> FillInheritedMemberDictionary(MemberCollection inheritedMembers)
		{
			if (inheritedMembers != null)
			{
				if (inheritedMembers.Count > 0)
				{
					Dictionary<IMember, IMember> inheritedMemberDictionary = new Dictionary<IMember, IMember>(inheritedMembers.Count);
					int inheritedMemberCount = inheritedMembers.Count;
					for (int i = 0; i < inheritedMemberCount; i++)
					{
						IMember inheritedMember = inheritedMembers[i];
						inheritedMemberDictionary.Add(inheritedMember, inheritedMember);
					}
					return inheritedMemberDictionary;
				}
			}
			return new Dictionary<IMember, IMember>();
		}

		internal IMember[] GetInternalArray()
		{
			return this.members;
		}

		void ResizeArray()
		{
			// Called only when the array is full, so copying the whole length equals copying count
			// items.
			IMember[] newArray = new IMember[this.members.Length + 1];
			System.Array.Copy(this.members, 0, newArray, 0, this.members.Length);

			DropArray();

			this.members = newArray;
		}

		void ResizeArray(int capacity)
		{
			IMember[] newArray = new IMember[capacity];
			// Without an array, an empty one acts as the source for copying count (0) items.
			if (this.members == null)
				this.members = new IMember[capacity];

			System.Array.Copy(this.members, 0, newArray, 0, this.count);

			DropArray();

			this.members = newArray;
		}
			
		void DropArray()
		{
			// Clears every slot before releasing the array.
			if (this.members != null)
			{
				int length = this.members.Length;
				if (length > 0)
				{
					for (int index = 0; index < length; index++)
						this.members[index] = null;
				}
				this.members = null;
			}
		}


		// ReSharper disable InconsistentNaming
#pragma warning disable 169
		const int InitialArrayCapacity = 1;
#pragma warning restore 169
		// ReSharper restore InconsistentNaming

		IMember[] members;
		int count;

		sealed class MemberRegionComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				// Null sorts after any member, and a non-null x sorts before a null y; otherwise
				// IRegion.CompareTo decides.
				if (x == null)
					return 1;

				if (y == null)
					return -1;

#pragma warning disable 618
				IRegion regionX = ((IMember)x).Region;
				IRegion regionY = ((IMember)y).Region;
#pragma warning restore 618

			    return regionX.CompareTo(regionY);
			}
		}
	}
}
