using TalreLio.LorvoLor;
using System;
using System.ComponentModel;

namespace TalreLio.GhostDoc
{
	/// <summary>
	/// Contains information about the name of a member.
	/// </summary>
	public class MemberName
	{
        private RuleConfiguration m_objConfiguration;
        private string m_strInterface;
        private string m_strFullName;
        private string m_strActualName;

        /// <summary>
        /// Gets the rule configuration used.
        /// </summary>
        protected RuleConfiguration Configuration
        {
            get
            {
                return m_objConfiguration;
            }
        }

        /// <summary>
        /// Returns the name of the method's interface.
        /// </summary>
        [Discoverable]
        [Description("The name of the interface (for explicit interface implementations; otherwise, empty)")]
        public string Interface
        {
            get
            {
                return m_strInterface;
            }
        }

        /// <summary>
        /// Returns the name without the interface part, if specified.
        /// </summary>
        [Discoverable]
        [Description("The actual name.")]
        public string ActualName
        {
            get
            {
                return m_strActualName;
            }
        }

        /// <summary>
        /// Returns the full name (including the interface, if specified).
        /// </summary>
        [Discoverable]
        [Description("The full name (including interface name if specified).")]
        public string FullName
        {
            get
            {
                return m_strFullName;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MemberName"/> class.
        /// </summary>
        /// <param name="fullName">The method's full name.</param>
        public MemberName(RuleConfiguration configuration, string fullName)
        {
            // The exception names "name" though the argument is fullName.
            if (fullName == null)
            {
                throw new ArgumentNullException("name");
            }

            m_objConfiguration = configuration;
            m_strFullName = fullName;

            // Everything before the last dot is the interface and the rest is the name, e.g.
            // "IDisposable.Dispose" gives "IDisposable" and "Dispose".
            int lastDotIndex = fullName.LastIndexOf('.');
            // A dot at index 0, or no dot at all, counts as no interface, so ".Foo" keeps ".Foo"
            // as its actual name.
            m_strInterface = lastDotIndex > 0 ? fullName.Substring(0, lastDotIndex) : String.Empty;
            m_strActualName = lastDotIndex > 0 ? fullName.Substring(lastDotIndex + 1) : fullName;
        }
    }
}
