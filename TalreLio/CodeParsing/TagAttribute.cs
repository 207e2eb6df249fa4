/*
 * Holds one markup attribute's name and value, the source region of each, and an optional owning
 * tag.
 */
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    sealed class TagAttribute : ITagAttribute
    {
        /// <summary>
        /// Either constructor overwrites both initial empty strings, so these fields hold whatever
        /// the caller passed, including null.
        /// </summary>
        private string name = string.Empty;
        private string value = string.Empty;
        private ITag parent;
        private IRegion nameRegion;
        private IRegion valueRegion;

        public TagAttribute(
            string name, string value, ITag parent, 
            IRegion nameRegion, IRegion valueRegion)
        {
            this.name = name;
            this.value = value;
            this.parent = parent;
            this.nameRegion = nameRegion;
            this.valueRegion = valueRegion;
        }

        /// <summary>
        /// Creates an attribute with no owner; Parent stays null until its setter is used.
        /// </summary>
        public TagAttribute(string name, string value, IRegion nameRegion, IRegion valueRegion)
        {
            this.name = name;
            this.value = value;
            this.parent = null;
            this.nameRegion = nameRegion;
            this.valueRegion = valueRegion;
        }

        public string Name
        {
            get { return this.name; }
        }

        public string Value
        {
            get { return this.value; }
        }

        /// <summary>
        /// The only mutable member; name, value and regions are fixed at construction.
        /// </summary>
        public ITag Parent
        {
            get { return parent; }
            set { this.parent = value; }
        }

        public IRegion NameRegion
        {
            get { return this.nameRegion; }
        }

        public IRegion ValueRegion
        {
            get { return this.valueRegion; }
        }
    }
}
