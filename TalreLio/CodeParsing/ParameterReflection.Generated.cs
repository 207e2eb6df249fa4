/*
 * Models one method parameter for a code object model: its name, type, modifier flags, attributes,
 * default-value expression and source region. ParameterBase holds the shared state and behaviour:
 * name lookup, comparisons against other parameters and against EnvDTE CodeParameter objects,
 * cloning, and writing reflection XML. The fully qualified name is kept either in a field or in a
 * SqlService member record. Which one is used depends on SqlService.UseDB and on whether the
 * instance is a ParameterAdapter or ParameterModel. ParameterDeclaration fills that state by
 * reading tokens from an ICompilationUnit in a fixed order: attributes, one modifier, type, name,
 * then an optional initializer.
 */
namespace CodeParsing {
    using System;
    using System.Collections;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Xml;
    using EnvDTE;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;

    /// <summary>
    /// Base state shared by the parameter kinds; comparison and naming logic read the fields below
    /// rather than calling into subclasses.
    /// </summary>
    internal abstract class ParameterBase : IParameter, IMemberChild, IClassContent, IReturnTypeContent, IScope, IComparable, IInitExpression, IDeclarationIdentifier, ICloneable {
        /// <summary>
        /// Key of this parameter's SqlService member record; only read or written when
        /// SqlService.UseDB is on and the instance is neither a ParameterAdapter nor a
        /// ParameterModel.
        /// </summary>
        protected int RecordId;
        /// <summary>
        /// Holds the name only when the database path is not in use; otherwise the name lives in
        /// the record identified by RecordId.
        /// </summary>
        protected string FullyQualifiedNameValue;
        /// <summary>
        /// Owning member; the comparison methods read OwnerMember.ProjectFile.Project.CaseSensitive
        /// through it, so it must be set before they run.
        /// </summary>
        protected IMember OwnerMember;
        protected IRegion RegionValue;
        protected IReturnType ReturnTypeValue;
        protected ICompilationUnit CompilationUnit2;
        /// <summary>
        /// Bit flags; IsOut, IsRef, IsParams and IsOptional each test one bit, so several can be
        /// set together.
        /// </summary>
        protected ParameterModifier ModifierValue;
        protected IIdentifier IdentifierValue;
        protected IExpression InitExpressionValue;
        protected AttributeSectionCollection AttributeSectionsValue;
        protected bool IsUnitTestedValue;
        protected IVariable GeneratedFromValue;
        /// <summary>
        /// Starts true, so a new parameter counts as assigned until something clears it.
        /// </summary>
        protected bool IsAssignedValue = true;

        protected ParameterBase() {
        }

        public IVariable GeneratedFrom {
            get {
                return GeneratedFromValue;
            }
            set {
                GeneratedFromValue = value;
            }
        }

        public virtual AttributeSectionCollection Attributes {
            // Created on first read, so callers never get null; CompareTo2 relies on this when it
            // reads Count on both sides.
            get {
                if (AttributeSectionsValue == null) {
                    AttributeSectionsValue = new AttributeSectionCollection();
                }
                return AttributeSectionsValue;
            }
        }

        public IMember Parent {
            get {
                return OwnerMember;
            }
        }

        public virtual string FullyQualifiedName {
            // Adapters and models always use the field; other kinds go to the database whenever
            // UseDB is on, so the setter and getter must agree on the same storage.
            get {
                if (!SqlService.UseDB || (this is ParameterAdapter || this is ParameterModel)) {
                    return FullyQualifiedNameValue;
                }
                return SqlService.GetStringValue(RecordId, "Member.Get.FullyQualifiedName");
            }
            set {
                if (!SqlService.UseDB || (this is ParameterAdapter || this is ParameterModel)) {
                    FullyQualifiedNameValue = value;
                    return;
                }
                SqlService.SetStringValue(RecordId, "Member.Set.FullyQualifiedName", value);
            }
        }

        public virtual string Name {
            // Takes the text after the last dot, for example "A.B.x" gives "x"; a name with no dot
            // comes back whole, and null stays null.
            get {
                string fullName = FullyQualifiedName;
                if (fullName == null) {
                    return null;
                }
                int dotIndex = fullName.LastIndexOf('.');
                if (dotIndex >= 0) {
                    return fullName.Substring(dotIndex + 1);
                }
                return fullName;
            }
        }

        public virtual string GetNamespace() {
            // Counterpart of Name: "A.B.x" gives "A.B", a name with no dot gives an empty string,
            // and null gives null.
            string fullName = FullyQualifiedName;
            if (fullName == null) {
                return null;
            }
            int dotIndex = fullName.LastIndexOf('.');
            if (dotIndex >= 0) {
                return fullName.Substring(0, dotIndex);
            }
            return string.Empty;
        }

        public virtual IRegion Region {
            get {
                return RegionValue;
            }
            set {
                RegionValue = value;
            }
        }

        public virtual IReturnType ReturnType {
            get {
                return ReturnTypeValue;
            }
            set {
                ReturnTypeValue = value;
            }
        }

        public virtual ICompilationUnit GetCompilationUnit() {
            return CompilationUnit2;
        }

        public bool IsOut {
            // Masks one flag, so the result holds regardless of other bits such as Optional.
            get {
                return (ModifierValue & ParameterModifier.Out) == ParameterModifier.Out;
            }
        }

        public bool IsRef {
            get {
                return (ModifierValue & ParameterModifier.Ref) == ParameterModifier.Ref;
            }
        }

        public bool IsParams {
            get {
                return (ModifierValue & ParameterModifier.Params) == ParameterModifier.Params;
            }
        }

        public bool IsOptional {
            get {
                return (ModifierValue & ParameterModifier.Optional) == ParameterModifier.Optional;
            }
        }

        public virtual ParameterModifier Modifier {
            get {
                return ModifierValue;
            }
            set {
                ModifierValue = value;
            }
        }

        public virtual IIdentifier DeclarationIdentifier {
            get {
                return IdentifierValue;
            }
            set {
                IdentifierValue = value;
            }
        }

        public virtual IExpression InitExpression {
            get {
                return InitExpressionValue;
            }
            set {
                InitExpressionValue = value;
            }
        }

        public bool IsUnitTested {
            get {
                return IsUnitTestedValue;
            }
            set {
                IsUnitTestedValue = value;
            }
        }

        public bool IsAssigned {
            get {
                return IsAssignedValue;
            }
            set {
                IsAssignedValue = value;
            }
        }

        public string ReflectionName {
            // Builds the type part through ReturnTypeBase.BuildParameterReflectionName, so the
            // return type must be a ReturnTypeBase. Ref and out both append '@': if the type part
            // is "System.Int32" and the parameter is out, the result is "System.Int32@". With no
            // return type the result is "System.Object".
            get {
                if (ReturnType != null) {
                    StringBuilder builder = new StringBuilder();
                    builder.Append(((ReturnTypeBase)ReturnType).BuildParameterReflectionName(this));
                    if (IsRef || IsOut) {
                        builder.Append('@');
                    }
                    return builder.ToString();
                }
                return "System.Object";
            }
        }

        /// <summary>
        /// Orders by type and then by modifier value only; the name is ignored, so two parameters
        /// with different names but the same type and flags compare as 0. A null argument gives -1.
        /// </summary>
        public int CompareParam(IParameter param) {
            if (param != null) {
                int result;
                if (ReturnType != null) {
                    // Type comparison uses the project's case-sensitivity setting; it is skipped
                    // entirely when this parameter has no return type.
                    if ((result = ReturnType.CompareTo((IReturnTypeContent)param, ((IReturnTypeContent)param).ReturnType, OwnerMember.ProjectFile.Project.CaseSensitive)) != 0) {
                        return result;
                    }
                }
                // Subtracting the enum values orders parameters by their raw modifier bits.
                if ((result = (int)Modifier - (int)param.Modifier) != 0) {
                    return result;
                }
                return 0;
            }
            return -1;
        }

        /// <summary>
        /// Full ordering: name first, with ordinal or case-insensitive matching per the project,
        /// then type, then modifier bits, then attribute sections pairwise, then section count. A
        /// null argument gives -1.
        /// </summary>
        public virtual int CompareTo2(IParameter other) {
            if (other != null) {
                int result = string.Compare(Name, ((IClassContent)other).Name, OwnerMember.ProjectFile.Project.CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
                if (result != 0) {
                    return result;
                }
                if (ReturnType != null) {
                    if ((result = ReturnType.CompareTo((IReturnTypeContent)other, ((IReturnTypeContent)other).ReturnType, OwnerMember.ProjectFile.Project.CaseSensitive)) != 0) {
                        return result;
                    }
                }
                if ((result = (int)Modifier - (int)other.Modifier) != 0) {
                    return result;
                }
                AttributeSectionCollection ownSections = Attributes;
                AttributeSectionCollection otherSections = other.Attributes;
                IComparer comparer = Comparer.Default;
                // Compares only the common prefix of both section lists, using Comparer.Default,
                // which needs the sections to be comparable; equal prefixes fall through to the
                // count difference, so a parameter with fewer sections sorts first.
                for (int limit = ownSections.Count < otherSections.Count ? ownSections.Count : otherSections.Count, i = 0; i < limit; i++) {
                    result = comparer.Compare(ownSections[i], otherSections[i]);
                    if (result != 0) {
                        return result;
                    }
                }
                return ownSections.Count - otherSections.Count;
            }
            return -1;
        }

        /// <summary>
        /// Matches against an EnvDTE CodeParameter: a name difference returns the name ordering.
        /// Otherwise 0 is returned only when the type names match exactly, and -1 in every other
        /// case, including a missing return type.
        /// </summary>
        public virtual int CompareTo3(CodeParameter other) {
            if (other != null) {
                int result = string.Compare(Name, other.Name, OwnerMember.ProjectFile.Project.CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
                if (result != 0) {
                    return result;
                }
                if (ReturnType != null) {
                    string typeName = ((IClassContent)ReturnType).FullyQualifiedName;
                    // "System.Void" is turned into an empty string before the ordinal comparison
                    // with other.Type.AsFullName.
                    if (string.Equals(typeName, "System.Void", StringComparison.Ordinal)) {
                        typeName = string.Empty;
                    }
                    if (string.Equals(other.Type.AsFullName, typeName)) {
                        return 0;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Creates a fresh database record seeded with the current name; the name is read before
        /// RecordId is overwritten.
        /// </summary>
        internal void InitializeRecord() {
            RecordId = SqlService.CreateMemberRecord(FullyQualifiedName);
        }

        /// <summary>
        /// MemberwiseClone copies fields by reference, so the copy shares attributes, identifier,
        /// region and init expression with the original. Only the return type is cloned, so
        /// ReturnTypeValue must be non-null and implement ICloneable.
        /// </summary>
        public object Clone() {
            IParameter copy = (IParameter)MemberwiseClone();
            ((IReturnTypeContent)copy).ReturnType = (IReturnType)((ICloneable)ReturnTypeValue).Clone();
            // The copy still carries the original's RecordId at this point, so InitializeRecord
            // reads the original's name and then gives the copy its own record holding that name,
            // leaving the two independent.
            if (SqlService.UseDB) {
                if (!(this is ParameterAdapter) && !(this is ParameterModel)) {
                    ((ParameterBase)copy).InitializeRecord();
                }
            }
            return copy;
        }

        /// <summary>
        /// Forwards PartialCleanup to each child that exists; any of them may be null.
        /// </summary>
        public void PartialCleanup() {
            if (InitExpressionValue != null) {
                InitExpressionValue.PartialCleanup();
            }
            if (AttributeSectionsValue != null) {
                AttributeSectionsValue.PartialCleanup();
            }
            if (ReturnTypeValue != null) {
                ReturnTypeValue.PartialCleanup();
            }
        }

        public virtual void Cleanup() {
        }

        public virtual void Serialize(BinaryWriter writer) {
        }

        /// <summary>
        /// Writes a "parameter" element named after Name; out takes precedence over params, and ref
        /// gets no attribute of its own.
        /// </summary>
        public void WriteReflectionInfo(XmlWriter writer, bool includeTypeParameters) {
            writer.WriteStartElement("parameter");
            writer.WriteAttributeString("name", Name);
            if (IsOut) {
                writer.WriteAttributeString("out", "true");
            } else if (IsParams) {
                writer.WriteAttributeString("params", "true");
            }
            if (ReturnType != null) {
                // Ref and out types are wrapped in a "referenceTo" element, and the same condition
                // closes it so the XML stays balanced.
                if (IsRef || IsOut) {
                    writer.WriteStartElement("referenceTo");
                }
                // Passes the owner as type parameters only when it is an IMethod; otherwise the
                // cast yields null.
                ReturnType.WriteReflectionInfo(writer, (IReturnTypeContent)this, (ITypeParameters)(OwnerMember as IMethod), includeTypeParameters);
                if (IsRef || IsOut) {
                    writer.WriteEndElement();
                }
            } else {
                // A missing type is written as a fixed object reference type element.
                writer.WriteStartElement("type");
                writer.WriteAttributeString("api", "T:System.object");
                writer.WriteAttributeString("ref", "true");
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Sends EnvDTE CodeParameter arguments to CompareTo3 and everything else to CompareTo2. An
        /// argument that is not an IParameter becomes null there and yields -1.
        /// </summary>
        int IComparable.CompareTo(object obj) {
            CodeParameter codeParameter = obj as CodeParameter;
            if (codeParameter != null) {
                return CompareTo3(codeParameter);
            }
            return CompareTo2(obj as IParameter);
        }
    }

    /// <summary>
    /// Parameter built by parsing source tokens; Parse must run after the two-argument constructor
    /// has set the compilation unit and owner.
    /// </summary>
    internal sealed class ParameterDeclaration : ParameterBase {
        public ParameterDeclaration() {
            // Under the database path every declaration gets a record with an empty name at
            // construction; otherwise the field starts as an empty string rather than null.
            if (SqlService.UseDB) {
                RecordId = SqlService.CreateMemberRecord(string.Empty);
                return;
            }
            FullyQualifiedNameValue = string.Empty;
        }

        public ParameterDeclaration(ICompilationUnit compilationUnit, IMember owner) : this() {
            CompilationUnit2 = compilationUnit;
            OwnerMember = owner;
        }

        /// <summary>
        /// Reads one parameter starting at the compilation unit's next token and leaves the unit
        /// positioned after it. The region starts at the first token and is closed at the end.
        /// </summary>
        internal void Parse() {
            RegionValue = CompilationUnit2.NextToken.Region;
            // Attribute sections are parsed only when the first token is Punctuation4.
            if (CompilationUnit2.NextToken.Equals((IToken)Token2.Punctuation4)) {
                AttributeSectionsValue = CompilationUnit2.ParseAttributes((object)this);
            }
            IAttributeSection section;
            AttributeSection.AttributeEntry entry;
            IClassInterface ownerType;
            // The else-if chain consumes at most one of the four modifier tokens, so this parser
            // sets only one of Ref, Out, Params or This.
            if (CompilationUnit2.NextToken.Equals((IToken)Token2.Keyword57)) {
                Modifier = Modifier | ParameterModifier.Ref;
                CompilationUnit2.Step((IToken)Token2.Keyword57);
            } else if (CompilationUnit2.NextToken.Equals((IToken)Token2.Keyword58)) {
                Modifier = Modifier | ParameterModifier.Out;
                CompilationUnit2.Step((IToken)Token2.Keyword58);
            } else if (CompilationUnit2.NextToken.Equals((IToken)Token2.Keyword56)) {
                Modifier = Modifier | ParameterModifier.Params;
                CompilationUnit2.Step((IToken)Token2.Keyword56);
            } else if (CompilationUnit2.NextToken.Equals((IToken)Token2.Keyword0)) {
                Modifier = Modifier | ParameterModifier.This;
                CompilationUnit2.Step((IToken)Token2.Keyword0);
                // A This parameter also marks its owner with an ExtensionAttribute section and the
                // Extension modifier. The owner's parent gets the Extension modifier too when it
                // is an IClassInterface.
                if (OwnerMember != null) {
                    section = new AttributeSection(OwnerMember.ProjectFile, null, this);
                    entry = new AttributeSection.AttributeEntry(section);
                    entry.Name = "System.Runtime.CompilerServices.ExtensionAttribute";
                    section.Attributes.Add((IAttribute)entry);
                    ((IDecoration)OwnerMember).Attributes.Add(section);
                    IDecoration ownerDecoration = (IDecoration)OwnerMember;
                    ownerDecoration.Modifiers = ownerDecoration.Modifiers | MemberModifiers.Extension;
                    if (OwnerMember.Parent != null) {
                        ownerType = OwnerMember.Parent as IClassInterface;
                        if (ownerType != null) {
                            ((IDecoration)ownerType).Modifiers = ((IDecoration)ownerType).Modifiers | MemberModifiers.Extension;
                        }
                    }
                }
            }
            ReturnTypeValue = new ReturnTypeParser();
            ((ReturnTypeParser)ReturnTypeValue).ParseTypeName(CompilationUnit2);
            string parameterName;
            // When the token after the parsed type is Punctuation7, Punctuation3, or Operator10
            // followed by Operator12, no separate name follows. What was read as the type is then
            // taken as the parameter name, and the return type is reset to an empty parser.
            if (CompilationUnit2.NextToken.Equals((IToken)Token2.Punctuation7) || (CompilationUnit2.NextToken.Equals((IToken)Token2.Punctuation3) || CompilationUnit2.NextToken.Equals((IToken)Token2.Operator10) && CompilationUnit2.LookUpToken(1).Equals((IToken)Token2.Operator12))) {
                parameterName = ((IClassContent)ReturnTypeValue).FullyQualifiedName;
                FullyQualifiedName = parameterName;
                ReturnTypeValue = new ReturnTypeParser();
                IdentifierValue = IdentifierFactory.CreateIdentifier(parameterName, CompilationUnit2.CurrentToken.Region, this, IdentifierType.Declaration);
                IdentifierValue.Definition = this;
                CompilationUnit2.CurrentToken.UpdateEndOfRegion(RegionValue);
                return;
            }
            IRegion identifierRegion;
            string identifierName;
            int tokenType = CompilationUnit2.NextToken.Type;
            int otherTokenType;
            object[] formatArgs;
            // A next token whose Type is neither 1 nor 2 cannot be the parameter name and raises a
            // ParserException.
            if (tokenType != 1) {
                otherTokenType = CompilationUnit2.NextToken.Type;
                if (otherTokenType != 2) {
                    CultureInfo culture = CultureInfo.CurrentCulture;
                    string format = "error: identifier '{0}' expected";
                    formatArgs = new object[1];
                    formatArgs[0] = string.Empty;
                    throw new ParserException(string.Format(culture, format, formatArgs), CompilationUnit2);
                }
            }
            identifierRegion = CompilationUnit2.NextToken.Region;
            identifierName = string.Empty;
            int valueTokenType = CompilationUnit2.NextToken.Type;
            // For token Type 1 the name comes from the token's Value; for Type 2 it comes from
            // OriginalValue.
            if (valueTokenType == 1) {
                identifierName = (string)CompilationUnit2.NextToken.Value;
            } else {
                identifierName = CompilationUnit2.NextToken.OriginalValue;
            }
            // The name is set through the property, so under the database path it is written to
            // this declaration's record.
            FullyQualifiedName = identifierName;
            IdentifierValue = IdentifierFactory.CreateIdentifier(identifierName, identifierRegion, this, IdentifierType.Declaration);
            IdentifierValue.Definition = this;
            CompilationUnit2.Step();
            // Operator10 after the name starts a default value: the Optional flag is added and the
            // expression is parsed against the owner.
            if (CompilationUnit2.NextToken.Equals((IToken)Token2.Operator10)) {
                CompilationUnit2.Step((IToken)Token2.Operator10);
                Modifier = Modifier | ParameterModifier.Optional;
                InitExpressionValue = new ExpressionNode3(CompilationUnit2, OwnerMember);
                ((ExpressionNode3)InitExpressionValue).ParseBlock();
            }
            // Hands RegionValue to the current token so the region ends at the last consumed
            // token.
            CompilationUnit2.CurrentToken.UpdateEndOfRegion(RegionValue);
        }
    }
}
