/*
 * Walks one type in the code model and passes the identifier references found in its declarations,
 * signatures, bodies, attributes and constraints to the overridable PopulateIdentifiers hooks.
 * Those hooks are empty here, so a derived command decides what to record.
 * PopulateIdentifiersFromType is the entry point: it calls DeserializeType first and CleanupType
 * in a finally block, and it stores _classObject and _classInterface, which the helper methods
 * then pass as the context type to the hooks. A static-type mode narrows the walk to attributes,
 * local constants, delegate-owned methods and enum initializers. ResolveModifier is a separate
 * static helper that combines a parent's and a child's access modifiers.
 */
using System;
using System.Collections;

namespace TalreLio.Refactoring.Commands
{
	/// <summary>
	/// Class <b>AbstractSearchTypeCommand</b>.
	/// </summary>
	public class AbstractSearchTypeCommand : AbstractSearchCommand
	{
		/// <summary>
		/// Protected instance variables
		/// </summary>
		protected TalreLio.CodeObjectModel.Reflection.IClassBase _classObject;
		/// <summary>
		/// Assigned only when the walked type is an IClassInterface, so for a delegate or enum it
		/// keeps whatever value an earlier call left in it.
		/// </summary>
		protected TalreLio.CodeObjectModel.Reflection.IClassInterface _classInterface;
		/// <summary>
		/// Stays null until SearchForIdentifier is set to true; after that, derived commands can
		/// read it through MemberIdentifierTable.
		/// </summary>
		protected Hashtable _memberIdentifierTable;
		protected bool _isSearchForIdentifiers;
		/// <summary>
		/// This class never assigns this flag, so it stays false unless a derived class sets it;
		/// when true, server tags and Handles identifiers are not walked.
		/// </summary>
		protected bool _searchForEncapsulateField;
		/// <summary>
		/// <para>
		/// Protected construction. 
		/// </para>
		/// </summary>
		protected AbstractSearchTypeCommand()
		{
		}

		/// <summary>
		/// Implementing public properties
		/// </summary>
		/// <value><b>true</b> for SearchForIdentifiers.</value>
		public bool SearchForIdentifier
		{
			get { return _isSearchForIdentifiers; }
			set 
			{ 
				_isSearchForIdentifiers = value;
				// Every assignment of true allocates a new empty table, even when the flag was
				// already true, so entries collected earlier are dropped; assigning false leaves
				// the existing table in place.
				if(_isSearchForIdentifiers)
				{
 _memberIdentifierTable = new Hashtable();
				}
			}
		}

		/// <summary>
		/// Returns null if SearchForIdentifier has never been set to true.
		/// </summary>
		public Hashtable MemberIdentifierTable
		{
			get { return _memberIdentifierTable; }
		}

		/// <summary>
		/// Concrete command implementation. 
		/// </summary>
		public override void Run()
		{
		}

		protected void PopulateIdentifiersFromType(TalreLio.CodeObjectModel.Reflection.IType type)
		{
			// Treats the type as non-static, which gives the full walk of constants, fields,
			// operators and type parameters.
			PopulateIdentifiersFromType(type, false);
		}

		/// <summary>
		/// Order: deserialize, then walk the class or interface part, then the delegate part, then
		/// the enum part in static mode, and always clean up. With isStaticType true, constants,
		/// fields, class attributes, operators and class type parameters are skipped, each member
		/// contributes only attributes and local constants, and methods owned by a delegate are
		/// included.
		/// </summary>
		protected void PopulateIdentifiersFromType(TalreLio.CodeObjectModel.Reflection.IType type, bool isStaticType)
		{
			try
			{
 // DeserializeType comes before any member collection is read, and the finally block pairs it with
 // CleanupType even when a hook throws.
 DeserializeType(type);
 // Becomes null when the type is not an IClassBase; every later hook call gets this value as its
 // context type.
 _classObject = type as TalreLio.CodeObjectModel.Reflection.IClassBase;
 TalreLio.CodeObjectModel.Reflection.IClassInterface classInterface = type as TalreLio.CodeObjectModel.Reflection.IClassInterface;

 // Only class and interface types enter this block; delegates and enums are handled after it.
 if (null != classInterface)
 {
 	_classInterface = classInterface;
 	int count;
 	TalreLio.CodeObjectModel.Reflection.ITypeDeclaration typeDeclaration;
 	TalreLio.CodeObjectModel.Reflection.IdentifierCollectionList identifiers;
	int n;
	int i;
 	TalreLio.CodeObjectModel.Reflection.TagCollection serverTags;
	int m;
	int j;
 	TalreLio.CodeObjectModel.Reflection.IServerTag webServerControl;
	TalreLio.CodeObjectModel.Reflection.INamespaceDeclaration namespaceDeclaration;
	count = 0;
	TalreLio.CodeObjectModel.Reflection.TypeDeclarationListDictionary typeDeclarations = type.TypeDeclarations;
	int typeDeclarationsCount = typeDeclarations.Count;
			
	// A type declared in several places has one entry per declaration, and each entry contributes
	// its own base identifiers, project file and namespace chain.
	for(int typeDeclarationsIndex = 0; typeDeclarationsIndex < typeDeclarationsCount; typeDeclarationsIndex++)
	{
		typeDeclaration = typeDeclarations[typeDeclarationsIndex];

		identifiers = typeDeclaration.BaseIdentifiers;

		// Each BaseIdentifiers entry is reported with the project file of the declaration it came
		// from, not a shared file.
		for(n = identifiers.Count, i = 0; i < n; i++)
		{
 		PopulateIdentifiers(typeDeclaration.ProjectFile, _classObject, identifiers[i]);
		}

		// Server tags are scanned only when there is exactly one declaration, it has no
		// DeclarationIdentifier, and encapsulate-field mode is off; because the count is 1,
		// typeDeclarations[0] is the same declaration as typeDeclaration.
		if(!_searchForEncapsulateField && typeDeclarationsCount == 1)
		{
			if(typeDeclaration.DeclarationIdentifier == null)
			{
				serverTags = typeDeclarations[0].Unit.ServerTags;

				for(m = serverTags.Count, j = 0; j < m; j++)
				{
					// Tags that are not IServerTag are skipped.
					webServerControl = serverTags[j] as TalreLio.CodeObjectModel.Reflection.IServerTag;

            			if(null != webServerControl)
            			{
            		  		PopulateIdentifiers(typeDeclaration.ProjectFile, classInterface, webServerControl);

            			}

				}

			}
		}

		// Only top-level types (no Parent) walk their using directives.
		if(null == type.Parent)
		{
			namespaceDeclaration = typeDeclaration.NamespaceDeclaration;
			// Climbs from the declaration's own namespace through every enclosing namespace
			// declaration until ParentNamespaceDeclaration is null, so usings at each nesting
			// level are reported.
			while(null != namespaceDeclaration)
			{
				PopulateIdentifiersFromUsing(typeDeclaration.ProjectFile, namespaceDeclaration.Using, type as TalreLio.CodeObjectModel.Reflection.IClassBase);
				namespaceDeclaration = namespaceDeclaration.ParentNamespaceDeclaration;
			}
		}
	}						
				
	// Constants, class-level attributes and fields are walked only in non-static mode.
	if(!isStaticType)
	{
		PopulateIdentifiersFromConstants(_classInterface.Constants);
		PopulateIdentifiersFromAttributes(_classObject, _classObject.Attributes);
		PopulateIdentifiersFromFields(_classInterface.Fields);
	}
				
	TalreLio.CodeObjectModel.Reflection.MethodCollection methods = _classInterface.Methods;
	// The count variable is reused for each of the member collections below.
	count = methods.Count;
		
	for(int methodsIndex = 0; methodsIndex < count; methodsIndex++)
	{
		TalreLio.CodeObjectModel.Reflection.IMethod method = methods[methodsIndex];

		// A method whose Parent is a delegate is skipped in normal mode and included in static
		// mode.
		if(!(method.Parent is TalreLio.CodeObjectModel.Reflection.IDelegate) || isStaticType)
		{
 			PopulateIdentifiersFromMember(method, isStaticType);

 			// Method type parameters are walked here only when the collection exists and is
 			// non-empty.
 			if(method.TypeParameters != null)
 			{
				if(method.TypeParameters.Count > 0)
				{
	 				PopulateIdentifiersFromTypeParameters(method);
				}
 			}
		}					
	}

	// Partial method declarations get the same delegate filter as ordinary methods but no
	// type-parameter pass here.
	TalreLio.CodeObjectModel.Reflection.MethodCollection partialMethodDeclarations = _classInterface.PartialMethodDeclarations;
	count = partialMethodDeclarations.Count;

	for(int partialMethodDeclarationsIndex = 0; partialMethodDeclarationsIndex < count; partialMethodDeclarationsIndex++)
	{
		TalreLio.CodeObjectModel.Reflection.IMethod partialMethodDeclaration = partialMethodDeclarations[partialMethodDeclarationsIndex];

		if(!(partialMethodDeclaration.Parent is TalreLio.CodeObjectModel.Reflection.IDelegate) || isStaticType)
		{
 			PopulateIdentifiersFromMember(partialMethodDeclaration, isStaticType);
		}
	}

	TalreLio.CodeObjectModel.Reflection.IndexerCollection indexers = _classInterface.Indexers;
	count = indexers.Count;
		
	for(int indexersIndex = 0; indexersIndex < count; indexersIndex++)
	{
  		PopulateIdentifiersFromMember(indexers[indexersIndex], isStaticType);
	}
				
	TalreLio.CodeObjectModel.Reflection.PropertyCollection properties = _classInterface.Properties;
	count = properties.Count;
		
	for(int propertiesIndex = 0; propertiesIndex < count; propertiesIndex++)
	{
  		PopulateIdentifiersFromMember(properties[propertiesIndex], isStaticType);
	}
				
	TalreLio.CodeObjectModel.Reflection.EventCollection events = _classInterface.Events;
	count = events.Count;
		
	for(int eventsIndex = 0; eventsIndex < count; eventsIndex++)
	{
  		PopulateIdentifiersFromMember(events[eventsIndex], isStaticType);
	}
 	
	// Static mode ends the whole method here, so operators, class type parameters and the delegate
	// and enum sections below are not reached for a class or interface type; the finally block
	// still runs.
	if(isStaticType)
	{
  		return;
	}

	TalreLio.CodeObjectModel.Reflection.OperatorCollection operators = _classInterface.Operators;
	count = operators.Count;
		
	for(int operatorsIndex = 0; operatorsIndex < count; operatorsIndex++)
	{
  		PopulateIdentifiersFromMember(operators[operatorsIndex], isStaticType);
	}

	// The class's own generic parameters and their constraints come last.
	PopulateIdentifiersFromTypeParameters(classInterface);
 	
 }
    						
 // Delegates contribute the parameters of their Invoke method; this runs for any type that is an
 // IDelegate, whether or not the class block above ran.
 TalreLio.CodeObjectModel.Reflection.IDelegate delegateObject = type as TalreLio.CodeObjectModel.Reflection.IDelegate;
 if(null != delegateObject)
 {
 	TalreLio.CodeObjectModel.Reflection.IMethod invokeMethod = delegateObject.InvokeMethod;
 	PopulateIdentifiersFromParameters(invokeMethod.Parameters, invokeMethod);
 }
 			
 // Enums are only walked in static mode: attributes first, then each member's initializer.
 if(isStaticType)
 {
 	TalreLio.CodeObjectModel.Reflection.IEnum enumObject = type as TalreLio.CodeObjectModel.Reflection.IEnum;
 	if(null != enumObject)
 	{
 		PopulateIdentifiersFromAttributes(enumObject, enumObject.Attributes);

 		TalreLio.CodeObjectModel.Reflection.EnumMemberCollection members = enumObject.Members;
 		int membersCount = members.Count;

 		for(int membersIndex = 0; membersIndex < membersCount; membersIndex++)
 		{
 			TalreLio.CodeObjectModel.Reflection.IEnumMember member = members[membersIndex];

 			// Members without an explicit initializer contribute nothing.
 			if(null != member.InitExpression)
 			{
 				PopulateIdentifiersFromExpression(member.InitExpression);
 			}

 		}
 		
 	}
 }
			}
			finally
			{
 CleanupType(type);
			}
		}

		/// <summary>
		/// A null argument or a null TypeParameters collection produces no calls; entries that are
		/// not ITypeParameter reach the next method as null and are ignored there.
		/// </summary>
		protected void PopulateIdentifiersFromTypeParameters(TalreLio.CodeObjectModel.Reflection.ITypeParameters typeParametersInstance)
		{
			if(null != typeParametersInstance)
			{
 			TalreLio.CodeObjectModel.Reflection.ClassBaseCollection typeParameters = typeParametersInstance.TypeParameters;
 			if(null != typeParameters)
 			{
  				int count = typeParameters.Count;
  				for(int typeParametersIndex = 0; typeParametersIndex < count; typeParametersIndex++)
  				{
   					TalreLio.CodeObjectModel.Reflection.ITypeParameter typeParameter = typeParameters[typeParametersIndex] as TalreLio.CodeObjectModel.Reflection.ITypeParameter;
   					PopulateIdentifiersFromTypeParameter(typeParameter);

  				}

 			}
			}
		}

		/// <summary>
		/// For each constraint, the context type starts as the type parameter itself, is replaced
		/// by the owner when the owner is an IClassBase, and is replaced by the method's parent
		/// when the owner is an IMethod. Example: for T on method M of class C, constraints are
		/// reported with C. The project file comes from the parameter's first type declaration;
		/// with none, the constraint is skipped.
		/// </summary>
		protected void PopulateIdentifiersFromTypeParameter(TalreLio.CodeObjectModel.Reflection.ITypeParameter typeParameter)
		{
			if(null != typeParameter)
			{
 			TalreLio.CodeObjectModel.Reflection.ReturnTypeCollection constraints = typeParameter.Constraints;
 			if(null != constraints)
 			{
  				int count = constraints.Count;

  				for(int constraintsIndex = 0; constraintsIndex < count; constraintsIndex++)
  				{
   					TalreLio.CodeObjectModel.Reflection.IReturnType returnType = constraints[constraintsIndex];

   					// The declaration lookup does not depend on the constraint, so each iteration
   					// gets the same result.
   					TalreLio.CodeObjectModel.Reflection.ITypeDeclaration typeDeclaration = null;
 					TalreLio.CodeObjectModel.Reflection.TypeDeclarationListDictionary typeDeclarations = typeParameter.TypeDeclarations;

					if(null != typeDeclarations)
  					{
 	 					if(typeDeclarations.Count > 0)
 	 					{
 	  						typeDeclaration = typeDeclarations[0];
 	 					}
  					}

   					if(null != typeDeclaration)
   					{
   						TalreLio.CodeObjectModel.Reflection.IClassBase type = typeParameter as TalreLio.CodeObjectModel.Reflection.IClassBase;
    						TalreLio.CodeObjectModel.Reflection.IClassBase ownerType = typeParameter.Owner as TalreLio.CodeObjectModel.Reflection.IClassBase;

    						if(null != ownerType)
    						{
    	 						type = ownerType;
    						}

    						TalreLio.CodeObjectModel.Reflection.IMethod method = typeParameter.Owner as TalreLio.CodeObjectModel.Reflection.IMethod;
    						if(null != method)
    						{
    	 						type = method.Parent as TalreLio.CodeObjectModel.Reflection.IClassBase;
    						}

    						PopulateIdentifiers(typeDeclaration.ProjectFile, type, returnType);
   					}
  				}
 			}
			}
		}

		/// <summary>
		/// Static-mode members contribute only attributes and local constants; the member must
		/// implement IRoutine, because the direct cast throws InvalidCastException otherwise.
		/// </summary>
		protected void PopulateIdentifiersFromMemberForStaticType(TalreLio.CodeObjectModel.Reflection.IMember member)
		{
			PopulateIdentifiersFromAttributes(member, member.Attributes);
			PopulateIdentifiersFromLocalConstants(((TalreLio.CodeObjectModel.Reflection.IRoutine)member).Constants);

		}

		/// <summary>
		/// Runs the steps in order: attributes, explicit interface type, parameters, return type,
		/// Implements list, Handles list, variables, then kind-specific bodies. Events return after
		/// their accessor blocks and IProperty members return after their declaration parameters,
		/// so neither reaches the anonymous-method section at the end; methods and other members
		/// do.
		/// </summary>
		protected void PopulateIdentifiersFromMember(TalreLio.CodeObjectModel.Reflection.IMember member, bool isStaticType)
		{
			if(isStaticType)
			{
 			PopulateIdentifiersFromMemberForStaticType(member);
 			return;
			}

			PopulateIdentifiersFromAttributes(member, member.Attributes);

			// An explicit interface implementation names an interface type, and that reference is
			// reported with the class as context.
			if(null != member.ExplicitDeclarationInterfaceType)
			{
 			PopulateIdentifiers(member.ProjectFile, _classObject, member.ExplicitDeclarationInterfaceType);
			}

 		TalreLio.CodeObjectModel.Reflection.IParameters membersParameters = member as TalreLio.CodeObjectModel.Reflection.IParameters;
 		if(null != membersParameters)
 		{
 			PopulateIdentifiersFromParameters(membersParameters.Parameters, member);
 		}

	 	TalreLio.CodeObjectModel.Reflection.IReturnType returnType = member.ReturnType;
	 	if(null != returnType)
	 	{
 			PopulateIdentifiers(member.ProjectFile, _classObject, member.ReturnType);
 		}

 		TalreLio.CodeObjectModel.Reflection.IImplementsIdentifiers implementsIdentifiers = member as TalreLio.CodeObjectModel.Reflection.IImplementsIdentifiers;
 		if(null != implementsIdentifiers)
 		{
			PopulateIdentifiers(member.ProjectFile, _classObject, implementsIdentifiers.ImplementsIdentifiers);
 		}

		// Handles clauses are skipped in encapsulate-field mode and when this command is a
		// SearchForTypeCommand.
		if(!_searchForEncapsulateField && !(this is SearchForTypeCommand))
		{
 		TalreLio.CodeObjectModel.Reflection.IHandlesIdentifiers handlesIdentifiers = member as TalreLio.CodeObjectModel.Reflection.IHandlesIdentifiers;
 		if(null != handlesIdentifiers)
 		{
  			TalreLio.CodeObjectModel.Reflection.IdentifierCollectionList collection = handlesIdentifiers.HandlesIdentifiers;
  			if(null != collection)
  			{
   			int count = collection.Count;

   			for(int identifiersIndex = 0; identifiersIndex < count; identifiersIndex++)
   			{
    			// The loop bound comes from the cached collection, but each element is read again
    			// through handlesIdentifiers.HandlesIdentifiers.
    			PopulateIdentifiers(member.ProjectFile, _classObject, handlesIdentifiers.HandlesIdentifiers[identifiersIndex]);
   			}

  			}
 		}
		}

 		TalreLio.CodeObjectModel.Reflection.IRoutine routine = member as TalreLio.CodeObjectModel.Reflection.IRoutine;
 		if(null != routine)
 		{
			PopulateIdentifiersFromVariables(routine.Variables);
 		}

 		// Event accessor blocks are each optional; any block that is present is walked.
 		TalreLio.CodeObjectModel.Reflection.IEvent eventAccessor = member as TalreLio.CodeObjectModel.Reflection.IEvent;
 		if(null != eventAccessor)
 		{
 			if(null != eventAccessor.AddBlock)
 			{
 				PopulateIdentifiersFromStatements(eventAccessor.AddBlock.Statements);
 			}

 			if(null != eventAccessor.RemoveBlock)
 			{
 				PopulateIdentifiersFromStatements(eventAccessor.RemoveBlock.Statements);
 			}

 			if(null != eventAccessor.RaiseEventBlock)
 			{
 				PopulateIdentifiersFromStatements(eventAccessor.RaiseEventBlock.Statements);
 			}

 			return;
 		}

 		// Getter and setter bodies are walked for any IPropertyBase; only IProperty members also
 		// report declaration parameters and then return.
 		TalreLio.CodeObjectModel.Reflection.IPropertyBase property = member as TalreLio.CodeObjectModel.Reflection.IPropertyBase;
 		if(null != property)
 		{
 			if(null != property.GetBlock)
 			{
 				PopulateIdentifiersFromStatements(property.GetBlock.Statements);
 			}

 			if(null != property.SetBlock)
 			{
 				PopulateIdentifiersFromStatements(property.SetBlock.Statements);
 			}
 		}

 		TalreLio.CodeObjectModel.Reflection.IProperty propertyInstance = member as TalreLio.CodeObjectModel.Reflection.IProperty;
 		if(null != propertyInstance)
 		{
			PopulateIdentifiersFromParameters(propertyInstance.DeclarationParameters, member);
 			return;
 		}

 		TalreLio.CodeObjectModel.Reflection.IMethod methodInstance = member as TalreLio.CodeObjectModel.Reflection.IMethod;
 		if(null != methodInstance)
 		{
 			if(null != methodInstance.Block)
 			{
 				PopulateIdentifiersFromStatements(methodInstance.Block.Statements);
 			}

	 		// Constructors also report their InitExpression, which is passed without a null check,
	 		// as parameter and variable expressions are elsewhere in this class.
	 		if(methodInstance.IsConstructor)
 			{
 				PopulateIdentifiersFromExpression(methodInstance.InitExpression);
			}

			// Under the same conditions as the Handles block above, methods report their own
			// HandlesIdentifiers and type parameters.
			if(!_searchForEncapsulateField && !(this is SearchForTypeCommand))
			{
				int count = methodInstance.HandlesIdentifiers.Count;
 
 				for(int i = 0; i < count; i++)
 				{
 					PopulateIdentifiers(methodInstance.ProjectFile, _classObject, methodInstance.HandlesIdentifiers[i]);
 				}

 				PopulateIdentifiersFromTypeParameters(methodInstance);
			}
 		}

 		// Each anonymous method contributes its parameters, local variables and body statements.
 		TalreLio.CodeObjectModel.Reflection.MethodCollection anonymousMethods = member.AnonymousMethods;
 		if(null != anonymousMethods)
 		{
			int count = anonymousMethods.Count;

			for(int anonymousMethodsIndex = 0; anonymousMethodsIndex < count; anonymousMethodsIndex++)
			{
 				TalreLio.CodeObjectModel.Reflection.IMethod anonymousMethod = anonymousMethods[anonymousMethodsIndex];

				PopulateIdentifiersFromParameters(anonymousMethod.Parameters, anonymousMethod);
				PopulateIdentifiersFromVariables(anonymousMethod.Variables);

				if(null != anonymousMethod.Block)
				{
 					PopulateIdentifiersFromStatements(anonymousMethod.Block.Statements);
				}
			}
 		}
		}

		/// <summary>
		/// The collection must not be null, because Count is read before anything else. Each
		/// parameter contributes attributes, default-value expression and type, in that order, with
		/// the member's project file.
		/// </summary>
		protected void PopulateIdentifiersFromParameters(TalreLio.CodeObjectModel.Reflection.ParameterCollection parameters, TalreLio.CodeObjectModel.Reflection.IMember member)
		{
 		if(parameters.Count > 0)
 		{
  			int count = parameters.Count;
  			for(int parametersIndex = 0; parametersIndex < count; parametersIndex++)
  			{
   				TalreLio.CodeObjectModel.Reflection.IParameter parameter = parameters[parametersIndex];
				PopulateIdentifiersFromAttributes(parameter, parameter.Attributes);
   				PopulateIdentifiersFromExpression(parameter.InitExpression);

   				if(null != parameter.ReturnType)
   				{
    					PopulateIdentifiers(member.ProjectFile, _classObject, parameter.ReturnType);
   				}
  			}

 		}
		}

		/// <summary>
		/// The first argument decides the context: an IClassBase is its own context, while an
		/// IMember uses its parent class. An object that is both is reported twice, once per
		/// context. Positional arguments are walked for every attribute whatever the first argument
		/// is.
		/// </summary>
		protected void PopulateIdentifiersFromAttributes(object type, TalreLio.CodeObjectModel.Reflection.AttributeSectionCollection sections)
		{
 		if(null != sections)
 		{
  			int count = sections.Count;

  			for(int index = 0; index < count; index++)
 	 		{
				TalreLio.CodeObjectModel.Reflection.IAttributeSection section = sections[index];
				TalreLio.CodeObjectModel.Reflection.AttributeCollection attributes = section.Attributes;
				int innerCount = attributes.Count;

				for(int innerIndex = 0; innerIndex < innerCount; innerIndex++)
				{
	 				TalreLio.CodeObjectModel.Reflection.IAttribute attribute = attributes[innerIndex];
					TalreLio.CodeObjectModel.Reflection.IClassBase classInstance = type as TalreLio.CodeObjectModel.Reflection.IClassBase;
	 				if(null != classInstance)
	 				{
          					PopulateIdentifiers(section.ProjectFile, classInstance, attribute.DeclarationIdentifiers);
         				}

         				TalreLio.CodeObjectModel.Reflection.IMember member = type as TalreLio.CodeObjectModel.Reflection.IMember;
         				if(null != member)
         				{
         					classInstance = member.Parent as TalreLio.CodeObjectModel.Reflection.IClassBase;
         					if(null != classInstance)
         					{
          						PopulateIdentifiers(section.ProjectFile, member.Parent as TalreLio.CodeObjectModel.Reflection.IClassBase, attribute.DeclarationIdentifiers);
          					}
         				}

         				if(attribute.PositionalArguments.Count > 0)
         				{
          					PopulateIdentifiersFromExpressions(attribute.PositionalArguments, attribute);
         				}
				}
 	 		}
 		}
		}

		/// <summary>
		/// Each variable's creation, initializer and query expressions are passed as they are, and
		/// its type is reported with the project file of the variable's parent.
		/// </summary>
		protected void PopulateIdentifiersFromVariables(TalreLio.CodeObjectModel.Reflection.VariableCollection variables)
		{
 		int count = variables.Count;
 		for(int index = 0; index < count; index++)
 		{
  			TalreLio.CodeObjectModel.Reflection.IVariable variable = variables[index];
  			PopulateIdentifiersFromExpression(variable.CreationExpression);
  			PopulateIdentifiersFromExpression(variable.InitExpression);
  			PopulateIdentifiersFromExpression(variable.QueryExpression);
  			if(null != variable.ReturnType)
  			{
      				PopulateIdentifiers(variable.Parent.ProjectFile, _classObject, variable.ReturnType);
  			}
 		}
		}

		/// <summary>
		/// Local constants report their initializer and then their type, using the parent's project
		/// file.
		/// </summary>
		protected void PopulateIdentifiersFromLocalConstants(TalreLio.CodeObjectModel.Reflection.LocalConstantCollection constants)
		{
 		int count = constants.Count;
 		TalreLio.CodeObjectModel.Reflection.ILocalConstant constant = null;
 		for(int localConstantsIndex = 0; localConstantsIndex < count; localConstantsIndex++)
 		{
  			constant = constants[localConstantsIndex];
  			PopulateIdentifiersFromExpression(constant.InitExpression);

  			if(null != constant.ReturnType)
  			{
      				PopulateIdentifiers(constant.Parent.ProjectFile, _classObject, constant.ReturnType);
  			}
 		}
		}

		/// <summary>
		/// Type-level constants also report their attributes before the initializer and type.
		/// </summary>
		protected void PopulateIdentifiersFromConstants(TalreLio.CodeObjectModel.Reflection.ConstantCollection constants)
		{
 		int count = constants.Count;
 		TalreLio.CodeObjectModel.Reflection.IConstant constant = null;
 		for(int constantsIndex = 0; constantsIndex < count; constantsIndex++)
 		{
  			constant = constants[constantsIndex];
			PopulateIdentifiersFromAttributes(constant, constant.Attributes);
  			PopulateIdentifiersFromExpression(constant.InitExpression);

  			if(null != constant.ReturnType)
  			{
      				PopulateIdentifiers(constant.ProjectFile, _classObject, constant.ReturnType);
  			}
 		}
		}

		/// <summary>
		/// Fields report attributes, creation expression, initializer and type, in that order.
		/// </summary>
		protected void PopulateIdentifiersFromFields(TalreLio.CodeObjectModel.Reflection.FieldCollection fields)
		{
 		int count = fields.Count;
 		TalreLio.CodeObjectModel.Reflection.IField field = null;
 		for(int fieldsIndex = 0; fieldsIndex < count; fieldsIndex++)
 		{
  			field = fields[fieldsIndex];
			PopulateIdentifiersFromAttributes(field, field.Attributes);
  			PopulateIdentifiersFromExpression(field.CreationExpression);
  			PopulateIdentifiersFromExpression(field.InitExpression);

  			if(null != field.ReturnType)
  			{
      				PopulateIdentifiers(field.ProjectFile, _classObject, field.ReturnType);
  			}
 		}
		}

		/// <summary>
		/// Reports plain using directives first and aliases second, both with the caller's project
		/// file and context type.
		/// </summary>
		protected void PopulateIdentifiersFromUsing(TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile, TalreLio.CodeObjectModel.Reflection.IUsing us, TalreLio.CodeObjectModel.Reflection.IClassBase type)
		{
			TalreLio.CodeObjectModel.Reflection.UsingMemberCollection usings = us.Usings;
			int count = usings.Count;
 		for(int i = 0; i < count; i++)
 		{
  			PopulateIdentifiers(projectFile, type, usings[i].DeclarationIdentifiers);
 		}

 		TalreLio.CodeObjectModel.Reflection.UsingMemberListDictionary aliases = us.Aliases;
 		int aliasesCount = aliases.Count;

 		for(int j = 0; j < aliasesCount; j++)
 		{
  			PopulateIdentifiers(projectFile, type, aliases[j].DeclarationIdentifiers);
 		}

		}

		/// <summary>
		/// Empty hook for derived commands to record an identifier collection.
		/// </summary>
		protected virtual void PopulateIdentifiers(TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile, TalreLio.CodeObjectModel.Reflection.IClassBase type, TalreLio.CodeObjectModel.Reflection.IdentifierCollection identifiers)
		{
		}

		/// <summary>
		/// Empty hook for derived commands to record a server tag.
		/// </summary>
		protected virtual void PopulateIdentifiers(TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile, TalreLio.CodeObjectModel.Reflection.IClassBase type, TalreLio.CodeObjectModel.Reflection.IServerTag tag)
		{
		}

		/// <summary>
		/// Reports all identifiers of the type reference through the collection hook, then walks
		/// its argument-list expression when one is present.
		/// </summary>
		protected virtual void PopulateIdentifiers(TalreLio.CodeObjectModel.Reflection.IProjectFile projectFile, TalreLio.CodeObjectModel.Reflection.IClassBase type, TalreLio.CodeObjectModel.Reflection.IReturnType returnType)
		{
 		PopulateIdentifiers(projectFile, type, returnType.GetAllIdentifiers());
 		if(null != returnType.ArgumentListExpression)
 		{
 			PopulateIdentifiersFromExpression(returnType.ArgumentListExpression);
 		}
		}

		/// <summary>
		/// The first matching child flag wins, in the order Private, ProtectedInternal, Internal,
		/// Protected, Public, and within each branch the parent flags are tested in the order
		/// written. Examples: parent Public with child Protected gives Protected; parent Internal
		/// with child Protected gives ProtectedInternal; parent Internal with child Public gives
		/// Internal. A parent that is only Internal with a ProtectedInternal child matches no test
		/// and gives Default.
		/// </summary>
		public static TalreLio.CodeObjectModel.Reflection.MemberModifiers ResolveModifier(TalreLio.CodeObjectModel.Reflection.MemberModifiers parentModifier, TalreLio.CodeObjectModel.Reflection.MemberModifiers childModifier)
		{
			// A private child stays Private whatever the parent is.
			if(TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private == (childModifier & TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private))
			{
 				return TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private;
			}

			// child access protected-internal
			if(TalreLio.CodeObjectModel.Reflection.MemberModifiers.ProtectedInternal == (childModifier & TalreLio.CodeObjectModel.Reflection.MemberModifiers.ProtectedInternal))
			{
 				if(TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private == (parentModifier & TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private))
 				{
  					return TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private;
 				}
 				else if(TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected == (parentModifier & TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected))
 				{
  					return TalreLio.CodeObjectModel.Reflection.MemberModifiers.ProtectedInternal;
 				}
 				else if(TalreLio.CodeObjectModel.Reflection.MemberModifiers.Public == (parentModifier & TalreLio.CodeObjectModel.Reflection.MemberModifiers.Public))
 				{
  					return TalreLio.CodeObjectModel.Reflection.MemberModifiers.ProtectedInternal;
 				}

				return TalreLio.CodeObjectModel.Reflection.MemberModifiers.Default;
			}
			// child access internal
			else if(TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal == (childModifier & TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal))
			{
 				if(TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private == (parentModifier & TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private))
 				{
  					return TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private;
 				}
 				else if(TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected == (parentModifier & TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected))
 				{
  					return TalreLio.CodeObjectModel.Reflection.MemberModifiers.ProtectedInternal;
 				}
 				else if(TalreLio.CodeObjectModel.Reflection.MemberModifiers.Public == (parentModifier & TalreLio.CodeObjectModel.Reflection.MemberModifiers.Public))
 				{
  					return TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal;
 				}
 				else if(TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal == (parentModifier & TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal))
 				{
  					return TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal;
 				}

				return TalreLio.CodeObjectModel.Reflection.MemberModifiers.Default;
			}
			// child access protected
			else if(TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected == (childModifier & TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected))
			{
 				if(TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private == (parentModifier & TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private))
 				{
  					return TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private;
 				}
 				else if(TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal == (parentModifier & TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal))
 				{
  					return TalreLio.CodeObjectModel.Reflection.MemberModifiers.ProtectedInternal;
 				}
 				else if(TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected == (parentModifier & TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected))
 				{
  					return TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected;
 				}
 				else if(TalreLio.CodeObjectModel.Reflection.MemberModifiers.Public == (parentModifier & TalreLio.CodeObjectModel.Reflection.MemberModifiers.Public))
 				{
  					return TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected;
 				}

				return TalreLio.CodeObjectModel.Reflection.MemberModifiers.Default;
			}
			// child access public
			else if(TalreLio.CodeObjectModel.Reflection.MemberModifiers.Public == (childModifier & TalreLio.CodeObjectModel.Reflection.MemberModifiers.Public))
			{
 				if(TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private == (parentModifier & TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private))
 				{
  					return TalreLio.CodeObjectModel.Reflection.MemberModifiers.Private;
 				}
 				else if(TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal == (parentModifier & TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal))
 				{
  					return TalreLio.CodeObjectModel.Reflection.MemberModifiers.Internal;
 				}
 				else if(TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected == (parentModifier & TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected))
 				{
  					return TalreLio.CodeObjectModel.Reflection.MemberModifiers.Protected;
 				}
 				else if(TalreLio.CodeObjectModel.Reflection.MemberModifiers.Public == (parentModifier & TalreLio.CodeObjectModel.Reflection.MemberModifiers.Public))
 				{
  					return TalreLio.CodeObjectModel.Reflection.MemberModifiers.Public;
 				}

				return TalreLio.CodeObjectModel.Reflection.MemberModifiers.Default;
			}

			// A child carrying none of the tested flags gives Default.
			return TalreLio.CodeObjectModel.Reflection.MemberModifiers.Default;
		}

		/// <summary>
		/// Cleans up any resources being used.
		/// </summary>
		/// <param name="disposing"><b>true</b> if managed resources should be disposed; otherwise, <b>false</b>.</param>
		protected override void Dispose(bool disposing)
		{
			// No resources of its own, so disposal is left entirely to the base class.
			base.Dispose(disposing);
		}
	}
}
