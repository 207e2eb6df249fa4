/*
 * Holds one parsed attribute: its name split into prefix and local name, its value, the regions of
 * the name and the value, its parent tag, and a namespace that is assigned afterwards, as
 * XamlTag.SetNamespace does. The four-argument constructor does the parsing. The five-argument
 * form chains to it and then records the parent.
 */
using System;

using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    internal sealed class XamlTagAttribute : IXamlTagAttribute, ITagAttribute
    {
        private ITag     parentTag   = null;
        private IRegion  nameRegion  = null;
        private IRegion  valueRegion = null;
        private string   name        = string.Empty;
        private string   value       = string.Empty;
        
        /// <summary>
        /// The chained constructor runs first and sets parentTag to null, so the parent must be
        /// assigned here, after it.
        /// </summary>
        public XamlTagAttribute(string attName, string attValue, ITag parent, IRegion nameRegion, IRegion valueRegion) : this(attName, attValue, nameRegion, valueRegion)
        {
            this.parentTag = parent;
        }
        
        private string fullname = string.Empty;
        private string prefix   = string.Empty;
        /// <summary>
        /// This stays empty until the Namespace setter is called.
        /// </summary>
        private string ns       = string.Empty;

        public XamlTagAttribute(string attName, string attValue, IRegion nameRegion, IRegion valueRegion)
        {
            this.fullname = attName;
            
            // The split uses the same rule as XamlTag: only the first colon, and only when it is
            // not at index 0. For example, "x:Name" gives prefix "x" and name "Name", while
            // "Width" gives an empty prefix.
            int ix = attName.IndexOf(':');

            if(ix > 0)
            {
                this.prefix = attName.Substring(0, ix);
                this.name   = attName.Substring(ix + 1);
            }
            else
            {
                this.prefix = string.Empty;
                this.name   = attName;
            }

            this.value       = attValue;
            this.parentTag   = null;
            this.nameRegion  = nameRegion;
            this.valueRegion = valueRegion;
        }

        public string Name
        {
            get { return name; }
        }
        public string Value
        {
            get { return value; }
        }
        public ITag Parent
        {
            get { return parentTag; }
            set { parentTag = value; }
        }
        public IRegion NameRegion
        {
            get { return nameRegion; }
        }
        public IRegion ValueRegion
        {
            get { return valueRegion; }
        }

        public string FullName
        {
            get { return fullname; }
        }

        public string Prefix
        {
            get { return prefix; }
        }
        
        public string Namespace
        {
            get { return ns; }
            set { ns = value; }
        }
    }
}
