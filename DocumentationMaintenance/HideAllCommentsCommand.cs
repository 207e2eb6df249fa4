namespace DocumentationMaintenance
{
    using System;

    /// <summary>
    /// Command that collapses all documentation comments of the active document.
    /// </summary>
    internal class HideAllCommentsCommand : DocumentationCommentsCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HideAllCommentsCommand"/> class.
        /// </summary>
        public HideAllCommentsCommand()
        {
            this.commandId = 8229;
        }

        /// <summary>
        /// Executes the action of the command.
        /// </summary>
        /// <param name="pvaIn">The input arguments.</param>
        /// <param name="pvaOut">The command output.</param>
        public override void HandleCommand(IntPtr pvaIn, IntPtr pvaOut)
        {
            // Collapses only the regions recognised as documentation comments. Other outline
            // regions keep their current state.
            this.SetCommentsVisibility(false);
        }
    }
}
