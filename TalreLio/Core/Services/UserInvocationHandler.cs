namespace TalreLio.Core.Services
{
    /// <summary>
    /// Work the invoker service runs on the user-interface thread.
    /// </summary>
    public delegate void UserInvocationHandler();
}
