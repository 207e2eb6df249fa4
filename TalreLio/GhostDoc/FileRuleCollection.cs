using TalreLio.LorvoLor;
using System.Collections;

namespace TalreLio.GhostDoc
{
    /// <summary>
    /// A collection containing file rules
    /// </summary>
    public class FileRuleCollection : RuleCollection<FileRule, FileRuleArgs>, ICollection, IEnumerable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FileRuleCollection"/> class.
        /// </summary>
        /// <param name="configuration">The configuration this collection belongs to.</param>
        public FileRuleCollection(RuleConfiguration configuration):base(configuration, "Files")
        {
        }
    }
}
