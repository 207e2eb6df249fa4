namespace DocComments {

	/// <summary>
	/// Default identifier values for known commands.
	/// </summary>
	internal sealed class CommandNames {

		/// <summary>
		/// No instances; the class only holds constants. Only DocumentThisName is fully qualified,
		/// and every action label shares the "GhostDoc Action: " prefix.
		/// </summary>
		private CommandNames() {
		}

		/// <summary>
		/// Configures GhostDoc.
		/// </summary>
		public const string ConfigureName = "Configure";
		
		/// <summary>
		/// Rebuild documentation for the active solution.
		/// </summary>
		public const string RebuildDocumentationName = "RebuildDocumentation";
		
		/// <summary>
		/// Document This
		/// </summary>
		public const string DocumentThisName = "Tools.TalreLio.GhostDoc.DocumentThis";
		
		/// <summary>
		/// Document This
		/// </summary>
		public const string DocumentThisActionLabel = "GhostDoc Action: Document This";

		/// <summary>
		/// Exclude from Documentation
		/// </summary>
		public const string ExcludeActionLabel = "GhostDoc Action: Exclude from Documentation";

		/// <summary>
		/// Document File
		/// </summary>
		public const string DocumentFileActionLabel = "GhostDoc Action: Document File";

		/// <summary>
		/// Document Type
		/// </summary>
		public const string DocumentTypeActionLabel = "GhostDoc Action: Document Type";

		/// <summary>
		/// Correct Spelling
		/// </summary>
		public const string CorrectSpellingActionLabel = "GhostDoc Action: Correct Spelling";

		/// <summary>
		/// Remove Auto-generated Documentation
		/// </summary>
		public const string RemoveAutoDocActionLabel = "GhostDoc Action: Remove Auto-generated Documentation";

		/// <summary>
		/// Add Missing Documentation
		/// </summary>
		public const string AddMissingDocActionLabel = "GhostDoc Action: Add Missing Documentation";

		/// <summary>
		/// Sync with Member Signature
		/// </summary>
		public const string SyncSignatureActionLabel = "GhostDoc Action: Sync with Member Signature";

		/// <summary>
		/// Mark Documentation as Edited
		/// </summary>
		public const string MarkEditedActionLabel = "GhostDoc Action: Mark Documentation as Edited";
	}
}
