namespace DocumentationMaintenance
{
	/// <summary>
	/// Provides the add-in variant of the configuration dialog command.
	/// </summary>
	internal class AddInCommandStub : ConfigurationDialogCommand
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AddInCommandStub"/> class.
		/// </summary>
		public AddInCommandStub()
		{
			// set the command id
			commandId = 8199u;
		}
	}
}
