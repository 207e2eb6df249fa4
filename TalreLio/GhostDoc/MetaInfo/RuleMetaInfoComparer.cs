using TalreLio.LorvoLor;
using System;
using System.Collections;

namespace TalreLio.GhostDoc.MetaInfo {
	/// <summary>
	///		Compares two RuleMetaInfo objects
	/// </summary>
	/// <remarks>
	///		This class is used for the implementation of sorting functionality in the 
	///		<see cref="RuleMetaInfoCollection"/> class, so it implements the methods
	///		required by the <see cref="IComparer"/> interface.
	/// </remarks>
	public class RuleMetaInfoComparer : IComparer {
		/// <summary>
		///		Compares two RuleMetaInfo objects
		/// </summary>
		/// <param name="x">
		///		An object to compare (has to be of type <see cref="RuleMetaInfo"/>).
		/// </param>
		/// <param name="y">
		///		The other object 
		/// </param>
		/// <returns>
		///		Returns a value that indicates the relative order of the compared objects.
		/// </returns>
		public int Compare(object x, object y) {
			RuleMetaInfo xMetaInfo = x as RuleMetaInfo;
			if(xMetaInfo == null) {
				// Null or any other type is rejected rather than ordered, so the collection cannot
				// hold mixed entries while sorted.
				throw new ArgumentException("Invalid parameter", "x");
			}

			RuleMetaInfo yMetaInfo = y as RuleMetaInfo;
			if(yMetaInfo == null) {
				throw new ArgumentException("Invalid parameter", "y");
			}
			
			// Ordinal-insensitive, culture-aware string comparison of the display texts; two rules
			// with the same text compare as equal and their relative order after sorting is not
			// fixed.
			return xMetaInfo.DisplayText.CompareTo(yMetaInfo.DisplayText);
		}

		/// <summary>
		///		An instance of this class, used for all sorting operations
		/// </summary>
		public readonly static RuleMetaInfoComparer Instance = new RuleMetaInfoComparer();
	}
}
