namespace TalreLio.Core.Services
{
    /// <summary>
    /// The service that marks text in the editor; callers reach it through its class.
    /// </summary>
    public interface ITextMarkerService
    {
    }
}
