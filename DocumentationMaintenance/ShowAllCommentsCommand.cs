namespace DocumentationMaintenance
{
    using System;

    /// <summary>
    /// Command that expands all documentation comments of the active document.
    /// </summary>
    internal class ShowAllCommentsCommand : DocumentationCommentsCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ShowAllCommentsCommand"/> class.
        /// </summary>
        public ShowAllCommentsCommand()
        {
            this.commandId = 8228;
        }

        /// <summary>
        /// Executes the action of the command.
        /// </summary>
        /// <param name="pvaIn">The input arguments.</param>
        /// <param name="pvaOut">The command output.</param>
        public override void HandleCommand(IntPtr pvaIn, IntPtr pvaOut)
        {
            // Expands only the regions recognised as documentation comments. Other outline regions
            // keep their current state.
            this.SetCommentsVisibility(true);
        }
    }
}
