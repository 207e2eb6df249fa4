namespace TalreLio.CodeObjectModel.Reflection
{
	/// <summary>
	/// Regions collection.
	/// </summary>
	public sealed class ProjectFileMemberRegions
	{
		private IProjectFile _projectFile;
		private MemberRegionCollection _memberRegions;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="ProjectFileMemberRegions"/> class.
		/// </summary>
		/// <param name="projectFile">The source file for the member regions.</param>
		public ProjectFileMemberRegions(IProjectFile projectFile)
		{
			// The project file is stored as given; null is not rejected.
			_projectFile = projectFile;
			// Starts empty so Add can be called at once.
			_memberRegions = new MemberRegionCollection();
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="ProjectFileMemberRegions"/> class.
		/// </summary>
		/// <param name="projectFile">The source file for <paramref name="memberRegionsList"/>.</param>
		/// <param name="memberRegionsList">List of class T regions.</param>
		public ProjectFileMemberRegions(IProjectFile projectFile, MemberRegionCollection memberRegionsList)
		{
			_projectFile = projectFile;
			// The caller's collection is kept by reference, not copied, so later changes on either
			// side are seen by both.
			_memberRegions = memberRegionsList;
		}

		#region Properties
		/// <summary>
		/// Returns the source file of <see cref="MemberRegions"/>.
		/// </summary>
		public IProjectFile ProjectFile
		{
			get
			{
				return _projectFile;
			}
		}
		
		/// <summary>
		/// Returns the class members regions.
		/// </summary>
		public MemberRegionCollection MemberRegions
		{
			get
			{
				return _memberRegions;
			}
		}
		#endregion
		#region methods
		/// <summary>
		/// Creates a regions set based on a specific member.
		/// </summary>
		/// <param name="member">The member after which must start the regions.</param>
		/// <param name="regions">The list of regions.</param>
		public void Add(object member, RegionCollection regions)
		{
			// Adds to the shared collection, so this also changes any list passed to the
			// constructor.
			_memberRegions.Add(member, regions);
		}
		#endregion
	}
}
