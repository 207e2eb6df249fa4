/*
 * Walks the code model of one type and hands the identifier references it finds to the
 * PopulateIdentifiers overloads. The identifier and server-tag overloads are empty here, so
 * anything gathered depends on a derived class overriding them, usually filling
 * MemberIdentifierTable. PopulateIdentifiersFromType is the entry point: it brackets the walk with
 * DeserializeType and CleanupType and stores the type in _classObject and _classInterface. The
 * member, parameter, field and variable helpers resolve most types against _classObject, so it
 * must be set before they run. The isStaticType flag cuts each member down to attributes and local
 * constants. _searchForEncapsulateField and being a SearchForTypeCommand switch off server tags,
 * handles clauses or method type parameters.
 */
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.Refactoring.Commands
{
    /// <summary>
    /// Run is empty, and the identifier and server-tag overloads of PopulateIdentifiers do nothing,
    /// so this class only drives the traversal. The protected flags must be set before calling the
    /// Populate helpers, because they are read during the walk.
    /// </summary>
    public class AbstractSearchTypeCommand : AbstractSearchCommand
    {
        /// <summary>
        /// Defines the class that is the subject for this command
        /// </summary>
        protected IClassBase _classObject = null;
        /// <summary>
        /// Defines the class interface that is the subject for this command
        /// </summary>
        protected IClassInterface _classInterface = null;
        /// <summary>
        /// Defines the list of identifiers
        /// </summary>
        protected Hashtable _memberIdentifierTable = null;
        /// <summary>
        /// Defines if command has to search for identifiers
        /// </summary>
        protected bool _isSearchForIdentifiers = false;
        /// <summary>
        /// Defines if this command is executed from encapsulate field command
        /// </summary>
        protected bool _searchForEncapsulateField = false;

        /// <summary>
        /// Creates new instance of this type.
        /// </summary>
        protected AbstractSearchTypeCommand()
        {
        }

        #region Properties

        /// <summary>
        /// Gets or sets if command has to search for identifiers
        /// </summary>
        public bool SearchForIdentifier
        {
            get
            {
                return _isSearchForIdentifiers;
            }
            set
            {
                _isSearchForIdentifiers = value;

                // Setting true allocates a new Hashtable every time, dropping whatever was
                // gathered before. Setting false leaves the current table as it is, which is null
                // if true was never set.
                if (_isSearchForIdentifiers == true)
                {
                    this._memberIdentifierTable = new Hashtable();
                }
            }
        }

        /// <summary>
        /// Gets the list of identifiers
        /// </summary>
        public System.Collections.Hashtable MemberIdentifierTable
        {
            get
            {
                // Stays null until SearchForIdentifier has been set to true at least once.
                return _memberIdentifierTable;
            }
        }

        #endregion Properties

        /// <summary>
        /// Executes this command.
        /// </summary>
        public override void Run()
        {
        }

        /// <summary>
        /// Populates the identifiers for the specified type without being a static type
        /// </summary>
        protected void PopulateIdentifiersFromType(
            IType type)
        {
            // Defaults to the full walk, where members contribute signatures, bodies and anonymous
            // methods, not just attributes and local constants.
            PopulateIdentifiersFromType(type, false);
        }

        /// <summary>
        /// Populates the identifiers for the specified type
        /// </summary>
        protected void PopulateIdentifiersFromType(
            IType type,
            bool isStaticType)
        {
            // The try/finally pairs DeserializeType with CleanupType. Cleanup therefore runs after
            // an exception and also after the early return taken by the static path inside the
            // interface block.
            try
            {
                this.DeserializeType(type);

                // Set before any helper runs, because the helpers resolve identifiers against
                // _classObject. It becomes null for a type that is not an IClassBase. It is
                // overwritten on each call, so the command holds context for one type at a time.
                this._classObject = type as IClassBase;

                IClassInterface classInterface = type as IClassInterface;
                // Types that are not class interfaces skip all declaration and member processing
                // and go straight to the delegate and enum checks.
                if (classInterface != null)
                {
                    this._classInterface = classInterface;
                    int count = 0;

                    // Each entry of TypeDeclarations is walked separately, so every declaration
                    // contributes its own base list and, for top-level types, its own using
                    // directives.
                    TypeDeclarationListDictionary typeDeclarations = type.TypeDeclarations;

                    //Process declaration identifiers
                    for (int i = 0, n = typeDeclarations.Count; i < n; i++)
                    {
                        ITypeDeclaration declaration = typeDeclarations[i];

                        IdentifierCollectionList baseIdentifiers = declaration.BaseIdentifiers;

                        for (int j = 0, k = baseIdentifiers.Count; j < k; j++)
                        {
                            // Base identifiers are resolved in the project file of the declaration
                            // that lists them, not one shared file.
                            PopulateIdentifiers(
                                declaration.ProjectFile,
                                this._classObject,
                                baseIdentifiers[j]);
                        }

                        // Server tags are read only when not searching for an encapsulated field,
                        // when the type has exactly one declaration, and when that declaration has
                        // no DeclarationIdentifier. With two declarations the whole block is
                        // skipped.
                        if (this._searchForEncapsulateField == false)
                        {
                            if (n == 1)
                            {
                                if (declaration.DeclarationIdentifier == null)
                                {
                                    // Tags come from the unit of the first declaration, which with
                                    // n equal to 1 is the current one. Entries that are not
                                    // IServerTag are skipped.
                                    TagCollection tags = typeDeclarations[0].Unit.ServerTags;

                                    for (int j = 0, k = tags.Count; j < k; j++)
                                    {
                                        IServerTag tag = tags[j] as IServerTag;
                                        if (tag != null)
                                        {
                                            PopulateIdentifiers(
                                                declaration.ProjectFile,
                                                classInterface as IClassBase,
                                                tag);
                                        }
                                    }
                                }
                            }
                        }

                        // Using directives are read only for types without a parent. The loop
                        // climbs from the innermost namespace declaration outwards: for a
                        // declaration in namespace B nested in A, B's usings are processed first,
                        // then A's, until ParentNamespaceDeclaration is null.
                        if (type.Parent == null)
                        {
                            INamespaceDeclaration namespaceDeclaration = declaration.NamespaceDeclaration;

                            while (namespaceDeclaration != null)
                            {
                                PopulateIdentifiersFromUsing(
                                    declaration.ProjectFile,
                                    namespaceDeclaration.Using,
                                    type as IClassBase);

                                namespaceDeclaration = namespaceDeclaration.ParentNamespaceDeclaration;
                            }
                        }
                    }

                    // Constants, class attributes and fields are gathered only in the non-static
                    // walk.
                    if (isStaticType == false)
                    {
                        //Process interface constants
                        this.PopulateIdentifiersFromConstants(this._classInterface.Constants);

                        // Process class attributes
                        this.PopulateIdentifiersFromAttributes(this._classObject, this._classObject.Attributes);

                        //Process interface fields
                        this.PopulateIdentifiersFromFields(this._classInterface.Fields);
                    }

                    //Process interface methods
                    MethodCollection methods = this._classInterface.Methods;
                    count = methods.Count;
                    for (int i = 0; i < count; i++)
                    {
                        IMethod method = methods[i];

                        // Methods whose parent is a delegate are skipped unless isStaticType is
                        // true.
                        if (!(method.Parent is IDelegate) ||
                            (isStaticType == true))
                        {
                            this.PopulateIdentifiersFromMember(method, isStaticType);

                            // Method type parameters are visited here in both modes, but only when
                            // the method has at least one. In static mode this is the only place
                            // they are reached, because PopulateIdentifiersFromMember returns
                            // after attributes and local constants.
                            if (method.TypeParameters != null)
                            {
                                if (method.TypeParameters.Count > 0)
                                {
                                    PopulateIdentifiersFromTypeParameters(method);
                                }
                            }
                        }
                    }

                    //Process partial method declarations
                    methods = this._classInterface.PartialMethodDeclarations;
                    // Partial method declarations get the same delegate filter but no type
                    // parameter pass of their own.
                    count = methods.Count;
                    for (int i = 0; i < count; i++)
                    {
                        IMethod method = methods[i];

                        if (!(method.Parent is IDelegate) ||
                            (isStaticType == true))
                        {
                            this.PopulateIdentifiersFromMember(method, isStaticType);
                        }
                    }

                    //Process interface indexers
                    IndexerCollection collection3 = this._classInterface.Indexers;
                    // Indexers, properties and events each go through
                    // PopulateIdentifiersFromMember, which in static mode reduces to attributes
                    // and local constants.
                    count = collection3.Count;
                    for (int i = 0; i < count; i++)
                    {
                        IIndexer indexer = collection3[i];

                        this.PopulateIdentifiersFromMember(indexer, isStaticType);
                    }

                    //Process interface properties
                    PropertyCollection collection4 = this._classInterface.Properties;
                    count = collection4.Count;
                    for (int i = 0; i < count; i++)
                    {
                        IProperty property = collection4[i];

                        this.PopulateIdentifiersFromMember(property, isStaticType);
                    }

                    //Process interface events
                    EventCollection collection5 = this._classInterface.Events;
                    count = collection5.Count;
                    for (int i = 0; i < count; i++)
                    {
                        IEvent member = collection5[i];

                        this.PopulateIdentifiersFromMember(member, isStaticType);
                    }

                    // The static walk ends here. This return leaves the whole method, so
                    // operators, class type parameters and the delegate and enum steps below are
                    // not reached for a static class interface. The finally block still runs
                    // CleanupType.
                    if (isStaticType == true)
                    {
                        return;
                    }

                    //Process interface operators
                    OperatorCollection collection6 = this._classInterface.Operators;
                    count = collection6.Count;
                    for (int i = 0; i < count; i++)
                    {
                        IOperator oper = collection6[i];

                        this.PopulateIdentifiersFromMember(oper, isStaticType);
                    }

                    // Process type parameters
                    this.PopulateIdentifiersFromTypeParameters(classInterface);
                }

                // Process delegates
                IDelegate del = type as IDelegate;
                // A delegate contributes the parameters of its invoke method in both modes. The
                // invoke method is passed as the member, so its ProjectFile is used when parameter
                // types are resolved.
                if (del != null)
                {
                    IMethod invokeMethod = del.InvokeMethod;

                    PopulateIdentifiersFromParameters(invokeMethod.Parameters,
                        invokeMethod);
                }

                // Process enumerations values
                if (isStaticType == true)
                {
                    // Enum attributes and member initializer expressions are gathered only in
                    // static mode, and only for enums that are not class interfaces. Members
                    // without an initializer are skipped.
                    IEnum enumeration = type as IEnum;

                    if (enumeration != null)
                    {
                        this.PopulateIdentifiersFromAttributes(enumeration, enumeration.Attributes);

                        EnumMemberCollection collection = enumeration.Members;
                        for (int i = 0, n = collection.Count; i < n; i++)
                        {
                            IEnumMember member = collection[i];

                            if (member.InitExpression != null)
                            {
                                this.PopulateIdentifiersFromExpression(member.InitExpression);
                            }
                        }
                    }
                }
            }
            finally
            {
                // Runs on every exit path, including the static early return and exceptions thrown
                // by any helper.
                this.CleanupType(type);
            }
        }

        /// <summary>
        /// Populates the identifiers from the specified generic types for the specified class instance
        /// </summary>
        protected void PopulateIdentifiersFromTypeParameters(
            ITypeParameters typeParametersInstance)
        {
            // A null owner, or a null TypeParameters collection, leaves nothing to do.
            if (typeParametersInstance != null)
            {
                ClassBaseCollection typeParameters = typeParametersInstance.TypeParameters;
                if (typeParameters != null)
                {
                    for (int i = 0, n = typeParameters.Count; i < n; i++)
                    {
                        // Entries that are not ITypeParameter become null here, and the callee's
                        // null check ignores them.
                        ITypeParameter parameter = typeParameters[i] as ITypeParameter;

                        PopulateIdentifiersFromTypeParameter(parameter);
                    }
                }
            }
        }

        /// <summary>
        /// Populates the identifiers from the specified generic type for the specified class instance
        /// </summary>
        protected void PopulateIdentifiersFromTypeParameter(
            ITypeParameter typeParameter)
        {
            if (typeParameter != null)
            {
                // Each constraint is resolved in the project file of the parameter's first
                // declaration. A parameter with no declarations, or a null declaration list,
                // contributes nothing.
                ReturnTypeCollection constraints = typeParameter.Constraints;
                if (constraints != null)
                {
                    for (int i = 0, n = constraints.Count; i < n; i++)
                    {
                        IReturnType constraint = constraints[i];

                        ITypeDeclaration typeDeclaration = null;

                        TypeDeclarationListDictionary declarations = typeParameter.TypeDeclarations;

                        if (declarations != null)
                        {
                            if (declarations.Count > 0)
                            {
                                typeDeclaration = declarations[0];
                            }
                        }

                        if (typeDeclaration != null)
                        {
                            // The resolution context starts as the parameter itself. It is
                            // replaced by the owner when the owner is a class, and by the method's
                            // parent when the owner is a method. For type parameter T of method M
                            // in class C, the constraint is resolved against C.
                            IClassBase type = typeParameter;

                            IClassBase containingClass = typeParameter.Owner as IClassBase;

                            if (containingClass != null)
                            {
                                type = containingClass;
                            }

                            IMethod containingMethod = typeParameter.Owner as IMethod;

                            if (containingMethod != null)
                            {
                                type = containingMethod.Parent as IClassBase;
                            }

                            PopulateIdentifiers(typeDeclaration.ProjectFile,
                                type,
                                constraint);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Populates the identifiers for the specified member which belongs to a static type
        /// </summary>
        protected void PopulateIdentifiersFromMemberForStaticType(
            IMember member)
        {
            // A static member contributes only its attributes and the local constants of its
            // routine; parameters, return type and body are not walked. This relies on the member
            // being an IRoutine, because the cast result is used directly.
            this.PopulateIdentifiersFromAttributes(member, member.Attributes);
            this.PopulateIdentifiersFromLocalConstants((member as IRoutine).Constants);
        }

        /// <summary>
        /// Populates the identifiers for the specified member
        /// </summary>
        protected void PopulateIdentifiersFromMember(
            IMember member,
            bool isStaticType)
        {
            // Static members branch off before any signature or body processing.
            if (isStaticType == true)
            {
                this.PopulateIdentifiersFromMemberForStaticType(member);

                return;
            }

            this.PopulateIdentifiersFromAttributes(member, member.Attributes);

            // The interface type named by an explicit implementation is resolved against
            // _classObject in the member's own project file.
            if (member.ExplicitDeclarationInterfaceType != null)
            {
                PopulateIdentifiers(member.ProjectFile,
                    this._classObject,
                    member.ExplicitDeclarationInterfaceType);
            }

            // Any member that exposes IParameters has the attributes, default values and types of
            // its parameters walked.
            IParameters parameters = member as IParameters;
            if (parameters != null)
            {
                this.PopulateIdentifiersFromParameters(parameters.Parameters, member);
            }

            if (member.ReturnType != null)
            {
                this.PopulateIdentifiers(member.ProjectFile, this._classObject, member.ReturnType);
            }

            // Implements clauses are passed on as one identifier collection rather than item by
            // item.
            IImplementsIdentifiers implements = member as IImplementsIdentifiers;

            if (implements != null)
            {
                this.PopulateIdentifiers(member.ProjectFile,
                    this._classObject,
                    implements.ImplementsIdentifiers);
            }

            // Handles clauses are skipped for encapsulate-field searches and for
            // SearchForTypeCommand instances. The same condition guards the method handles and
            // type parameter step further down.
            if (this._searchForEncapsulateField == false &&
                (this is SearchForTypeCommand) == false)
            {
                //Process handle identifiers
                IHandlesIdentifiers handles = member as IHandlesIdentifiers;
                if (handles != null)
                {
                    IdentifierCollectionList handleCollections = handles.HandlesIdentifiers;

                    if (handleCollections != null)
                    {
                        for (int i = 0, n = handleCollections.Count; i < n; i++)
                        {
                            this.PopulateIdentifiers(member.ProjectFile,
                                this._classObject,
                                handles.HandlesIdentifiers[i]);
                        }
                    }
                }
            }

            //Process member variables
            IRoutine routine = member as IRoutine;
            // Local variables of routines are walked before the kind-specific body steps.
            if (routine != null)
            {
                this.PopulateIdentifiersFromVariables(routine.Variables);
            }

            //Process event statements
            IEvent ev = member as IEvent;
            // Events walk whichever of their add, remove and raise blocks exist, then return, so
            // an event's anonymous methods are not visited.
            if (ev != null)
            {
                if (ev.AddBlock != null)
                {
                    this.PopulateIdentifiersFromStatements(ev.AddBlock.Statements);
                }
                if (ev.RemoveBlock != null)
                {
                    this.PopulateIdentifiersFromStatements(ev.RemoveBlock.Statements);
                }
                if (ev.RaiseEventBlock != null)
                {
                    this.PopulateIdentifiersFromStatements(ev.RaiseEventBlock.Statements);
                }
                return;
            }

            //Process property statements
            IPropertyBase property = member as IPropertyBase;
            // Property bases walk their get and set bodies. Only those that are also IProperty
            // stop after parameters and init expression; other property bases continue to the
            // method and anonymous method steps.
            if (property != null)
            {
                if (property.GetBlock != null)
                {
                    this.PopulateIdentifiersFromStatements(property.GetBlock.Statements);
                }
                if (property.SetBlock != null)
                {
                    this.PopulateIdentifiersFromStatements(property.SetBlock.Statements);
                }
            }

            //Process property parameters / initexpression
            IProperty prop = member as IProperty;
            // For an IProperty the declaration parameters and init expression are read, then the
            // method returns before anonymous methods.
            if (prop != null)
            {
                this.PopulateIdentifiersFromParameters(prop.DeclarationParameters, member);
                this.PopulateIdentifiersFromExpression(prop.InitExpression);
                return;
            }

            //Process method statements / initexpression / handles / type parameters
            IMethod method = member as IMethod;
            if (method != null)
            {
                if (method.Block != null)
                {
                    this.PopulateIdentifiersFromStatements(method.Block.Statements);
                }

                // Only constructors have their InitExpression walked; for other methods it is
                // ignored here.
                if (method.IsConstructor == true)
                {
                    this.PopulateIdentifiersFromExpression(method.InitExpression);
                }

                if (this._searchForEncapsulateField == false &&
                    (this is SearchForTypeCommand) == false)
                {
                    // Handles are read from IMethod.HandlesIdentifiers, resolved against
                    // _classObject in the member's file. Method type parameters are visited under
                    // the same guard.
                    for (int i = 0, n = method.HandlesIdentifiers.Count; i < n; i++)
                    {
                        PopulateIdentifiers(member.ProjectFile,
                            this._classObject,
                            method.HandlesIdentifiers[i]);
                    }

                    PopulateIdentifiersFromTypeParameters(method);
                }
            }

            // Anonymous methods are reached only for members that are neither events nor IProperty
            // instances. Each one has its parameters, variables and body walked, and is itself
            // passed as the member for project file lookup.
            MethodCollection anonymousMethods = member.AnonymousMethods;

            if (anonymousMethods != null)
            {
                for (int i = 0, n = anonymousMethods.Count; i < n; i++)
                {
                    IMethod anonymousMethod = anonymousMethods[i];

                    this.PopulateIdentifiersFromParameters(anonymousMethod.Parameters,
                        anonymousMethod);

                    this.PopulateIdentifiersFromVariables(anonymousMethod.Variables);

                    if (anonymousMethod.Block != null)
                    {
                        this.PopulateIdentifiersFromStatements(anonymousMethod.Block.Statements);
                    }
                }
            }
        }

        /// <summary>
        /// Populates the identifiers for the specified method parameters
        /// </summary>
        protected void PopulateIdentifiersFromParameters(
            ParameterCollection parameters,
            IMember member)
        {
            // Parameter types are resolved against _classObject in the project file of the owning
            // member, not of the parameter.
            if (parameters.Count > 0)
            {
                for (int i = 0, n = parameters.Count; i < n; i++)
                {
                    IParameter parameter = parameters[i];

                    this.PopulateIdentifiersFromAttributes(parameter, parameter.Attributes);

                    this.PopulateIdentifiersFromExpression(parameter.InitExpression);

                    if (parameter.ReturnType != null)
                    {
                        PopulateIdentifiers(member.ProjectFile,
                            this._classObject,
                            parameter.ReturnType);
                    }
                }
            }
        }

        /// <summary>
        /// Populates the identifiers for the specified attributes
        /// </summary>
        protected void PopulateIdentifiersFromAttributes(
            object type,
            AttributeSectionCollection sections)
        {
            // A null section list means no attributes. Attribute names are resolved against the
            // target when it is a class, and against its parent class when it is a member. For an
            // attribute on method M of class C, the context is C.
            if (sections != null)
            {
                IClassBase ownerClass = null;

                for (int i=0,n = sections.Count; i < n; i++)
                {
                    IAttributeSection section = sections[i];

                    AttributeCollection attributeCollection = section.Attributes;

                    for (int j = 0, m = attributeCollection.Count; j < m; j++)
                    {
                        IAttribute attribute = attributeCollection[j];

                        // Both checks run for each attribute. A target that is neither an
                        // IClassBase nor an IMember gets no name resolution, only its positional
                        // arguments.
                        ownerClass = type as IClassBase;

                        if (ownerClass != null)
                        {
                            this.PopulateIdentifiers(section.ProjectFile,
                                ownerClass,
                                attribute.DeclarationIdentifiers);
                        }

                        IMember attributeMember = type as IMember;

                        if (attributeMember != null)
                        {
                            ownerClass = attributeMember.Parent as IClassBase;

                            if (ownerClass != null)
                            {
                                this.PopulateIdentifiers(section.ProjectFile,
                                    attributeMember.Parent as IClassBase,
                                    attribute.DeclarationIdentifiers);
                            }
                        }

                        // Only positional arguments are walked as expressions, with the attribute
                        // passed as their context.
                        if (attribute.PositionalArguments.Count > 0)
                        {
                            this.PopulateIdentifiersFromExpressions(
                                attribute.PositionalArguments,
                                attribute);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Populates the identifiers for the specified variables
        /// </summary>
        protected void PopulateIdentifiersFromVariables(
            VariableCollection variables)
        {
            // Each variable's creation, init and query expressions are all passed on. Its type is
            // resolved in the project file of the variable's parent against _classObject.
            for (int j = 0, n = variables.Count; j < n; j++)
            {
                IVariable variable = variables[j];

                this.PopulateIdentifiersFromExpression(variable.CreationExpression);
                this.PopulateIdentifiersFromExpression(variable.InitExpression);
                this.PopulateIdentifiersFromExpression(variable.QueryExpression);

                if (variable.ReturnType != null)
                {
                    PopulateIdentifiers(variable.Parent.ProjectFile,
                        this._classObject,
                        variable.ReturnType);
                }
            }
        }

        /// <summary>
        /// Populates the identifiers for the specified local constants
        /// </summary>
        protected void PopulateIdentifiersFromLocalConstants(
            LocalConstantCollection constants)
        {
            // Local constants have no attribute step, unlike class constants, and take their
            // project file from their parent.
            int count = constants.Count;
            ILocalConstant constant = null;

            for (int i = 0; i < count; i++)
            {
                constant = constants[i];

                this.PopulateIdentifiersFromExpression(constant.InitExpression);

                if (constant.ReturnType != null)
                {
                    this.PopulateIdentifiers(constant.Parent.ProjectFile,
                        this._classObject,
                        constant.ReturnType);
                }
            }
        }

        /// <summary>
        /// Populates the identifiers for the specified constants
        /// </summary>
        protected void PopulateIdentifiersFromConstants(
            ConstantCollection constants)
        {
            // Class constants add attribute processing and use their own ProjectFile for type
            // resolution.
            int count = constants.Count;
            IConstant constant = null;

            for (int i = 0; i < count; i++)
            {
                constant = constants[i];

                this.PopulateIdentifiersFromAttributes(constant, constant.Attributes);

                this.PopulateIdentifiersFromExpression(constant.InitExpression);

                if (constant.ReturnType != null)
                {
                    this.PopulateIdentifiers(constant.ProjectFile,
                        this._classObject,
                        constant.ReturnType);
                }
            }
        }

        /// <summary>
        /// Populates the identifiers for the specified fields
        /// </summary>
        protected void PopulateIdentifiersFromFields(
            FieldCollection fields)
        {
            // Each field has its attributes, creation expression and init expression walked, then
            // its declared type resolved against _classObject.
            int count = fields.Count;
            IField field = null;

            for (int i = 0; i < count; i++)
            {
                field = fields[i];

                this.PopulateIdentifiersFromAttributes(field, field.Attributes);

                this.PopulateIdentifiersFromExpression(field.CreationExpression);

                this.PopulateIdentifiersFromExpression(field.InitExpression);

                if (field.ReturnType != null)
                {
                    this.PopulateIdentifiers(field.ProjectFile,
                        this._classObject,
                        field.ReturnType);
                }
            }
        }

        /// <summary>
        /// Populates the identifiers for the specified using
        /// </summary>
        protected void PopulateIdentifiersFromUsing(
            IProjectFile projectFile,
            IUsing us,
            IClassBase type)
        {
            // Plain using directives and aliases are both resolved against the given type in the
            // given file. Only their DeclarationIdentifiers are passed on.
            UsingMemberCollection usings = us.Usings;

            for (int i = 0, n = usings.Count; i < n; i++)
            {
                this.PopulateIdentifiers(projectFile, type, usings[i].DeclarationIdentifiers);
            }

            UsingMemberListDictionary aliases = us.Aliases;

            for (int i = 0, n = aliases.Count; i < n; i++)
            {
                this.PopulateIdentifiers(projectFile, type, aliases[i].DeclarationIdentifiers);
            }
        }

        /// <summary>
        /// Populates the identifiers table from the specified identifier collection
        /// </summary>
        protected virtual void PopulateIdentifiers(
            IProjectFile projectFile,
            IClassBase type,
            IdentifierCollection identifiers)
        {
        }

        /// <summary>
        /// Populates the identifiers table from the specified server tag
        /// </summary>
        protected virtual void PopulateIdentifiers(
            IProjectFile projectFile,
            IClassBase type,
            IServerTag tag)
        {
        }

        /// <summary>
        /// Populates the identifiers table from the specified return type
        /// </summary>
        protected virtual void PopulateIdentifiers(
            IProjectFile projectFile,
            IClassBase type,
            IReturnType returnType)
        {
            // A return type is flattened into all its identifiers and sent to the identifier
            // overload, so an override of that overload also covers return types. An argument list
            // expression, when present, is then walked as an expression.
            this.PopulateIdentifiers(projectFile,
                type,
                returnType.GetAllIdentifiers());

            if (returnType.ArgumentListExpression != null)
            {
                this.PopulateIdentifiersFromExpression(returnType.ArgumentListExpression);
            }
        }

        #region Resolve Modifier Code

        /// <summary>
        /// Determines the modifiers of the child based on the modifiers of the specified parent.
        /// </summary>
        /// <param name="parentModifier">The parent member's modifiers</param>
        /// <param name="childModifier">The child member's modifiers</param>
        /// <returns>A <b>MemberModifiers</b> object that specifies the new modifiers for the child
        /// member.</returns>
        public static MemberModifiers ResolveModifier(
            MemberModifiers parentModifier,
            MemberModifiers childModifier)
        {
            // Private
            if ((childModifier & MemberModifiers.Private) == MemberModifiers.Private)
            {
                // The child's flags are tested in the order private, protected internal,
                // protected, internal, public. Within each branch the parent's flags are tested in
                // a fixed order and the first match wins. A private child is private whatever the
                // parent.
                return MemberModifiers.Private;
            }

            // Protected and internal
            if ((childModifier & MemberModifiers.ProtectedInternal) ==
                MemberModifiers.ProtectedInternal)
            {
                // For a protected internal child, a private parent gives Private and an internal
                // or public parent keeps ProtectedInternal. Any other parent, including a
                // protected-only one, yields None.
                if ((parentModifier & MemberModifiers.Private) == MemberModifiers.Private)
                {
                    return MemberModifiers.Private;
                }
                if ((parentModifier & MemberModifiers.Internal) == MemberModifiers.Internal)
                {
                    return MemberModifiers.ProtectedInternal;
                }
                if ((parentModifier & MemberModifiers.Public) == MemberModifiers.Public)
                {
                    return MemberModifiers.ProtectedInternal;
                }
                return MemberModifiers.None;
            }

            // Protected
            if ((childModifier & MemberModifiers.Protected) == MemberModifiers.Protected)
            {
                // A protected child with an internal parent returns ProtectedInternal; with a
                // public or protected parent it stays Protected. A private parent still wins
                // first.
                if ((parentModifier & MemberModifiers.Private) == MemberModifiers.Private)
                {
                    return MemberModifiers.Private;
                }
                if ((parentModifier & MemberModifiers.Internal) == MemberModifiers.Internal)
                {
                    return MemberModifiers.ProtectedInternal;
                }
                if ((parentModifier & MemberModifiers.Public) == MemberModifiers.Public)
                {
                    return MemberModifiers.Protected;
                }
                if ((parentModifier & MemberModifiers.Protected) == MemberModifiers.Protected)
                {
                    return MemberModifiers.Protected;
                }
                return MemberModifiers.None;
            }

            // Internal
            if ((childModifier & MemberModifiers.Internal) == MemberModifiers.Internal)
            {
                // An internal child with a protected parent returns ProtectedInternal, and with an
                // internal or public parent stays Internal.
                if ((parentModifier & MemberModifiers.Private) == MemberModifiers.Private)
                {
                    return MemberModifiers.Private;
                }
                if ((parentModifier & MemberModifiers.Protected) == MemberModifiers.Protected)
                {
                    return MemberModifiers.ProtectedInternal;
                }
                if ((parentModifier & MemberModifiers.Internal) == MemberModifiers.Internal)
                {
                    return MemberModifiers.Internal;
                }
                if ((parentModifier & MemberModifiers.Public) == MemberModifiers.Public)
                {
                    return MemberModifiers.Internal;
                }
                return MemberModifiers.None;
            }

            // Public
            if ((childModifier & MemberModifiers.Public) == MemberModifiers.Public)
            {
                // A public child takes the parent's level, tested private, protected, internal,
                // public in that order. A parent carrying both the Protected and Internal bits
                // therefore yields Protected.
                if ((parentModifier & MemberModifiers.Private) == MemberModifiers.Private)
                {
                    return MemberModifiers.Private;
                }
                if ((parentModifier & MemberModifiers.Protected) == MemberModifiers.Protected)
                {
                    return MemberModifiers.Protected;
                }
                if ((parentModifier & MemberModifiers.Internal) == MemberModifiers.Internal)
                {
                    return MemberModifiers.Internal;
                }
                if ((parentModifier & MemberModifiers.Public) == MemberModifiers.Public)
                {
                    return MemberModifiers.Public;
                }
                // None is returned when the parent has none of the tested flags. A child with none
                // of them, such as None itself, falls through to the default None as well.
                return MemberModifiers.None;
            }

            // Default return
            return MemberModifiers.None;
        }

        #endregion Resolve Modifier Code

        /// <summary>
        /// Adds nothing to the base disposal; the fields set during the walk are not cleared here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
