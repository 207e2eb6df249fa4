/*
 * Models one parsed event member: its add, remove and raise accessor bodies with their source
 * regions, an initializer expression, the identifiers it implements, and parameter, variable and
 * constant collections that are created on first access. Identifiers gathers the identifiers of
 * every part present into one fresh collection. Two comparisons order events: one matches a member
 * against an interface event using a name-prefix rule, the other is a full ordering that
 * IComparable uses. Cleanup and Deserialize both do nothing when the parser service is set to
 * optimize for speed; otherwise Deserialize empties the member through Cleanup and then
 * re-analyzes the stored region. Two writers emit the same XML reflection description of the
 * event, differing only in the identifying attribute and the base call that finishes it.
 */
namespace CodeParsing {
    using System;
    using System.Xml;
    using TalreLio.Core.Services;
    using TalreLio.CodeObjectModel.Reflection;


    /// <summary>
    /// Abstract base for event members. Accessor blocks, regions and the initializer sit in
    /// protected fields that derived classes can reach without going through the virtual
    /// properties.
    /// </summary>
    internal abstract class EventMemberBase : ReflectionMemberBase, TalreLio.CodeObjectModel.Reflection.IEvent, TalreLio.CodeObjectModel.Reflection.IMember, TalreLio.CodeObjectModel.Reflection.IDecoration, System.IComparable, TalreLio.CodeObjectModel.Reflection.IClassContent, TalreLio.CodeObjectModel.Reflection.IReturnTypeContent, TalreLio.CodeObjectModel.Reflection.IDeclarationIdentifier, TalreLio.CodeObjectModel.Reflection.IScope, TalreLio.CodeObjectModel.Reflection.IRoutine, TalreLio.CodeObjectModel.Reflection.IInitExpression, TalreLio.CodeObjectModel.Reflection.IParameters, TalreLio.CodeObjectModel.Reflection.ISelectAdapter, TalreLio.CodeObjectModel.Reflection.IImplementsIdentifiers {

        /// <summary>
        /// Body of the add accessor, or null when none is held. Cleanup releases it and sets it
        /// back to null.
        /// </summary>
        protected IBlock AddBlockSlot;

        protected IBlock RemoveBlockSlot;

        protected IBlock RaiseEventBlockSlot;

        /// <summary>
        /// Source region of the raise accessor. Like the other two regions, Cleanup leaves it in
        /// place.
        /// </summary>
        protected IRegion RaiseEventRegionSlot;

        protected IRegion AddRegionSlot;

        protected IRegion RemoveRegionSlot;

        /// <summary>
        /// Initializer expression. Cleanup only partially cleans it and keeps the reference.
        /// </summary>
        protected IExpression InitExpressionSlot;

        protected bool SelectedSlot;

        /// <summary>
        /// Null until the Parameters getter first runs. Identifiers skips it while null, so reading
        /// Identifiers never creates it.
        /// </summary>
        private TalreLio.CodeObjectModel.Reflection.ParameterCollection parameterCollection;

        /// <summary>
        /// Cleanup cleans this collection and sets it to null, so the next read of Constants
        /// returns a new empty collection.
        /// </summary>
        private TalreLio.CodeObjectModel.Reflection.LocalConstantCollection constantCollection;

        private TalreLio.CodeObjectModel.Reflection.VariableCollection variableCollection;

        /// <summary>
        /// Region that Deserialize re-analyzes. While it is null, Deserialize does nothing.
        /// </summary>
        protected IRegion SerializedRegion;

        /// <summary>
        /// Starts as an empty collection, so ImplementsIdentifiers never returns null unless a
        /// derived class assigns null.
        /// </summary>
        protected IdentifierCollection ImplementedIdentifierList = new IdentifierCollection();

        protected EventMemberBase() {
        }

        /// <summary>
        /// Builds a new collection on every call, in this order: declaration identifier, return
        /// type, initializer, implemented identifiers, add, remove and raise blocks, parameters,
        /// variables, constants. Any part that is null is skipped.
        /// </summary>
        public override IdentifierCollection Identifiers {
            get {
                IdentifierCollection a = new IdentifierCollection();
                a.Add(DeclarationIdentifierStore);
                if (ReturnTypeStore != null) {
                    a.AddRange(ReturnTypeStore.GetAllIdentifiers());
                }
                if (InitExpressionSlot != null) {
                    a.AddRange(GetExpressionIdentifiers(InitExpressionSlot));
                }
                if (ImplementedIdentifierList != null) {
                    a.AddRange(ImplementedIdentifierList);
                }
                if (AddBlockSlot != null) {
                    a.AddRange(GetBlockIdentifiers(AddBlockSlot));
                }
                if (RemoveBlockSlot != null) {
                    a.AddRange(GetBlockIdentifiers(RemoveBlockSlot));
                }
                if (RaiseEventBlockSlot != null) {
                    a.AddRange(GetBlockIdentifiers(RaiseEventBlockSlot));
                }
                if (parameterCollection != null) {
                    a.AddRange(GetParameterIdentifiers(parameterCollection));
                }
                if (variableCollection != null) {
                    a.AddRange(GetVariableIdentifiers(variableCollection));
                }
                if (constantCollection != null) {
                    a.AddRange(GetLocalConstantIdentifiers(constantCollection));
                }
                return a;
            }
        }

        /// <summary>
        /// Returns the stored list itself, so changes a caller makes to it change this member.
        /// </summary>
        public IdentifierCollection ImplementsIdentifiers {
            get {
                return ImplementedIdentifierList;
            }
        }

        public bool Selected {
            get {
                return SelectedSlot;
            }
            set {
                SelectedSlot = value;
            }
        }

        public IRegion AddRegion {
            get {
                return AddRegionSlot;
            }
            set {
                AddRegionSlot = value;
            }
        }

        public IRegion RemoveRegion {
            get {
                return RemoveRegionSlot;
            }
            set {
                RemoveRegionSlot = value;
            }
        }

        public IRegion RaiseEventRegion {
            get {
                return RaiseEventRegionSlot;
            }
            set {
                RaiseEventRegionSlot = value;
            }
        }

        /// <summary>
        /// Getter creates an empty collection when none exists. A null passed to the setter is
        /// replaced by a new empty collection on the next read.
        /// </summary>
        public virtual LocalConstantCollection Constants {
            get {
                if (constantCollection == null) {
                    constantCollection = new LocalConstantCollection();
                }
                return constantCollection;
            }
            set {
                constantCollection = value;
            }
        }

        public virtual VariableCollection Variables {
            get {
                if (variableCollection == null) {
                    variableCollection = new VariableCollection();
                }
                return variableCollection;
            }
            set {
                variableCollection = value;
            }
        }

        public virtual IExpression InitExpression {
            get {
                return InitExpressionSlot;
            }
            set {
                InitExpressionSlot = value;
            }
        }

        /// <summary>
        /// Whether this and RemoveBlock are null decides which accessor flags the reflection
        /// writers emit.
        /// </summary>
        public virtual IBlock AddBlock {
            get {
                return AddBlockSlot;
            }
            set {
                AddBlockSlot = value;
            }
        }

        public virtual IBlock RemoveBlock {
            get {
                return RemoveBlockSlot;
            }
            set {
                RemoveBlockSlot = value;
            }
        }

        public virtual IBlock RaiseEventBlock {
            get {
                return RaiseEventBlockSlot;
            }
            set {
                RaiseEventBlockSlot = value;
            }
        }

        /// <summary>
        /// Created on first read like Constants and Variables. Unlike those two, Cleanup keeps this
        /// collection and only partially cleans it.
        /// </summary>
        public virtual ParameterCollection Parameters {
            get {
                if (parameterCollection == null) {
                    parameterCollection = new ParameterCollection();
                }
                return parameterCollection;
            }
            set {
                parameterCollection = value;
            }
        }

        /// <summary>
        /// Events do not support expression search, so every call throws NotSupportedException.
        /// </summary>
        public IExpression SearchForExpression(ExpressionEnumeratorDelegate expressionEnumerator) {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Compares this event with an interface event for matching purposes and returns 0 on a
        /// match. A null argument gives -1.
        /// </summary>
        public int CompareToInterfaceMember(IEvent ev) {
            if (ev != null) {
                int returnValue;
                // The name must contain a dot after the first character. Names without such a dot
                // are compared by Name alone in the else branch.
                if (FullyQualifiedNameStore.IndexOf('.') > 0) {
                    int i1 = FullyQualifiedNameStore.LastIndexOf('.');
                    int i2 = ev.FullyQualifiedName.LastIndexOf('.');
                    // Case sensitivity comes from this member's project when one exists, otherwise
                    // from the other event's project. With neither project it stays false, so
                    // comparisons ignore case.
                    bool csharp = false;
                    if (ProjectFileStore.Project != null) {
                        csharp = ProjectFileStore.Project.CaseSensitive;
                    } else if (ev.ProjectFile.Project != null) {
                        csharp = ev.ProjectFile.Project.CaseSensitive;
                    }
                    // Prefix rule: the name whose last dot lies further right counts as a match if
                    // it starts with the other full name. For example, this "A.B" (last dot at 1)
                    // and ev "A.B.C" (last dot at 3) give 0 straight away.
                    if (csharp) {
                        if (i2 > i1) {
                            if (ev.FullyQualifiedName.StartsWith(FullyQualifiedNameStore)) {
                                return 0;
                            }
                        }
                        if (i1 > i2) {
                            if (FullyQualifiedNameStore.StartsWith(ev.FullyQualifiedName)) {
                                return 0;
                            }
                        }
                    } else {
                        if (i2 > i1) {
                            if (ev.FullyQualifiedName.StartsWith(FullyQualifiedNameStore, System.StringComparison.CurrentCultureIgnoreCase)) {
                                return 0;
                            }
                        }
                        if (i1 > i2) {
                            if (FullyQualifiedNameStore.StartsWith(ev.FullyQualifiedName, System.StringComparison.CurrentCultureIgnoreCase)) {
                                return 0;
                            }
                        }
                    }
                    // When the prefix rule does not apply, the full names decide by ordinal order.
                    // If the project is case-insensitive, "a.x" and "A.X" compare equal and the
                    // return type comparison follows.
                    returnValue = string.Compare(this.FullyQualifiedName, ev.FullyQualifiedName, csharp ? System.StringComparison.Ordinal : System.StringComparison.OrdinalIgnoreCase);
                    if (returnValue != 0) {
                        return returnValue;
                    }
                } else {
                    // Only the short names are compared here, using the same rule for picking case
                    // sensitivity.
                    bool csharp = false;
                    if (ProjectFileStore.Project != null) {
                        csharp = ProjectFileStore.Project.CaseSensitive;
                    } else if (ev != null) {
                        if (ev.ProjectFile.Project != null) {
                            csharp = ev.ProjectFile.Project.CaseSensitive;
                        }
                    }
                    if (ev != null) {
                        returnValue = string.Compare(Name, ev.Name, csharp ? System.StringComparison.Ordinal : System.StringComparison.OrdinalIgnoreCase);
                        if (returnValue != 0) {
                            return returnValue;
                        }
                    }
                }
                // The return type breaks ties only when this event has one. Without it, equal
                // names alone give 0.
                if (ev != null) {
                    if (ReturnType != null) {
                        // Recomputes case sensitivity with the same project-first rule, reading
                        // the other project through IMember.
                        bool caseSensitive = ProjectFileStore.Project != null ? ProjectFileStore.Project.CaseSensitive : (((IMember)ev).ProjectFile.Project != null && ((IMember)ev).ProjectFile.Project.CaseSensitive);
                        if ((returnValue = this.ReturnType.CompareTo((IReturnTypeContent)ev, ((IReturnTypeContent)ev).ReturnType, caseSensitive)) != 0) {
                            return returnValue;
                        }
                    }
                }
                return 0;
            }
            return -1;
        }

        /// <summary>
        /// Full ordering of two events. Decorations come first, then full names (ordinal, with case
        /// handled per the project rule), then the return type. A null argument gives -1.
        /// </summary>
        public virtual int CompareToEvent(IEvent a) {
            if (a != null) {
                int returnValue;
                // Decorations are compared by the base class. Only when that comparison returns 0
                // does the name comparison run.
                if ((returnValue = base.CompareDecorations(a)) != 0) {
                    return returnValue;
                }
                bool csharp = false;
                if (ProjectFileStore.Project != null) {
                    csharp = ProjectFileStore.Project.CaseSensitive;
                } else if (a.ProjectFile.Project != null) {
                    csharp = a.ProjectFile.Project.CaseSensitive;
                }
                returnValue = string.Compare(FullyQualifiedNameStore, a.FullyQualifiedName, csharp ? System.StringComparison.Ordinal : System.StringComparison.OrdinalIgnoreCase);
                if (returnValue != 0) {
                    return returnValue;
                }
                if (ReturnType != null) {
                    if ((returnValue = this.ReturnType.CompareTo((IReturnTypeContent)a, ((IReturnTypeContent)a).ReturnType, csharp)) != 0) {
                        return returnValue;
                    }
                }
                return 0;
            }
            return -1;
        }

        /// <summary>
        /// Releases parsed detail to reduce memory. With the parser set to OptimizeFor.Speed
        /// nothing is released. Otherwise the base is cleaned first, parameters and the initializer
        /// are partially cleaned but kept, and the blocks, variables and constants are cleaned and
        /// dropped.
        /// </summary>
        public override void Cleanup() {
            IParserService parser = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            if (parser.Optimization == OptimizeFor.Speed) {
                return;
            }
            base.Cleanup();
            if (parameterCollection != null) {
                parameterCollection.PartialCleanup();
            }
            if (InitExpressionSlot != null) {
                InitExpressionSlot.PartialCleanup();
            }
            if (AddBlockSlot != null) {
                this.AddBlockSlot.Cleanup();
                this.AddBlockSlot = null;
            }
            if (RemoveBlockSlot != null) {
                this.RemoveBlockSlot.Cleanup();
                this.RemoveBlockSlot = null;
            }
            if (RaiseEventBlockSlot != null) {
                this.RaiseEventBlockSlot.Cleanup();
                this.RaiseEventBlockSlot = null;
            }
            if (variableCollection != null) {
                variableCollection.Cleanup();
                variableCollection = null;
            }
            if (constantCollection != null) {
                constantCollection.Cleanup();
                constantCollection = null;
            }
        }

        /// <summary>
        /// Restores detail released by Cleanup by analyzing SerializedRegion again. It needs both a
        /// compilation unit and that region, and with the speed optimization it does nothing.
        /// </summary>
        public override void Deserialize() {
            IParserService parser = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            if (parser.Optimization == OptimizeFor.Speed) {
                return;
            }
            if (CompilationUnitStore != null && SerializedRegion != null) {
                // Cleanup runs before base.Deserialize and AnalyzeRegion, so the analysis starts
                // with the blocks, variables and constants already cleared.
                Cleanup();
                base.Deserialize();
                AnalyzeRegion(this.SerializedRegion);
            }
        }

        public override void Serialize() {
        }

        /// <summary>
        /// Reflection id with an "E:" prefix. When a parent type is set, it is built from the
        /// parent's full name plus the event name. For example, parent "N.C" and Name "Click" give
        /// "E:" followed by the escaped "N.C.Click".
        /// </summary>
        public override string ReflectionName {
            get {
                if (parentType != null) {
                    return "E:" + DocReflectionUtility.EscapeReflectionTypeName(parentType.FullyQualifiedName + '.' + Name);
                }
                return "E:" + DocReflectionUtility.EscapeReflectionTypeName(FullyQualifiedName);
            }
        }

        /// <summary>
        /// Writes the event as an inherited member. The first call adds an "api" attribute, so the
        /// caller must already have an element open. The elements then match WriteReflectionInfo,
        /// and the base writer finishes.
        /// </summary>
        public override void WriteInheritedReflectionInfo(HelpFileNamingMethod method, XmlWriter writer) {
            writer.WriteAttributeString("api", ReflectionName);
            writer.WriteStartElement("topicdata");
            writer.WriteAttributeString("group", "api");
            writer.WriteEndElement();
            writer.WriteStartElement("apidata");
            writer.WriteAttributeString("name", Name);
            writer.WriteAttributeString("group", "member");
            writer.WriteAttributeString("subgroup", "event");
            writer.WriteEndElement();
            writer.WriteStartElement("memberdata");
            writer.WriteAttributeString("visibility", ClassCore.GetAccessText(modifiers));
            if (IsStatic) {
                writer.WriteAttributeString("static", "true");
            }
            writer.WriteEndElement();
            writer.WriteStartElement("proceduredata");
            // Members of an interface are always written as abstract and virtual, whatever their
            // own modifiers are.
            if (IsAbstract || parentType is IInterface) {
                writer.WriteAttributeString("abstract", "true");
            }
            // The bool is lowered to give "true" or "false" instead of "True" or "False".
            writer.WriteAttributeString("virtual", (IsVirtual || parentType is IInterface).ToString().ToLower());
            writer.WriteEndElement();
            writer.WriteStartElement("eventdata");
            // When neither an add nor a remove block is held, both flags are written. When at
            // least one exists, only the present accessors are flagged.
            if (AddBlock == null && RemoveBlock == null) {
                writer.WriteAttributeString("add", "true");
                writer.WriteAttributeString("remove", "true");
            } else {
                if (AddBlock != null) {
                    writer.WriteAttributeString("add", "true");
                }
                if (RemoveBlock != null) {
                    writer.WriteAttributeString("remove", "true");
                }
            }
            writer.WriteEndElement();
            writer.WriteStartElement("adder");
            // Accessor names use the "add_" and "remove_" prefixes, so an event named Click gives
            // "add_Click" and "remove_Click".
            writer.WriteAttributeString("name", "add_" + Name);
            writer.WriteEndElement();
            writer.WriteStartElement("remover");
            writer.WriteAttributeString("name", "remove_" + Name);
            writer.WriteEndElement();
            writer.WriteStartElement("eventhandler");
            // Without a return type, a handler type reference is formed by appending
            // "EventHandler" to the full name. For example, "N.C.Click" gives
            // "N.C.ClickEventHandler".
            if (ReturnType != null) {
                ReturnType.WriteReflectionInfo(writer, this, this.parentType as ITypeParameters, true);
            } else {
                writer.WriteStartElement("type");
                writer.WriteAttributeString("api", FullyQualifiedName + "EventHandler");
                writer.WriteAttributeString("ref", "true");
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            base.WriteInheritedReflectionInfo(method, writer);
        }

        /// <summary>
        /// Same output as WriteInheritedReflectionInfo, except the identifier is written as an "id"
        /// attribute. The file name table is only passed on to the base writer.
        /// </summary>
        public override void WriteReflectionInfo(System.Collections.Hashtable fileNameHashtable, HelpFileNamingMethod method, XmlWriter writer) {
            writer.WriteAttributeString("id", ReflectionName);
            writer.WriteStartElement("topicdata");
            writer.WriteAttributeString("group", "api");
            writer.WriteEndElement();
            writer.WriteStartElement("apidata");
            writer.WriteAttributeString("name", Name);
            writer.WriteAttributeString("group", "member");
            writer.WriteAttributeString("subgroup", "event");
            writer.WriteEndElement();
            writer.WriteStartElement("memberdata");
            writer.WriteAttributeString("visibility", ClassCore.GetAccessText(modifiers));
            if (IsStatic) {
                writer.WriteAttributeString("static", "true");
            }
            writer.WriteEndElement();
            writer.WriteStartElement("proceduredata");
            if (IsAbstract || parentType is IInterface) {
                writer.WriteAttributeString("abstract", "true");
            }
            writer.WriteAttributeString("virtual", (IsVirtual || parentType is IInterface).ToString().ToLower());
            writer.WriteEndElement();
            writer.WriteStartElement("eventdata");
            // This must stay in step with the accessor rule in WriteInheritedReflectionInfo so
            // that both outputs describe the event alike.
            if (AddBlock == null && RemoveBlock == null) {
                writer.WriteAttributeString("add", "true");
                writer.WriteAttributeString("remove", "true");
            } else {
                if (AddBlock != null) {
                    writer.WriteAttributeString("add", "true");
                }
                if (RemoveBlock != null) {
                    writer.WriteAttributeString("remove", "true");
                }
            }
            writer.WriteEndElement();
            writer.WriteStartElement("adder");
            writer.WriteAttributeString("name", "add_" + Name);
            writer.WriteEndElement();
            writer.WriteStartElement("remover");
            writer.WriteAttributeString("name", "remove_" + Name);
            writer.WriteEndElement();
            writer.WriteStartElement("eventhandler");
            if (ReturnType != null) {
                ReturnType.WriteReflectionInfo(writer, this, this.parentType as ITypeParameters, true);
            } else {
                writer.WriteStartElement("type");
                writer.WriteAttributeString("api", FullyQualifiedName + "EventHandler");
                writer.WriteAttributeString("ref", "true");
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            base.WriteReflectionInfo(fileNameHashtable, method, writer);
        }

        /// <summary>
        /// Any object that is not an IEvent becomes null through the cast, so CompareToEvent
        /// returns -1 for it.
        /// </summary>
        int IComparable.CompareTo(object a) {
            return CompareToEvent(a as IEvent);
        }
    }
}
