/*
 * Infers the type arguments of a generic method call by matching each argument's evaluated return
 * type against the declared parameter types. The results go into the parser service's
 * MethodGenericArguments table, keyed by the invocation expression, with one slot per method type
 * parameter. InferMethodGenericArguments first asks IsSearchingForTypeArguments whether the stored
 * slots are still unresolved, then resets them, evaluates each argument and passes it to
 * UpdateMethodGenericType. That method handles array parameters, one-rank arrays passed to
 * IEnumerable<T>, ICollection<T> or IList<T>, and bare type parameters; every other parameter type
 * goes to the recursive SearchTypeParameter walk, which maps generic-argument paths through base
 * types with SearchParameterInBaseMethodGenericArguments.
 */
#region Using directives

using System;
using System.Collections;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Refactoring.ExpressionEvaluator;
using TalreLio.Refactoring.Utils;

#endregion

namespace ExpressionEvaluatorSupport
{
    /// <summary>
    /// Infers the generic type arguments of a method invocation from its arguments.
    /// </summary>
	internal sealed class MethodGenericInferrer
	{
		#region Methods

        /// <summary>
        /// Infers the generic type arguments of the selected method.
        /// </summary>
        /// <param name="selectedMethod">The selected method.</param>
        /// <param name="expression">The expression.</param>
        /// <param name="searchForward">if set to <c>true</c> then search forward.</param>
		internal static void InferMethodGenericArguments(IMethod selectedMethod,IExpression expression,bool searchForward)
		{
			IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			// The argument list's parent is the invocation itself, and every helper below uses it
			// as the key for reading and writing the inferred slots.
			IExpression methodStatement = expression.Parent as IExpression; //method invocation statement

			// Inference runs only for generic methods, and only while the stored slots for this
			// call are missing or not yet all concrete; once every slot resolves to a real type,
			// the call is left alone.
			if (selectedMethod.TypeParameters != null)
				if (selectedMethod.TypeParameters.Count > 0)
					if (IsSearchingForTypeArguments(selectedMethod, methodStatement, expression, searchForward))
					{
						// The slot collection is replaced before any argument is read, so each
						// pass starts from fresh slots. The Add loop creates one slot per type
						// parameter, which keeps the later writes by type-parameter index in
						// range.
						parserService.MethodGenericArguments[methodStatement] = new ReturnTypeCollection(selectedMethod.TypeParameters.Count);
						int gc = selectedMethod.TypeParameters.Count;
						for (int i = 0; i < gc; i++)
							parserService.MethodGenericArguments[methodStatement].Add();

						if (expression != null)
						{
							ExpressionCollection statementPIE = expression.InnerExpressions;
							// Arguments are processed left to right, and j is both the argument
							// index and the declared parameter position that
							// UpdateMethodGenericType looks up.
							for (int i = statementPIE.Count, j = 0; j < i; j++) //foreach method parameter
							{
								IExpression curParameter = statementPIE[j];
								IExpression eStatm;
								// A lambda argument is replaced by the lambda found inside it, and
								// LambdaReturnTypeResolver resolves its return type; other
								// arguments go through the general evaluator. Both steps are
								// skipped when the argument already has a value.
								if ((eStatm = ExpressionTypeFinder.FindLambdaExpression(curParameter)) != null)
								{
									curParameter = eStatm;
									if (curParameter.Value == null)
										LambdaReturnTypeResolver.ResolveExpressionReturnType(curParameter, searchForward, true);
								}
								else if (curParameter.Value == null)
									ExpressionEvaluator.Evaluate(curParameter, searchForward);
								
								// When evaluation yields a list of candidate results, the first
								// one supplies the argument's value and return type; an empty list
								// leaves the argument unchanged.
								if (curParameter.Value is ArrayList)
								{
									if (((ArrayList)curParameter.Value).Count > 0)
									{
										ExpressionResult res = ((ArrayList)curParameter.Value)[0] as ExpressionResult;
										res.Set();
										curParameter.Value = res.Value;
										curParameter.ReturnType = res.ReturnType;			
									}
									
								}

								// Arguments whose value is an anonymous method or a
								// MethodCollection are skipped. Arguments that could not be
								// evaluated still reach UpdateMethodGenericType, which works from
								// whatever ReturnType they carry.
								if (curParameter.Value != null)
								{
									if (!(curParameter.Value is IAnonymousMethod))
										if (!(curParameter.Value is MethodCollection))
											UpdateMethodGenericType(selectedMethod, methodStatement, curParameter, j, searchForward);
								}
								else //if cannot evaluate expression return type
									UpdateMethodGenericType(selectedMethod, methodStatement, curParameter, j, searchForward);
							}
						}
					}
		}
        /// <summary>
        /// Determines whether [is searching for type arguments] [the specified GM].
        /// </summary>
        /// <param name="GM">The GM.</param>
        /// <param name="IE">The method invocation statement.</param>
        /// <param name="MIE">The MIE.</param>
        /// <param name="searchForward">if set to <c>true</c> [search forward].</param>
        /// <returns>
        /// 	<c>true</c> if [is searching for type arguments] [the specified GM]; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsSearchingForTypeArguments(IMethod GM, IExpression IE, IExpression MIE, bool searchForward)
		{
			ITypeDeclaration typeDeclaration = MIE.ParentTypeDeclaration;
			IMember member = MIE.ParentMember;

			// Returns true while something is left to infer: there is no slot collection yet, it
			// is empty, a slot is null, or a slot's type cannot be found or is still a type
			// parameter in the scope of the argument list. Example: slots [int, T] give true at
			// the second slot, while [int, string] pass the loop and give false.
			ReturnTypeCollection rtc = ((IParserService)ServiceManager.Services.GetService(typeof(IParserService))).MethodGenericArguments[IE];
			if (rtc == null)
				return true;
			else
			{
				int rtcc = rtc.Count;
				if (rtcc == 0) //still nothig has been found
					return true;
				else
				{
					for(int i=0;i<rtcc;i++)
					{
						IReturnType currentReturnType = rtc[i];
						if (currentReturnType == null)
							return true;
                        IType currentType = currentReturnType.FindType(typeDeclaration,member, searchForward, false);
                        if (currentType == null || currentType is ITypeParameter)
                            return true;
					}
				}
			}
			
			return false;
		}

        /// <summary>
        /// Updates the type of the method generic.
        /// </summary>
        /// <param name="selectedMethod">The selected method.</param>
        /// <param name="expression">The expression.</param>
        /// <param name="expressionValue">The expression value.</param>
        /// <param name="parameterPos">The parameters position in the method declaration.</param>
        /// <param name="searchForward">if set to <c>true</c> then search forward.</param>
		private static void UpdateMethodGenericType(IMethod selectedMethod,IExpression expression,IExpression expressionValue,int parameterPos,bool searchForward)
		{
            // Any exception during the lookup is logged through the handled-exception service and
            // swallowed, so the caller goes on with the next argument.
            try
            {
                // Arguments beyond the last declared parameter are ignored, and so are arguments
                // without a return type.
                if (parameterPos < selectedMethod.Parameters.Count)
                {
                    if (expressionValue.ReturnType != null)
                    {
                        IReturnType lookupRT = selectedMethod.Parameters[parameterPos].ReturnType;
                        // The argument's return type is cloned so that the array-rank changes made
                        // further down never alter the type stored on the argument expression.
                        IReturnType foundRT = ((IReturnType)expressionValue.ReturnType.Clone());
                        // The declared parameter type is resolved with the method as its context,
                        // using the method's declaring type for its own project file.
                        ITypeDeclaration tdc = selectedMethod.Parent.TypeDeclarations[selectedMethod.ProjectFile.FullName];
                        IType parameterType = lookupRT.FindType(tdc, selectedMethod, searchForward, false);

                        // For an array parameter, the argument counts only when its rank equals
                        // the parameter's. One rank is stripped from a copy: parameter T[] with
                        // argument int[] gives a dimension array of length 0, that is int.
                        // SearchTypeParameter stores it only if the resolved parameter type is one
                        // of the method's type parameters.
                        if (lookupRT.ArrayCount > 0)
                        {
                            if (foundRT != null)
                            {
                                if (foundRT.ArrayCount == lookupRT.ArrayCount)
                                {
                                    IReturnType foundOne = ((IReturnType)foundRT.Clone());
                                    foundOne.SetArrayDimensions(new int[foundRT.ArrayCount - 1]);	//dirty
                                    SearchTypeParameter(expression, parameterType, selectedMethod, foundOne);
                                }
                            }
                        }
                        else
                        {
                            if (foundRT != null)
                            {
                                // A one-dimensional array argument passed to a non-array parameter
                                // that is not a type parameter is only handled when the parameter
                                // is IEnumerable<T>, ICollection<T> or IList<T>; any other
                                // parameter type ends the update here.
                                if (foundRT.ArrayCount == 1 && !(parameterType is ITypeParameter))
                                {
                                    #region check corespondance with IEnumerable<T>/ICollection<T>/IList<T>

                                    IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                                    ClassHelper classHelper = new ClassHelper();
                                    try
                                    {
                                        IClassInterface parameterClassType = parameterType as IClassInterface;
                                        // The interfaces are compared with the resolved parameter
                                        // class in the order IEnumerable, ICollection, IList; the
                                        // first match stores the element type and ends the update.
                                        IClassInterface IEnumerable = parserService.GetSystemClass("System.Collections.Generic.IEnumerable`1", searchForward);
                                        if (CheckIEnumerableContainmentInvariant(selectedMethod, expression, lookupRT, parameterClassType, IEnumerable, foundRT))
                                            return;
                                        IClassInterface ICollection = parserService.GetSystemClass("System.Collections.Generic.ICollection`1", searchForward);
                                        if (CheckIEnumerableContainmentInvariant(selectedMethod, expression, lookupRT, parameterClassType, ICollection, foundRT))
                                            return;
                                        IClassInterface IList = parserService.GetSystemClass("System.Collections.Generic.IList`1", searchForward);
                                        if (CheckIEnumerableContainmentInvariant(selectedMethod, expression, lookupRT, parameterClassType, IList, foundRT))
                                            return;
                                    }
                                    finally
                                    {
                                        if (classHelper != null)
                                            classHelper.Dispose();
                                    }
                                    return;

                                    #endregion
                                }
                            }

                            // A parameter that is itself a type parameter takes the argument's
                            // type unchanged, arrays included, and overwrites the slot. For
                            // example, passing int[] for a parameter T stores int[].
                            if (parameterType is ITypeParameter)
                            {
                                if (selectedMethod.TypeParameters != null)
                                {
                                    if (selectedMethod.TypeParameters.IndexOf(parameterType as IClassBase) >= 0)
                                    {
                                        int genericPos = selectedMethod.TypeParameters.IndexOf(parameterType as IClassBase);
                                        if (genericPos >= 0)
                                            ((IParserService)ServiceManager.Services.GetService(typeof(IParserService))).MethodGenericArguments[expression][genericPos] = foundRT;
                                    }
                                }
                            }
                            else
                            {
                                // Any other parameter type, such as List<T> or Func<T, U>, is
                                // walked structurally against the argument's value. That value
                                // must be an IType for anything to be inferred.
                                SearchTypeParameter(expression, parameterType, parameterType, expressionValue.Value as IType, foundRT, selectedMethod, lookupRT, null, searchForward);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
            }
		}
        /// <summary>
        /// Checks the I enumerable containment invariant.
        /// </summary>
        /// <param name="selectedMethod">The selected method.</param>
        /// <param name="expression">The expression.</param>
        /// <param name="lookupRT">The lookup RT.</param>
        /// <param name="parameterClassType">Type of the parameter class.</param>
        /// <param name="IEnumerable">The enumerable interface.</param>
        /// <param name="foundRT">The found return type.</param>
        /// <returns></returns>
        private static bool CheckIEnumerableContainmentInvariant(IMethod selectedMethod,IExpression expression, IReturnType lookupRT, IClassInterface parameterClassType, IClassInterface IEnumerable, IReturnType foundRT)
        {
            // Matches only when the resolved parameter class is this interface itself. Example:
            // M<T>(IEnumerable<T> items) called with string[]: the first generic argument is named
            // T, which is type parameter 0, so one rank is removed from the string[] clone and
            // slot 0 becomes string. If the name matches no method type parameter, as with
            // IEnumerable<int>, nothing is stored and false lets the next interface be tried.
            if (parameterClassType == IEnumerable)
            {
                //we have a match based on lookupRT GenericType[0].Name as the generic type parameter
                string lookupGenericTypeName = lookupRT.GenericArguments[0].Name;
                IParserService ParserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                ClassBaseCollection selectedMethodGenericTypeParameterCollection = selectedMethod.TypeParameters;
                int selectedMethodGenericTypeParameterCollectionCount = selectedMethodGenericTypeParameterCollection.Count;
                for (int k = 0; k < selectedMethodGenericTypeParameterCollectionCount; k++) //we search between the selected methods type parameter list the current one
                {
                    if (selectedMethodGenericTypeParameterCollection[k].Name == lookupGenericTypeName)
                    {
                        foundRT.SetArrayDimensions(new int[foundRT.ArrayCount - 1]);	//dirty
                        ParserService.MethodGenericArguments[expression][k] = foundRT;	//setting the right types
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Assigns the found return type when the parameter type is one of the method's type parameters.
        /// </summary>
        /// <param name="expression">The method statement.</param>
        /// <param name="parameterType">Type of the parameter.</param>
        /// <param name="selectedMethod">The selected method.</param>
        /// <param name="foundRT">The found return type.</param>
        private static void SearchTypeParameter(IExpression expression, IType parameterType, IMethod selectedMethod, IReturnType foundRT)
        {
            // Stores the argument type only when the resolved parameter type is one of the
            // selected method's own type parameters; any other type parameter gives index -1 and
            // is ignored.
            ITypeParameter typeParameter = parameterType as ITypeParameter;
            if (typeParameter == null || selectedMethod.TypeParameters == null)
                return;

            int genericPos = selectedMethod.TypeParameters.IndexOf(typeParameter as IClassBase);
            if (genericPos >= 0)
                ((IParserService)ServiceManager.Services.GetService(typeof(IParserService))).MethodGenericArguments[expression][genericPos] = foundRT;
        }
        /// <summary>
        /// Searches the type parameter.
        /// </summary>
        /// <param name="methodStatement">The method statement.</param>
        /// <param name="parameterType">Type of the parameter.</param>
        /// <param name="currentType">The currently inspected part of the parameter type.</param>
        /// <param name="genericType">Type of the generic.</param>
        /// <param name="currentParameterRT">The current parameter RT.</param>
        /// <param name="selectedMethod">The selected method.</param>
        /// <param name="parameterRT">The parameter RT.</param>
        /// <param name="arrayIndexes">The array indexes.</param>
        /// <param name="searchForward">if set to <c>true</c> [search forward].</param>
		private static void SearchTypeParameter(IExpression methodStatement, IType parameterType, IType currentType, IType genericType, IReturnType currentParameterRT, IMethod selectedMethod, IReturnType parameterRT, int[] arrayIndexes, bool searchForward)
		{
			// Recursive walk over the declared parameter type. parameterType stays the resolved
			// root; currentType and parameterRT are the node being inspected; genericType and
			// currentParameterRT describe the argument; and arrayIndexes is the path of
			// generic-argument positions from the root to that node.
			if (parameterType != null)
			{
				if ((currentType != null) && (genericType != null))
				{
					// The top-level call never passes a type parameter as currentType, so this
					// branch is reached only through the recursion below, and arrayIndexes then
					// holds at least one position.
					if (currentType is ITypeParameter)//found
					{
						int selectedMethodGenericTypeParameterPosition =selectedMethod.TypeParameters.IndexOf(currentType as IClassBase);
						if (selectedMethodGenericTypeParameterPosition >= 0)
						{
							IParserService ParserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                            // When both sides are the same generic class, the path is followed
                            // through the argument's own generic arguments. Example: parameter
                            // Dictionary<string, List<T>> gives T the path [1, 0]; with argument
                            // Dictionary<string, List<int>>, the loop moves to List<int> and the
                            // last index 0 selects int.
                            if (parameterType == genericType)
                            {
                                int arrayIndexesLengthMinus1 = arrayIndexes.Length - 1;
                                for (int arInd = 0; arInd < arrayIndexesLengthMinus1; arInd++)
                                    currentParameterRT = currentParameterRT.GenericArguments[arrayIndexes[arInd]];

                                int lastArInd = arrayIndexes[arrayIndexesLengthMinus1];
                                if ((currentParameterRT != null) && (lastArInd >= 0) &&  (currentParameterRT.GenericArguments != null) && (lastArInd < currentParameterRT.GenericArguments.Count))
                                {
                                    RangeSearchTypeParameter(methodStatement, currentParameterRT, selectedMethodGenericTypeParameterPosition, lastArInd, searchForward);
                                    return;
                                }
                                else if ((currentParameterRT != null) && (currentParameterRT.ArrayCount > 0))
                                {
                                    // If the last index does not fit but the node reached in the
                                    // argument is an array, a copy with one rank fewer is stored
                                    // instead, overwriting the slot.
                                    IReturnType clonedRT = (IReturnType)currentParameterRT.Clone();             //no sideeffect allowed
                                    clonedRT.SetArrayDimensions(new int[currentParameterRT.ArrayCount - 1]);	//dirty
                                    ParserService.MethodGenericArguments[methodStatement][selectedMethodGenericTypeParameterPosition] = clonedRT;	//setting the right types
                                    return;
                                }
                            }
                            else
                            {
                                #region matching Generic type

                                // When the classes differ, as with parameter IEnumerable<T> and
                                // argument List<int>, this finds which type parameter of the
                                // argument's class feeds the parameter's position through its
                                // bases. That generic argument is then taken from the argument
                                // type.
                                int lastArInd = SearchParameterInBaseMethodGenericArguments(selectedMethod, parameterType as IClassInterface, genericType as IClassInterface, arrayIndexes, searchForward);
                                if (lastArInd >= 0)
                                {
                                    if ((currentParameterRT.GenericArguments != null) && (lastArInd < currentParameterRT.GenericArguments.Count))
                                    {
                                        RangeSearchTypeParameter(methodStatement, currentParameterRT, selectedMethodGenericTypeParameterPosition, lastArInd, searchForward);
                                        return;
                                    }
                                }

                                // Fallback that reads the type from a base type's own generic
                                // arguments. For class IntList : List<int> passed where
                                // IEnumerable<T> is expected, IntList has no generic arguments,
                                // but the position found through List selects int from List<int>.
                                // The result is stored directly and overwrites the slot.
                                IClassInterface genericClass = genericType as IClassInterface;
                                ReturnTypeCollection genericBaseTypes = genericClass != null ? genericClass.BaseTypes : null;
                                TypeDeclarationListDictionary genericDeclarations = genericBaseTypes != null ? genericClass.TypeDeclarations : null;
                                if (genericDeclarations != null)
                                {
                                    for (int declarationIndex = 0, declarationCount = genericDeclarations.Count; declarationIndex < declarationCount; declarationIndex++)
                                    {
                                        ITypeDeclaration genericDeclaration = genericDeclarations[declarationIndex];
                                        for (int baseIndex = 0, baseCount = genericBaseTypes.Count; baseIndex < baseCount; baseIndex++)
                                        {
                                            IReturnType baseRT = genericBaseTypes[baseIndex];
                                            IType baseType = baseRT.FindType(genericDeclaration, null, searchForward, false);
                                            // A base that is itself the parameter type keeps the
                                            // index from the first search.
                                            if (baseType != parameterType)
                                                lastArInd = SearchParameterInBaseMethodGenericArguments(selectedMethod, parameterType as IClassInterface, baseType as IClassInterface, arrayIndexes, searchForward);

                                            if ((lastArInd >= 0) && (baseRT.GenericArguments != null) && (lastArInd < baseRT.GenericArguments.Count))
                                            {
                                                ParserService.MethodGenericArguments[methodStatement][selectedMethodGenericTypeParameterPosition] = baseRT.GenericArguments[lastArInd];	//setting the right types
                                                return;
                                            }
                                        }
                                    }
                                }

                                #endregion
                            }
                        }
                    }
                    else
                    {
                        // Not a type parameter yet: each generic argument of the current parameter
                        // node is resolved with the method as context and searched one level
                        // deeper.
                        ReturnTypeCollection parameterRTGenericArguments = parameterRT.GenericArguments;
                        if (parameterRTGenericArguments != null)
                        {
                            for (int z = parameterRTGenericArguments.Count, pc = 0; pc < z; pc++)
                            {
                                IReturnType gp = parameterRTGenericArguments[pc];
                                ITypeDeclaration td = selectedMethod.Parent.TypeDeclarations[selectedMethod.ProjectFile.FullName];

                                IType gp_IType = gp.FindType(td, selectedMethod, searchForward, false);


                                // The path grows by one slot on the first child (pc == 0), and
                                // that last slot is reused for the siblings. Example: Func<T,
                                // List<U>> gives [0] for T and [1] for List<U>, whose child U gets
                                // [1, 0]. A grown array is new and local to the call, so a child
                                // never modifies its caller's path.
                                if (arrayIndexes == null)
                                    arrayIndexes = new int[] { pc };
                                else if (pc == 0)	//resize
                                {
                                    int[] tempIndexes = new int[arrayIndexes.Length + 1];
                                    Array.Copy(arrayIndexes, tempIndexes, arrayIndexes.Length);
                                    arrayIndexes = tempIndexes;
                                }
                                arrayIndexes[arrayIndexes.Length - 1] = pc;
                                SearchTypeParameter(methodStatement, parameterType, gp_IType, genericType, currentParameterRT, selectedMethod,gp, arrayIndexes, searchForward);
                            }
                        }
                    }
                }
            }
		}

		/// <summary>
		/// Writes the argument's generic argument at lastArInd into the slot only if that slot is
		/// empty, cannot be resolved, or still resolves to a type parameter in the invocation's
		/// scope. So M&lt;T&gt;(List&lt;T&gt; a, List&lt;T&gt; b) called with List&lt;int&gt; and
		/// List&lt;string&gt; keeps T as int from the first argument.
		/// </summary>
		private static void RangeSearchTypeParameter(IExpression expression, IReturnType currentParameterRT, int selectedMethodGenericTypeParameterPosition, int lastArInd, bool searchForward)
		{
            //sanity check -> no value cannot be replased with a null value
            IParserService ParserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            bool isFound = true;
            ITypeDeclaration tdc = expression.ParentTypeDeclaration;
            IMember member = expression.ParentMember;

            IReturnType curRT = ((IParserService)ServiceManager.Services.GetService(typeof(IParserService))).MethodGenericArguments[expression][selectedMethodGenericTypeParameterPosition];
            if (curRT != null)
            {                
                IType currentType = curRT.FindType(tdc, member, searchForward, false);
                if ((currentType != null)&&(!(currentType is ITypeParameter)))
                    isFound = false;
            }

			if (isFound)
                ParserService.MethodGenericArguments[expression][selectedMethodGenericTypeParameterPosition] = currentParameterRT.GenericArguments[lastArInd];
		}

        /// <summary>
        /// Returns the index among genericType's own type parameters whose value ends up at path
        /// arrayIndexes inside parameterType, or -1 when parameterType is not found among its
        /// bases. Direct bases are checked first, then each base is searched recursively.
        /// </summary>
        private static int SearchParameterInBaseMethodGenericArguments(IMethod selectedMethod, IClassInterface parameterType, IClassInterface genericType, int[] arrayIndexes, bool searchForward)
		{
            int rasp = -1;
			if (genericType != null)
			{
                ClassBaseCollection genericTypeTS = genericType.TypeParameters;
				ReturnTypeCollection genericTypeRTC = genericType.BaseTypes;
				if ((genericTypeRTC != null))
				{
					TypeDeclarationListDictionary genericTypeTD = genericType.TypeDeclarations;
					if (genericTypeTD != null)
					{
						int typeDeclarationsCount = genericTypeTD.Count;
						for (int i = 0, gc = genericTypeRTC.Count; i < gc; i++ )
						{
							IReturnType curClassBaseType = genericTypeRTC[i];
							IType baseType = null;
							// Each base type is resolved through the first declaration of
							// genericType that can find it.
							for (int j = 0; j < typeDeclarationsCount; j++)
							{
                                baseType = curClassBaseType.FindType(genericTypeTD[j], selectedMethod, searchForward, false);
								if (baseType != null)
									break;
							}
							
							// A direct base equal to the parameter type: the path is followed
							// through the base as written, so for List<E> : IEnumerable<E> and
							// path [0] it reaches E. Steps are skipped where a node has no generic
							// arguments.
							if ((baseType != null) && (baseType == parameterType) && (arrayIndexes != null))
							{
                                // we need to use the position in the generic parameter returntypes list
                                IReturnType currentTmpRT = curClassBaseType;
                                int arrayIndexesLength = arrayIndexes.Length;
                                for (int j = 0; j < arrayIndexesLength; j++)
                                    if (currentTmpRT.GenericArguments != null)
                                        if (currentTmpRT.GenericArguments.Count > 0)
                                            currentTmpRT = currentTmpRT.GenericArguments[arrayIndexes[j]];

                                if (currentTmpRT != null)
                                {
                                    // If the reached node has no recorded parameter position, its
                                    // name is matched against genericType's type parameters,
                                    // case-sensitively when searchForward is true and ignoring
                                    // case otherwise. With no match, -1 is returned.
                                    if (currentTmpRT.GenericParameterPosition == -1)	//if could not match type properties with parameter declaration list fallback to a manual search
                                    {
                                        if (genericTypeTS != null)
                                        {
                                            int genericTypeTSc = genericTypeTS.Count;
                                            for (int o = 0; o < genericTypeTSc; o++)
                                            {
                                                if (string.Compare(genericTypeTS[o].Name, currentTmpRT.Name, searchForward ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                                                    return o;
                                            }
                                        }
                                    }
                                }
                                return currentTmpRT.GenericParameterPosition;
							}
						}
						//try resursive on other bases
						for (int i2 = 0, gc2 = genericTypeRTC.Count; i2 < gc2; i2++ )
						{
							IReturnType curClassBaseType = genericTypeRTC[i2];
							IClassInterface nextGC = null;
							for (int j = 0; j < typeDeclarationsCount; j++)
							{
                                nextGC = curClassBaseType.FindType(genericTypeTD[j], selectedMethod, searchForward, false) as IClassInterface;
								if (nextGC != null)
									break;
							}
							if (nextGC != null)
							{
                                // A position found in a base refers to that base's type parameters
                                // and is translated back by the name written in this base
                                // reference. For MyList<X> : List<X>, position 0 in List maps to
                                // X, which is MyList's parameter 0. If no name matches, the base
                                // position is returned as it is.
                                int posInBaseMethodGenericArguments = SearchParameterInBaseMethodGenericArguments(selectedMethod, parameterType, nextGC, arrayIndexes, searchForward);
                                if (posInBaseMethodGenericArguments >= 0)
                                {
                                    if (curClassBaseType.GenericArguments != null)
                                    {
                                        string gaName = curClassBaseType.GenericArguments[posInBaseMethodGenericArguments].Name;
                                        int genericTypeTSc = genericTypeTS != null ? genericTypeTS.Count : 0;
                                        for (int o = 0; o < genericTypeTSc; o++)
                                        {
                                            if (string.Compare(gaName, genericTypeTS[o].Name, searchForward ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                                                return o;
                                        }
                                        return posInBaseMethodGenericArguments;
                                    }
                                }
							}
						}
					}
				}
			}

            return rasp;
		}
		#endregion Methods 
	}
}
