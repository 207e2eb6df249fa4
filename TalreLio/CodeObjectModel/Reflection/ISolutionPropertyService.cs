namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Settings stored with the solution.
    /// </summary>
    public interface ISolutionPropertyService
    {
        string GetProperty(string key, string defaultValue);

        bool GetProperty(string key, bool defaultValue);

        void SetProperty(string key, string value);
    }
}
