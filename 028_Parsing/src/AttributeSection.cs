/*
 * Holds one attribute section of parsed code: a target kind, the attributes in it, the source
 * region, the owning project file and a parent object. Sections are ordered by comparing the
 * target kind first and then their attributes pair by pair, and IComparable exposes that order for
 * sorting. SetParent passes the parent down to every attribute. Serialize hands the attribute list
 * to the writer and then drops both the list and the project file, so later calls see null for
 * both.
 */
using System;
using System.IO;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeObjectModel.Serialization;

namespace Parsing
{
    internal class AttributeSection : IAttributeSection, IComparable, IScope
    {
        /// <summary>
        /// CompareAttributes compares this by reference. Within this class the only assignment to
        /// it is in Serialize, which clears it.
        /// </summary>
        protected IProjectFile projectFile = null;
        protected AttributeTargets attributeTarget;
        protected IRegion region = null;
        protected object parent = null;
        /// <summary>
        /// This becomes null after Serialize, which is why PartialCleanup and Serialize check it
        /// before use.
        /// </summary>
        protected AttributeCollection attributes = new AttributeCollection();
        public AttributeSection()
        {
        }
        #region IScope Members
        public IRegion Region
        {
            get
            {
                return region;
            }
            set
            {
                region = value;
            }
        }
        public object Parent
        {
            get
            {
                return parent;
            }
        }
        #endregion
        public IProjectFile ProjectFile
        {
            get
            {
                return projectFile;
            }
        }

        #region IAttributeSection Members
        public virtual AttributeTargets AttributeTarget
        {
            get
            {
                return attributeTarget;
            }
            set
            {
                attributeTarget = value;
            }
        }
        public virtual AttributeCollection Attributes
        {
            get
            {
                return attributes;
            }
        }
        #endregion
        /// <summary>
        /// Orders this section against b in steps. A different project file (by reference) gives
        /// -1. Otherwise the target kinds are subtracted, then attributes are compared pair by pair
        /// over the shorter list, and finally the longer list sorts after. Example: equal targets
        /// and 2 vs 3 attributes whose first two pairs compare equal gives 2 - 3 = -1. A null b
        /// also gives -1.
        /// </summary>
        public virtual int CompareAttributes(IAttributeSection b)
        {
            if (b != null)
            {
                if (projectFile != b.ProjectFile)
                {
                    return -1;
                }
                int result;
                // Subtracting two enum values yields the difference of their underlying values, so
                // any non-zero target difference decides the order before the attributes are
                // looked at.
                result = this.AttributeTarget - b.AttributeTarget;
                if (result != 0)
                {
                    return result;
                }
                AttributeCollection ownAttributes = this.Attributes;
                AttributeCollection otherAttributes = b.Attributes;
                System.Collections.IComparer comparer = System.Collections.Comparer.Default;

                // Only the common prefix can be compared pair by pair; the count difference
                // returned after the loop settles the leftover attributes.
                int num3 = (ownAttributes.Count < otherAttributes.Count) ? ownAttributes.Count : otherAttributes.Count;

                for (int i = 0; i < num3; i++)
                {
                    // Each pair goes to SingletonHolder0032 together with the default comparer,
                    // and the first non-zero answer decides the result.
                    result = SingletonHolder0032.Invoke(comparer, ownAttributes[i], otherAttributes[i]);
                    if (result != 0) return result;
                }
                return ownAttributes.Count - otherAttributes.Count;
            }
            return -1;
        }
        #region IComparable Members
        /// <summary>
        /// The explicit cast throws InvalidCastException for an object that isn't an
        /// IAttributeSection; null passes through the cast and yields -1.
        /// </summary>
        int IComparable.CompareTo(object value)
        {
            return this.CompareAttributes((IAttributeSection)value);
        }
        #endregion
        /// <summary>
        /// Stores the parent and gives the same object to each contained attribute, so the section
        /// and its attributes share one parent.
        /// </summary>
        public void SetParent(object parent)
        {
            this.parent = parent;
            for (int i = 0; i < attributes.Count; i++)
            {
                attributes[i].SetParent(parent);
            }
        }
        public void PartialCleanup()
        {
            if (attributes != null)
            {
                attributes.PartialCleanup();
            }
        }
        /// <summary>
        /// Writes the attributes through the collection's own Serialize, then releases them and the
        /// project file; a second call writes nothing because attributes is null by then.
        /// </summary>
        public void Serialize(BinaryWriter writer)
        {
            if (attributes != null)
            {
                attributes.Serialize(writer);
                attributes = null;
            }
            this.projectFile = null;
        }
    }
}
