namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A service the service manager starts and unloads.
    /// </summary>
    public interface IService
    {
        void InitializeService();

        void UnloadService();
    }
}
