/*
 * Resolves the value and type of an element access from its target and index inner expressions.
 * Evaluate evaluates the target through ExpressionDispatcher; when that yields an ArrayList of
 * ExpressionResult candidates, it tries each in turn before falling back to the plain value.
 * TryEvaluate strips one array level, maps a lone constructor to its type, resolves a class
 * indexer through IndexerResolver, or passes the value through. FindMatchingIndexer and
 * ApplyIndexer choose an indexer by argument count and substitute a generic argument into its
 * result.
 */
using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Refactoring.ExpressionEvaluator;

namespace ExpressionEvaluation
{
	/// <summary>
	/// Evaluates element access expressions.
	/// </summary>
	internal sealed class ElementAccessEvaluator
	{
		internal static void Evaluate( IExpression expression, bool memberScope )
		{
			// The target must sit at index 0 and the index at index 1, and fewer than two inner
			// expressions throws.
			if ( expression.InnerExpressions.Count < 2 ) {
				throw new ExpressionException(expression, "error: invalid element access expression");
			}
			IExpression identifierExpression = expression.InnerExpressions[0];
			IExpression indexExpression = expression.InnerExpressions[1];
			ExpressionDispatcher.Evaluate( identifierExpression, memberScope );
			object returnValue = identifierExpression.Value;
			IReturnType returnType = identifierExpression.ReturnType;
			if ( returnValue is ArrayList ) {
				ArrayList list = (ArrayList)returnValue;
				// Each candidate is bracketed by Set and Restore, with Restore in finally so it
				// also runs on the early return or an exception; the first candidate TryEvaluate
				// accepts ends evaluation.
				for ( int i = 0; i < list.Count; ++i ) {
					ExpressionResult result = list[i] as ExpressionResult;
					if ( result == null ) {
						continue;
					}
					result.Set();
					try {
						if ( TryEvaluate( expression, identifierExpression, indexExpression, result.Value, result.ReturnType, memberScope ) ) {
							return;
						}
					} finally {
						result.Restore();
					}
				}
			}
			// Reached when the value is not a list or no candidate had a non-null value; a list is
			// itself non-null, so it is then evaluated as a whole.
			bool resultSet = TryEvaluate( expression, identifierExpression, indexExpression, returnValue, returnType, memberScope );
		}
		
		static void EvaluateClassIndexer( IExpression expression, IClassInterface classInterface, IExpression indexExpression, IReturnType returnType, bool memberScope )
		{
			// When no indexer is found, the expression keeps its previous value and type.
			IIndexer indexer = IndexerResolver.FindIndexer(classInterface, indexExpression, memberScope);
			if ( indexer != null ) {
				ITypeDeclaration type = indexer.Parent.TypeDeclarations[indexer.ProjectFile.FullName];
				expression.Value = indexer.ReturnType.FindType(type, indexer, memberScope, true);
				// Generic arguments come from the target's return type, or null when the target
				// has none.
				expression.ReturnType = indexer.ReturnType.UpdateWithGenericArguments(classInterface, null, type, (returnType != null) ? returnType.GenericArguments : null, null, memberScope);
			}
		}

		/// <summary>
		/// The index is ignored, and the target's value becomes the element's value.
		/// </summary>
		static void AssignValue( IExpression expression, object returnValue, IExpression indexExpression )
		{
			expression.Value = returnValue;
		}
		
		static bool TryEvaluate( IExpression expression, IExpression identifierExpression, IExpression indexExpression, object returnValue, IReturnType returnType, bool memberScope )
		{
			// A null value returns false, which Evaluate takes as a cue to try the next candidate.
			if (returnValue != null)
			{
				if (returnType != null)
				{
					if (returnType.ArrayCount > 0)
					{
						// For a single array level the element type is resolved against the
						// enclosing type's declaration in this expression's project file; without
						// either, the value is left unchanged.
						if (returnType.ArrayCount == 1) {
							IType type = expression.ParentType;
							if (type != null) {
								if (expression.ProjectFile != null) {
									ITypeDeclaration typeDeclaration = type.TypeDeclarations[expression.ProjectFile.FullName];
									expression.Value = returnType.FindType(typeDeclaration, null, memberScope, false, false);
								}
							}
						} else {
							expression.Value = returnValue;
							expression.ReturnType = (IReturnType)returnType.Clone();
							// With ArrayCount 3 the clone receives a dimension array of length 2,
							// while the value stays the same.
							expression.ReturnType.SetArrayDimensions(new int[expression.ReturnType.ArrayCount - 1]);
						}
						return true;
					}
				}
				// A lone constructor stands for its containing type, which is also written back to
				// the target so later steps see the type.
				if (returnValue is MethodCollection && ((MethodCollection)returnValue).Count == 1) {
					IMethod constructor = ((MethodCollection)returnValue)[0];
					if (constructor.IsConstructor) {
						returnValue = constructor.Parent;
						identifierExpression.Value = constructor.Parent;
					}
				}
				if (returnValue is IClassInterface) {
					EvaluateClassIndexer(expression, (IClassInterface)returnValue, indexExpression, returnType, memberScope);
				} else {
					AssignValue(expression, returnValue, indexExpression);
				}
				return true;
			}
			return false;
		}
		
		internal static void FindMatchingIndexer( ITypeDeclaration type, IExpression expression, IndexerCollection indexerCollection, IExpression indexExpression, bool memberScope, ReturnTypeCollection referenceTypes )
		{
			// Picks the first indexer whose parameter count equals the index's inner expression
			// count, without comparing types; two inner expressions select the first two-parameter
			// indexer, and no match leaves the expression unchanged.
			for (int i = indexerCollection.Count, j = 0; j < i; j++) {
				IIndexer indexer = indexerCollection[j];
				if (indexer.Parameters.Count == indexExpression.InnerExpressions.Count) {
					ApplyIndexer(type, expression, indexer, indexExpression, memberScope, referenceTypes);
					return;
				}
			}
		}
		
		static void ApplyIndexer( ITypeDeclaration type, IExpression expression, IIndexer indexer, IExpression indexExpression, bool memberScope, ReturnTypeCollection referenceTypes )
		{
			ITypeDeclaration indexerType = indexer.Parent.TypeDeclarations[indexer.ProjectFile.FullName];
			string returnTypeName = indexer.ReturnType.Name;
			IReturnType returnType = indexer.ReturnType;
			expression.Value = returnType.FindType(indexerType, indexer, memberScope, true);
			// A type-parameter result is replaced by a reference type: with position 1 and two
			// reference types, the second one's fully qualified name is looked up in the namespace
			// of type; if there are too few, the type parameter stays.
			if ( expression.Value is ITypeParameter ) {
				if (indexer.ReturnType.GenericParameterPosition >= 0) {
					if (referenceTypes.Count > returnType.GenericParameterPosition) {
						expression.Value = type.NamespaceDeclaration.SearchNamespaceMember(referenceTypes[returnType.GenericParameterPosition].FullyQualifiedName, memberScope, false);
					}
				}
			}
			// The return type stays the indexer's declared type even after substitution.
			expression.ReturnType = returnType;
		}
	}
}
