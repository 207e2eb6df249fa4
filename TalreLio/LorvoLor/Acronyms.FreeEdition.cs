using System.Collections;

namespace TalreLio.LorvoLor
{
    /// <summary>
    /// The acronyms as the free edition's export dialog and options page list them (054).
    /// </summary>
    public partial class Acronyms
    {
        public IEnumerable Keys
        {
            get { return m_colIncludedAcronyms; }
        }
    }
}
