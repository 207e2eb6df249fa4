/*
 * Pairs a project file with a collection of member regions. The second constructor keeps the
 * caller's collection instance itself, so later Add calls on either holder change the same
 * collection.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
  public sealed class ProjectFileMemberRegions
  {
    private IProjectFile _projectFile;
    private MemberRegionCollection _memberRegions;

    public ProjectFileMemberRegions(IProjectFile projectFile)
    {
      _projectFile = projectFile;
      _memberRegions = new MemberRegionCollection();
    }

    public ProjectFileMemberRegions(
      IProjectFile projectFile, 
      MemberRegionCollection memberRegionsList)
    {
      _projectFile = projectFile;
      _memberRegions = memberRegionsList;
    }

    public IProjectFile ProjectFile
    {
      get
      {
        return _projectFile;
      }
    }

    public MemberRegionCollection MemberRegions
    {
      get
      {
        return _memberRegions;
      }
    }

    public void Add(object member, RegionCollection regions)
    {
      _memberRegions.Add(member, regions);            
    }
  }
}
