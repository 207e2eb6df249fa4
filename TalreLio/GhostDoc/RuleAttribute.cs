/*
 * Attribute that carries a display text for a rule class. The text is set through the named
 * DisplayText property. The attribute appears at most once per class and is inherited by
 * subclasses.
 */
using TalreLio.LorvoLor;
using System;

namespace TalreLio.GhostDoc
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class RuleAttribute : Attribute
    {
        #region Private fields

        private string m_strDisplayText;

        #endregion Private fields

        #region Public properties

        public string DisplayText
        {
            get { return m_strDisplayText; }
            set { m_strDisplayText = value; }
        }

        #endregion Public properties
    }
}
