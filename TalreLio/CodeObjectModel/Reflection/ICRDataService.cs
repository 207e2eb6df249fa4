/*
 * Keyed property store whose reads take a default value, plus a boolean overload.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
    public interface ICRDataService
    {
        object GetProperty(string key, object defaultValue);

        bool GetProperty(string key, bool defaultValue);

        void SetProperty(string key, object value);
    }
}
