/*
 * Represents a server control tag. The constructor builds a field-style declaration identifier
 * from the tag's ID attribute and records the control's type identifier and prefix. FullTypeName
 * and TypeName read the stored type name, and setting FullTypeName writes the same value into the
 * type identifier, which keeps the two in step. RegisterTags and IsUserControl are plain settable
 * values filled in after construction.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    sealed class ServerControlTag : MarkupTag, IServerTag, ITag
    {
        /// <summary>
        /// Placeholder control ID used when the tag has no ID attribute.
        /// </summary>
        private const string DefaultId = " _%@";
        private string fullTypeName;
        private IIdentifier declarationIdentifier;
        private ITypeIdentifier returnTypeIdentifier;
        private string tagPrefix;
        private bool isUserControl;
        private ITag[] registerTags;

        public ServerControlTag(int kind, string name, IRegion region, IProjectFile projectFile, ICompilationUnit unit, 
                                TagAttributeCollection attributes, TagCollection children, ITypeIdentifier typeIdentifier, string prefix) :
            base(kind, name, region, projectFile, unit, attributes, children)
        {
            string id = "";
            IRegion idRegion = null;
            ITagAttribute idAttribute = this.Attributes["ID"];
            if (idAttribute != null)
            {
                id = idAttribute.Value;
                idRegion = idAttribute.ValueRegion;
            }
            else
            {
                id = ServerControlTag.DefaultId;
                // Without an ID attribute there is no source text to point at, so every coordinate
                // of the region is -1.
                idRegion = RegionFactory.CreateRegion(-1, -1, -1, -1, -1, -1);
            }
            this.declarationIdentifier = IdentifierFactory.CreateIdentifier(id, idRegion, null, IdentifierType.Field);
            this.returnTypeIdentifier = typeIdentifier;
            this.fullTypeName = typeIdentifier.FullyQualifiedName;
            this.tagPrefix = prefix;
        }

        #region IServerTag Members

        public ITag[] RegisterTags
        {
            get { return this.registerTags; }
            set { this.registerTags = value; }
        }

        public bool IsUserControl
        {
            get { return this.isUserControl; }
            set { this.isUserControl = value; }
        }

        public IIdentifier DeclarationIdentifier
        {
            get { return this.declarationIdentifier; }
        }

        public ITypeIdentifier ReturnTypeDeclarationIdentifier
        {
            get { return this.returnTypeIdentifier; }
        }

        public string TagPrefix
        {
            get { return this.tagPrefix; }
        }

        public string ControlID
        {
            get
            {
                // A null identifier is reported as an empty ID.
                if (this.declarationIdentifier == null)
                {
                    return string.Empty;
                }
                return this.declarationIdentifier.Name;
            }
        }

        public string TypeName
        {
            get
            {
                // Drops everything up to and including the first dot, so "A.B.C" gives "B.C". A
                // name with no dot is returned whole. So is a name whose first dot is at index 0,
                // because the check is > 0.
                if (fullTypeName.IndexOf('.') > 0)
                {
                    return fullTypeName.Substring(fullTypeName.IndexOf('.') + 1);
                }
                return fullTypeName;
            }
        }

        public string FullTypeName
        {
            get
            {
                return this.fullTypeName;
            }
            set
            {
                // The chained assignment updates the cached name and the type identifier together.
                this.returnTypeIdentifier.FullyQualifiedName = this.fullTypeName = value;
            }
        }

        #endregion
    }
}
