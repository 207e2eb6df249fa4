using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: empties a script variable collection.
    /// </summary>
    internal static class ShapeCatalog
    {
        public static void Clear(ScriptVariableCollection collection)
        {
            collection.Clear();
        }
    }
}
