namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Counts what analysis and correction did, per rule and per project.
    /// </summary>
    public interface IStatisticsService
    {
        void UpdateRuleStatistics(string ruleId, int detected, int corrected, int failed, string solutionName);

        void UpdateProjectStatistics(string solutionName, int lines, int files);

        void SendStatistics();

        void ReloadService();

        void UnloadService();
    }
}
