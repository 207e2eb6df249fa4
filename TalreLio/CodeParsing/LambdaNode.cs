namespace CodeParsing {
    /// <summary>
    /// A try statement: the guarded block and the catch/finally part.
    /// </summary>
    internal sealed class LambdaNode : Node {
        public readonly Node Parameters;
        public readonly FunctionInfo Body;

        public LambdaNode(Node parameters, FunctionInfo body, Bounds symbol) : base(NodeKind.Try, symbol) {
            Parameters = parameters;
            Body = body;
        }
    }
}
