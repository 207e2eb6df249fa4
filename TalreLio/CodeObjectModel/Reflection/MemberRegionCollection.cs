/*
 * Keeps region collections in an array ordered by the first element of each, alongside a Hashtable
 * that maps each region collection to its member object. Add finds the slot with a binary search
 * under RegionCollectionComparer and passes it to Insert, which rebuilds the array with the new
 * key in place. The indexer and Count expose the keys in order, and GetMember looks up the member
 * stored for a key. The array grows by one slot at a time, either through IncreaseSize or inside
 * Insert.
 */
using System;
using System.Collections;

namespace TalreLio.CodeObjectModel.Reflection
{
	public sealed class MemberRegionCollection
	{
		private const int defaultRegionCount = 1;

		private RegionCollection[] members;
		private int memberCount;
		private Hashtable memberList;

		public MemberRegionCollection()
		{
		}

		public MemberRegionCollection(int initialCapacity)
		{
			members = new RegionCollection[initialCapacity];
			memberList = new Hashtable(initialCapacity);
		}

		public object GetMember(RegionCollection hashKey)
		{
			return memberList[hashKey];
		}

		public void Add(object member, RegionCollection regionCollection)
		{
			if (regionCollection == null) {
				return;
			}

			// The first Add always allocates a one-slot array and an empty Hashtable, so any
			// capacity given to the constructor is replaced at that point.
			if (memberCount == 0) {
				members = new RegionCollection[1];
				memberList = new Hashtable(1);
			}
			else if (memberCount == members.Length) {
				IncreaseSize();
			}

			IComparer comparer = new RegionCollectionComparer();
			int index = Array.BinarySearch(members, 0, memberCount, regionCollection, comparer);

			// A miss returns the bitwise complement of the insertion point, and -index - 1
			// recovers it: with keys starting 3 and 7 and a new key starting 5, BinarySearch
			// returns -2 and i is 1.
			int i = (index >= 0) ? index : -index - 1;

			if (i >= memberCount && index > 0) {
				members[memberCount] = regionCollection;
				memberList.Add(regionCollection, member);
				memberCount += 1;
				return;
			}

			Insert(i, member, regionCollection);
		}

		public void AddRange(MemberRegionCollection items)
		{
			if (items != null) {
				int itemCount = items.Count;
				for (int i = 0; i < itemCount; ++i) {
					RegionCollection regionCollection = items[i];
					Add(items.GetMember(regionCollection), regionCollection);
				}
			}
		}

		public void Insert(int index, object member, RegionCollection regions)
		{
			if (index >= 0) {
				int length = members.Length;

				// The length is kept while there is a free slot, and a full array gets one extra
				// slot.
				RegionCollection[] newMembers = new RegionCollection[(length > memberCount) ? length : length + 1];
	
				if (index <= (memberCount - 1)) {
					Array.Copy(members, index, newMembers, index + 1, memberCount - index);
				}

				if (index > 0) {
					Array.Copy(members, 0, newMembers, 0, index);
				}

				newMembers[index] = regions;
				
				if (!memberList.Contains(regions)) {
					memberList.Add(regions, member);
				}
				else {
					memberList[regions] = member;
				}

				Clear();
				members = newMembers;
				memberCount += 1;
			}
		}

		public int Count {
			get {
				return memberCount;
			}
		}

		public RegionCollection this[int index] {
			get {
				return members[index];
			}
		}

		private void IncreaseSize()
		{
			RegionCollection[] newMembers = new RegionCollection[members.Length + defaultRegionCount];
			Array.Copy(members, 0, newMembers, 0, memberCount);

			Clear();
			members = newMembers;
		}

		private void Clear()
		{
			if (members != null) {
				int length = members.Length;
				if (length > 0) {
					for (int i = 0; i < length; ++i) {
						members[i] = null;
					}
				}

				members = null;
			}
		}

		private sealed class RegionCollectionComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				// Nulls and collections with no elements sort before the others, and otherwise the
				// first elements decide the order.
				if (x == null) {
					return -1;
				}

				if (y == null) {
					return 1;
				}

				RegionCollection colRegionX = (RegionCollection)x;
				RegionCollection colRegionY = (RegionCollection)y;

				if (colRegionX.Count == 0) {
					return -1;
				}

				if (colRegionY.Count == 0) {
					return 1;
				}

				return colRegionX[0].CompareTo(colRegionY[0]);
			}
		}
	}
}
