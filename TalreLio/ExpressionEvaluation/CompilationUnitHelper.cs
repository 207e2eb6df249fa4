/*
 * Gathers parsed compilation units into a caller-supplied collection, either for every project of
 * a solution or for every file of one project. AddSolutionCompilationUnits walks solution.Projects
 * and hands each project to AddProjectCompilationUnits, which asks GetCompilationUnit for each
 * project file; that method looks up the IParserService from ServiceManager on every call.
 */
namespace ExpressionEvaluation {
	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.Core.Services;

	internal sealed class CompilationUnitHelper {
		public CompilationUnitHelper ( ) {
		}
		public static void AddSolutionCompilationUnits(ISolution solution, IProject project, CompilationUnitCollection compilationUnits) {
			ProjectListDictionary projects = solution.Projects;
			int count = projects.Count;
			int index = 0;
			while (index < count) {
				IProject currentProject = projects[index];
				AddProjectCompilationUnits(currentProject, compilationUnits);
				index++;
			}
		}
		public static void AddProjectCompilationUnits(IProject project, CompilationUnitCollection compilationUnits) {
			ProjectFileListDictionary projectFiles = project.ProjectFiles;
			int count = projectFiles.Count;
			int index = 0;
			while (index < count) {
				IProjectFile projectFile = projectFiles[index];
				ICompilationUnit compilationUnit = GetCompilationUnit(projectFile);
				// Files for which the parser service returns no compilation unit are left out of
				// the collection.
				if (compilationUnit != null)
				{
					compilationUnits.Add(GetCompilationUnit(projectFile));
				}
				index++;
			}
		}
		public static ICompilationUnit GetCompilationUnit(IProjectFile projectFile) {
			IParserService parserService = (IParserService) ServiceManager.Services.GetService(typeof(IParserService));
			return parserService.GetCompilationUnitFromProjectFile(projectFile);
		}
	}
}
