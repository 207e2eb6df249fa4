using System;
using TalreLio.CodeObjectModel.Formatting;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.CodeMetrics
{
    /// <summary>
    /// Represents a measurable type in a project.
    /// </summary>
    public sealed class TypeMetricsItem
    {
        /// <summary>
        /// These fields are filled once by the constructor. Setters can overwrite them later, and
        /// nothing recomputes the counts when Type changes.
        /// </summary>
        ProjectWrapper projectWrapper;
        string typeNamespace;
        TypeWrapper typeWrapper;

        int classDepthOfInheritance;
        int fieldsCount;
        int methodsCount;
        int propertiesCount;
        int eventsCount;
        int nestedTypesCount;

        /// <summary>
        /// Initializes a new instance of the <see cref="TypeMetricsItem"/> class.
        /// </summary>
        /// <param name="projectWrapper">The project wrapper.</param>
        /// <param name="ns">The namespace.</param>
        /// <param name="typeWrapper">The type wrapper.</param>
        /// <param name="depthOfInheritance">The depth of inheritance.</param>
        public TypeMetricsItem(ProjectWrapper projectWrapper, string ns, TypeWrapper typeWrapper, int depthOfInheritance)
        {
            this.projectWrapper = projectWrapper;

            // Only a non-empty name whose first character is not '{' is kept. A null, empty or
            // '{'-prefixed ns leaves Namespace null, so report code must handle a null namespace.
            if (ns != null && ns.Length > 0 && ns[0] != '{')
            {
                this.typeNamespace = ns;
            }

            this.typeWrapper = typeWrapper;
            classDepthOfInheritance = depthOfInheritance;

            // typeWrapper must not be null, because reading its Type throws otherwise. A null Type
            // is allowed and leaves every count at zero.
            IClassInterface cInt = typeWrapper.Type;
            if (cInt != null)
            {
                // Each member list may be null, and a null list counts as zero. Fields and
                // constants share one figure, so 3 fields and 2 constants give FieldsCount 5.
                this.fieldsCount = cInt.Fields != null ? cInt.Fields.Count : 0;
                this.fieldsCount += cInt.Constants != null ? cInt.Constants.Count : 0;

                // Operators are folded into the method count, so 4 methods and 1 operator give
                // MethodsCount 5.
                this.methodsCount = cInt.Methods != null ? cInt.Methods.Count : 0;
                this.methodsCount += cInt.Operators != null ? cInt.Operators.Count : 0;

                // Indexers are folded into the property count, the same way as above.
                this.propertiesCount = cInt.Properties != null ? cInt.Properties.Count : 0;
                this.propertiesCount += cInt.Indexers != null ? cInt.Indexers.Count : 0;

                this.eventsCount = cInt.Events != null ? cInt.Events.Count : 0;

                // The cast assumes every IClassInterface here also implements IClassBase. Any
                // other implementation throws InvalidCastException at construction.
                this.nestedTypesCount = ((IClassBase)cInt).InnerTypeMembers != null ? ((IClassBase)cInt).InnerTypeMembers.Count : 0;
            }
        }

        /// <summary>
        /// Gets or sets the project.
        /// </summary>
        /// <value>The project.</value>
        public ProjectWrapper Project
        {
            get
            {
                return this.projectWrapper;
            }
            set
            {
                this.projectWrapper = value;
            }
        }

        /// <summary>
        /// Gets or sets the namespace.
        /// </summary>
        /// <value>The namespace.</value>
        public string Namespace
        {
            get
            {
                return this.typeNamespace;
            }
            set
            {
                this.typeNamespace = value;
            }
        }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>The type.</value>
        public TypeWrapper Type
        {
            get
            {
                return this.typeWrapper;
            }
            set
            {
                this.typeWrapper = value;
            }
        }

        /// <summary>
        /// Gets or sets the depth of inheritance.
        /// </summary>
        /// <value>The depth of inheritance.</value>
        public int DepthOfInheritance
        {
            get
            {
                return this.classDepthOfInheritance;
            }
            // The value is stored exactly as given, with no range check.
            set
            {
                this.classDepthOfInheritance = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of fields and constants.
        /// </summary>
        /// <value>The fields count.</value>
        public int FieldsCount
        {
            get
            {
                return this.fieldsCount;
            }
            // Setting this directly replaces the combined field and constant figure that the
            // constructor computed.
            set
            {
                this.fieldsCount = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of methods and operators.
        /// </summary>
        /// <value>The methods count.</value>
        public int MethodsCount
        {
            get
            {
                return this.methodsCount;
            }
            set
            {
                this.methodsCount = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of properties and indexers.
        /// </summary>
        /// <value>The properties count.</value>
        public int PropertiesCount
        {
            get
            {
                return this.propertiesCount;
            }
            set
            {
                this.propertiesCount = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of events.
        /// </summary>
        /// <value>The events count.</value>
        public int EventsCount
        {
            get
            {
                return this.eventsCount;
            }
            set
            {
                this.eventsCount = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of nested types.
        /// </summary>
        /// <value>The nested types count.</value>
        public int NestedTypesCount
        {
            get
            {
                return this.nestedTypesCount;
            }
            set
            {
                this.nestedTypesCount = value;
            }
        }
    }
}
