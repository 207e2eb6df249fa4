namespace TalreLio.GhostDoc.Gui
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    /// <summary>
    /// Edits a method name condition.
    /// </summary>
    public sealed class MethodNameConditionEditorDialog : NameConditionEditorDialog
    {
        /// <summary>
        /// Designer variable.
        /// </summary>
        private IContainer _components;

        /// <summary>
        /// The configuration for a method name.
        /// </summary>
        private RuleConfiguration _configuration = new RuleConfiguration();

        /// <summary>
        /// Initializes a new instance of the MethodNameConditionEditorDialog class.
        /// </summary>
        public MethodNameConditionEditorDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// See <see cref="NameConditionEditorDialog.OnMatch"/> for more information.
        /// </summary>
        /// <param name="matchCondition">The match condition to evaluate.</param>
        /// <param name="text">The string to evaluate.</param>
        /// <returns>true, if the value matches the condition, otherwise false.</returns>
        protected override bool OnMatch(MatchCondition matchCondition, String text)
        {
            // The matching done by the base class is tried first. Method name parsing is only the
            // fallback.
            if (base.OnMatch(matchCondition, text))
            {
                return true;
            }

            // The text is read as a method name using this dialog's single default configuration,
            // so the result does not depend on any rule's own configuration.
            return MethodName.IsMatch(new MethodName(_configuration, text), matchCondition);
        }

        /// <summary>
        /// See <see cref="Form.Dispose(bool)"/> for more information.
        /// </summary>
        /// <param name="disposing">Indicates whether the objects on this form should be disposed.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_components != null)
                {
                    _components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the dialog.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // MethodNameConditionEditorDialog
            // 
            this.ClientSize = new System.Drawing.Size(576, 190);
            this.Name = "MethodNameConditionEditorDialog";
            this.Text = "Edit Method Name Condition";
            this.ResumeLayout(false);
        }
    }
}
