namespace TalreLio.CodeObjectModel.Reflection
{
	/// <summary>
	/// Represents a set of regions for a project file.
	/// </summary>
	public sealed class ProjectFileSortedRegions
	{
		private IProjectFile _projectFile;
		private RegionCollection _memberRegions;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="ProjectFileSortedRegions"/> class.
		/// </summary>
		/// <param name="projectFile">The project file.</param>
		public ProjectFileSortedRegions(IProjectFile projectFile)
		{
			// The project file is stored as given; null is not rejected.
			_projectFile = projectFile;
			// Starts empty so Add and AddRange work at once.
			_memberRegions = new RegionCollection();
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="ProjectFileSortedRegions"/> class.
		/// </summary>
		/// <param name="projectFile">The project file.</param>
		/// <param name="memberRegions">The member regions.</param>
		public ProjectFileSortedRegions(IProjectFile projectFile, RegionCollection memberRegions)
		{
			_projectFile = projectFile;
			// Kept by reference, not copied; this class does not sort, so the order is whatever
			// the caller supplies.
			_memberRegions = memberRegions;
		}

		#region Properties
		/// <summary>
		/// Gets the project file.
		/// </summary>
		public IProjectFile ProjectFile
		{
			get
			{
				return _projectFile;
			}
		}
		
		/// <summary>
		/// Gets the member regions.
		/// </summary>
		public RegionCollection SortedRegions
		{
			get
			{
				return _memberRegions;
			}
		}
		#endregion
		#region methods
		/// <summary>
		/// Adds the specified <paramref name="region"/> to the list of member regions.
		/// </summary>
		/// <param name="region">The region to add.</param>
		public void Add(IRegion region)
		{
			// Appends to the stored collection and does not keep it sorted.
			_memberRegions.Add(region);
		}
		
		/// <summary>
		/// Adds the specified regions to the list of member regions.
		/// </summary>
		/// <param name="array">The list of regions to add.</param>
		public void AddRange(RegionCollection array)
		{
			// Appends to the stored collection and does not keep it sorted.
			_memberRegions.AddRange(array);			
		}
		#endregion
	}
}
