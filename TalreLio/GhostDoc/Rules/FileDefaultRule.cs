using TalreLio.LorvoLor;
using System.Xml.XPath;
using System.ComponentModel;

namespace TalreLio.GhostDoc.Rules
{
    /// <summary>
    /// A default file rule, matching everything
    /// </summary>
    [Rule(DisplayText = "Rule template")]
    [SingleInstance(@"{05A42A3C-B968-4c7a-8A87-8AD0F9411D17}")]
    [Description("Matches any file")]
    public class FileDefaultRule: FileRule
    {
        /// <summary>
        /// Determines whether this rule matches the given args.
        /// </summary>
        /// <param name="args">The RuleArgs.</param>
        /// <returns>
        /// Always <c>true</c>.
        /// </returns>
        protected override bool DoMatch(FileRuleArgs args)
        {
            // This rule accepts every file.
            return true;
        }

        /// <summary>
        /// Gets or sets the T4 template.
        /// </summary>
        /// <value>The T4 template.</value>
        [Setting(DisplayText="T4 Template")]
        public override string T4Template
        {
            get
            {
                // Null means no template was set, so the embedded default is used. An empty string
                // that was set explicitly is returned as is.
                if( m_strT4Template == null )
                    return DefaultT4Template;
                return m_strT4Template;
            }
            set
            {
                m_strT4Template = value;
            }
        }

        /// <summary>
        /// Gets the default T4 template.
        /// </summary>
        /// <value>The default T4 template.</value>
        public override string DefaultT4Template
        {
            get
            {
                // The name uses the runtime type, so a subclass reads its own resource. For this
                // class the name is "TalreLio.GhostDoc.T4.Files.FileDefaultRule.tt".
                string strResourceName = string.Format( "TalreLio.GhostDoc.T4.{0}.{1}.tt", "Files", GetType().Name );
                return GetResourceString( strResourceName );
            }
        }
    }
}
