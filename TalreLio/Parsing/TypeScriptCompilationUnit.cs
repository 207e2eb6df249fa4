/*
 * Builds a TypeScript code model for one project file from a syntax tree that has already been
 * parsed. The constructor walks the top-level statements through BuildStatements, which sorts
 * namespaces, types, variables and functions into lazily created collections and recurses into
 * function bodies. UpdateRegionPositions then turns the character offsets of every collected
 * region into line and column numbers, using a sorted list of line-start offsets. BuildMembers
 * files the members of a class or interface into AllMembers and into the owning type. The
 * token-driven overrides of the parser base throw NotSupportedException, so the object serves as a
 * filled model that is never stepped like a parser.
 */
using TalreLio.Parser.TypeScript;
using System;
using System.Collections.Generic;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Parser.TypeScript.TSObjectModel;
using ParserBase = CodeParsing.ParserBase;

namespace Parsing {
    /// <summary>
    /// Implements the compilation-unit interfaces by filling its own collections; the constructor
    /// sets the inherited currentProjectFile, currentProject and projectLanguage fields rather than
    /// fields declared here.
    /// </summary>
    internal sealed class TypeScriptCompilationUnit : ParserBase, ITypeScriptCompilationUnit, ICompilationUnit, ICompilationUnitBase {
        /// <summary>
        /// A null file leaves the project null. A null sourceFile yields an empty unit and skips
        /// region conversion, so lineOffsets is then never read. Otherwise lineOffsets must be
        /// sorted ascending and hold at least one entry whenever any region is collected.
        /// </summary>
        public TypeScriptCompilationUnit(IProjectFile file, TSSourceFile sourceFile, List<int> lineOffsets) {
            currentProjectFile = file;
            IProject fileProject;
            if (file != null) {
                fileProject = file.Project;
            }
            else {
                fileProject = null;
            }
            currentProject = fileProject;
            projectLanguage = ProjectLanguage.TypeScript;
            if (sourceFile != null) {
                // Top-level statements start with no parent namespace, type or method. Region
                // conversion has to come after this call because it walks the collections this
                // call fills.
                BuildStatements(sourceFile.statements, null, null, null);
                UpdateRegionPositions(lineOffsets);
            }
        }

        /// <summary>
        /// Created lazily on first access, like the other collection backing fields, so none of the
        /// collection properties ever returns null.
        /// </summary>
        private TypeScriptNamespaceCollection namespaces;
        public TypeScriptNamespaceCollection Namespaces {
            get {
                if (namespaces == null) {
                    namespaces = new TypeScriptNamespaceCollection();
                }
                return namespaces;
            }
        }

        private TypeScriptTypeCollection types;

        /// <summary>
        /// Goes through the properties, so collections that were never touched are created empty
        /// rather than skipped. The project file, project and language set by the constructor are
        /// left as they are.
        /// </summary>
        public override void Clear() {
            Namespaces.Clear();
            Types.Clear();
            AllMembers.Clear();
            Functions.Clear();
            Variables.Clear();
            Comments.Clear();
        }

        /// <summary>
        /// AllMembers receives every member that BuildMembers reads, while Functions receives only
        /// function declarations met as statements; UpdateRegionPositions converts each of the two
        /// lists separately.
        /// </summary>
        private TypeScriptMemberCollection allMembers;
        private TypeScriptMemberCollection functions;
        private TypeScriptVariableCollection variables;
        public TypeScriptTypeCollection Types {
            get {
                if (types == null) {
                    types = new TypeScriptTypeCollection();
                }
                return types;
            }
        }

        public TypeScriptMemberCollection AllMembers {
            get {
                if (allMembers == null) {
                    allMembers = new TypeScriptMemberCollection();
                }
                return allMembers;
            }
        }

        /// <summary>
        /// Dispatches each statement by its SyntaxKind to a model class, lets that class read its
        /// own details, and adds it to a flat collection of this unit, so declarations from every
        /// nesting depth end up side by side. parentNamespace and parentType are handed to each new
        /// object to record where it sits. A null list does nothing, and statement kinds not tested
        /// here are skipped without error.
        /// </summary>
        public void BuildStatements(List<Statement> statements, ITypeScriptNamespace parentNamespace, ITypeScriptType parentType, ITypeScriptMethod parentMethod) {
            if (statements != null) {
                // An explicit enumerator disposed in the finally block, which matches what a
                // foreach loop does.
                List<Statement>.Enumerator statementEnumerator = statements.GetEnumerator();
                try {
                    while (statementEnumerator.MoveNext()) {
                        Statement statement = statementEnumerator.Current;
                        if (statement.kind == SyntaxKind.ModuleDeclaration) {
                            // The namespace object receives this unit and reads the statement
                            // itself; nothing in this method recurses into the namespace body.
                            NamespaceNode namespaceNode = new NamespaceNode(this, parentNamespace);
                            namespaceNode.InitializeFromStatement(statement);
                            Namespaces.Add(namespaceNode);
                        }
                        else {
                            if (statement.kind == SyntaxKind.InterfaceDeclaration) {
                                InterfaceDeclaration2 interfaceDeclaration = new InterfaceDeclaration2(this, parentNamespace, parentType);
                                interfaceDeclaration.LoadFromStatement(statement);
                                Types.Add(interfaceDeclaration);
                            }
                            else if (statement.kind == SyntaxKind.ClassDeclaration) {
                                // Class declarations are modelled by FunctionDeclaration2 and land
                                // in Types alongside interfaces and enums.
                                FunctionDeclaration2 classDeclaration = new FunctionDeclaration2(this, parentNamespace, parentType);
                                classDeclaration.LoadFromStatement(statement);
                                Types.Add(classDeclaration);
                            }
                            else if (statement.kind == SyntaxKind.EnumDeclaration) {
                                EnumDeclaration3 enumDeclaration = new EnumDeclaration3(this, parentNamespace, parentType);
                                enumDeclaration.LoadFromStatement(statement);
                                Types.Add(enumDeclaration);
                            }
                            else if (statement.kind == SyntaxKind.VariableStatement) {
                                // A statement with no declaration list, a null list or zero
                                // declarations adds nothing. Otherwise each declarator, such as a
                                // and b in 'let a = 1, b = 2', becomes its own variable.
                                if (statement.declarationList != null) {
                                    if (statement.declarationList.declarations != null) {
                                        if (statement.declarationList.declarations.Count > 0) {
                                            List<Declaration>.Enumerator declarationEnumerator = statement.declarationList.declarations.GetEnumerator();
                                            try {
                                                while (declarationEnumerator.MoveNext()) {
                                                    Declaration declaration = declarationEnumerator.Current;
                                                    VariableInfo variable = new VariableInfo(this, parentNamespace, parentType);
                                                    // Every declarator of one statement receives the
                                                    // same declaration list and the same statement-level
                                                    // jsDoc, so a doc comment above 'let a, b' is passed
                                                    // to both variables.
                                                    variable.InitializeFromDeclaration(statement.declarationList, declaration, statement.jsDoc);
                                                    Variables.Add(variable);
                                                }
                                            }
                                            finally {
                                                declarationEnumerator.Dispose();
                                            }
                                        }
                                    }
                                }
                            }
                            else if (statement.kind == SyntaxKind.FunctionDeclaration) {
                                // The function is given a null parent type whatever the argument
                                // holds, while the recursive call below still passes parentType on
                                // to the declarations in its body.
                                TypeScriptMethod function = new TypeScriptMethod(this, parentNamespace, null);
                                function.ReadStatement(statement);
                                Functions.Add(function);
                                // Only a function with a non-empty body is walked. Its inner
                                // declarations go into the same collections as top-level ones,
                                // with the new function passed as the parent method, and recursion
                                // depth grows with function nesting.
                                if (statement.body != null) {
                                    if (statement.body.statements != null) {
                                        if (statement.body.statements.Count > 0) {
                                            BuildStatements(statement.body.statements, parentNamespace, parentType, function);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                finally {
                    statementEnumerator.Dispose();
                }
            }
        }

        /// <summary>
        /// Maps each member's SyntaxKind to a model class and lets that class read the member;
        /// kinds matching no branch are dropped. Every created member goes into AllMembers and,
        /// when parentType is not null, also into parentType.Members, so a member with no parent
        /// type is still recorded in this unit. A null list does nothing.
        /// </summary>
        public void BuildMembers(List<Member> members, ITypeScriptNamespace parentNamespace, ITypeScriptType parentType) {
            if (members != null) {
                List<Member>.Enumerator memberEnumerator = members.GetEnumerator();
                try {
                    while (memberEnumerator.MoveNext()) {
                        Member member = memberEnumerator.Current;
                        // Type queries, construct signatures and constructors all become
                        // ConstructorDeclaration.
                        if (member.kind == SyntaxKind.TypeQuery || member.kind == SyntaxKind.ConstructSignature || member.kind == SyntaxKind.Constructor) {
                            ConstructorDeclaration constructor = new ConstructorDeclaration(this, parentNamespace, parentType);
                            constructor.ReadMember(member);
                            AllMembers.Add(constructor);
                            if (parentType != null) {
                                parentType.Members.Add(constructor);
                            }
                        }
                        else {
                            if (member.kind == SyntaxKind.FunctionType || member.kind == SyntaxKind.ConstructorType || member.kind == SyntaxKind.MethodSignature || member.kind == SyntaxKind.MethodDeclaration) {
                                TypeScriptMethod method = new TypeScriptMethod(this, parentNamespace, parentType);
                                method.ReadMember(member);
                                AllMembers.Add(method);
                                if (parentType != null) {
                                    parentType.Members.Add(method);
                                }
                            }
                            else if (member.kind == SyntaxKind.FirstTypeNode || member.kind == SyntaxKind.TypeReference) {
                                TypeScriptMemberVariable typeMember = new TypeScriptMemberVariable(this, parentNamespace, parentType);
                                typeMember.ReadMember(member);
                                AllMembers.Add(typeMember);
                                if (parentType != null) {
                                    parentType.Members.Add(typeMember);
                                }
                            }
                            else {
                                // Accessors, type literals and array types become
                                // TypeScriptProperty; a get and a set accessor of one name each
                                // produce a separate property object here.
                                if (member.kind == SyntaxKind.GetAccessor || member.kind == SyntaxKind.SetAccessor || member.kind == SyntaxKind.TypeLiteral || member.kind == SyntaxKind.ArrayType) {
                                    TypeScriptProperty property = new TypeScriptProperty(this, parentNamespace, parentType);
                                    property.ReadMember(member);
                                    AllMembers.Add(property);
                                    if (parentType != null) {
                                        parentType.Members.Add(property);
                                    }
                                }
                                else if (member.kind == SyntaxKind.IntersectionType || member.kind == SyntaxKind.IndexSignature) {
                                    IndexerProperty indexer = new IndexerProperty(this, parentNamespace, parentType);
                                    indexer.ReadMember(member);
                                    AllMembers.Add(indexer);
                                    if (parentType != null) {
                                        parentType.Members.Add(indexer);
                                    }
                                }
                                else {
                                    // Property signatures and declarations, JSDoc property tags
                                    // and enum members become member variables; a kind not listed
                                    // in any branch leaves no trace.
                                    if (member.kind == SyntaxKind.PropertySignature || member.kind == SyntaxKind.PropertyDeclaration || member.kind == SyntaxKind.JSDocPropertyTag || member.kind == SyntaxKind.EnumMember) {
                                        TypeScriptMemberVariable memberVariable = new TypeScriptMemberVariable(this, parentNamespace, parentType);
                                        memberVariable.ReadMember(member);
                                        AllMembers.Add(memberVariable);
                                        if (parentType != null) {
                                            parentType.Members.Add(memberVariable);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                finally {
                    memberEnumerator.Dispose();
                }
            }
        }

        public TypeScriptMemberCollection Functions {
            get {
                if (functions == null) {
                    functions = new TypeScriptMemberCollection();
                }
                return functions;
            }
        }

        public TypeScriptVariableCollection Variables {
            get {
                if (variables == null) {
                    variables = new TypeScriptVariableCollection();
                }
                return variables;
            }
        }

        private CommentCollection comments;
        public CommentCollection Comments {
            get {
                if (comments == null) {
                    comments = new CommentCollection();
                }
                return comments;
            }
        }

        /// <summary>
        /// The unit is filled from a syntax tree instead of being stepped through tokens, so every
        /// base parser hook from here down to SetAnalyzer throws NotSupportedException, and callers
        /// must not drive this object as a ParserBase.
        /// </summary>
        public override string GetPartTypeName(string newtype) {
            throw new NotSupportedException();
        }

        public override string GetFullTypeName(string newtype) {
            throw new NotSupportedException();
        }

        public override bool Step(IToken t) {
            throw new NotSupportedException();
        }

        public override bool Step(int t) {
            throw new NotSupportedException();
        }

        public override void Step() {
            throw new NotSupportedException();
        }

        public override string ResolveNamespaceOrTypeFullName(IdentifierCollection identifiers, bool processGenerics) {
            throw new NotSupportedException();
        }

        public override bool IsPredefinedType(IToken t) {
            throw new NotSupportedException();
        }

        public override IUsing Using(INamespaceDeclaration currentNamespaceDeclaration) {
            throw new NotSupportedException();
        }

        public override void ArrayInitializer(IExpression expression, object parent) {
            throw new NotSupportedException();
        }

        public override ParameterCollection ParameterList(IMember parent) {
            throw new NotSupportedException();
        }

        public override ReturnTypeCollection Inheritance(ITypeDeclaration typeDeclaration, IdentifierCollectionList identifiers) {
            throw new NotSupportedException();
        }

        public override void ParseImplements(IMember member) {
            throw new NotSupportedException();
        }

        public override void IdentifierOrKeyword() {
            throw new NotSupportedException();
        }

        public override AttributeSectionCollection ParseAttributes(object parent) {
            throw new NotSupportedException();
        }

        public override bool NamespaceMember(INamespaceDeclaration current) {
            throw new NotSupportedException();
        }

        public override void Parse() {
            throw new NotSupportedException();
        }

        public override bool IsKeyword(string word) {
            throw new NotSupportedException();
        }

        public override MemberModifiers IsModifier(IToken t) {
            throw new NotSupportedException();
        }

        public override void ParseGenericArguments(ReturnTypeCollection returnTypes) {
            throw new NotSupportedException();
        }

        public override void ParseTypeParameters(ITypeParameters parent, INamespaceDeclaration ns) {
            throw new NotSupportedException();
        }

        public override void ParseGenericConstraints(ITypeParameters parent) {
            throw new NotSupportedException();
        }

        public override string GetFullQualifiedMemberName(IClassInterface parentClass, string curName) {
            throw new NotSupportedException();
        }

        public override void StepToTokens(params object[] tokens) {
            throw new NotSupportedException();
        }

        public override void StepToLineEnd(ParserException ex, IRegion region) {
            throw new NotSupportedException();
        }

        public override void SetAnalyzer(IAnalyzer analyzer) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Converts offsets to lines and columns for every region reachable from the six
        /// collections: namespace regions; for types, members and functions also the declaration
        /// identifier and each decorator; for variables the identifier; for comments both region
        /// accessors and every tag region. Null entries and null sub-regions are skipped. The
        /// members that BuildMembers adds to a type's Members list are the same objects held in
        /// AllMembers, so converting AllMembers covers them.
        /// </summary>
        private void UpdateRegionPositions(List<int> lineOffsets) {
            int index = 0;
            // Namespaces contribute only their own region, with no identifier or decorators read.
            while (index < Namespaces.Count) {
                IScope namespaceScope = Namespaces[index];
                if (namespaceScope != null) {
                    UpdateRegion(namespaceScope.Region, lineOffsets);
                }
                index++;
            }
            index = 0;
            while (index < Types.Count) {
                IScope typeScope = Types[index];
                if (typeScope != null) {
                    UpdateRegion(typeScope.Region, lineOffsets);
                    // Entries are cast to ITypeScriptType, so each object in Types must implement
                    // it or the cast throws InvalidCastException.
                    if (((ITypeScriptType)typeScope).DeclarationIdentifier != null) {
                        UpdateRegion(((ITypeScriptType)typeScope).DeclarationIdentifier.Region, lineOffsets);
                    }
                    if (((ITypeScriptType)typeScope).Decorators != null) {
                        List<IRegion>.Enumerator decoratorEnumerator = ((ITypeScriptType)typeScope).Decorators.GetEnumerator();
                        try {
                            while (decoratorEnumerator.MoveNext()) {
                                IRegion decorator = decoratorEnumerator.Current;
                                UpdateRegion(decorator, lineOffsets);
                            }
                        }
                        finally {
                            decoratorEnumerator.Dispose();
                        }
                    }
                }
                index++;
            }
            index = 0;
            while (index < AllMembers.Count) {
                IScope memberScope = AllMembers[index];
                if (memberScope != null) {
                    UpdateRegion(memberScope.Region, lineOffsets);
                    // Entries of AllMembers are cast to ITypeScriptMember in the same way and must
                    // implement it.
                    if (((ITypeScriptMember)memberScope).DeclarationIdentifier != null) {
                        UpdateRegion(((ITypeScriptMember)memberScope).DeclarationIdentifier.Region, lineOffsets);
                    }
                    if (((ITypeScriptMember)memberScope).Decorators != null) {
                        List<IRegion>.Enumerator decoratorEnumerator = ((ITypeScriptMember)memberScope).Decorators.GetEnumerator();
                        try {
                            while (decoratorEnumerator.MoveNext()) {
                                IRegion decorator = decoratorEnumerator.Current;
                                UpdateRegion(decorator, lineOffsets);
                            }
                        }
                        finally {
                            decoratorEnumerator.Dispose();
                        }
                    }
                }
                index++;
            }
            index = 0;
            // Functions entries go through the same ITypeScriptMember cast as the AllMembers
            // entries above.
            while (index < Functions.Count) {
                IScope functionScope = Functions[index];
                if (functionScope != null) {
                    UpdateRegion(functionScope.Region, lineOffsets);
                    if (((ITypeScriptMember)functionScope).DeclarationIdentifier != null) {
                        UpdateRegion(((ITypeScriptMember)functionScope).DeclarationIdentifier.Region, lineOffsets);
                    }
                    if (((ITypeScriptMember)functionScope).Decorators != null) {
                        List<IRegion>.Enumerator decoratorEnumerator = ((ITypeScriptMember)functionScope).Decorators.GetEnumerator();
                        try {
                            while (decoratorEnumerator.MoveNext()) {
                                IRegion decorator = decoratorEnumerator.Current;
                                UpdateRegion(decorator, lineOffsets);
                            }
                        }
                        finally {
                            decoratorEnumerator.Dispose();
                        }
                    }
                }
                index++;
            }
            index = 0;
            // Variables supply only their region and declaration identifier; no decorator list is
            // read for them.
            while (index < Variables.Count) {
                IScope variableScope = Variables[index];
                if (variableScope != null) {
                    UpdateRegion(variableScope.Region, lineOffsets);
                    if (((ITypeScriptVariable)variableScope).DeclarationIdentifier != null) {
                        UpdateRegion(((ITypeScriptVariable)variableScope).DeclarationIdentifier.Region, lineOffsets);
                    }
                }
                index++;
            }
            index = 0;
            while (index < Comments.Count) {
                // Each entry is cast to JsDocComment, so Comments must hold only that kind; a null
                // entry passes the cast and is skipped.
                JsDocComment comment = (JsDocComment)Comments[index];
                if (comment != null) {
                    UpdateRegion(comment.Region, lineOffsets);
                    // UpdateRegion only reads offsets and writes lines and columns, so if Region
                    // and GetRegion() return the same object, the second call writes the same
                    // values again.
                    UpdateRegion(comment.GetRegion(), lineOffsets);
                    if (comment.GetTags() != null) {
                        // The tag count is taken once at the start, and the tag list is fetched
                        // again for each index.
                        for (int count = comment.GetTags().Count, tagIndex = 0; tagIndex < count; tagIndex++) {
                            JsDocComment.JsDocTag tag = comment.GetTags()[tagIndex];
                            if (tag.Region != null) {
                                UpdateRegion(tag.Region, lineOffsets);
                            }
                        }
                    }
                }
                index++;
            }
        }

        /// <summary>
        /// Rewrites both ends of one region in place from its StartOffset and EndOffset, leaving a
        /// null region alone. Repeating the call gives the same result because the offsets
        /// themselves are not changed.
        /// </summary>
        private void UpdateRegion(IRegion region, List<int> lineOffsets) {
            if (region != null) {
                int line;
                int column;
                GetLineAndColumn(region.StartOffset, lineOffsets, out line, out column);
                region.StartLine = line;
                region.StartColumn = column;
                GetLineAndColumn(region.EndOffset, lineOffsets, out line, out column);
                region.EndLine = line;
                region.EndColumn = column;
            }
        }

        private void GetLineAndColumn(int offset, List<int> lineOffsets, out int line, out int column) {
            line = -1;
            column = -1;
            int position = offset;
            if (position <= lineOffsets[0]) {
                line = 1;
                column = position - lineOffsets[0];
                return;
            }
            if (position > lineOffsets[lineOffsets.Count - 1]) {
                line = lineOffsets.Count;
                column = position - lineOffsets[lineOffsets.Count - 1];
                return;
            }
            int low = 0;
            int high = lineOffsets.Count - 1;
            // When the loop ends, low is high + 1 and lineOffsets[high] < offset <
            // lineOffsets[low].
            while (low <= high) {
                int middle = (high + low) / 2;
                if (position < lineOffsets[middle]) {
                    high = middle - 1;
                }
                else {
                    // Here position is not below lineOffsets[middle], so this test holds only on
                    // an exact match, which means the offset is the first character of line middle
                    // + 1 and its column is 0.
                    if (position <= lineOffsets[middle]) {
                        line = middle + 1;
                        column = position - lineOffsets[middle];
                        return;
                    }
                    low = middle + 1;
                }
            }
            if (lineOffsets[low] - position < position - lineOffsets[high]) {
                line = low;
                column = position - lineOffsets[low - 1];
                return;
            }
            line = high + 1;
            column = position - lineOffsets[high];
        }
    }
}
