namespace Metadata
{
    /// <summary>
    /// One custom attribute read from metadata: its type, the member it is set on, and either the
    /// blob index of its stored value or the arguments of a pseudo-attribute built from flags.
    /// </summary>
    internal sealed class CustomAttribute
    {
        private ITypeInfo attributeType;
        private object target;
        private AttributeArguments arguments;
        private bool isPseudo;
        private int valueData;

        public CustomAttribute(ITypeInfo attributeType, object target, AttributeArguments arguments, bool isPseudo)
            : this(attributeType, target, arguments, isPseudo, 0)
        {
        }

        public CustomAttribute(ITypeInfo attributeType, object target, AttributeArguments arguments, bool isPseudo, int valueData)
        {
            this.attributeType = attributeType;
            this.target = target;
            this.arguments = arguments;
            this.isPseudo = isPseudo;
            this.valueData = valueData;
        }

        public ITypeInfo AttributeType()
        {
            return attributeType;
        }

        public object Target()
        {
            return target;
        }

        public AttributeArguments Arguments()
        {
            return arguments;
        }

        public bool IsPseudo()
        {
            return isPseudo;
        }

        /// <summary>
        /// The blob heap index of the attribute's stored value (0 for pseudo-attributes).
        /// </summary>
        public int ValueData()
        {
            return valueData;
        }

        public override string ToString()
        {
            return attributeType != null ? attributeType.FullName() : string.Empty;
        }
    }
}
