namespace CodeParsing
{
    /// <summary>
    /// An interned name of a script, keyword or identifier, with the kind its first spelling fixed.
    /// </summary>
    internal sealed class Variable
    {
        public readonly string Name;
        public readonly Lexicon.Kind Kind;
        private readonly KeywordTable table;

        public Variable(string name, Lexicon.Kind kind, KeywordTable table)
        {
            Name = name;
            Kind = kind;
            this.table = table;
        }

        public string Text
        {
            get { return Name; }
        }
    }
}
