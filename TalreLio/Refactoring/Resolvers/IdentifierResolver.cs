using System;
using System.Diagnostics;
using System.Collections;
using System.Globalization;

using ExpressionEvaluation;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Refactoring.ExpressionEvaluator;
using TalreLio.Refactoring.Utils;

namespace TalreLio.Refactoring.Resolvers
{
	public abstract class IdentifierResolver
	{
		private const String systemAttributeClass = "System.Attribute";
		private const String systemAttribute = "Attribute";
		private const String fqn = "{0}.{1}";
		private const String cannotResolveExpression = "Cannot resolve the expression: {0}";

		protected INamespaceDeclaration _currentTypeNamespaceDeclaration;
		protected IClassBase _currentType;
		protected object _currentResolvedObject;
		protected object _searchedObject;

		#region ResolveIdentifier

		/// <summary>
		/// Resolves the identifier.
		/// </summary>
		/// <param name="identifier">The identifier.</param>
		/// <returns>true, if the resolve was successfully</returns>
		public abstract bool ResolveIdentifier(IIdentifier identifier);

		/// <summary>
		/// Resolves the identifier.
		/// </summary>
		/// <param name="identifier">The identifier.</param>
		/// <returns>true, if the resolve was successfully</returns>
		public bool ResolveTypeIdentifierWithoutValidation(IIdentifier identifier)
		{
			SearchTypeIdentifier(_currentTypeNamespaceDeclaration, _currentType, identifier);

			// Reports only whether the search set a definition. Unlike ResolveTypeIdentifier, it
			// never compares against the searched object.
			return identifier.Definition != null;
		}

		/// <summary>
		/// Resolves the identifier in an expression.
		/// </summary>
		/// <param name="identifier">The identifier.</param>
		/// <param name="expression">The expression.</param>
		/// <returns>true, if the resolve was successfully</returns>
		public virtual bool ResolveIdentifierFromExpression(IIdentifier identifier, IExpression expression)
		{
			return ResolveIdentifierFromExpression(identifier, expression, false);
		}

		/// <summary>
		/// Resolves the identifier in an expression.
		/// </summary>
		/// <param name="identifier">The identifier.</param>
		/// <param name="expression">The expression.</param>
		/// <param name="isReadOnly">if set to <c>true</c> the resolver works at readonly mode.</param>
		/// <returns>true, if the resolve was successfully</returns>
		public virtual bool ResolveIdentifierFromExpression(IIdentifier identifier, IExpression expression, bool isReadOnly)
		{
			// Cleared first so a definition left over from an earlier resolve cannot be taken as
			// this call's result, and so the checks below see only what this evaluation produces.
			identifier.Definition = null;

			try
			{
				if (expression == null)
				{
					Debug.Assert(false);
					return false;
				}

				if (identifier is ITypeIdentifier)
				{
					// Type identifiers that are referenced names or namespaces skip expression
					// evaluation. They are resolved through the type and alias search instead.
					if ((identifier.Type & IdentifierType.ReferencedName) == IdentifierType.ReferencedName ||
						(identifier.Type & IdentifierType.Namespace) == IdentifierType.Namespace)
					{
						return ResolveTypeIdentifier(identifier);
					}
				}

				bool caseSensitive = expression.ProjectFile.Project.CaseSensitive;

				IExpression topParent = expression.Parent as IExpression;
				IExpression topParentTwo = null;
				// A literal is evaluated alone, because climbing its parents gives it no extra
				// context.
				if (expression.ExpressionType == ExpressionType.Literal)
				{
					ExpressionEvaluator.ExpressionEvaluator.Evaluate(expression, caseSensitive);
				}
				else if (topParent != null)
				{
					topParentTwo = topParent.Parent as IExpression;
					// Climbs from the expression's parent to the outermost expression that still
					// sits below a Body or Operator node. The whole chain is then evaluated from
					// its start. In a.b.c, for example, c is resolved in the context of a.b rather
					// than on its own.
					// An argument is evaluated on its own: a call evaluates its arguments only
					// to choose between overloads.
					while (topParentTwo != null &&
						(topParentTwo.ExpressionType != ExpressionType.Body &&
						 topParentTwo.ExpressionType != ExpressionType.Operator &&
						 topParentTwo.ExpressionType != ExpressionType.Argument))
					{
						topParent = topParentTwo;
						topParentTwo = topParent.Parent as IExpression;
					}

					// The evaluation runs on the outermost chain found above, not on the
					// expression itself.
					ExpressionEvaluator.ExpressionEvaluator.Evaluate(topParent, caseSensitive);
				}
				else
				{
					ExpressionEvaluator.ExpressionEvaluator.Evaluate(expression, caseSensitive);
				}

				// In read-only mode, a resolved identifier that is the assignment target gets its
				// IsAssigned flag cleared on the definition. This is the only place the method
				// changes the definition itself.
				if (isReadOnly)
				{
					// modifiers

					if (identifier.Definition != null)
					{
						topParent = expression.Parent as IExpression;
						IExpression topParentExpression = expression;
						// Walks up to the nearest assignment operator and keeps the child directly
						// under it. That child tells whether the identifier is on the left or the
						// right side.
						while (topParent != null &&
							topParent.ExpressionType != ExpressionType.Assignment)
						{
							topParentExpression = topParent;
							topParent = topParent.Parent as IExpression;
						}

						if (topParent != null)
						{
							// check the first move: must be on the left side
							if (topParent.InnerExpressions[0].Equals(topParentExpression))
							{
								// update the assigned modifier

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
				// checkDefinition is true, so an identifier the evaluation left unresolved always
				// yields false.
				return IsSearchedIdentifier(identifier, _searchedObject, true);
        }
        catch (Exception err)
        {
          // Any exception is logged through the handled-exception service, and the method then
          // returns false rather than throwing.
          IHandledExceptionService service = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
          service.LogExceptionHandler(err);
        }

        return false;
		}

		/// <summary>
		/// Resolves identifier type.
		/// </summary>
		/// <param name="identifier">The identifier.</param>
		/// <returns>true, if the resolve was successfully</returns>
		protected bool ResolveTypeIdentifier(IIdentifier identifier)
		{
      try
      {
        SearchTypeIdentifier(_currentTypeNamespaceDeclaration, _currentType, identifier);

        // A match needs both a resolved definition and equality with the searched object or
        // membership of it.
        return IsSearchedIdentifier(identifier, _searchedObject, true);
      }
      catch (Exception err)
      {
        IHandledExceptionService service = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
        service.LogExceptionHandler(err);
      }

      return false;
		}

		/// <summary>
		/// Raises the error.
		/// </summary>
		/// <param name="identifierName">Name of the identifier.</param>
		/// <param name="err">The err.</param>
		protected void RaiseError(String identifierName, Exception err)
		{
			RaiseError(null, identifierName, err);
		}

		/// <summary>
		/// Raises the error.
		/// </summary>
		/// <param name="expression">The expression exception.</param>
		/// <param name="identifierName">Name of the identifier.</param>
		/// <param name="err">The err.</param>
		protected void RaiseError(IExpression expression, String identifierName, Exception err)
		{
			IHandledExceptionService service = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

			// An ExpressionException is logged unchanged. Any other error is wrapped in a message
			// that carries the identifier name and, when an expression is given, its file, start
			// line and start column.
			if (err is ExpressionException)
			{
				service.LogExceptionHandler(err);
				return;
			}
			
			String err2 = String.Empty;
			if (expression == null)
			{
				err2 = String.Format(CultureInfo.CurrentUICulture, "error: during resolving the identifier '{0}', {1}", identifierName, err.ToString());
			}
			else
			{
				err2 = String.Format(CultureInfo.CurrentUICulture, "error: during resolving the identifier '{0}', {1} at {2}, line {3}, col {4}",
					identifierName, err.ToString(), expression.ProjectFile.FullName, expression.Region.StartLine, expression.Region.StartColumn);
			}

			service.LogExceptionHandler(new Exception(err2));
		}

		/// <summary>
		/// Determines whether the specified identifier is the searched identifier.
		/// </summary>
		/// <param name="identifier">The identifier.</param>
		/// <param name="searchedObject">The searched object.</param>
		/// <returns>
		///   <c>true</c> if the specified identifier is searched identifier; otherwise, <c>false</c>.
		/// </returns>
		public bool IsSearchedIdentifier(IIdentifier identifier, object searchedObject)
		{
			return IsSearchedIdentifier(identifier, searchedObject, true);
		}

		/// <summary>
		/// Determines whether the specified identifier is the searched identifier.
		/// </summary>
		/// <param name="identifier">The identifier.</param>
		/// <param name="searchedObject">The searched object.</param>
		/// <param name="checkDefinition">if set to <c>true</c> checks the definition.</param>
		/// <returns>
		///   <c>true</c> if the specified identifier is searched identifier; otherwise, <c>false</c>.
		/// </returns>
		protected virtual bool IsSearchedIdentifier(IIdentifier identifier, object searchedObject, bool checkDefinition)
		{
			if (checkDefinition)
			{
				if (identifier.Definition == null)
					return false;
			}

			// first: check if 'searchedObject' is a method and if definition is a method collection
			MethodCollection methodCollection = identifier.Definition as MethodCollection;
			// A method group matches when any overload equals the searched object. This check runs
			// before the other collection kinds.
			if (methodCollection != null)
			{
				return IsInCollection(methodCollection, searchedObject);
			}
			// check for dominant object types first 
			if (IsSearchedIdentifierInternal(identifier, searchedObject))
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
		/// Determines whether the specified identifier is the searched identifier.
		/// </summary>
		/// <param name="expression">The expression.</param>
		/// <param name="identifier">The identifier.</param>
		/// <param name="searchedObject">The searched object.</param>
		/// <param name="checkDefinition">if set to <c>true</c> checks the definition.</param>
		/// <returns>
		///   <c>true</c> if the specified identifier is searched identifier; otherwise, <c>false</c>.
		/// </returns>
		protected virtual bool IsSearchedIdentifier(IExpression expression, IIdentifier identifier, object searchedObject, bool checkDefinition)
		{
			if (checkDefinition)
			{
				if (identifier.Definition == null)
					return false;
			}

			// first: check if 'searchedObject' is a method and if definition is a method collection
			MethodCollection methodCollection = identifier.Definition as MethodCollection;
			if (methodCollection != null)
			{
				// For a collection initialization, only the overload chosen by overload resolution
				// on InnerExpressions[1] may match. If no overload applies, the result is false,
				// even when the searched method is in the group.
				if (expression.ExpressionType == ExpressionType.CollectionInitializer)
				{
					IMethod method = OverloadResolution.ApplicableFunctionMethod(methodCollection, expression.InnerExpressions[1]);
					if (method != null)
					{
						return method.Equals(searchedObject);
					}
					return false;
				}
				else
				{
					return IsInCollection(methodCollection, searchedObject);
				}
			}
			// check for dominant object types first 
			if (IsSearchedIdentifierInternal(identifier, searchedObject))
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
		/// Handles definitions that are collections of members. Each kind matches when one of its
		/// elements equals the searched object.
		/// </summary>
		private bool IsSearchedIdentifierInternal(IIdentifier identifier, object searchedObject)
		{
			if (identifier.Definition == null)
				return false;

			if (identifier.Definition is PropertyCollection)
			{
				return IsInCollection((PropertyCollection)identifier.Definition, searchedObject);
			}
			if (identifier.Definition is IndexerCollection)
			{
				return IsInCollection((IndexerCollection)identifier.Definition, searchedObject);
			}
			else if (identifier.Definition is FieldCollection)
			{
				return IsInCollection((FieldCollection)identifier.Definition, searchedObject);
			}
			else if (identifier.Definition is ConstantCollection)
			{
				return IsInCollection((ConstantCollection)identifier.Definition, searchedObject);
			}
			else if (identifier.Definition is EventCollection)
			{
				return IsInCollection((EventCollection)identifier.Definition, searchedObject);
			}
			else if (identifier.Definition is OperatorCollection)
			{
				return IsInCollection((OperatorCollection)identifier.Definition, searchedObject);
			}
			else if (identifier.Definition is ClassBaseCollection)
			{
				// workaround for the first identifier
				return IsInCollection(identifier, (ClassBaseCollection)identifier.Definition, searchedObject);
			}
			else if (identifier.Definition is ArrayList)
			{
				// assignment operator
				ArrayList definitions = (ArrayList)identifier.Definition;

				// An ArrayList definition holds ExpressionResult entries. Non-result entries are
				// skipped. On a direct match the entry is marked with Set(). A match found inside
				// a method group records the searched object as the chosen value.
				for (int i = 0, count = definitions.Count; i < count; i++)
				{
					ExpressionResult result = definitions[i] as ExpressionResult;
					if (result != null)
					{
						if (result.Value.Equals(searchedObject))
						{
							result.Set();
							return true;
						}
						else if (result.Value is MethodCollection)
						{
							if (IsInCollection((MethodCollection)result.Value, searchedObject))
							{
								result.Set(searchedObject, searchedObject);
								return true;
							}
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Determines whether the specified method collection is in collection.
		/// </summary>
		/// <param name="methodCollection">The method collection.</param>
		/// <param name="searchedObject">The searched object.</param>
		/// <returns>
		///   <c>true</c> if the specified method collection is in collection; otherwise, <c>false</c>.
		/// </returns>
		private bool IsInCollection(MethodCollection methodCollection, object searchedObject)
		{
			for (int i = 0, count = methodCollection.Count; i < count; i++)
			{
				if (methodCollection[i].Equals(searchedObject))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Determines whether the specified property collection is in collection.
		/// </summary>
		/// <param name="propertyCollection">The property collection.</param>
		/// <param name="searchedObject">The searched object.</param>
		/// <returns>
		///   <c>true</c> if the specified property collection is in collection; otherwise, <c>false</c>.
		/// </returns>
		private bool IsInCollection(PropertyCollection propertyCollection, object searchedObject)
		{
			for (int i = 0, count = propertyCollection.Count; i < count; i++)
			{
				if (propertyCollection[i].Equals(searchedObject))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Determines whether the specified indexer collection is in collection.
		/// </summary>
		/// <param name="indexerCollection">The indexer collection.</param>
		/// <param name="searchedObject">The searched object.</param>
		/// <returns>
		///   <c>true</c> if the specified indexer collection is in collection; otherwise, <c>false</c>.
		/// </returns>
		private bool IsInCollection(IndexerCollection indexerCollection, object searchedObject)
		{
			for (int i = 0, count = indexerCollection.Count; i < count; i++)
			{
				if (indexerCollection[i].Equals(searchedObject))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Determines whether the specified field collection is in collection.
		/// </summary>
		/// <param name="fieldCollection">The field collection.</param>
		/// <param name="searchedObject">The searched object.</param>
		/// <returns>
		///   <c>true</c> if the specified field collection is in collection; otherwise, <c>false</c>.
		/// </returns>
		private bool IsInCollection(FieldCollection fieldCollection, object searchedObject)
		{
			for (int i = 0, count = fieldCollection.Count; i < count; i++)
			{
				if (fieldCollection[i].Equals(searchedObject))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Determines whether the specified constant collection is in collection.
		/// </summary>
		/// <param name="constantCollection">The constant collection.</param>
		/// <param name="searchedObject">The searched object.</param>
		/// <returns>
		///   <c>true</c> if the specified constant collection is in collection; otherwise, <c>false</c>.
		/// </returns>
		private bool IsInCollection(ConstantCollection constantCollection, object searchedObject)
		{
			for (int i = 0, count = constantCollection.Count; i < count; i++)
			{
				if (constantCollection[i].Equals(searchedObject))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Determines whether the specified event collection is in collection.
		/// </summary>
		/// <param name="eventCollection">The event collection.</param>
		/// <param name="searchedObject">The searched object.</param>
		/// <returns>
		///   <c>true</c> if the specified event collection is in collection; otherwise, <c>false</c>.
		/// </returns>
		private bool IsInCollection(EventCollection eventCollection, object searchedObject)
		{
			for (int i = 0, count = eventCollection.Count; i < count; i++)
			{
				if (eventCollection[i].Equals(searchedObject))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Determines whether the specified operator collection is in collection.
		/// </summary>
		/// <param name="operatorCollection">The operator collection.</param>
		/// <param name="searchedObject">The searched object.</param>
		/// <returns>
		///   <c>true</c> if the specified operator collection is in collection; otherwise, <c>false</c>.
		/// </returns>
		private bool IsInCollection(OperatorCollection operatorCollection, object searchedObject)
		{
			for (int i = 0, count = operatorCollection.Count; i < count; i++)
			{
				if (operatorCollection[i].Equals(searchedObject))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Determines whether the specified identifier is in collection.
		/// </summary>
		/// <param name="identifier">The identifier.</param>
		/// <param name="classes">The collection.</param>
		/// <param name="searchedObject">The searched object.</param>
		/// <returns>
		///   <c>true</c> if the specified identifier is in collection; otherwise, <c>false</c>.
		/// </returns>
		private bool IsInCollection(IIdentifier identifier, ClassBaseCollection classes, object searchedObject)
		{
			// A class in the candidate list counts only when it equals the searched object and its
			// full name matches the name written in the source. Equality alone is not enough.
			ITypeIdentifier typeIdentifier = identifier as ITypeIdentifier;
			String identifierFullName = typeIdentifier != null ?
		 typeIdentifier.FullyQualifiedName : identifier.Name;

			if (identifierFullName != null)
			{
				// remove the global. prefix
				if (identifierFullName.Length > "global.".Length)
				{
					if (identifierFullName.StartsWith("global.", StringComparison.Ordinal))
					{
						identifierFullName = identifierFullName.Substring("global.".Length);
					}
				}
			}
			// The comparison defaults to case-sensitive when the namespace declaration, its file
			// or its project is unavailable.
			bool caseSensitive = true;
			if (_currentTypeNamespaceDeclaration != null)
			{
				if (_currentTypeNamespaceDeclaration.ProjectFile != null)
				{
					if (_currentTypeNamespaceDeclaration.ProjectFile.Project != null)
					{
						caseSensitive = _currentTypeNamespaceDeclaration.ProjectFile.Project.CaseSensitive;
					}
				}
			}

			for (int i = 0, count = classes.Count; i < count; i++)
			{
				IClassBase classBase = classes[i];
				if (classBase.Equals(searchedObject) && identifierFullName != null)
				{
					if (classBase.FullyQualifiedName != null)
					{
						if (caseSensitive)
						{
							// CASE: equal
							if (classBase.FullyQualifiedName == identifierFullName)
							{
								return true;
							}
							// CASE: the attribute suffix
							ClassHelper helper = new ClassHelper();
							try
							{
								IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
								IClassInterface attributeClass = parserService.GetSystemClass(systemAttributeClass, caseSensitive);
								if (attributeClass != null &&
									helper.IsInheritedFrom(classBase as IClassInterface, attributeClass))
								{
									if (classBase.FullyQualifiedName.EndsWith(systemAttribute, StringComparison.Ordinal))
									{
										// Cuts the trailing "Attribute" (9 characters) off the
										// full name before comparing it with the identifier's
										// name.
										String nameWithoutSuffix = classBase.FullyQualifiedName.Substring(0, classBase.FullyQualifiedName.Length - systemAttribute.Length);
										// remove the attribute ...
										if (nameWithoutSuffix == identifierFullName)
										{
											return true;
										}
									}
								}
							}
							finally
							{
								if (helper != null) helper.Dispose();
							}
						}
						else
						{
							if (classBase.FullyQualifiedName != null &&
								identifierFullName != null)
							{
								// CASE: equal, ignoring the case

								if (classBase.FullyQualifiedName.ToLower(CultureInfo.InvariantCulture) == identifierFullName.ToLower(CultureInfo.InvariantCulture))
								{
									return true;
								}
							}
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Searches the namespace declaration collection.
		/// </summary>
		/// <param name="namespaceDeclaration">The namespace declaration.</param>
		/// <param name="type">The type.</param>
		/// <param name="identifier">The identifier.</param>
		protected void SearchTypeIdentifier(INamespaceDeclaration namespaceDeclaration, IType type, IIdentifier identifier)
		{
			// Requires a namespace declaration that has a unit and a project. The type may be null
			// only on the type-identifier path.
			ICompilationUnit compilationUnit = namespaceDeclaration.Unit;
			IProject project = compilationUnit.Project;
			String _identifierName = identifier.Name;
			bool caseSensitive = project.CaseSensitive;

			ClassBaseCollection classes = new ClassBaseCollection();
			ArrayList usings = new ArrayList();

			// An identifier that already has a definition is left untouched.
			if (identifier.Definition == null)
			{
				// first check alias (using identifiers)
				INamespaceDeclaration globalNamespace;
				if (namespaceDeclaration.Unit != null)
				{
					if (namespaceDeclaration.Unit.NamespaceDeclarations != null)
					{
						if (namespaceDeclaration.Unit.NamespaceDeclarations.Count > 0)
						{
							// The unit's first namespace declaration is searched for aliases
							// first, then the current declaration. An alias found in the first one
							// therefore wins.
							globalNamespace = namespaceDeclaration.Unit.NamespaceDeclarations[0];
							// search the global namespace first
							if (TryResolveUsingAlias(globalNamespace, identifier, caseSensitive))
							{
								return;
							}

							// then check the namespace declaration if the derived from 
							// is not the global namespace declaration
							if (!Object.ReferenceEquals(globalNamespace, namespaceDeclaration))
							{
								if (TryResolveUsingAlias(namespaceDeclaration, identifier, caseSensitive))
								{
									return;
								}
							}
						}
					}
				}

				// start with 'type' as local class

				IClassInterface theClass = type as IClassInterface;
				IClassInterface theParentClass = type != null ? type.Parent as IClassInterface : null;

				// check in this compilation unit

				ITypeIdentifier typeIdentifier = identifier as ITypeIdentifier;
				if (typeIdentifier != null)
				{
					IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

					// The class search runs only for referenced names, or for names that are not
					// an existing namespace in the project.
					if ((identifier.Type & IdentifierType.ReferencedName) == IdentifierType.ReferencedName ||
						!parserService.NamespaceExists(typeIdentifier.FullyQualifiedName, project, caseSensitive))
					{
						String fullQualifiedTypeName = String.Empty;

						IClassBase theClassToBeChecked = null;

						String identifierFullName = typeIdentifier.FullyQualifiedName;

						if (type is IClass)
						{
							ClassHelper helper = new ClassHelper();
							try
							{
								IClassInterface attributeClass = parserService.GetSystemClass(systemAttributeClass, caseSensitive);
								// Inside an attribute class, or when the identifier is used as an
								// attribute, the name with "Attribute" appended is tried first. It
								// is tried in this namespace and, when there is one, in the
								// enclosing class.
								if ((attributeClass != null &&
									helper.IsInheritedFrom(theClass, attributeClass)) ||
									identifier.Parent is IAttribute
									)
								{
									String identifierFQN = identifierFullName + systemAttribute;
									theClassToBeChecked = namespaceDeclaration.SearchNamespaceMember(identifierFQN, caseSensitive, false);
									classes.Add(theClassToBeChecked);

									if (theClass != null && theParentClass != null)
									{
										fullQualifiedTypeName = compilationUnit.GetFullQualifiedMemberName(theParentClass, identifierFQN);
										theClassToBeChecked = namespaceDeclaration.SearchNamespaceMember(fullQualifiedTypeName, caseSensitive, false);
										classes.Add(theClassToBeChecked);
									}
								}
							}
							finally
							{
								if (helper != null)
									helper.Dispose();
							}
						}
						// check, if this is an attribute
						else if (identifier.Parent is IAttribute)
						{
							String identifierFQN = identifierFullName + systemAttribute;
							theClassToBeChecked = namespaceDeclaration.SearchNamespaceMember(identifierFQN, caseSensitive, false);
							classes.Add(theClassToBeChecked);
						}

						// Candidates are collected from the project's classes and from the system
						// classes. theClassToBeChecked holds the system lookup afterwards, which
						// decides whether the member fallbacks below run.
						theClassToBeChecked = parserService.GetClass(project != null ? project.Name : null, identifierFullName, caseSensitive);
						classes.Add(theClassToBeChecked);

						// check the system class
						theClassToBeChecked = parserService.GetSystemClass(identifierFullName, caseSensitive);
						classes.Add(theClassToBeChecked);

						if (theClass != null)
						{
							// check for the generic classes inside this
							if (theClass.TypeParameters != null)
							{
								ClassBaseCollection typeParameters = theClass.TypeParameters;
								// A name equal to one of the current class's type parameters
								// resolves to that parameter alone and ends the search at once.
								for (int i = 0, count = typeParameters.Count; i < count; i++)
								{
									IClassBase current = typeParameters[i];
									if (String.Compare(current.Name, identifierFullName, !caseSensitive) == 0)
									{
										classes.Add(current);
										IdentifierResolver.SetClassesDefinition(classes, identifier);
										return;
									}
								}
							}
						}
						// not found till now, so check whether this is a member
						if (theClassToBeChecked == null)
						{
							// The member fallbacks within the current class, and then within its
							// enclosing class, run only while no candidate has been collected at
							// all.
							if (classes.Count == 0)
							{
								if (theClass != null)
								{
									fullQualifiedTypeName = compilationUnit.GetFullQualifiedMemberName(theClass, identifierFullName);
									theClassToBeChecked = namespaceDeclaration.SearchNamespaceMember(fullQualifiedTypeName, caseSensitive, false);
									classes.Add(theClassToBeChecked);
								}
							}
						}
						// still not found, so check, if this is a type inside 'theParentClass'
						if (theClassToBeChecked == null)
						{
							if (classes.Count == 0)
							{
								if (theParentClass != null)
								{
									fullQualifiedTypeName = compilationUnit.GetFullQualifiedMemberName(theParentClass, identifierFullName);
									theClassToBeChecked = namespaceDeclaration.SearchNamespaceMember(fullQualifiedTypeName, caseSensitive, false);
									classes.Add(theClassToBeChecked);
								}
							}
						}

						// Visual Basic has a real Global namespace, so the name is also tried
						// below it there. Other languages skip this step.
						if (compilationUnit.Project.Language == ProjectLanguage.VisualBasic)  // Important
						{
							// The Global namespace is a valid namespace in VB.NET but has no special meaning in C#

							fullQualifiedTypeName = parserService.GlobalNamespace + "." + identifierFullName;
							theClassToBeChecked = parserService.ResolveTypeByName(project != null ? project.Name : null, fullQualifiedTypeName);
							classes.Add(theClassToBeChecked);
						}

						// check in the current compilation unit
						theClassToBeChecked = namespaceDeclaration.SearchNamespaceMember(identifierFullName, caseSensitive, false);
						classes.Add(theClassToBeChecked);

						if (theClass != null)
						{
							if (theClass.BaseTypes.Count > 0)
							{
								// update the base classes
								parserService.UpdateBaseClasses(theClass, caseSensitive);

								// check after updating the base classes
								IClassInterface theClassToBeChecked2 = theClass;
								// Follows only the first base class of each level up the
								// hierarchy. Each level may hold a nested type with this name.
								while (theClassToBeChecked2 != null &&
									theClassToBeChecked2.BaseClasses != null &&
									theClassToBeChecked2.BaseClasses.Count > 0)
								{
									theClassToBeChecked2 = theClassToBeChecked2.BaseClasses[0];
									fullQualifiedTypeName = compilationUnit.GetFullQualifiedMemberName(theClassToBeChecked2, identifierFullName);
									theClassToBeChecked = namespaceDeclaration.SearchNamespaceMember(fullQualifiedTypeName, caseSensitive, false);
									classes.Add(theClassToBeChecked);
								}
							}
						}

						if (classes != null)
						{
							// check to see if 'type' is available
							// nested class/struct/interface/ ...
							bool isTestedClassFound = false;
							// When any candidate is the current type or one of its enclosing
							// types, the list collapses to that single class, so an enclosing type
							// wins over other candidates.
							for (int i = 0, count = classes.Count; i < count; i++)
							{
								IClassBase tmp = classes[i];
								IType rootClass = type;
								while (rootClass != null)
								{
									if (Object.ReferenceEquals(tmp, rootClass))
									{
										classes.Clear();
										classes.Add(tmp);
										isTestedClassFound = true;
										break;
									}
									rootClass = rootClass.Parent;
								}
								if (isTestedClassFound)
								{
									break;
								}
							}
						}
						IdentifierResolver.SetClassesDefinition(classes, identifier);
					}
				}
				else
				{
					// Non-type identifiers are looked up in this namespace and in the enclosing
					// class only. This path dereferences type, so type must not be null here.
					String fullQualifiedTypeName = String.Empty;
					IClassBase theClassToBeChecked = null;
					String _identifierFullName = identifier.Name;

					// check in the current compilation unit
					theClassToBeChecked = namespaceDeclaration.SearchNamespaceMember(_identifierFullName, caseSensitive, false);
					classes.Add(theClassToBeChecked);

					if (type.Parent != null)
					{
						if (theParentClass != null)
						{
							fullQualifiedTypeName = compilationUnit.GetFullQualifiedMemberName(theParentClass, _identifierFullName);
							theClassToBeChecked = namespaceDeclaration.SearchNamespaceMember(fullQualifiedTypeName, caseSensitive, false);
							classes.Add(theClassToBeChecked);
						}
					}

					IdentifierResolver.SetClassesDefinition(classes, identifier);
				}
			}
		}

		/// <summary>
		/// Searches the namespace declaration collection.
		/// </summary>
		/// <param name="namespaceDeclaration">The namespace declaration.</param>
		/// <param name="identifier">The identifier.</param>
		/// <param name="caseSensitive">if set to <c>true</c> is the refactor case sensitive.</param>
		/// <returns>
		///   <c>true</c> if searched successfully; otherwise, <c>false</c>.
		/// </returns>
		internal static bool TryResolveUsingAlias(INamespaceDeclaration namespaceDeclaration, IIdentifier identifier, bool caseSensitive)
		{
			if (namespaceDeclaration != null)
			{
				IUsing us = namespaceDeclaration.Using;
				if (us != null)
				{
					// check an alias
					IUsingMember ui = us.SearchAlias(identifier.Name, caseSensitive);
					if (ui != null)
					{
						if (ui.DeclarationIdentifiers != null)
						{
							// the identifier must not be the alias declaration itself,
							// because a word may be an alias and a pure identifier at the same time
							if (ui.DeclarationIdentifiers.IndexOf(identifier) == -1)
							{
								// On success the alias member itself becomes the definition.
								identifier.Definition = ui;

								// got it
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Sets the classes definition.
		/// </summary>
		/// <param name="classes">The classes.</param>
		/// <param name="identifier">The identifier.</param>
		private static void SetClassesDefinition(ClassBaseCollection classes, IIdentifier identifier)
		{
			if (classes != null)
			{
				int count = classes.Count;
				if (count > 0)
				{
					identifier.Type = IdentifierType.ReferencedName;
					identifier.Definition = classes;
				}
			}
		}
		#endregion
	}
}
