/*
 * A struct that pairs a Token3 with a handle; default(ValueSlot) has a null Value.
 */
namespace CodeParsing {
    internal struct ValueSlot {
        public readonly Token3 Value;
        private readonly Handle handle;

        public ValueSlot(Token3 value, Handle handle) {
            Value = value;
            this.handle = handle;
        }
    }
}
