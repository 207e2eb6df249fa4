/*
 * Evaluates an element access (indexing) expression: the first inner expression is evaluated as
 * the indexed target, and Process then derives the result from its value and return type. When the
 * target's value is an ArrayList of ExpressionResult candidates, each candidate is activated with
 * Set, tried, and undone with Restore, stopping at the first one Process accepts. Process removes
 * one array dimension from array return types and turns a lone constructor into its declaring
 * type. It hands class or interface values to indexer lookup and copies any other value through.
 * The ResolveIndexer overloads take the first indexer whose parameter count matches the argument
 * count and can map a generic return type back to a supplied type argument.
 */
using System;
using System.Collections;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Refactoring.ExpressionEvaluator;

namespace ExpressionEvaluatorSupport
{	
	internal sealed class ElementAccessEvaluator
	{
		/// <summary>
		/// Expects the target in InnerExpressions[0] and the index arguments in
		/// InnerExpressions[1]; it sets expression.Value and expression.ReturnType and returns
		/// nothing.
		/// </summary>
		internal static void EvaluateElementAccess(IExpression expression, bool isCaseSensitive)
		{
			if (expression.InnerExpressions.Count == 0) {
				if (expression.InnerExpressions.Count > 2) {
					throw new ExpressionException(expression, "error: invalid element access expression");
				}
			}
			// Contains two items if invoked from a CodeAnalysis node.
			IExpression query = expression.InnerExpressions[0];
			IExpression memberReference = expression.InnerExpressions[1];			
			
			PrimaryExpressionEvaluator.Evaluate(query, isCaseSensitive);
			
			object value = query.Value;
			IReturnType returnType = query.ReturnType;
			
			// A list value means the target resolved to several candidates; non-list values skip
			// straight to the single Process call below.
			ArrayList list = value as ArrayList;
			if (list != null) {
				int arrayIndexer = list.Count;
				for (int i = 0; i < arrayIndexer; i++) {
					ExpressionResult currentExpressionResult = list[i] as ExpressionResult;
					if (currentExpressionResult == null) continue;
					// Set and Restore bracket each attempt, and the finally block runs Restore
					// whether Process accepts the candidate, rejects it or throws.
					currentExpressionResult.Set();
					try {
						if (currentExpressionResult != null) {
							if (Process(expression, query, memberReference, currentExpressionResult.Value,
							    currentExpressionResult.ReturnType, isCaseSensitive)) return;
						}
					}
					finally {
						currentExpressionResult.Restore();
					}
				}
			}
			
			// Reached when the value is not a list or no candidate was accepted; the list itself
			// is then processed as the value.
			bool value1 = Process(expression, query, memberReference, value, returnType,
			                      isCaseSensitive);
		}

		/// <summary>
		/// Process calls this with the index arguments as query and the target's return type as
		/// queryReturnType; when no indexer applies, expression is left unchanged.
		/// </summary>
		private static void HandleIndexerInvocation(IExpression expression, IClassInterface clsInterface,
		                                            IExpression query, IReturnType queryReturnType,
		                                            bool isCaseSensitive)
		{
			IIndexer indexer = IndexerLookup.FindApplicableIndexer(clsInterface, query, isCaseSensitive);
			if (indexer != null) {
				// Assign the evaluated indexer
				ITypeDeclaration typeDeclaration = indexer.Parent.TypeDeclarations[indexer.ProjectFile.FullName];
				expression.Value = indexer.ReturnType.FindType(typeDeclaration, indexer, isCaseSensitive, true);
				// The target's generic arguments are passed only when its return type is known, so
				// a generic indexer's return type can be specialised.
				expression.ReturnType = indexer.ReturnType.UpdateWithGenericArguments(clsInterface, null, typeDeclaration,
				                                                                      queryReturnType != null ? queryReturnType.GenericArguments : null, null, isCaseSensitive);
				return;
			}
		}

		private static void HandleSystemClass(IExpression expression, object value,
		                                      IExpression query)
		{
			expression.Value = value;
		}

		/// <summary>
		/// Returns false only for a null value, so the caller moves on to the next candidate; any
		/// non-null value is handled here and yields true.
		/// </summary>
		private static bool Process(IExpression expression, IExpression query,
		                            IExpression memberReference, object value,
		                            IReturnType returnType, bool isCaseSensitive)
		{
			if (value != null) {
				if (returnType != null) {
					if (returnType.ArrayCount > 0) {
						// With one dimension left, indexing yields a non-array, so the type is
						// resolved through the parent type declaration of the expression's file.
						if (returnType.ArrayCount == 1) {
							IType parentType = expression.ParentType;
							if (parentType != null) {
								if (expression.ProjectFile != null) {
									ITypeDeclaration parentTypeDeclaration = parentType.TypeDeclarations[expression.ProjectFile.FullName];
									expression.Value = returnType.FindType(parentTypeDeclaration, null, isCaseSensitive, false, false);
								}
							}
						}
						else
						{
							expression.Value = value;
							expression.ReturnType = (IReturnType)returnType.Clone();
							// Removes one rank: a return type with ArrayCount 3 gets a dimensions
							// array of length 2, and the change is made on the Clone result, not
							// on the query's return type object.
							expression.ReturnType.SetArrayDimensions(new int[expression.ReturnType.ArrayCount - 1]);
						}
						return true;
					}
				}
				
				// Indexing a type written as a constructor call is treated as indexing that type,
				// and query.Value is updated to match.
				if (value is MethodCollection) {
					if (((MethodCollection)value).Count == 1) {
						IMethod method = ((MethodCollection)value)[0];
						if (method.IsConstructor) {
							value = method.Parent;
							query.Value = method.Parent;
						}
					}
				}
				
				if (value is IClassInterface) {
					HandleIndexerInvocation(expression, (IClassInterface)value,
					                        memberReference, returnType, isCaseSensitive);
				}
				else
				{
					HandleSystemClass(expression, value, memberReference);
				}
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Picks the first indexer whose parameter count equals the argument count; for indexers
		/// taking 1 and 2 parameters and two arguments, the second is resolved, and with no match
		/// expression is left unchanged.
		/// </summary>
		internal static void ResolveIndexer(ITypeDeclaration parentTypeDeclaration, IExpression expression, IndexerCollection indexerCollection,
		                                    IExpression argumentExpression, bool isCaseSensitive,
		                                    ReturnTypeCollection typeParameters)
		{
			int collectionCount = indexerCollection.Count;
			for (int i = 0; i < collectionCount; i++) {
				IIndexer indexer = indexerCollection[i];
				if (indexer.Parameters.Count == argumentExpression.InnerExpressions.Count)
				{
					ResolveIndexer(parentTypeDeclaration, expression, indexer, argumentExpression,
					               isCaseSensitive, typeParameters);
					return;
				}
			}
		}

		private static void ResolveIndexer(ITypeDeclaration parentTypeDeclaration,
		                                   IExpression expression,
		                                   IIndexer indexer,
		                                   IExpression argumentExpression,
		                                   bool isCaseSensitive,
		                                   ReturnTypeCollection typeParameters)
		{
			ITypeDeclaration typeDeclaration = indexer.Parent.TypeDeclarations[indexer.ProjectFile.FullName];
			string tonSet = indexer.ReturnType.Name;
			IReturnType returnType = indexer.ReturnType;
			expression.Value = returnType.FindType(typeDeclaration, indexer, isCaseSensitive, true);
			
			// Restore type parameter if set.
			if (expression.Value is ITypeParameter)
			{
				if (indexer.ReturnType.GenericParameterPosition >= 0)
				{
					if (typeParameters.Count > returnType.GenericParameterPosition)
					{
						expression.Value = parentTypeDeclaration.NamespaceDeclaration.SearchNamespaceMember(typeParameters[returnType.GenericParameterPosition].FullyQualifiedName, isCaseSensitive, false);

					}
				}
			}
			expression.ReturnType = returnType;
		}

	}
}
