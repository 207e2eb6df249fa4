/*
 * Maps syntax-kind names to integer codes by filling public static int properties through
 * reflection from a name-to-string table. LoadKindValues must run before any property is read,
 * because every property starts at zero and keeps that value until it is loaded. HasPrivateKeyword
 * checks whether that load has given PrivateKeyword a positive value.
 */
using System.Collections.Generic;

namespace TalreLio.Parser.TypeScript
{
    public sealed class SyntaxKind
    {
        /// <summary>
        /// Returns false while PrivateKeyword still holds its default of zero, or if it was loaded
        /// as zero or a negative number.
        /// </summary>
        internal static bool HasPrivateKeyword()
        {
            return SyntaxKind.PrivateKeyword > 0;
        }

        /// <summary>
        /// Matches each public static property to a dictionary key of the same name, using the
        /// dictionary's own key comparison, and assigns the parsed integer. For example, the entry
        /// "ClassDeclaration" → "252" sets ClassDeclaration to 252. An entry with the value "abc"
        /// fails TryParse and leaves the property unchanged. Keys with no matching property are
        /// ignored. Properties with no matching key keep their current value.
        /// </summary>
        internal static void LoadKindValues(Dictionary<string, string> syntaxKindMappings)
        {
            //info: Get all public static Int properties and populate them with the given values
            var fields = typeof(SyntaxKind).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
            int intValue;
            if (fields != null)
            {
                foreach (var field in fields)
                {
                    string fieldName = field.Name;
                    if (syntaxKindMappings.ContainsKey(fieldName))
                    {
                        if (int.TryParse(syntaxKindMappings[fieldName], out intValue))
                        {
                            // The target is null because the properties are static, and the index
                            // argument is null because they are not indexers.
                            field.SetValue(null, intValue, null);
                        }
                    }
                }
            }
        }

        //info: 'Keyword' variant(s)
        public static int PrivateKeyword { get; set; }
        public static int ProtectedKeyword { get; set; }
        public static int PublicKeyword { get; set; }
        public static int StaticKeyword { get; set; }
        public static int AnyKeyword { get; set; }
        public static int BooleanKeyword { get; set; }
        public static int GetKeyword { get; set; }
        public static int ModuleKeyword { get; set; }
        public static int NumberKeyword { get; set; }
        public static int StringKeyword { get; set; }
        public static int UndefinedKeyword{ get; set; }
        public static int FromKeyword{ get; set; }

        //info: 'Node' variant(s)
        public static int FirstNode{get;set;}
        public static int PropertySignature { get; set; }
        public static int PropertyDeclaration { get; set; }
        public static int MethodSignature { get; set; }
        public static int MethodDeclaration { get; set; }
        public static int Constructor { get; set; }
        public static int GetAccessor { get; set; }
        public static int SetAccessor { get; set; }
        public static int ConstructSignature { get; set; }
        public static int IndexSignature { get; set; }

        //info: 'TypeNode' variant(s)
        public static int FirstTypeNode{get;set;}
        public static int TypeReference { get; set; }
        public static int FunctionType { get; set; }
        public static int ConstructorType { get; set; }
        public static int TypeQuery { get; set; }
        public static int TypeLiteral { get; set; }
        public static int ArrayType { get; set; }
        public static int UnionType { get; set; }
        public static int IntersectionType { get; set; }

        //info: 'Statement' variant(s)
        public static int VariableStatement { get; set; }
        public static int FunctionDeclaration { get; set; }
        public static int ClassDeclaration { get; set; }
        public static int InterfaceDeclaration { get; set; }
        public static int TypeAliasDeclaration { get; set; }
        public static int EnumDeclaration { get; set; }
        public static int ModuleDeclaration { get; set; }
        public static int NamedExports { get; set; }
        public static int ExportSpecifier { get; set; }
        public static int ExternalModuleReference { get; set; }

        //info: JSDocNodes
        public static int EnumMember{get;set;}
        public static int JSDocPropertyTag{get;set;}
    }
}
