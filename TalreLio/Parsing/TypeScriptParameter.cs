/*
 * Holds one method parameter: its name, source region, declared type and owning member.
 * ReadParameter fills the first three from a parser Parameter node, while the unit and owner come
 * only from the constructor.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Parser.TypeScript.TSObjectModel;
using SimpleRegion = CodeParsing.SimpleRegion;

namespace Parsing
{
    internal sealed class TypeScriptParameter : ITypeScriptParameter, IComparable
    {
        private ITypeScriptCompilationUnit unit;
        private string name;
        private IRegion region;
        private ITypeScriptReturnType returnType;
        private IIdentifier declarationIdentifier;
        /// <summary>
        /// Set only by the two-argument constructor; the parameterless constructor leaves the owner
        /// and unit null.
        /// </summary>
        private ITypeScriptMember _ParentMember;
        public TypeScriptParameter()
        {

        }
        public TypeScriptParameter(ITypeScriptCompilationUnit unit, ITypeScriptMember ParentMember)
        {

            this.unit = unit;
            this._ParentMember = ParentMember;
        }
        public ITypeScriptCompilationUnit GetUnit()
        {
            return unit;
        }

        public IRegion Region
        {
            get { return region; }
            set { region = value; }
        }
        public string Name
        {
            get { return name; }
        }

        public IIdentifier DeclarationIdentifier
        {
            get { return declarationIdentifier; }
            set { declarationIdentifier = value; }
        }

        public ITypeScriptReturnType ReturnType
        {
            get { return returnType; }
            set { returnType = value; }
        }

        public ITypeScriptMember ParentMember
        {
            get { return _ParentMember; }
        }

        /// <summary>
        /// Comparison is not supported, so sorting parameters through IComparable throws
        /// NotSupportedException.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Initializes the specified parser node.
        /// </summary>
        /// <param name="n">The parser node.</param>
        public void ReadParameter(Parameter n)
        {
            // Uses the same name rule as declarations: escapedText first, then text, and null when
            // there is no name node.
            name = n.name == null ? null : n.name.escapedText ?? n.name.text;
            // Offsets go in the offset slots, shifted by one like declarations, so the unit can
            // turn them into lines and columns.
            region = new SimpleRegion(-1, -1, n.pos + 1, -1, -1, n.end + 1);
            // ReadParameter does not set DeclarationIdentifier; it changes only through its
            // property setter.
            returnType = new ReturnTypeInfo(n.type);
        }
    }
}
