/*
 * Pairs a project file with a region collection, exposed as SortedRegions. Add and AddRange pass
 * items straight to the collection and do no ordering here. The second constructor stores the
 * caller's collection instance rather than creating a new one.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
  public sealed class ProjectFileSortedRegions
  {
    private IProjectFile _projectFile;
    private RegionCollection _memberRegions;

    public ProjectFileSortedRegions(IProjectFile projectFile)
    {
      _projectFile = projectFile;
      _memberRegions = new RegionCollection();
    }

    public ProjectFileSortedRegions(
      IProjectFile projectFile, 
      RegionCollection memberRegions)
    {
      _projectFile = projectFile;
      _memberRegions = memberRegions;
    }

    public IProjectFile ProjectFile
    {
      get
      {
        return _projectFile;
      }
    }

    public RegionCollection SortedRegions
    {
      get
      {
        return _memberRegions;
      }
    }

    public void Add(IRegion region)
    {
      _memberRegions.Add(region);
    }

    public void AddRange(RegionCollection array)
    {
      _memberRegions.AddRange(array);
    }
  }
}
