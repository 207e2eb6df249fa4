namespace Metadata
{
    /// <summary>
    /// The shape of an array type: one dimension per rank, each bounded or not. The default shape
    /// is a single unbounded dimension.
    /// </summary>
    internal sealed class ArrayShapeFactory
    {
        internal enum DimensionKind
        {
            Unbounded,
            Bounded
        }

        internal sealed class ArrayDimension
        {
            private DimensionKind kind;
            private int lowerBound;
            private int upperBound;

            public ArrayDimension(DimensionKind kind, int lowerBound, int upperBound)
            {
                this.kind = kind;
                this.lowerBound = lowerBound;
                this.upperBound = upperBound;
            }
        }

        private ArrayDimension[] dimensions;

        public ArrayShapeFactory()
            : this(new ArrayDimension[] { new ArrayDimension(DimensionKind.Unbounded, 0, -1) })
        {
        }

        public ArrayShapeFactory(ArrayDimension[] dimensions)
        {
            this.dimensions = dimensions;
        }

        /// <summary>
        /// The rank of the array: its number of dimensions.
        /// </summary>
        public int GetCollaboratingTypeRank()
        {
            return dimensions.Length;
        }
    }
}
