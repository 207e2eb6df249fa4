/*
 * Runs analysis on a whole solution or a single project; the duration and the violation total can
 * be read afterward.
 */
using EnvDTE;
using TalreLio.CodeObjectModel.Analyzing;
using TalreLio.CodeObjectModel.Reflection.Solution;

namespace TalreLio.CodeObjectModel.Reflection
{
    public interface IAnalyzeService
    {
        double LastAnalysisDuration { get; }

        int TotalViolations { get; }

        void AnalyzeSolution(ISolution solution);

        void AnalyzeProject(IProject project);

        void Clear();
    }
}
