using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: empties a script function collection.
    /// </summary>
    internal static class FieldSpec
    {
        public static void Clear(ScriptFunctionCollection collection)
        {
            collection.Clear();
        }
    }
}
