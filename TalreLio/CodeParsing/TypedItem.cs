/*
 * A NamedItem that also records a Token3 for the item's type, plus a private handle.
 */
namespace CodeParsing {
    internal sealed class TypedItem : NamedItem {
        public readonly Token3 ItemType;
        private readonly Handle handle;

        public TypedItem(Variable declared, Token3 itemType, Bounds symbol, Handle handle) : base(declared, symbol) {
            ItemType = itemType;
            this.handle = handle;
        }
    }
}
