using TalreLio.LorvoLor;
using System.Collections;

namespace TalreLio.GhostDoc.Import {
	/// <summary>
	///		A strongly typed list of ImportItem objects
	/// </summary>
	public class ImportItemList : IEnumerable {
		/// <summary>
		/// Keeps insertion order, and Import applies items in exactly this order; duplicates are
		/// kept.
		/// </summary>
		private ArrayList m_lstImportItems = new ArrayList();

		/// <summary>
		///		Adds an item to the list
		/// </summary>
		/// <param name="item">
		///		The item that is to be appended to the list
		/// </param>
		public void Add(ImportItem item) {
			// No null or duplicate check is made.
			m_lstImportItems.Add(item);
		}

		/// <summary>
		///		Gets an enumerator over all import items
		/// </summary>
		/// <returns>
		///		Returns an enumerator
		/// </returns>
		public IEnumerator GetEnumerator() {
			return m_lstImportItems.GetEnumerator();
		}
	}
}
