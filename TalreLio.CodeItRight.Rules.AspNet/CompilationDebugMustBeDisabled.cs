/*
 * Defines the rule that flags web.config files compiled with debug enabled, by reusing the base
 * web.config attribute check. It sets only its title and ID. The attribute, XPath and expected
 * values come through the inherited configurable properties, since none are assigned here.
 */
using System;
using TalreLio.CodeItRight.Sdk.Core.Rules;

namespace TalreLio.CodeItRight.Rules.AspNet
{
    /// <summary>
    /// <p><strong>Rule ID: AN00018</strong></p>
    /// <p>Checks that compilaion debug is disabled.</p>
    /// </summary>
    [Serializable]
    [Category("TalreLio.AspNet;TalreLio.Security")]
    [FxCopMapping("ASP.NET.Security.Configuration","CA5400:DebugCompilationMustBeDisabled")]
    [ModificationDate("08/23/2011")]
    public class CompilationDebugMustBeDisabled : PropertyIsSetInWebConfig
    {
        #region ---------- consts ----------

        private const string TITLE = "Compilation debug should be disabled in web.config";

        #endregion ---------- consts ----------

        #region ---------- overrides ----------

        public override string ID
        {
            get { return "AN00018"; }
        }

        #endregion //---------- overrides ----------

        /// <summary>
        /// The base constructor runs first and sets the generic title, severity, targets and
        /// scopes. This assignment then replaces only the title.
        /// </summary>
        public CompilationDebugMustBeDisabled()
        {
            Title = TITLE;
        }
    }
}
