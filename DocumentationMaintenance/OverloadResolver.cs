/*
 * Picks the best overload from candidate methods, properties or indexers for a list of call
 * parameters. Each resolver first keeps candidates whose parameter count fits, allowing for
 * optional and params parameters. It then compares modifiers and types position by position
 * through ParameterIsMatched. Types are compared by resolving each parameter's type through its
 * declaring class's type declaration for the member's project file, then checking for equality or
 * a base-class link. Methods and properties get one winner or a fallback, while indexers replace
 * the caller's collection with every match.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;


namespace DocumentationMaintenance
{
    /// <summary>
    /// Has only static members and keeps no state between calls, so the resolvers can be called in
    /// any order.
    /// </summary>
    internal class OverloadResolver
    {
        // Methods
        public static IMethod ResolveMethod(MethodCollection methods, ParameterCollection parameters, bool usePartialParameterMatch)
        {
            // A null parameter list counts as zero arguments, so every later filter treats it like
            // an empty call.
            int count = ((parameters != null) ? parameters.Count : 0);
            MethodCollection list = new MethodCollection();

            if (methods != null)
            {
                // A single extension-method candidate is returned at once, with no count or type
                // check. A single ordinary candidate still goes through the filters and can end in
                // null.
                if (methods.Count == 1)
                {
                    if (methods[0].IsExtension) return methods[0];
                }
            }


            // Count filtering comes first. For example, candidates taking 1, 2 and 2 parameters
            // with count 2 leave the two two-parameter methods for type comparison.
            list = FindMethodsWithSameParameterCount(methods, count);
            if (list.Count == 1)
            {
                return list[0];
            }

            // No candidate accepts this many arguments, so null is returned rather than a guess.
            if (list.Count == 0) return null;

            // From here on, methods holds only the count survivors, so the retry below and the
            // final fallback choose among them, not the original set.
            methods = list;
            // The third argument ends up as ClassInHierarchy's ignoreGenerics. With false, types
            // must be the same class; with true, base classes are searched as well. Several
            // survivors are filtered again with true, and when none survive, the count survivors
            // are retried with true.
            list = FindMethodsWithMatchingParameters(list, parameters, false, usePartialParameterMatch);
            if (list.Count > 1)
            {
                list = FindMethodsWithMatchingParameters(list, parameters, true, usePartialParameterMatch);
            }
            else if (list.Count == 0)
            {
                list = FindMethodsWithMatchingParameters(methods, parameters, true, usePartialParameterMatch);
            }
            if (list.Count > 0)
            {
                // Returns the first match in list order, except that a name holding "<MASet>"
                // after its first character and a dot after its first character sends the loop on
                // to the next match.
                int cnt = list.Count;
                for (int i = 0; i < cnt; i++)
                {
                    IMethod xmethod = list[i];

                    // A null entry is not skipped: it falls through to the return below and null
                    // is returned.
                    if (xmethod != null)
                    {
                        if (xmethod.FullyQualifiedName != null)
                        {
                            if (xmethod.FullyQualifiedName.IndexOf("<MASet>") > 0)
                            {
                                if (xmethod.FullyQualifiedName.IndexOf('.') > 0)
                                {
                                    continue;
                                } 

                            }
                        }
                    }


                    return xmethod;
                }
                // Reached only when every match was skipped by the name check, and then the first
                // of them is returned anyway.
                return list[0];
            }
            // No candidate passed the type comparison, so the first candidate that fit the count
            // is the fallback.
            return methods[0];
        }

        private static MethodCollection FindMethodsWithSameParameterCount(MethodCollection methods, int numParameters)
        {
            MethodCollection filteredMethods = new MethodCollection();

            foreach (IMethod method in methods)
            {
                // The loop below stops at the first optional parameter, so optionalParamCount ends
                // as the number of leading required parameters, which is the fewest arguments
                // accepted.
                int methodParamCount = method.Parameters.Count;
                int optionalParamCount = 0;
                while (optionalParamCount < methodParamCount && !method.Parameters[optionalParamCount].IsOptional)
                {
                    optionalParamCount++;
                }
                // For example, (int a, int b = 0, params int[] c) has 3 parameters with 1 leading
                // required, so 1 to 3 arguments pass here, and 5 arguments pass the params check
                // below because 5 >= 2.
                if ((numParameters >= optionalParamCount) && (numParameters <= methodParamCount))
                {
                    filteredMethods.Add(method);
                }
                else
                {
                    // A trailing params parameter accepts any count of at least one less than the
                    // total, covering both an empty params array and extra arguments.
                    if ((methodParamCount > 0) && method.Parameters[methodParamCount - 1].IsParams && (numParameters >= (methodParamCount - 1)))
                    {
                        filteredMethods.Add(method);
                    }
                }

            }

            return filteredMethods;
        }

        /// <summary>
        /// Applies the same count rule as FindMethodsWithSameParameterCount to a bare parameter
        /// collection; the property filter uses it.
        /// </summary>
        private static bool WithinParameterCount(ParameterCollection methodParameters, int numParameters)
        {
            int totalParameters = methodParameters.Count;
            int index = 0;

            int optionalParamCount = 0;
            while (index < totalParameters && !methodParameters[index].IsOptional)
            {
                index++;
            }
            optionalParamCount = index;


            if ((numParameters >= optionalParamCount) && (numParameters <= totalParameters))
            {
                return true;
            }
            if ((totalParameters > 0) && methodParameters[totalParameters - 1].IsParams
                && (numParameters >= (totalParameters - 1)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// For each method, walks its parameters and compares each with the call parameter at the
        /// same position. An extension method starts at its second parameter and maps method index
        /// i to call index i - 1. A method is kept when matched is true after the walk, so the last
        /// examined position decides unless a mismatch breaks out early.
        /// </summary>
        private static MethodCollection FindMethodsWithMatchingParameters(MethodCollection methods, ParameterCollection parameters, bool ignoreOptionalParameters, bool usePartialParameterMatch)
        {
            MethodCollection filteredMethods = new MethodCollection();
            IMethod method = null;
            IParameter methodParameter = null;
            ParameterCollection methodParameters = null;

            int methodCount = methods.Count;
            bool matched = false;

            for (int i = 0; i < methodCount; i++)
            {
                method = methods[i];
                methodParameters = method.Parameters;
                matched = false;

                int methodParamCount = methodParameters.Count;
                int parameterIndex = 0;

                // A method with no parameters is kept whatever the call parameters are.
                if (methodParamCount > 0)
                {
                    if (method.IsExtension)
                    {
                        parameterIndex = 1;
                    }

                    for (; parameterIndex < methodParamCount; parameterIndex++)
                    {
                        methodParameter = methodParameters[parameterIndex];
                        
                        // An optional parameter that the call does not reach counts as a match,
                        // and the walk continues. For example, a call with one argument against
                        // (int a, int b = 0) reaches index 1, and 1 <= 1 accepts b.
                        if (methodParameter.IsOptional && ((parameters != null) ? parameters.Count : 0) <= (method.IsExtension ? parameterIndex - 1 : parameterIndex))
                        {
                            matched = true;
                            continue;
                        }
                        else if ((methodParameter.IsParams) && ((methodParamCount - 1) <= methodParamCount))
                        {
                            matched = true;
                            break;
                        }
                        else if ((parameterIndex == methodParamCount) && !method.IsExtension) break;

                        IParameter parameter = null;
                        if (method.IsExtension)
                        {
                            parameter = (parameters != null) ? parameters[parameterIndex - 1] : null;
                        }
                        else parameter = (parameters != null) ? parameters[parameterIndex] : null;

                        // When the method's parameter is out or ref and the call's parameter lacks
                        // that modifier, this position is passed over and matched keeps its
                        // earlier value. Otherwise the types are compared.
                        if ((parameter == null) || !((methodParameter.IsOut && !IsModifierSet(parameter.Modifier, ParameterModifier.Out))
                            || (methodParameter.IsRef && !IsModifierSet(parameter.Modifier, ParameterModifier.Ref))))
                        {
                            if (parameter != null)
                            {
                                matched = ParameterIsMatched(methodParameter, parameter, usePartialParameterMatch, ignoreOptionalParameters);
                                if (!matched)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                // A null call parameter is treated as a match at this position.
                                matched = true;
                            }
                        }
                    }
                }
                else if (methodParamCount == 0)
                {
                    matched = true;
                }

                if (matched)
                {
                    filteredMethods.Add(method);
                }
            }

            method = null;
            methodParameter = null;
            methodParameters = null;

            return filteredMethods;
        }

        // Properties
        public static IProperty ResolveProperty(PropertyCollection properties, ParameterCollection parameters, bool usePartialMatch)
        {
            // Unlike ResolveMethod, when no property fits the count this returns the first
            // original property instead of null.
            int count = (parameters != null) ? parameters.Count : 0;
            PropertyCollection list = new PropertyCollection();
            // A property fits if either its Parameters or its DeclarationParameters fit the count.
            // The same either/or applies in the type pass.
            list = FindPropertiesWithSameParameterCount(properties, count);
            if (list.Count == 1)
            {
                return list[0];
            }
            if (list.Count == 0)
            {
                return properties[0];
            }
            properties = list;
            // ParametersMatch always allows base-class matches, so properties get a single type
            // pass with no exact-only attempt.
            list = FindPropertiesWithMatchingParameters(list, parameters, usePartialMatch);
            if (list.Count > 0)
            {
                return list[0];
            }
            return properties[0];
        }

        private static PropertyCollection FindPropertiesWithSameParameterCount(PropertyCollection properties, int numParameters)
        {
            PropertyCollection filteredProperties = new PropertyCollection();

            foreach (IProperty property in properties)
            {
                if (WithinParameterCount(property.Parameters, numParameters))
                {
                    filteredProperties.Add(property);
                }
                else if (WithinParameterCount(property.DeclarationParameters, numParameters))
                {
                    filteredProperties.Add(property);
                }
            }
            return filteredProperties;
        }

        private static PropertyCollection FindPropertiesWithMatchingParameters(PropertyCollection properties, ParameterCollection parameters, bool usePartialMatch)
        {
            PropertyCollection filteredProperties = new PropertyCollection();

            foreach (IProperty property in properties)
            {
                if (ParametersMatch(property.Parameters, parameters, usePartialMatch))
                {
                    filteredProperties.Add(property);
                }
                else if (ParametersMatch(property.DeclarationParameters, parameters, usePartialMatch))
                {
                    filteredProperties.Add(property);
                }
            }
            return filteredProperties;
        }

        /// <summary>
        /// Compares a declared parameter list with call parameters by position. Call positions past
        /// the end of the list are read as null and accepted. An empty declared list matches only
        /// an empty call list.
        /// </summary>
        private static bool ParametersMatch(ParameterCollection currentParameters, ParameterCollection parameters, bool usePartialMatch)
        {
            int totalParameters = (parameters != null) ? parameters.Count : 0;
            bool matched = false;
            int currentParameterCount = currentParameters.Count;

            if (currentParameterCount > 0)
            {
                for (int i = 0; i < currentParameterCount; i++)
                {
                    IParameter currentParameter = currentParameters[i];
                    IParameter parameter = (i < totalParameters) ? parameters[i] : null;
                    if (currentParameter.IsOptional && (totalParameters <= i))
                    {
                        matched = true;
                        continue;
                    }
                    else if (currentParameter.IsParams && ((currentParameterCount - 1) <= totalParameters))
                    {
                        matched = true;
                        break;
                    }
                    // Out or ref with the matching modifier on the call side is accepted without
                    // comparing types.
                    if (parameter != null && ((currentParameter.IsOut && IsModifierSet(parameter.Modifier, ParameterModifier.Out))
                    || (currentParameter.IsRef && IsModifierSet(parameter.Modifier, ParameterModifier.Ref))))
                    {
                        matched = true;
                    }
                    else if (parameter != null)
                    {
                        matched = ParameterIsMatched(currentParameter, parameter, usePartialMatch, true);
                        if (!matched) break;
                    }
                    else
                    {
                        matched = true;
                    }
                }
                return matched;
            }
            if (totalParameters == 0)
            {
                matched = true;
            }
            return matched;
        }

        // Indexers
        public static void ResolveIndexer(ref IndexerCollection indexers, ParameterCollection parameters, bool usePartialMatch)
        {
            // The ref argument is replaced with every indexer that passes both filters, which may
            // be an empty collection. No single winner is chosen.
            int count = (parameters != null) ? parameters.Count : 0;
            IndexerCollection results = FindIndexersWithSameParameterCount(indexers, count);
            results = FindIndexersWithMatchingParameters(results, parameters, usePartialMatch);
            indexers = results;
        }

        private static IndexerCollection FindIndexersWithSameParameterCount(IndexerCollection indexers, int numParameters)
        {
            IndexerCollection filteredIndexers = new IndexerCollection();

            foreach (IIndexer indexer in indexers)
            {
                // Indexers need an exact parameter count, so optional and params parameters give
                // no extra range here. The matching pass relies on this when it indexes the call
                // parameters directly.
                if (indexer.Parameters.Count == numParameters)
                {
                    filteredIndexers.Add(indexer);
                }
            }

            return filteredIndexers;
        }

        private static IndexerCollection FindIndexersWithMatchingParameters(IndexerCollection indexers, ParameterCollection parameters, bool usePartialMatch)
        {
            IndexerCollection filteredIndexers = new IndexerCollection();
            int cnt = indexers.Count;
            int paramLen = (parameters != null) ? parameters.Count : 0;
            for (int i = 0; i < cnt; i++)
            {
                IIndexer indexer = indexers[i];
                bool matched = false;
                int iParamLen = indexer.Parameters.Count;
                // An indexer with no parameters never sets matched, so it is never kept.
                if (iParamLen > 0)
                {
                    for (int j = 0; j < iParamLen; j++)
                    {
                        IParameter iParam = indexer.Parameters[j];
                        IParameter actualParam = parameters[j];
                        // An out or ref parameter with the matching modifier, or a params
                        // parameter, is accepted without a type check. Other parameters are
                        // compared by type.
                        if (iParam.IsOut && IsModifierSet(actualParam.Modifier, ParameterModifier.Out) || iParam.IsRef && IsModifierSet(actualParam.Modifier, ParameterModifier.Ref))
                        {
                            matched = true;
                        }
                        else if (iParam.IsParams && (iParamLen - 1) <= iParamLen)
                        {
                            matched = true;
                            break;
                        }
                        else
                        {
                            matched = ParameterIsMatched(iParam, actualParam, usePartialMatch, true);
                            if (!matched) break;
                        }
                    }
                }
                if (matched)
                {
                    filteredIndexers.Add(indexer);
                }
            }
            return filteredIndexers;
        }

        // Parameters
        private static bool IsModifierSet(ParameterModifier actual, ParameterModifier expected)
        {
            // None never counts as set, even when None is expected. Otherwise every expected flag
            // must be present; for example, actual Out with expected Out gives true.
            if (actual.Equals(ParameterModifier.None))
            {
                return false;
            }
            return ((actual & expected) == expected);
        }

        /// <summary>
        /// Returns true when both classes are equal. With ignoreGenerics set and classBase an
        /// IClassInterface, it also returns true when current equals any class reached recursively
        /// through classBase's BaseClasses. A null on either side gives false.
        /// </summary>
        private static bool ClassInHierarchy(IClassBase current, IClassBase classBase, bool ignoreGenerics)
        {
            if (current == null || classBase == null)
            {
                return false;
            }
            if (current.Equals(classBase))
            {
                return true;
            }
            IClassInterface iFace = classBase as IClassInterface;
            if (iFace == null)
            {
                return false;
            }
            // Without ignoreGenerics, only equality is checked and no base classes are searched.
            if (ignoreGenerics)
            {
                ClassCollection baseClasses = iFace.BaseClasses;
                int cnt = baseClasses.Count;
                for (int i = 0; i < cnt; i++)
                {
                    if (ClassInHierarchy(current, baseClasses[i], ignoreGenerics))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static void UpdateBaseClasses(IExpression exp, bool ignoreGenerics)
        {
            if (exp != null)
            {
                // The parser service comes from the shared ServiceManager and is asked to refresh
                // the base classes of the expression's value. A value that is not an
                // IClassInterface is passed on as null by the cast.
                IParserService svc = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

                if (exp.Value != null)
                {
                    svc.UpdateBaseClasses(exp.Value as IClassInterface, ignoreGenerics);
                }

                svc = null;
            }
        }

        /// <summary>
        /// Same as the single-expression overload, applied to each expression in order with one
        /// lookup of the parser service.
        /// </summary>
        private static void UpdateBaseClasses(ExpressionCollection exps, bool ignoreGenerics)
        {
            if (exps != null)
            {
                IParserService svc = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

                IExpression exp = null;
                int cnt = exps.Count;
                for (int i = 0; i < cnt; i++)
                {
                    exp = exps[i];
                    if (exp.Value != null)
                    {
                        svc.UpdateBaseClasses(exp.Value as IClassInterface, ignoreGenerics);
                    }
                }

                svc = null;
            }
        }

        /// <summary>
        /// Resolves both parameters' return types to classes and tests whether they are linked. The
        /// third argument is passed to FindType and the fourth becomes ClassInHierarchy's
        /// ignoreGenerics. The current parameter's class is the one checked against the hierarchy
        /// of the call parameter's class.
        /// </summary>
        private static bool ParameterIsMatched(IParameter current, IParameter parameter, bool ignorePartialParams, bool usePartialParameterMatch)
        {
            IType parentType2 = null;
            IMember parentMember1 = current.Parent;
            IClassBase parentClass1 = parentMember1.Parent as IClassBase;

            //Get the type declarations for the current member.
            ITypeDeclaration typeDeclaration1 = parentClass1.TypeDeclarations[parentMember1.ProjectFile.FullName];

            //Find the Type for the Class Hierarchy.
            IClassBase currentType1 = current.ReturnType.FindType(typeDeclaration1, current.Parent, ignorePartialParams, true);

            IMember parentMember2 = parameter.Parent;
            // The call-side parameter is resolved the same way, through its own declaring member,
            // project file and class.
            ITypeDeclaration typeDeclaration2 = (parentMember2.Parent as IClassBase).TypeDeclarations[parentMember2.ProjectFile.FullName];
            IClassBase paramType = parameter.ReturnType.FindType(typeDeclaration2, parameter.Parent, ignorePartialParams, true);

            bool classInHierarchy = ClassInHierarchy(currentType1, paramType, usePartialParameterMatch);

            if (!classInHierarchy)
            {
                if (parentType2 is ITypeParameter)
                {
                    IReturnType returnType = parameter.ReturnType;
                    if (returnType != null)
                    {
                        IMember possLookIn = parentMember2 as IMember;
                        IType possTypeToLookIn = parentMember2.Parent as IType;
                        if (possLookIn != null && possTypeToLookIn != null)
                        {
                            if (possTypeToLookIn.TypeDeclarations != null)
                            {
                                if (possTypeToLookIn.TypeDeclarations.Count > 0)
                                {
                                    ITypeDeclaration typeDecl = possTypeToLookIn.TypeDeclarations[possLookIn.ProjectFile.FullName];
                                    if (typeDecl != null)
                                    {
                                        parentType2 = returnType.FindType(typeDecl, possLookIn, ignorePartialParams, false);
                                        if (parentType2 != null)
                                        {
                                            return ClassInHierarchy(currentType1, parentType2 as IClassBase, usePartialParameterMatch);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return classInHierarchy;
        }
    }
}
