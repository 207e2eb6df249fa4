using TalreLio.LorvoLor;
using System;
using System.Collections;

namespace TalreLio.GhostDoc.MetaInfo {
	/// <summary>
	///		A specialized list of RuleMetaInfo objects
	/// </summary>
	public class RuleMetaInfoCollection : CollectionBase {

		/// <summary>
		///		Adds a RuleMetaInfo object to the collection
		/// </summary>
		/// <param name="ruleMetaInfo">
		///		The object to be added
		///	</param>
		public void Add(RuleMetaInfo ruleMetaInfo) {
			// No duplicate check is made; the same meta info object can be added more than once.
			InnerList.Add(ruleMetaInfo);
		}

		/// <summary>
		///		Gets or sets a RuleMetaInfo object with the specified index
		/// </summary>
		/// <param name="index">
		///		The index of the object that is to be retrieved or set
		/// </param>
		/// <returns>
		///		The value of the object in the collection with the specified index
		/// </returns>
		public RuleMetaInfo this[int index] {
			get {
				return (RuleMetaInfo)InnerList[index];
			}
			set {
				InnerList[index] = value;
			}
		}

		/// <summary>
		///		Checks whether the collection contains a RuleMetaInfo object
		/// </summary>
		/// <param name="ruleMetaInfo">
		///		The object which's existence in the collection is to be checked
		/// </param>
		/// <returns>
		///		Returns true, if the collection contains the specified object, false otherwise
		/// </returns>
		public bool Contains(RuleMetaInfo ruleMetaInfo) {
			// Membership is decided by RuleMetaInfo.Equals, which is not overridden here, so only
			// the same object instance matches.
			return InnerList.Contains(ruleMetaInfo);
		}

		/// <summary>
		///		Inserts a RuleMetaInfo object into the collection
		/// </summary>
		/// <param name="index">
		///		The index where the object is to be inserted
		/// </param>
		/// <param name="ruleMetaInfo">
		///		The object to be inserted
		/// </param>
		public void Insert(int index, RuleMetaInfo ruleMetaInfo) {
			InnerList.Insert(index, ruleMetaInfo);
		}

		/// <summary>
		///		Removes the specified RuleMetaInfo object from the collection
		/// </summary>
		/// <param name="ruleMetaInfo">
		///		The object to be removed
		/// </param>
		public void Remove(RuleMetaInfo ruleMetaInfo) {
			InnerList.Remove(ruleMetaInfo);
		}

		/// <summary>
		///		Removes a RuleMetaInfo object at the specified index
		/// </summary>
		/// <param name="index">
		///		The index of the object that is to be removed
		/// </param>
		public void Remove(int index) {
			InnerList.RemoveAt(index);
		}

		/// <summary>
		///		Gets the index of the specified RuleMetaInfo object
		/// </summary>
		/// <param name="ruleMetaInfo">
		///		The object for which the index is to be determined
		/// </param>
		/// <returns>
		///		The index of the specified object
		/// </returns>
		public int IndexOf(RuleMetaInfo ruleMetaInfo) {
			return InnerList.IndexOf(ruleMetaInfo);
		}

		/// <summary>
		///		Sorts the contents of the collection
		/// </summary>
		/// <remarks>
		///		The collection is sorted in ascending order by the DisplayText property
		///		of the contained meta info objects.
		/// </remarks>
		public void Sort() {
			// Sorting needs every entry to be a RuleMetaInfo with a non-null DisplayText, or the
			// comparer throws.
			InnerList.Sort(RuleMetaInfoComparer.Instance);
		}
	}
}
