/*
 * Models one parsed markup tag. The constructor splits the qualified tag name at its first colon
 * into a prefix and a local name. It keeps the given region, unit, file, attributes and code
 * blocks, and marks the tag as server-side either from a runat/server attribute or from its tag
 * type. Parent and Depth are filled in later by whoever builds the tag tree. SetNamespace then
 * assigns the tag's namespace and resolves each attribute's namespace, so it must run after the
 * attributes are attached.
 */
using System;
using System.Collections;

using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    internal sealed class XamlTag : IXamlTag, ITag
    {
        private string     name      = String.Empty;
        private IRegion    region    = null;
        private int        type      = 20;
        private IXamlTag   parentTag = null;
        private int        depth     = 0;
        
        private string     fullName  = null;
        private string     prefix    = null;
        
        private TagAttributeCollection   attributes = new TagAttributeCollection();
        private TagCollection            codeBlocks = new TagCollection();
        private bool                     serverSide = false;

        private ICompilationUnit         unit       = null;

        private IProjectFile projectFile = null;

        public XamlTag(int tagType, string tagName, IRegion tagRegion, IProjectFile file, ICompilationUnit unit,
            TagAttributeCollection attributes, TagCollection codeBlocks)
        {
            this.projectFile = file;
            this.fullName = tagName;
            
            // The split happens only when ix > 0, so a leading colon is kept as part of the name.
            // For example, "x:Key" gives prefix "x" and name "Key", ":Key" gives prefix "" and
            // name ":Key", and "a:b:c" gives prefix "a" and name "b:c".
            int ix = tagName.IndexOf(':');

            if(ix > 0)
            {
                this.prefix = tagName.Substring(0, ix);
                this.name   = tagName.Substring(ix + 1);
            }
            else
            {
                this.prefix = string.Empty;
                this.name   = tagName;
            }

            this.region     = tagRegion;
            this.unit       = unit;

            // A null argument leaves the field on its own freshly created empty collection, so
            // Attributes is never null.
            if(attributes == null)
            {
                this.attributes.Clear();
            }
            else
            {
                // Each attribute in the supplied collection is given this tag as its parent before
                // the collection is adopted.
                attributes.SetParentTag(this);
                this.attributes = attributes;
                
                // A non-null match on runat/server is enough to flag the tag as running at the
                // server.
                ITagAttribute a = attributes.FindAttribute("runat", "server");
                
                if(a != null)
                {
                    serverSide = true;
                }
            }

            if(codeBlocks == null)
            {
                this.codeBlocks.Clear();
            }
            else
            {
                this.codeBlocks = codeBlocks;
            }

            // The type check only runs when no runat attribute set the flag, so either condition
            // alone makes RunAtServer true.
            if(serverSide == false)
            {
                serverSide = (tagType == 5 || 
                              tagType == 4 || 
                              tagType == 8 || 
                              tagType == 9);
            }
            
            this.type = tagType;
        }

        /// <summary>
        /// Only the local name changes, and FullName and Prefix keep the values split in the
        /// constructor.
        /// </summary>
        public void SetName(string newName)
        {
            this.name = newName;
        }

        public IProjectFile ProjectFile
        {
            get { return projectFile; }
        }

        public ICompilationUnit      Unit
        {
            get { return unit; }
        }
        public IRegion               Region
        {
            get { return region; }
        }
        public TagAttributeCollection Attributes
        {
            get { return attributes; }
        }
        public TagCollection          CodeBlocks
        {
            get { return codeBlocks; }
        }
        public int                   Type
        {
            get { return type; }
        }
        public bool                  RunAtServer
        {
            get { return serverSide; }
        }
        public string                Name
        {
            get { return name; }
        }
        public IXamlTag              Parent
        {
            get { return parentTag; }
            set { parentTag = value; }
        }
        public int                   Depth
        {
            get { return depth; }
            set { depth = value; }
        }

        public string FullName
        {
            get { return fullName; }
        }

        public string Prefix
        {
            get { return prefix; }
        }

        private string tagNamespace = string.Empty;

        public string Namespace
        {
            get
            {
                return tagNamespace;
            }
        }

        /// <summary>
        /// Attributes whose prefix is empty or equals the tag's prefix (ordinal, case-insensitive)
        /// take the new namespace. Any other prefix is looked up in the table under "xmlns:" plus
        /// that prefix. For example, an attribute "local:Foo" on a tag with prefix "x" reads
        /// namespaces["xmlns:local"]. When the table is null or empty, or the key is absent, the
        /// attribute's namespace is left unchanged. Every attribute must implement
        /// IXamlTagAttribute, or the cast throws InvalidCastException.
        /// </summary>
        public void SetNamespace(string newNamespace, Hashtable namespaces)
        {
            tagNamespace = newNamespace;
            
            int count = attributes.Count;

            for(int i = 0; i < count; i++)
            {
                IXamlTagAttribute att = (IXamlTagAttribute)attributes[i];
                
                if(att.Prefix.Length == 0 || string.Equals(att.Prefix, this.prefix, StringComparison.OrdinalIgnoreCase))
                {
                    att.Namespace = newNamespace;
                }
                else
                {
                    if(namespaces != null)
                    {
                        if(namespaces.Count > 0)
                        {
                            string key = "xmlns:" + att.Prefix;

                            string ns = (string)namespaces[key];

                            if(ns != null)
                            {
                                att.Namespace = ns;
                            }
                        }
                    }
                }
            }
        }
    }
}
