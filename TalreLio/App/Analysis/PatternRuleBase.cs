using System.Text.RegularExpressions;
using System;
using System.Web.Services;

namespace App.Analysis
{
    /// <summary>
    /// Holds the switch entry and compiled regex shared by validation rules.
    /// </summary>
    internal abstract class PatternRuleBase
    {
        private MatchEntry config;
        private System.Text.RegularExpressions.Regex pattern;
        protected PatternRuleBase(): this(null, string.Empty) { }
        protected PatternRuleBase(MatchEntry config, string pattern)
        {
            this.config = config;

            string regularExpression = string.Empty;
            // A null or empty pattern falls back to the pooled default expression, so a regex is
            // always built.
            if (pattern == null || pattern.Length == 0)
            {
                regularExpression = StringPool.GetString(88);
            }
            else
            {
                regularExpression = pattern;
            }
            // Compiled once per rule; an invalid pattern throws here rather than at validation.
            this.pattern = new System.Text.RegularExpressions.Regex(regularExpression, (RegexOptions)ConstantPool.ReadInt(12));
        }

        public MatchEntry Config
        {
            get
            {
                return config;
            }
        }

        public System.Text.RegularExpressions.Regex Pattern
        {
            get
            {
                return pattern;
            }
        }

        /// <summary>
        /// Call before reading Config; rules built without an entry fail with their type name in
        /// the message.
        /// </summary>
        internal void EnsureConfigured()
        {
            if (config == null)
            {
                throw new ApplicationException(string.Format(StringPool.GetString(1), GetType().FullName));
            }
        }
    }
}
