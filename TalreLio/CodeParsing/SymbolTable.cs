/*
 * A mutable table of named items and function nodes with two flags. A new table starts with empty
 * lists and both flags false.
 */
using System.Collections.Generic;

namespace CodeParsing {
    internal sealed class SymbolTable {
        /// <summary>
        /// Every field is public and writable, so callers may replace the lists and not only add to
        /// them.
        /// </summary>
        public List<NamedItem> Items;
        public List<FunctionNode> Functions;
        public bool IsSealed;
        public bool IsLocked;
        public SymbolTable() {
            Items = new List<NamedItem>();
            Functions = new List<FunctionNode>();
            IsSealed = false;
            IsLocked = false;
        }
    }
}
