/*
 * Returns an ICompilationUnit for a project file; overloads add explicit file content and a
 * Languages value, and ParseMembers also takes an inherited IClass.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IParser
  {
    ICompilationUnit Parse(IProjectFile projectFile);
    ICompilationUnit Parse(IProjectFile projectFile, string fileContent);
    ICompilationUnit Parse(IProjectFile projectFile, string fileContent, Languages languages);
    ICompilationUnit ParseMembers(IProjectFile projectFile, string fileContent, IClass inheritedClass);
  }
}
