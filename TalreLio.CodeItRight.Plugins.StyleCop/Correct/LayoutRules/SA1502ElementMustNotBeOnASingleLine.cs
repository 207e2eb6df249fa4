using System;

namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.LayoutRules {
    /// <summary>
    /// An element, with a nested body of a C# file, is written on a single line.
    /// </summary>
    /// <example><code language="cs">
    /// public enum Foo
    /// {
    ///    <b>Bar1 = 1, Bar2 = 2</b>
    /// }
    /// </code></example>
    [Serializable]
    public sealed class SA1502ElementMustNotBeOnASingleLine :
    SA1501StatementMustNotBeOnASingleLine {
        /// <summary>
        /// This class only adds its own option text. Correct, AutoCorrectionOptions and
        /// CorrectDescription all come from SA1501, so an element fix uses the same
        /// bracket-splitting logic and descriptions.
        /// </summary>
        private const string OptionCorrectDescriptionExpandElement =
        "Add blank lines to expand an element across multiple lines";

        private const string CorrectDescriptionElementMustNotBeOnASingleLine =
        "Add blank lines to expand an element across multiple lines.";

        public SA1502ElementMustNotBeOnASingleLine(TalreLio.CodeItRight.Plugins.StyleCop.Mapper.
        ViolationRule parentRule) :
        base(parentRule) {
        }
    }
}
