/*
 * Adds a fully qualified name, held in a field, to the in-memory identifier so that it satisfies
 * ITypeIdentifier.
 */
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeObjectModel.Serialization;

namespace Parsing
{
    internal abstract class TypeIdentifier : NamedIdentifier, ITypeIdentifier
    {
        /// <summary>
        /// Stays null until it is assigned through FullyQualifiedName.
        /// </summary>
        protected string fullyQualifiedName;
        protected TypeIdentifier()
        {
        }
        public virtual string FullyQualifiedName
        {
            get
            {
                return this.fullyQualifiedName;
            }
            set
            {
                this.fullyQualifiedName = value;
            }
        }

    }
}
