using System.Collections;

namespace TalreLio.GhostDoc
{
    /// <summary>
    /// The overridden names as the free edition's options page lists them (054).
    /// </summary>
    public partial class SummaryOverrides
    {
        public IEnumerable Keys
        {
            get { return m_colIncludedSummaryOverrides.AllKeys; }
        }
    }
}
