namespace TalreLio.CodeObjectModel.Reflection
{
	/// <summary>
	/// A row in the preview list.
	/// </summary>
	public sealed class PreviewDataSourceRow
	{
		/// <summary>
		/// Local storage of the project file.
		/// </summary>
		private IProjectFile _projectFile;
		/// <summary>
		/// Local storage of the user object.
		/// </summary>
		private object _userData;
		/// <summary>
		/// Local storage of the checked property.
		/// </summary>
		private bool _markedForImport = true;
		/// <summary>
		/// Local storage of the preview string.
		/// </summary>
		private string _line = string.Empty;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="PreviewDataSourceRow"/> class.
		/// </summary>
		/// <param name="projectFile">The project file.</param>
		/// <param name="line">The source code.</param>
		/// <param name="item">The solution item.</param>
		public PreviewDataSourceRow(IProjectFile projectFile, string line, object item)
		{
			_projectFile = projectFile;
			// Stored as given; null is not replaced with an empty string.
			_line = line;
			_userData = item;
		}
		
		/// <summary>
		/// Gets or sets the checked status of the row.
		/// </summary>
		public bool Checked
		{
			get
			{
				return _markedForImport;
			}
			set
			{
				_markedForImport = value;
			}
		}
		
		/// <summary>
		/// Gets the associated project file.
		/// </summary>
		public IProjectFile ProjectFile
		{
			get
			{
				return _projectFile;
			}
		}
		
		/// <summary>
		/// Gets the file name of the project file.
		/// </summary>
		public string ProjectFileName
		{
			get
			{
				// Throws if the row was built with a null project file.
				return _projectFile.Name;
			}
		}
		
		/// <summary>
		/// The source code.
		/// </summary>
		public string Line
		{
			get
			{
				return _line;
			}
		}
		
		/// <summary>
		/// Gets the arbitrary user object.
		/// </summary>
		public object UserData
		{
			get
			{
				return _userData;
			}
		}
	}
}
