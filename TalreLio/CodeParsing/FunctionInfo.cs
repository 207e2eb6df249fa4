/*
 * A lighter record than FunctionDefinition: the origin Variable, RootNode and bounds, with no
 * parameter list or SymbolTable.
 */
namespace CodeParsing {
    internal sealed class FunctionInfo {
        public readonly RootNode Root;
        public readonly Bounds Symbol;
        public readonly Variable Origin;
        /// <summary>
        /// Depth is a Bounds here, unlike the Handle in FunctionDefinition, so one cannot be
        /// assigned to the other directly.
        /// </summary>
        public readonly Bounds Depth;
        private Handle startHandle;
        private Handle endHandle;
        public FunctionInfo(Variable origin, RootNode root, Bounds symbol, Bounds depth, Handle startHandle, Handle endHandle) {
            Origin = origin;
            Root = root;
            Symbol = symbol;
            Depth = depth;
            this.startHandle = startHandle;
            this.endHandle = endHandle;
        }
    }
}
