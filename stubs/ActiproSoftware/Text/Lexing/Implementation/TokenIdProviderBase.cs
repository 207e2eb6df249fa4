// Stand-in for ActiproSoftware.Text.Lexing.Implementation.TokenIdProviderBase (a code editor library; not served on NuGet for net48 here): the token ids of a language's lexer.
namespace ActiproSoftware.Text.Lexing.Implementation
{
    public abstract class TokenIdProviderBase
    {
        public abstract int MinId { get; }

        public abstract int MaxId { get; }

        public abstract bool ContainsId(int id);

        public abstract string GetDescription(int id);

        public abstract string GetKey(int id);
    }
}
