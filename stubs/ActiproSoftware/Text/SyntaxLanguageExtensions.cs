// Stand-in for the language extensions of ActiproSoftware.Text (a code editor library; not served on NuGet for net48 here): a language's lexer and parser
// services.
using System.Linq;
using ActiproSoftware.Text.Lexing;
using ActiproSoftware.Text.Parsing;

namespace ActiproSoftware.Text
{
    public static class SyntaxLanguageExtensions
    {
        public static ILexer GetLexer(this ISyntaxLanguage language)
        {
            return language.GetServices<ILexer>().FirstOrDefault();
        }

        public static IParser GetParser(this ISyntaxLanguage language)
        {
            return language.GetServices<IParser>().FirstOrDefault();
        }

        public static void RegisterParser(this ISyntaxLanguage language, IParser parser)
        {
            language.RegisterService<IParser>(parser);
        }
    }
}
