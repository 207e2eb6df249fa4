namespace Support {

    /// <summary>
    /// Takes a string argument but stores nothing from it.
    /// </summary>
    public class AssemblyInfoAttribute : System.Attribute {

        public AssemblyInfoAttribute(string str) {
        }

    }

}
