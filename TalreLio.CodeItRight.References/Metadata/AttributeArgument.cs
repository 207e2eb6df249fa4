namespace Metadata
{
    /// <summary>
    /// One argument of a pseudo-attribute: positional when it has no name, named otherwise.
    /// </summary>
    internal sealed class AttributeArgument
    {
        private string name;
        private object value;

        public AttributeArgument(object value)
            : this(null, value)
        {
        }

        public AttributeArgument(string name, object value)
        {
            this.name = name;
            this.value = value;
        }

        public string Name()
        {
            return name;
        }

        public object Value()
        {
            return value;
        }
    }
}
