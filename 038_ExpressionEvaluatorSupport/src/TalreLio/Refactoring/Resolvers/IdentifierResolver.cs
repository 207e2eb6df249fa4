/*
 * Decides whether an identifier in parsed source refers to one particular object, for subclasses
 * that implement ResolveIdentifier. Type identifiers go through SearchTypeIdentifier, which
 * gathers candidate class bases from using aliases, attribute-suffixed names, parser lookups, type
 * parameters, enclosing classes and base classes, and stores them as the identifier's definition.
 * Other identifiers are resolved by running the ExpressionEvaluator over the surrounding
 * expression, and the code then reads identifier.Definition. IsSearchedIdentifier compares that
 * definition, whether a single object or a collection of members, with _searchedObject. Subclasses
 * must set _currentTypeNamespaceDeclaration, _currentType and _searchedObject before resolving.
 * Failures are logged through IHandledExceptionService and reported as false.
 */
#region Using Directives
using ExpressionEvaluatorSupport;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Refactoring.ExpressionEvaluator;
using TalreLio.Refactoring.Utils;
using System;
using System.Collections;
using System.Globalization;
#endregion

namespace TalreLio.Refactoring.Resolvers
{
    /// <summary>
    /// IdentifierResolver, a helper class to resolve an identifier.
    /// </summary>
    public abstract class IdentifierResolver
    {
        /// <summary>
        /// Constant value of "System.Attribute"
        /// </summary>
        private const string _SYSTEMATTRIBUTE = "System.Attribute";

        /// <summary>
        /// Constant value of "Attribute"
        /// </summary>
        private const string _CURRENTATTRIBUTENAME = "Attribute";

        /// <summary>
        /// Constant value of "{0}.{1}"
        /// </summary>
        private const string _FULLQUALIFIEDNAME = "{0}.{1}";

        /// <summary>
        /// Constant value of "Cannot resolve the expression: {0}"
        /// </summary>
        private const string _CANNOTRESOLVEEXPRESSION = "Cannot resolve the expression: {0}";

        /// <summary>
        /// NamespaceDeclaration of the type
        /// </summary>
        protected INamespaceDeclaration _currentTypeNamespaceDeclaration;

        /// <summary>
        /// Current type of the identifier.
        /// </summary>
        protected IClassBase _currentType;

        /// <summary>
        /// Current resolved object, it is ok if null.
        /// </summary>
        protected object _currentResolvedObject;

        /// <summary>
        /// The object that should be searched for at initiate.
        /// </summary>
        protected object _searchedObject;

        /// <summary>
        /// Resolves the identifier, should be inherited.
        /// </summary>
        /// <param name="identifier"></param>
        /// <returns></returns>
        public abstract bool ResolveIdentifier(IIdentifier identifier);

        /// <summary>
        /// Initializes a new instance
        /// </summary>
        protected IdentifierResolver()
        {
        }

        /// <summary>
        /// Resolves a type identifier without check.
        /// </summary>
        /// <param name="identifier"></param>
        /// <returns></returns>
        public bool ResolveTypeIdentifierWithoutValidation(IIdentifier identifier)
        {
            // This runs the same search as ResolveTypeIdentifier but does not compare with
            // _searchedObject and catches nothing. SearchTypeIdentifier does nothing when a
            // definition is already present, so an earlier definition also makes this return true.
            this.SearchTypeIdentifier(this._currentTypeNamespaceDeclaration, this._currentType, identifier);

            // Success only means that some candidate was attached. FillIdentifierWithClassBase
            // leaves Definition untouched when it finds nothing.
            return identifier.Definition != null;
        }

        /// <summary>
        /// Resolves the identifier from expression
        /// </summary>
        /// <param name="identifier"></param>
        /// <param name="expression"></param>
        /// <returns></returns>
        public virtual bool ResolveIdentifierFromExpression(IIdentifier identifier, IExpression expression)
        {
            // Passing false leaves any IsAssigned flags as evaluation set them.
            return this.ResolveIdentifierFromExpression(identifier, expression, false);
        }

        /// <summary>
        /// Resolves the identifier from expression
        /// </summary>
        /// <param name="identifier"></param>
        /// <param name="expression"></param>
        /// <param name="isReadOnly"></param>
        /// <returns></returns>
        public virtual bool ResolveIdentifierFromExpression(IIdentifier identifier, IExpression expression, bool isReadOnly)
        {
            // Clearing first means a definition left from an earlier resolution cannot be mistaken
            // for this one. It also makes the type branch below search again, because
            // SearchTypeIdentifier only searches while Definition is null.
            identifier.Definition = null;

            try
            {
                // A null expression gives false with the definition still cleared.
                if (expression == null)
                {
                    return false;
                }

                // Type is a flag set, so either the Class bit or the Namespace bit is enough. Such
                // identifiers skip expression evaluation and use the namespace-based type search.
                if (identifier is ITypeIdentifier
                    && (((identifier.Type & IdentifierType.Class) == IdentifierType.Class)
                        || ((identifier.Type & IdentifierType.Namespace) == IdentifierType.Namespace)))
                {
                    return this.ResolveTypeIdentifier(identifier);
                }

                // Case sensitivity comes from the project that owns the expression. A missing
                // ProjectFile or Project throws, and the catch below turns that into a logged
                // false.
                var caseSensitive = expression.ProjectFile.Project.CaseSensitive;

                // current starts at the immediate parent expression. parent is only filled in the
                // middle branch.
                IExpression current = expression.Parent as IExpression, parent = null;
                // An expression whose type is still Unknown has not been classified yet, so it is
                // evaluated on its own rather than through its ancestors.
                if (expression.ExpressionType.Equals(ExpressionType.Unknown))
                {
                    ExpressionEvaluator.ExpressionEvaluator.Evaluate(expression, caseSensitive);
                }
                else if (current != null)
                {
                    // parent always runs one level above current, so the loop can stop just below
                    // an invocation or element access.
                    parent = current.Parent as IExpression;

                    // This climbs until the next ancestor is a call or an indexer. For an
                    // identifier c in Foo(a.b.c), the climb stops at a.b.c, the expression
                    // directly under the invocation, so the whole member chain is evaluated but
                    // the call itself is not.
                    while (parent != null && !parent.ExpressionType.Equals(ExpressionType.Invocation) && !parent.ExpressionType.Equals(ExpressionType.ElementAccess))
                    {
                        current = parent;
                        parent = current.Parent as IExpression;
                    }

                    // Evaluating the topmost chain expression lets earlier segments such as a and
                    // b give context to the identifier being resolved.
                    ExpressionEvaluator.ExpressionEvaluator.Evaluate(current, caseSensitive);
                }
                else
                {
                    // An expression with no parent expression is evaluated alone.
                    ExpressionEvaluator.ExpressionEvaluator.Evaluate(expression, caseSensitive);
                }

                // In read-only mode, a definition reached from inside an assignment target has its
                // IsAssigned flag cleared, so a read-only search does not leave the member marked
                // as written.
                if (isReadOnly)
                {
                    // Without a definition there is nothing whose flag could be reset.
                    if (identifier.Definition != null)
                    {
                        // This walks upward to the nearest Assignment ancestor. parent tracks the
                        // child through which that ancestor was reached.
                        current = expression.Parent as IExpression;
                        parent = expression;
                        while (current != null && !current.ExpressionType.Equals(ExpressionType.Assignment))
                        {
                            parent = current;
                            current = current.Parent as IExpression;
                        }

                        // current is null when no Assignment ancestor exists, and the flags are
                        // then left alone.
                        if (current != null)
                        {
                            // Flags are reset only when the identifier lies under the assignment's
                            // first inner expression, not under any other operand.
                            if (current.InnerExpressions[0].Equals(parent))
                            {
                                // The three kinds are tested in this order, and the first match
                                // wins. A definition of any other kind keeps its flag.
                                if (identifier.Definition is IMemberChild)
                                {
                                    ((IMemberChild)identifier.Definition).IsAssigned = false;
                                }
                                else if (identifier.Definition is IProperty)
                                {
                                    ((IProperty)identifier.Definition).IsAssigned = false;
                                }
                                else if (identifier.Definition is IField)
                                {
                                    ((IField)identifier.Definition).IsAssigned = false;
                                }
                            }
                        }
                    }
                }

                // checkDefinition is true, so a definition still null after evaluation yields
                // false.
                return this.IsSearchedIdentifier(identifier, this._searchedObject, true);
            }

            catch (Exception ex)
            {
                // Any exception raised while evaluating or comparing is logged here and swallowed.
                // The caller only sees false.
                var service = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                service.LogExceptionHandler(ex);
            }

            // This is reached only after the catch, so every failure reads the same as "not the
            // searched object".
            return false;
        }

        /// <summary>
        /// Resolves a type identificer.
        /// </summary>
        /// <param name="identifier"></param>
        /// <returns></returns>
        protected bool ResolveTypeIdentifier(IIdentifier identifier)
        {
            // This is the type-identifier path: search by namespace and current type, then compare
            // with _searchedObject.
            try
            {
                // Both fields must be set, because the search reads namespaceDeclaration.Unit and
                // its Project without a null check.
                this.SearchTypeIdentifier(this._currentTypeNamespaceDeclaration, this._currentType, identifier);

                // The identifier counts as found only when a candidate equals _searchedObject,
                // which for class bases also requires matching names.
                return this.IsSearchedIdentifier(identifier, this._searchedObject, true);
            }

            catch (Exception ex)
            {
                // As on the expression path, an exception becomes a log entry and a false result.
                var service = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                service.LogExceptionHandler(ex);
            }

            return false;
        }

        /// <summary>
        /// Raises an error.
        /// </summary>
        /// <param name="identifierName"></param>
        /// <param name="err"></param>
        protected void RaiseError(string identifierName, Exception err)
        {
            // With no expression, the logged message carries no file or position.
            this.RaiseError(null, identifierName, err);
        }

        /// <summary>
        /// Raises an error.
        /// </summary>
        /// <param name="expression"></param>
        /// <param name="identifierName"></param>
        /// <param name="err"></param>
        protected void RaiseError(IExpression expression, string identifierName, Exception err)
        {
            // The service is fetched and cast without a null check, so it must be registered
            // before any error can be reported.
            var service = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
            // Evaluator errors already of type ExpressionException are logged unchanged rather
            // than wrapped a second time.
            if (err is ExpressionException)
            {
                service.LogExceptionHandler(err);

                return;
            }

            // Every other exception is reduced to text and wrapped in a new ExpressionException.
            var message = string.Empty;

            if (expression == null)
            {
                // Exception.ToString includes the exception type, message and stack trace, so
                // these end up in the message.
                message = string.Format(CultureInfo.CurrentCulture, "error: during resolving the identifier '{0}', {1}", identifierName, err.ToString());
            }
            else
            {
                // The location is the project file's full name plus the region's start line and
                // column.
                message = string.Format(CultureInfo.CurrentCulture, "error: during resolving the identifier '{0}', {1} at {2}, line {3}, col {4}", identifierName, err.ToString(), expression.ProjectFile.FullName, expression.Region.StartLine, expression.Region.StartColumn);
            }

            service.LogExceptionHandler(new ExpressionException(message));
        }

        /// <summary>
        /// Returns a value indicating whether the identifier was searched. (searchedObject wasn't IClassBase type.)
        /// </summary>
        /// <param name="identifier"></param>
        /// <param name="searchedObject"></param>
        /// <returns></returns>
        public bool IsSearchedIdentifier(IIdentifier identifier, object searchedObject)
        {
            // This public form always requires a definition before comparing.
            return this.IsSearchedIdentifier(identifier, searchedObject, true);
        }

        /// <summary>
        /// Returns a value indicating whether the identifier was searched. (searchedObject wasn't IClassBase type.)
        /// </summary>
        /// <param name="identifier"></param>
        /// <param name="searchedObject"></param>
        /// <param name="checkDefinition"></param>
        /// <returns></returns>
        protected virtual bool IsSearchedIdentifier(IIdentifier identifier, object searchedObject, bool checkDefinition)
        {
            // When checkDefinition is false, a null definition still reaches the checks below.
            // Those checks return false for null anyway.
            if (checkDefinition)
            {
                if (identifier.Definition == null)
                {
                    return false;
                }
            }

            // Method groups are checked first. Any overload equal to the searched object is a
            // match, because this form has no call to choose an overload.
            var methods = identifier.Definition as MethodCollection;
            if (methods != null)
            {
                return this.IsSearchedMethod(methods, searchedObject);
            }

            // Property, indexer, field, constant, event, operator, class-base and result-list
            // definitions are handled inside CheckIfSearchedIdentifier.
            if (this.CheckIfSearchedIdentifier(identifier, searchedObject))
            {
                return true;
            }

            // Anything else is treated as a single definition and compared with Equals.
            if (identifier.Definition != null)
            {
                return identifier.Definition.Equals(searchedObject);
            }

            return false;
        }

        /// <summary>
        /// Returns a value indicating whether the identifier was searched. (searchedObject wasn't IClassBase type.)
        /// </summary>
        /// <param name="expression"></param>
        /// <param name="identifier"></param>
        /// <param name="searchedObject"></param>
        /// <param name="checkDefinition"></param>
        /// <returns></returns>
        protected virtual bool IsSearchedIdentifier(IExpression expression, IIdentifier identifier, object searchedObject, bool checkDefinition)
        {
            // This form also takes the expression, so a method group can be narrowed to the
            // overload that the call actually selects.
            if (checkDefinition)
            {
                if (identifier.Definition == null)
                {
                    return false;
                }
            }

            // A non-null MethodCollection stops the comparison here and never falls through to the
            // other kinds.
            var methods = identifier.Definition as MethodCollection;
            if (methods != null)
            {
                // For an invocation, OverloadResolution picks one method from the group using the
                // second inner expression. The match must be that exact method.
                if (expression.ExpressionType.Equals(ExpressionType.Invocation))
                {
                    // For example, with Foo(int) and Foo(string) in the group, searching for
                    // Foo(string), and the call Foo(1): resolution returns Foo(int), so the result
                    // is false.
                    var method = OverloadResolution.ApplicableFunctionMethod(methods, expression.InnerExpressions[1]);
                    if (method != null)
                    {
                        return method.Equals(searchedObject);
                    }

                    // If no overload applies, the result is false even when another overload
                    // equals the searched object.
                    return false;
                }

                // Outside an invocation, such as a method-group reference, any overload in the
                // group counts.
                return this.IsSearchedMethod(methods, searchedObject);
            }

            // The remaining kinds follow the same order as in the overload without an expression.
            if (this.CheckIfSearchedIdentifier(identifier, searchedObject))
            {
                return true;
            }

            if (identifier.Definition != null)
            {
                return identifier.Definition.Equals(searchedObject);
            }

            return false;
        }

        /// <summary>
        /// Checks if the identifier is searched
        /// </summary>
        /// <param name="identifier"></param>
        /// <param name="searchedObject"></param>
        /// <returns></returns>
        private bool CheckIfSearchedIdentifier(IIdentifier identifier, object searchedObject)
        {
            // A null definition cannot match.
            if (identifier.Definition == null)
            {
                return false;
            }

            // The collection kinds are tried in this order. The first one the definition belongs
            // to decides the result, and later kinds are never consulted.
            var properties = identifier.Definition as PropertyCollection;
            if (properties != null)
            {
                return this.IsSearchedProperty(properties, searchedObject);
            }

            var indexers = identifier.Definition as IndexerCollection;
            if (indexers != null)
            {
                return this.IsSearchedIndexer(indexers, searchedObject);
            }

            var fields = identifier.Definition as FieldCollection;
            if (fields != null)
            {
                return this.IsSearchedField(fields, searchedObject);
            }

            var constants = identifier.Definition as ConstantCollection;
            if (constants != null)
            {
                return this.IsSearchedConstant(constants, searchedObject);
            }

            var events = identifier.Definition as EventCollection;
            if (events != null)
            {
                return this.IsSearchedEvent(events, searchedObject);
            }

            var operators = identifier.Definition as OperatorCollection;
            if (operators != null)
            {
                return this.IsSearchedOperator(operators, searchedObject);
            }

            // Class bases also need a name check, so the identifier is passed along.
            var classBases = identifier.Definition as ClassBaseCollection;
            if (classBases != null)
            {
                return this.IsSearchedClassBase(identifier, classBases, searchedObject);
            }

            // An ArrayList is scanned for ExpressionResult entries. Other entries are skipped.
            if (identifier.Definition is ArrayList)
            {
                var arrayList = identifier.Definition as ArrayList;
                for (int i = 0, l = arrayList.Count; i < l; i++)
                {
                    var obj = arrayList[i] as ExpressionResult;
                    if (obj != null)
                    {
                        // A direct match is recorded on the entry with Set(), so this check
                        // changes the matching result as well as reporting it.
                        if (obj.Value.Equals(searchedObject))
                        {
                            obj.Set();
                            return true;
                        }
                        else
                        {
                            // When the entry holds a method group that contains the searched
                            // object, Set receives the searched object twice, and the scan stops
                            // at that first match.
                            if (obj.Value is MethodCollection)
                            {
                                if (this.IsSearchedMethod((MethodCollection)obj.Value, searchedObject))
                                {
                                    obj.Set(searchedObject, searchedObject);
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            // An empty list, or one with no matching entry, falls through to false.
            return false;
        }

        /// <summary>
        /// Checks whether one of the methods is the searched object.
        /// </summary>
        /// <param name="methods"></param>
        /// <param name="searchedObject"></param>
        /// <returns></returns>
        private bool IsSearchedMethod(MethodCollection methods, object searchedObject)
        {
            // This is a linear scan using Equals. The first equal method returns true, and an
            // empty collection gives false.
            for (int i = 0, l = methods.Count; i < l; i++)
            {
                if (methods[i].Equals(searchedObject))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks whether one of the properties is the searched object.
        /// </summary>
        /// <param name="properties"></param>
        /// <param name="searchedObject"></param>
        /// <returns></returns>
        private bool IsSearchedProperty(PropertyCollection properties, object searchedObject)
        {
            // The scan works the same way as for methods: the first equal property wins, and an
            // empty collection gives false.
            for (int i = 0, l = properties.Count; i < l; i++)
            {
                if (properties[i].Equals(searchedObject))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks whether one of the indexers is the searched object.
        /// </summary>
        /// <param name="indexers"></param>
        /// <param name="searchedObject"></param>
        /// <returns></returns>
        private bool IsSearchedIndexer(IndexerCollection indexers, object searchedObject)
        {
            // Indexers are compared one by one with Equals, and there is no overload selection.
            for (int i = 0, l = indexers.Count; i < l; i++)
            {
                if (indexers[i].Equals(searchedObject))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks whether one of the fields is the searched object.
        /// </summary>
        /// <param name="fields"></param>
        /// <param name="searchedObject"></param>
        /// <returns></returns>
        private bool IsSearchedField(FieldCollection fields, object searchedObject)
        {
            // The first field that equals the searched object ends the scan.
            for (int i = 0, l = fields.Count; i < l; i++)
            {
                if (fields[i].Equals(searchedObject))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks whether one of the constants is the searched object.
        /// </summary>
        /// <param name="constants"></param>
        /// <param name="searchedObject"></param>
        /// <returns></returns>
        private bool IsSearchedConstant(ConstantCollection constants, object searchedObject)
        {
            // Constants are compared with Equals in collection order.
            for (int i = 0, l = constants.Count; i < l; i++)
            {
                if (constants[i].Equals(searchedObject))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks whether one of the events is the searched object.
        /// </summary>
        /// <param name="events"></param>
        /// <param name="searchedObject"></param>
        /// <returns></returns>
        private bool IsSearchedEvent(EventCollection events, object searchedObject)
        {
            // The first equal event returns true, and no match gives false.
            for (int i = 0, l = events.Count; i < l; i++)
            {
                if (events[i].Equals(searchedObject))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks whether one of the operators is the searched object.
        /// </summary>
        /// <param name="operators"></param>
        /// <param name="searchedObject"></param>
        /// <returns></returns>
        private bool IsSearchedOperator(OperatorCollection operators, object searchedObject)
        {
            // Operators are compared with Equals, without regard to operand types.
            for (int i = 0, l = operators.Count; i < l; i++)
            {
                if (operators[i].Equals(searchedObject))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks whether one of the class bases is the searched object and matches the identifier name.
        /// </summary>
        /// <param name="identifier"></param>
        /// <param name="classBases"></param>
        /// <param name="searchedObject"></param>
        /// <returns></returns>
        private bool IsSearchedClassBase(IIdentifier identifier, ClassBaseCollection classBases, object searchedObject)
        {
            // The name to compare is the fully qualified name for type identifiers and the plain
            // name otherwise. A leading "global." prefix is removed only when text follows it, so
            // "global.System.String" becomes "System.String".
            string fullName = (identifier as ITypeIdentifier) != null ? ((ITypeIdentifier)identifier).FullyQualifiedName : identifier.Name;
            if (fullName != null)
            {
                if (fullName.Length > "global.".Length)
                {
                    if (fullName.StartsWith("global.", StringComparison.Ordinal))
                    {
                        fullName = fullName.Substring("global.".Length);
                    }
                }
            }

            // Matching defaults to case-sensitive when the namespace declaration, its file or its
            // project is missing.
            var caseSensitive = true;

            if (this._currentTypeNamespaceDeclaration != null)
            {
                if (this._currentTypeNamespaceDeclaration.ProjectFile != null)
                {
                    if (this._currentTypeNamespaceDeclaration.ProjectFile.Project != null)
                    {
                        caseSensitive = this._currentTypeNamespaceDeclaration.ProjectFile.Project.CaseSensitive;
                    }
                }
            }

            // A candidate counts only if it equals the searched object and its fully qualified
            // name also matches what was written. A null written name never matches.
            for (int i = 0, l = classBases.Count; i < l; i++)
            {
                var item = classBases[i];
                if (item.Equals(searchedObject))
                {
                    if (fullName != null)
                    {
                        if (item.FullyQualifiedName != null)
                        {
                            if (caseSensitive)
                            {
                                // An exact ordinal match of the full names is enough.
                                if (item.FullyQualifiedName.Equals(fullName))
                                {
                                    return true;
                                }

                                // The helper is disposed in the finally block even if the lookup
                                // throws.
                                var classHelper = new ClassHelper();
                                try
                                {
                                    // The System.Attribute class is looked up again for each
                                    // candidate that fails the exact match.
                                    var att = ((IParserService)ServiceManager.Services.GetService(typeof(IParserService))).GetSystemClass(IdentifierResolver._SYSTEMATTRIBUTE, caseSensitive);
                                    if (att != null)
                                    {
                                        // This permits attribute shorthand. If the candidate
                                        // derives from System.Attribute and its name ends with
                                        // "Attribute", the suffix is dropped before comparing, so
                                        // "Ns.ObsoleteAttribute" matches the written
                                        // "Ns.Obsolete".
                                        if (classHelper.IsInheritedFrom(item as IClassInterface, att))
                                        {
                                            if (item.FullyQualifiedName.EndsWith(IdentifierResolver._CURRENTATTRIBUTENAME, StringComparison.Ordinal))
                                            {
                                                if (item.FullyQualifiedName.Substring(0, item.FullyQualifiedName.Length - IdentifierResolver._CURRENTATTRIBUTENAME.Length).Equals(fullName))
                                                {
                                                    return true;
                                                }
                                            }
                                        }
                                    }
                                }

                                finally
                                {
                                    if (classHelper != null) classHelper.Dispose();
                                }
                            }
                            else
                            {
                                // Without case sensitivity, both names are lowercased and
                                // compared. This path has no attribute-shorthand rule.
                                if (item.FullyQualifiedName != null && fullName != null)
                                {
                                    if (item.FullyQualifiedName.ToLower().Equals(fullName.ToLower()))
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // No candidate both equal to the searched object and matching by name gives false.
            return false;
        }

        /// <summary>
        /// Searches the definition of a type identifier.
        /// </summary>
        /// <param name="namespaceDeclaration"></param>
        /// <param name="type"></param>
        /// <param name="identifier"></param>
        protected void SearchTypeIdentifier(INamespaceDeclaration namespaceDeclaration, IType type, IIdentifier identifier)
        {
            // namespaceDeclaration, its Unit and the Unit's Project are dereferenced here, so all
            // three must be non-null before any later check runs.
            var unit = namespaceDeclaration.Unit;
            var project = unit.Project;
            var caseSensitive = project.CaseSensitive;

            // Candidates are collected in lookup order. That order matters to the enclosing-type
            // filter further down.
            var classBaseCollection = new ClassBaseCollection();

            // An identifier that already has a definition is left unchanged.
            if (identifier.Definition == null)
            {
                if (namespaceDeclaration.Unit != null)
                {
                    if (namespaceDeclaration.Unit.NamespaceDeclarations != null)
                    {
                        if (namespaceDeclaration.Unit.NamespaceDeclarations.Count > 0)
                        {
                            // Using aliases are checked first, in the unit's first namespace
                            // declaration and then in the given one if it differs. A hit stores
                            // the alias as the definition and ends the search.
                            var firstNamespaceDeclaration = namespaceDeclaration.Unit.NamespaceDeclarations[0];
                            if (IdentifierResolver.TryResolveUsingAlias(firstNamespaceDeclaration, identifier, caseSensitive))
                            {
                                return;
                            }

                            if (firstNamespaceDeclaration != namespaceDeclaration)
                            {
                                if (IdentifierResolver.TryResolveUsingAlias(namespaceDeclaration, identifier, caseSensitive))
                                {
                                    return;
                                }
                            }
                        }
                    }
                }

                // lastClass is the current type viewed as a class or interface, and parentClass is
                // the type that encloses it. Either can be null.
                var lastClass = type as IClassInterface;
                var parentClass = type != null ? type.Parent as IClassInterface : null;
                var typeIdentifier = identifier as ITypeIdentifier;
                if (typeIdentifier != null)
                {
                    var parser = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

                    // The search goes on when the identifier is flagged as a class or when its
                    // name is not an existing namespace. A namespace name without the Class flag
                    // gets no definition here.
                    if (((identifier.Type & IdentifierType.Class) == IdentifierType.Class)
                        || !parser.NamespaceExists(typeIdentifier.FullyQualifiedName, project, caseSensitive))
                    {
                        var fullName = string.Empty;
                        IClassBase classBase = null;
                        var searchName = typeIdentifier.FullyQualifiedName;

                        // Inside a class, the name plus "Attribute" is also tried when the class
                        // derives from System.Attribute or the identifier belongs to an attribute.
                        // "Obsolete" is therefore tried as "ObsoleteAttribute", at namespace level
                        // and qualified by the enclosing class.
                        if (type is IClass)
                        {
                            var classHelper = new ClassHelper();
                            try
                            {
                                var att = parser.GetSystemClass(IdentifierResolver._SYSTEMATTRIBUTE, caseSensitive);
                                if ((att != null && classHelper.IsInheritedFrom(lastClass, att))
                                    || identifier.Parent is IAttribute)
                                {
                                    var fqAttribute = string.Concat(searchName, IdentifierResolver._CURRENTATTRIBUTENAME);
                                    classBase = namespaceDeclaration.SearchNamespaceMember(fqAttribute, caseSensitive, false);
                                    classBaseCollection.Add(classBase);
                                    if (lastClass != null)
                                    {
                                        if (parentClass != null)
                                        {
                                            fullName = unit.GetFullQualifiedMemberName(parentClass, fqAttribute);
                                            classBase = namespaceDeclaration.SearchNamespaceMember(fullName, caseSensitive, false);
                                            classBaseCollection.Add(classBase);
                                        }
                                    }
                                }
                            }

                            finally
                            {
                                if (classHelper != null) classHelper.Dispose();
                            }
                        }
                        else if (identifier.Parent is IAttribute)
                        {
                            // Outside a class, only the attribute-usage case adds the suffixed
                            // lookup.
                            var fqAttribute = string.Concat(searchName, IdentifierResolver._CURRENTATTRIBUTENAME);
                            classBase = namespaceDeclaration.SearchNamespaceMember(fqAttribute, caseSensitive, false);
                            classBaseCollection.Add(classBase);
                        }

                        // Next come the project class with that name and the system class with
                        // that name.
                        classBase = parser.GetClass(project != null ? project.Name : null, searchName, caseSensitive);
                        classBaseCollection.Add(classBase);

                        classBase = parser.GetSystemClass(searchName, caseSensitive);
                        classBaseCollection.Add(classBase);

                        // A name matching one of the current class's type parameters ends the
                        // search at once. The parameter is added after the candidates already
                        // collected, and the whole set is stored. string.Compare ignores case when
                        // the project is not case-sensitive.
                        if (lastClass != null)
                        {
                            if (lastClass.TypeParameters != null)
                            {
                                var typeParameters = lastClass.TypeParameters;
                                for (int i = 0, l = typeParameters.Count; i < l; i++)
                                {
                                    var typeParameter = typeParameters[i];
                                    if (string.Compare(typeParameter.Name, searchName, !caseSensitive) == 0)
                                    {
                                        classBaseCollection.Add(typeParameter);
                                        IdentifierResolver.FillIdentifierWithClassBase(classBaseCollection, identifier);
                                        return;
                                    }
                                }
                            }
                        }

                        // A lookup as a member of the current class runs only when the last lookup
                        // returned null and the collection is still empty.
                        if (classBase == null)
                        {
                            if (classBaseCollection.Count == 0)
                            {
                                if (lastClass != null)
                                {
                                    fullName = unit.GetFullQualifiedMemberName(lastClass, searchName);
                                    classBase = namespaceDeclaration.SearchNamespaceMember(fullName, caseSensitive, false);
                                    classBaseCollection.Add(classBase);
                                }
                            }
                        }

                        // The same fallback, qualified by the enclosing class, runs under the same
                        // condition.
                        if (classBase == null)
                        {
                            if (classBaseCollection.Count == 0)
                            {
                                if (parentClass != null)
                                {
                                    fullName = unit.GetFullQualifiedMemberName(parentClass, searchName);
                                    classBase = namespaceDeclaration.SearchNamespaceMember(fullName, caseSensitive, false);
                                    classBaseCollection.Add(classBase);
                                }
                            }
                        }

                        // Visual Basic projects also try the name under the parser's global
                        // namespace through ResolveTypeByName.
                        if (unit.Project.Language.Equals(ProjectLanguage.VisualBasic))
                        {
                            fullName = parser.GlobalNamespace + "." + searchName;
                            classBase = parser.ResolveTypeByName(project != null ? project.Name : null, fullName);
                            classBaseCollection.Add(classBase);
                        }

                        // The plain name is always looked up in the namespace as well.
                        classBase = namespaceDeclaration.SearchNamespaceMember(searchName, caseSensitive, false);
                        classBaseCollection.Add(classBase);

                        if (lastClass != null)
                        {
                            // UpdateBaseClasses refreshes BaseClasses before the walk. Each step
                            // then follows only BaseClasses[0] and looks the name up as a member
                            // of that base, so nested types inherited from a first-base chain are
                            // found.
                            if (lastClass.BaseTypes.Count > 0)
                            {
                                parser.UpdateBaseClasses(lastClass, caseSensitive);

                                var currentType = lastClass;
                                while (currentType != null && currentType.BaseClasses != null && currentType.BaseClasses.Count > 0)
                                {
                                    currentType = currentType.BaseClasses[0];
                                    fullName = unit.GetFullQualifiedMemberName(currentType, searchName);
                                    classBase = namespaceDeclaration.SearchNamespaceMember(fullName, caseSensitive, false);
                                    classBaseCollection.Add(classBase);
                                }
                            }
                        }

                        // If any candidate is the current type or one of its enclosing types
                        // (found by following Parent), the collection is reduced to that one
                        // candidate. The earliest such candidate in collection order wins; for
                        // example, "Outer" written inside Outer.Inner resolves to Outer alone.
                        if (classBaseCollection != null)
                        {
                            var found = false;

                            for (int j = 0, l = classBaseCollection.Count; j < l; j++)
                            {
                                var baseClass = classBaseCollection[j];
                                var currentType = type;
                                while (currentType != null)
                                {
                                    if (baseClass == currentType)
                                    {
                                        classBaseCollection.Clear();
                                        classBaseCollection.Add(baseClass);
                                        found = true;
                                        break;
                                    }

                                    currentType = currentType.Parent;
                                }

                                if (found)
                                {
                                    break;
                                }
                            }
                        }

                        // The identifier receives the candidates only when there is at least one.
                        // Otherwise its definition stays null.
                        IdentifierResolver.FillIdentifierWithClassBase(classBaseCollection, identifier);
                    }
                }
                else
                {
                    // For a non-type identifier, the plain name is looked up in the namespace and
                    // then qualified by the enclosing class.
                    var fullName = string.Empty;
                    IClassBase classBase = null;
                    var searchName = identifier.Name;

                    classBase = namespaceDeclaration.SearchNamespaceMember(searchName, caseSensitive, false);
                    classBaseCollection.Add(classBase);

                    // type.Parent is read directly, so this branch needs a non-null current type.
                    if (type.Parent != null)
                    {
                        if (parentClass != null)
                        {
                            fullName = unit.GetFullQualifiedMemberName(parentClass, searchName);
                            classBase = namespaceDeclaration.SearchNamespaceMember(fullName, caseSensitive, false);
                            classBaseCollection.Add(classBase);
                        }
                    }

                    // The identifier gets a definition only if one of the two lookups produced a
                    // candidate.
                    IdentifierResolver.FillIdentifierWithClassBase(classBaseCollection, identifier);
                }
            }
        }

        /// <summary>
        /// Checks whether the namespace usings contains the searched identifier as an alias.
        /// </summary>
        /// <param name="namespaceDeclaration"></param>
        /// <param name="identifier"></param>
        /// <param name="caseSensitive"></param>
        /// <returns></returns>
        internal static bool TryResolveUsingAlias(INamespaceDeclaration namespaceDeclaration, IIdentifier identifier, bool caseSensitive)
        {
            // A null declaration or a missing using list means no alias applies.
            if (namespaceDeclaration != null)
            {
                var usings = namespaceDeclaration.Using;
                if (usings != null)
                {
                    // The alias is searched by the identifier's plain name, with the project's
                    // case rule.
                    var inMemberAlias = usings.SearchAlias(identifier.Name, caseSensitive);
                    if (inMemberAlias != null)
                    {
                        if (inMemberAlias.DeclarationIdentifiers != null)
                        {
                            // The identifier is bound to the alias only if it is not one of the
                            // alias's own declaration identifiers. A null DeclarationIdentifiers
                            // list also gives false.
                            if (inMemberAlias.DeclarationIdentifiers.IndexOf(identifier) == -1)
                            {
                                // The alias object itself becomes the definition, and no
                                // class-base collection is built.
                                identifier.Definition = inMemberAlias;

                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Fills an identifier with a class base collection.
        /// </summary>
        /// <param name="classBaseCollection"></param>
        /// <param name="identifier"></param>
        private static void FillIdentifierWithClassBase(ClassBaseCollection classBaseCollection, IIdentifier identifier)
        {
            // An empty or null collection leaves both Type and Definition unchanged. A non-empty
            // one marks the identifier as a class and stores the whole collection, even if it
            // holds several candidates.
            if (classBaseCollection != null)
            {
                if (classBaseCollection.Count > 0)
                {
                    identifier.Type = IdentifierType.Class;
                    identifier.Definition = classBaseCollection;
                }
            }
        }
    }
}
