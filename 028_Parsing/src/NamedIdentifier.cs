/*
 * Keeps an identifier's type and name in plain fields, the in-memory counterpart of the
 * record-backed identifier. Partial cleanup drops only the resolved definition. Full cleanup and
 * serialization both clear region, definition, parent and name, and neither writes anything to the
 * stream.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeObjectModel.Serialization;
namespace Parsing
{
    internal abstract class NamedIdentifier : IdentifierBase
    {
        protected TalreLio.CodeObjectModel.Reflection.IdentifierType type;
        /// <summary>
        /// Starts as an empty string but becomes null after Cleanup or Serialize.
        /// </summary>
        protected string name = string.Empty;
        protected NamedIdentifier()
        {
        }
        public override TalreLio.CodeObjectModel.Reflection.IdentifierType Type
        {
            get
            {
                return this.type;
            }
            set
            {
                this.type = value;
            }
        }
        public override string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }
        public override void PartialCleanup()
        {
            this.definition = null;
        }
        public override void Cleanup()
        {
            this.region = null;
            this.definition = null;
            this.parent = null;
            this.name = null;
        }
        /// <summary>
        /// The writer is left untouched; the call only releases references, exactly as Cleanup
        /// does.
        /// </summary>
        public override void Serialize(System.IO.BinaryWriter writer)
        {
            // we cannot serialize in memory identifiers
            this.region = null;
            this.definition = null;
            this.parent = null;
            this.name = null;
        }
    }
}
