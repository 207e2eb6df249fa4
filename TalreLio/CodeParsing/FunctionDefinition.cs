/*
 * Gathers what is known about one function: the Variable it comes from, its parameter scopes, its
 * RootNode, its own SymbolTable, and its bounds and depth. FunctionNode and FunctionValue both
 * wrap an instance and reuse its Symbol as their own bounds.
 */
using System.Collections.Generic;

namespace CodeParsing {
    internal sealed class FunctionDefinition {
        public readonly Variable Origin;
        /// <summary>
        /// The list is kept by reference, not copied, so changes made to it afterwards show here.
        /// </summary>
        public readonly List<ScopeContext> Parameters;
        public readonly RootNode Root;
        public readonly SymbolTable Table;
        public readonly Bounds Symbol;
        public readonly Bounds Label;
        /// <summary>
        /// Depth is a Handle here, while FunctionInfo keeps its Depth as Bounds.
        /// </summary>
        public readonly Handle Depth;
        private Handle startHandle;
        private Handle endHandle;

        public FunctionDefinition(Variable origin, List<ScopeContext> parameters, RootNode root, SymbolTable table, Bounds symbol, Bounds label, Handle depth, Handle startHandle, Handle endHandle) {
            Origin = origin;
            Parameters = parameters;
            Root = root;
            Table = table;
            Symbol = symbol;
            Label = label;
            Depth = depth;
            this.startHandle = startHandle;
            this.endHandle = endHandle;
        }
    }
}
