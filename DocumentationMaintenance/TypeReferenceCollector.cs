using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;

using TalreLio.Core;
using TalreLio.Core.Services;

using TalreLio.CodeObjectModel.Reflection;

namespace DocumentationMaintenance
{
	/// <summary>
	/// Provides type related helper functions.
	/// </summary>
	internal static class TypeReferenceCollector
	{
		#region private Statics

		/// <summary>
		/// The separator placed between the values taken from a thrown expression.
		/// </summary>
		private const string VALUE_SEPARATOR = " - ";

		#endregion
		#region internal static Dictionary<string, ICollection<string>> CollectReferences(IMember member)

		/// <summary>
		/// Retrieves the exception information of the specified member.
		/// </summary>
		/// <param name="member">The member to check for exceptions.</param>
		/// <returns>Returns all the retrieved exceptions identified by the exception
		/// type, containing a list of comments.</returns>
		internal static Dictionary<string, ICollection<string>> CollectReferences(
			IMember member ) {
			Dictionary<string, ICollection<string>> result =
				new Dictionary<string, ICollection<string>>();
			// A null member gives null, not an empty dictionary, so callers must handle both.
			if ( member == null ) {
				return null;
			}
			// Names default to case sensitive when the member has no unit or no project.
			bool caseSensite = true;
			if ( member.Unit != null ) {
				if ( member.Unit.Project != null ) {
					caseSensite = member.Unit.Project.CaseSensitive;
				}
			}
			// Only methods, properties and events yield statements; other members give null, which
			// GetExpressions turns into an empty collection, so the result stays empty.
			StatementCollection ms = GetMemberStatements( member );
			ExpressionCollection ec = GetExpressions( ms );
			if( ec != null ) {
				if( ec.Count > 0 ) {
					AddExceptionsFromExpressions( result, member, ec, caseSensite );
				}
			}
			return result;
		}

		#endregion
		#region private static void AddExceptionsFromExpressions(Dictionary<string, ICollection<string>> results, IMember currentMember, ExpressionCollection expressions, bool caseSensite)
		/// <summary>
		/// Adds the exceptions of the expressions and their inner expressions.
		/// </summary>
		/// <param name="results">The results.</param>
		/// <param name="currentMember">The member being analyzed.</param>
		/// <param name="expressions">The expressions.</param>
		/// <param name="caseSensite">if set to <see langword="true"/>, names are case sensitive.</param>
		private static void AddExceptionsFromExpressions( Dictionary<string, ICollection<string>> results, IMember currentMember,
			ExpressionCollection expressions, bool caseSensite ) {
			// Each expression is visited before its inner expressions, so a throw nested inside
			// another expression is still found.
			for( int i = expressions.Count, k = 0; k < i; k++ ) {
				IExpression exp = expressions[k];
				AddExceptionFromExpression( results, currentMember, exp, caseSensite );
				if ( exp.InnerExpressions.Count > 0 ) {
					AddExceptionsFromExpressions( results, currentMember, exp.InnerExpressions, caseSensite );
				}
			}
		}

		#endregion
		#region private static void AddExceptionFromExpression(Dictionary<string, ICollection<string>> results, IMember currentMember, IExpression basis, bool caseSensite)

		/// <summary>
		/// Index exceptions from expressions.
		/// </summary>
		/// <param name="results">The results.</param>
		/// <param name="currentMember">The member being analyzed.</param>
		/// <param name="basis">The basis expression.</param>
		/// <param name="caseSensite">if set to <see langword="true"/>, names are case sensitive.</param>
		private static void AddExceptionFromExpression( Dictionary<string, ICollection<string>> results, IMember currentMember,
			IExpression basis, bool caseSensite ) {
			// Only throws inside a catch block or inside an invocation are collected; other throws
			// are ignored.
			if( basis.ExpressionType == ExpressionType.Throw ) {
				// add exceptions by throw statements
				if( basis.Identifiers != null ) {
					if( basis.Identifiers.Count > 0 ) {
						if( ( basis.ParentBlock != null && basis.ParentBlock.StatementType == StatementType.Catch )
							|| basis.FindByTypeFromParent( ExpressionType.Invocation ) != null ) {
							// try to determine the type of the value thrown
							string exceptionTypeName = GetExceptionTypeNameFromThrowStatement( currentMember, basis );
							// as last option take the name of the identifier
							if( exceptionTypeName == null || exceptionTypeName.Length == 0 ) {
								if( basis.Identifiers != null ) {
									if( basis.Identifiers.Count > 0 ) {
										if( basis.ReturnType != null ) {
											exceptionTypeName = GetFullyQualifiedIdentifierName( basis.ReturnType );
										} else {
											exceptionTypeName = basis.Identifiers[0].Name;
										}
									}
								}
							}
							// if a type was determined, add it and analyze inner content
							if( exceptionTypeName != null ) {
								if( exceptionTypeName.Length > 0 ) {
									IParserService ps = (IParserService)ServiceManager.Services.GetService(
										typeof( IParserService ) );
									// Replace removes every occurrence of the global namespace
									// name followed by a dot, not only a leading one.
									exceptionTypeName = exceptionTypeName.Replace( ps.GlobalNamespace + ".",
										String.Empty );
									ApiTopicWriter topicWriter =
										(ApiTopicWriter)ServiceManager.Services.GetService(
										typeof( ApiTopicWriter ) );
									if( topicWriter != null ) {
										// The documentation lookup runs only when the version is
										// at least 15 and a workspace is available; otherwise the
										// name is kept as it is.
										if( Constants.VersionAsInt >= 15 ) {
											if( WorkspaceAccess.IsWorkspaceAvailable() ) {
												object type = topicWriter.FindDocumentationForFile(
													exceptionTypeName, currentMember.ProjectFile, caseSensite );
												if( type != null ) {
													exceptionTypeName = topicWriter.BuildFullName( type );
												}
											}
										}
									}
									// A throw without inner expressions still adds an entry, with
									// an empty message.
									string innerExpressionValue = String.Empty;
									if( basis.InnerExpressions != null ) {
										if( basis.InnerExpressions.Count > 0 ) {
											innerExpressionValue =
												GetValueFromThrowInnerExpression( basis.InnerExpressions[0] );
										}
									}
									// Repeated throws of one type append to its list, so duplicate
									// and empty messages are kept in visiting order; keys use the
									// dictionary's default comparison whatever caseSensite says.
									if( results.ContainsKey( exceptionTypeName ) ) {
										results[exceptionTypeName].Add( innerExpressionValue );
									} else {
										var list = new Collection<string>();
										list.Add( innerExpressionValue );
										results.Add( exceptionTypeName, list );
									}
								}
							}
						}
					}
				}
			}
		}

		#endregion
		#region private static string GetFullyQualifiedIdentifierName(IReturnType identifier)

		/// <summary>
		/// Gets the fully qualified name of the identifier.
		/// </summary>
		/// <param name="identifier">The identifier.</param>
		/// <returns>Returns the full name including generic arguments.</returns>
		private static string GetFullyQualifiedIdentifierName( IReturnType identifier ) {
			StringBuilder name = new StringBuilder();
			if( identifier.FullyQualifiedName != null ) {
				if( identifier.FullyQualifiedName.Length > 0 ) {
					// The generic arity suffix is cut, so "Dictionary`2" becomes "Dictionary"; a
					// backtick at position 0 is not cut.
					if( identifier.FullyQualifiedName.IndexOf( '`' ) > 0 ) {
						name.Append( identifier.FullyQualifiedName.Substring( 0,
							identifier.FullyQualifiedName.IndexOf( '`' ) ) );
					} else {
						name.Append( identifier.FullyQualifiedName );
					}
				}
			}
			if( identifier.GenericArguments != null ) {
				if( identifier.GenericArguments.Count > 0 ) {
					// The setting is read on every call, with true passed as the fallback value.
					bool useCurly = ( (XmlUserSettingsService)ServiceManager.Services.GetService(
						typeof( XmlUserSettingsService
						) ) ).GetProperty( "UseCurlyForGenerics", true );
					if ( useCurly ) {
						name.Append( "{" );
					} else {
						// The angle brackets are entity-escaped so they survive in XML text.
						name.Append( "&lt;" );
					}
					for( int i = identifier.GenericArguments.Count, k = 0; k < i; k++ ) {
						if( k > 0 ) {
							name.Append( ", " );
						}
						IReturnType genericType = identifier.GenericArguments[k];
						// Recursion renders nested generics, so Dictionary`2 with String and
						// List`1 of Int32 becomes "Dictionary{String, List{Int32}}".
						name.Append( GetFullyQualifiedIdentifierName( genericType ) );
					}
					if ( useCurly ) {
						name.Append( "}" );
					}
					else {
						name.Append( "&gt;" );
					}
				}
			}
			return name.ToString();
		}

		#endregion
		#region private static string GetValueFromThrowInnerExpression(IExpression expression)

		/// <summary>
		/// Builds the message text from a "new" expression only; other expressions give an empty
		/// string. Pieces from the constructor arguments are joined in order, so "a" and "b" give
		/// "a - b".
		/// </summary>
		private static string GetValueFromThrowInnerExpression( IExpression expression ) {
			StringBuilder result = new StringBuilder();
			if( expression != null ) {
				if( expression.ExpressionType == ExpressionType.Creation ) {
					ExpressionCollection ieCol = expression.InnerExpressions;
					if( ieCol != null ) {
						for( int count = ieCol.Count, i = 0; i < count; i++ ) {
							IExpression ie = ieCol[i];
							if( ie.ExpressionType == ExpressionType.Argument ) {
								IExpression oie = ie.FindByType( ExpressionType.MemberInitializer );
								IExpression uie = ie.FindByType( ExpressionType.Unknown );
								if( oie != null || uie != null ) {
									if( uie != null ) {
										string text = oie != null ? oie.ToString() : uie.ToString();
										if( text != null ) {
											if( text.Length > 0 ) {
												// The initializer's or value's text only decides
												// whether anything is added; the whole argument
												// text is appended.
												text = ie.ToString();
												if( result.Length > 0 ) {
													result.Append( VALUE_SEPARATOR );
												}
												result.Append( text );
											}
										}
									} else {
										string text = oie.ToString();
										if( text != null ) {
											if( text.Length > 0 ) {
												text = ie.ToString();
												if( result.Length > 0 ) {
													result.Append( VALUE_SEPARATOR );
												}
												result.Append( text );
											}
										}
									}
								}
								// One argument can contribute twice, once through an initializer
								// and once through a member call, which contributes only the name
								// of its last identifier.
								IExpression mc = ie.FindByType( ExpressionType.MemberAccess );
								if( mc != null ) {
									if( mc.Identifiers != null ) {
										if( mc.Identifiers.Count > 0 ) {
											string text = mc.Identifiers.LastItem.Name;
											if( result.Length > 0 ) {
												result.Append( VALUE_SEPARATOR );
											}
											result.Append( text );
										}
									}
								}
							}
						}
					}
				}
			}
			return result.ToString();
		}

		#endregion
		#region private static string GetExceptionTypeNameFromThrowStatement(IMember member, IExpression expression)

		/// <summary>
		/// Gets the exception type name from throw statement.
		/// </summary>
		/// <param name="member">The member containing the statement.</param>
		/// <param name="expression">The expression.</param>
		/// <returns>The resolved type name, or <see langword="null"/>.</returns>
		private static string GetExceptionTypeNameFromThrowStatement( IMember member,
			IExpression expression ) {
			if ( expression.Identifiers != null ) {
				IIdentifier identifier = expression.Identifiers.LastItem;
				if ( identifier.Name != null ) {
					// Names not ending in "exception", compared case-insensitively, return null so
					// the caller falls back; a throw of a variable such as "ex" ends here.
					if ( !identifier.Name.ToLower().EndsWith( "exception" ) ) {
						return null;
					}
				}
				IType parent = null;
				if ( parent == null && member != null ) {
					parent = member.Parent;
				}
				if ( expression.ProjectFile != null ) {
					if ( parent.TypeDeclarations != null ) {
						if ( parent.TypeDeclarations.Count > 0 ) {
							// Type declarations are indexed by the full path of the file that
							// holds the throw.
							ITypeDeclaration td = parent.TypeDeclarations[expression.ProjectFile.FullName];
							if ( td != null ) {
								if ( IsResolvableTypeIdentifier( identifier,
									td.NamespaceDeclaration, parent as IClassBase, member.Parent ) ) {
									// A single type gives its own name; a collection of candidates
									// gives the first candidate's name.
									IType resolvedIdentifierType = identifier.Definition as IType;
									// if identifier is type -> continue with identifiers in inner content
									if ( resolvedIdentifierType != null ) {
										return resolvedIdentifierType.FullyQualifiedName;
									} else {
										ClassBaseCollection cbGen = identifier.Definition as ClassBaseCollection;
										if ( cbGen != null ) {
											if ( cbGen.Count > 0 ) {
												return cbGen[0].FullyQualifiedName;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return null;
		}

		private static bool IsResolvableTypeIdentifier( IIdentifier identifier, INamespaceDeclaration namespaceDeclaration,
			IClassBase classBase, object owner ) {
			var resolver = new TalreLio.Refactoring.Resolvers.TypeIdentifierResolver( namespaceDeclaration, classBase, owner );
			return resolver.ResolveTypeIdentifierWithoutValidation( identifier );
		}

		#endregion
		#region private static StatementCollection GetMemberStatements(IMember member)

		/// <summary>
		/// Gets the member statements.
		/// </summary>
		/// <param name="member">The member.</param>
		/// <returns></returns>
		private static StatementCollection GetMemberStatements( IMember member ) {
			// Getter statements come before setter statements, and add before remove; any other
			// member kind gives null.
			IMethod method = member as IMethod;
			if( method != null ) {
				if( method.Block != null ) {
					return method.Block.Statements;
				}
			}
			IPropertyBase property = member as IPropertyBase;
			if( property != null ) {
				StatementCollection sc = new StatementCollection();
				if( property.GetBlock != null ) {
					sc.AddRange( property.GetBlock.Statements );
				}
				if( property.SetBlock != null ) {
					sc.AddRange( property.SetBlock.Statements );
				}
				return sc;
			}
			IEvent e = member as IEvent;
			if( e != null ) {
				StatementCollection sc = new StatementCollection();
				if( e.AddBlock != null ) {
					sc.AddRange( e.AddBlock.Statements );
				}
				if( e.RemoveBlock != null ) {
					sc.AddRange( e.RemoveBlock.Statements );
				}
				return sc;
			}
			return null;
		}

		#endregion
		#region private static ExpressionCollection GetExpressions(StatementCollection statements)

		/// <summary>
		/// Gets the expressions.
		/// </summary>
		/// <param name="statements">The statements.</param>
		/// <returns></returns>
		private static ExpressionCollection GetExpressions( StatementCollection statements ) {
			// Never returns null. Statements are flattened depth first, with each statement's own
			// expressions before those of its nested statements.
			ExpressionCollection result = new ExpressionCollection();
			if( statements != null ) {
				for( int i = statements.Count, k = 0; k < i; k++ ) {
					IStatement stat = statements[k];
					result.AddRange( stat.Expressions );
					if( stat.Statements != null ) {
						if( stat.Statements.Count > 0 ) {
							result.AddRange( GetExpressions( stat.Statements ) );
						}
					}
				}
			}
			return result;
		}

		#endregion
	}
}
