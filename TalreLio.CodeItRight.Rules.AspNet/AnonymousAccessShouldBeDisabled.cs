/*
 * Defines the rule that flags web.config files allowing anonymous access, by reusing the base
 * web.config attribute check. It sets only its title and ID. The attribute, XPath and expected
 * values come through the inherited configurable properties, since none are assigned here.
 */
using System;
using TalreLio.CodeItRight.Sdk.Core.Rules;

namespace TalreLio.CodeItRight.Rules.AspNet
{
    /// <summary>
    /// <p><strong>Rule ID: AN00035</strong></p>
    /// <p>Checks whether application should allow anonymous access.</p>
    /// </summary>
    [Serializable]
    [Category("TalreLio.AspNet;TalreLio.Security")]
    [FxCopMapping("ASP.NET.Security.Configuration","CA5410:AnonymousAccessIsEnabled")]
    [ModificationDate("08/23/2011")]
    public class AnonymousAccessShouldBeDisabled : PropertyIsSetInWebConfig
    {
        #region ---------- consts ----------

        private const string TITLE = "Anonymous access should be disabled in web.config";

        #endregion ---------- consts ----------

        #region ---------- overrides ----------

        public override string ID
        {
            get { return "AN00035"; }
        }

        #endregion //---------- overrides ----------

        /// <summary>
        /// The base constructor runs first and sets the generic title, severity, targets and
        /// scopes. This assignment then replaces only the title.
        /// </summary>
        public AnonymousAccessShouldBeDisabled()
        {
            Title = TITLE;
        }
    }
}
