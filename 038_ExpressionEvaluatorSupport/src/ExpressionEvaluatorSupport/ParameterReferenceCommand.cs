/*
 * Finds every place a single method or property parameter is referenced. It scans the parent
 * member's own code: the constructor initializer, the method body or property accessors, local
 * variable expressions and anonymous methods. It then adds the declaration itself and matching
 * names in the member's XML param and paramref tags. Finally it searches the member's call sites,
 * or the type's references for a constructor, for arguments whose single identifier names the
 * parameter. Every hit is passed through AttachMethodToProjectFileRegionTable into the inherited
 * result tables, and in usage-only mode the first resolved hit sets _stop, which ends the run
 * early.
 */
using System;
using System.Text.RegularExpressions;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Refactoring.Commands;
using TalreLio.Core.Services;

namespace ExpressionEvaluatorSupport {
	/// <summary>
	/// Search For Parameter Command class.
	/// </summary>
	internal sealed class ParameterReferenceCommand : AbstractSearchCommand
	{
		private IParameter _sourceParameter = null;
		private IMember _parentMember = null;
		/// <summary>
		/// Copied from the project in the constructor; it chooses ordinal or case-insensitive
		/// comparison for both body identifiers and XML comment names.
		/// </summary>
		private bool _caseSensitive = true;

		/// <summary>
		/// Initializes a new instance of the ParameterReferenceCommand class.
		/// </summary>
		/// <param name="parameter">IParameter.</param>
		/// <param name="pm">IProgressMonitor.</param>
		public ParameterReferenceCommand(IParameter parameter, IProgressMonitor pm) {
			_sourceParameter = parameter;
			// The parameter's parent member and that member's ProjectFile must be non-null, or the
			// constructor throws.
			_parentMember = parameter.Parent;
			_currentProjectFile = _parentMember.ProjectFile;
			// This stays null when the parent is not an IClassBase.
			_currentType = _parentMember.Parent as IClassBase;
			_sourceIdentifier = _sourceParameter.DeclarationIdentifier;
			_sourceName = _sourceIdentifier.Name;
			// Later used as a lower bound, so only identifiers positioned after the declaration
			// count as references.
			_sourceRegion = _sourceIdentifier.Region;
			_caseSensitive = _currentProjectFile.Project.CaseSensitive;
			_pm = pm;
		}

		/// <summary>
		/// Dispose managed resources.
		/// </summary>
		/// <param name="disposing">Specifies whether disposing.</param>
		protected override void Dispose(bool disposing) {
			// Base disposal and the class-base cleanup run only for an explicit Dispose call; the
			// finalizer path does nothing here.
			if (disposing) {
				base.Dispose(disposing);
				DisposeClassBaseClasses();
			}
		}

		/// <summary>
		/// ISearchCommand implementation.
		/// </summary>
		public override void Run() {
			// The flag is reset so a command instance can be run again after an earlier usage-only
			// stop.
			_stop = false;
			if (_pm != null) _pm.BeginProgress(string.Empty, 1);
			PopulateIdentifiersFromParameters();
			// A usage-only search that already found a reference skips all remaining steps,
			// including the declaration.
			if (_stop) return;
			// Local variables, anonymous methods and XML comments are searched only when the
			// parent member is a routine.
			IRoutine method = _parentMember as IRoutine;
			if (method != null) {
				PopulateIdentifiersFromVariables(method.Variables);
				if (_stop) return;
				MethodCollection anonymousMethods = _parentMember.AnonymousMethods;
				if (anonymousMethods != null) {
					int countAnonymousMethods = anonymousMethods.Count;
					for (int m = 0; m < countAnonymousMethods; m++) {
						IMethod anonymous = anonymousMethods[m];
						PopulateIdentifiersFromVariables(anonymous.Variables);
						if (anonymous.Block != null) PopulateIdentifiersFromStatements(anonymous.Block.Statements);
					}
					if (_stop) return;
				}
				// Search for xml comment references inside methods.
				try {
					// Any failure while reading XML comments is logged and swallowed, so the
					// declaration and call-site results are still produced.
					if (!_findUsageOnly) SearchForXmlComments();
				} catch (Exception exc) {
					((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(exc);
				}
			}
			if (_stop) return;
			// Add parameter declaration identifier to the results.
			AttachMethodToProjectFileRegionTable(_parentMember, _sourceParameter.DeclarationIdentifier, _currentProjectFile);
			if (_pm != null) _pm.Worked(1);
			// Search for parameter usages at the member's call sites.
			if (!_sourceParameter.IsParams && !_findUsageOnly) {
				SearchForParameterUsageInRegions();
			}
			if (_pm != null) _pm.Done();
		}

		/// <summary>
		/// Search for XmlComment.
		/// </summary>
		private void SearchForXmlComments() {
			if (_parentMember == null) return;
			ICompilationUnit cu = _parentMember.Unit;
			if (cu == null) return;
			CommentCollection comments = cu.GetXmlComment(_parentMember);
			if (comments == null) return;
			// The pattern only locates the opening of a param tag; its name attribute is read
			// separately by GetParamNameFromXmlComment.
			Regex regex1 = new Regex( @"<\s*param\s+" );
			SearchForXmlCommentRegex( comments, regex1 );
			Regex regex2 = new Regex( @"<\s*paramref\s+" );
			SearchForXmlCommentRegex( comments, regex2 );
		}

		private void SearchForXmlCommentRegex( CommentCollection comments, Regex regex ) {
			// Comments and matches are both walked from last to first, so hits are recorded in
			// reverse text order.
			for ( int ic = comments.Count - 1; ic >= 0; ic-- ) {
				IComment comment = comments[ ic ];
				string text = comment.Text;
				if ( text == null ) continue;
				MatchCollection matches = regex.Matches( text );
				if ( matches == null ) continue;
				if ( matches.Count <= 0 ) continue;
				for ( int im = matches.Count - 1; im >= 0; im-- ) {
					Match match = matches[ im ];
					if ( ! match.Success ) continue;
					int length = 0;
					// The out value is the character index of the name value within the comment
					// text.
					string paramName = GetParamNameFromXmlComment( text, match.Index, out length );
					if ( paramName == null ) continue;
					if ( paramName.Length <= 0 ) continue;
					if ( ! paramName.Equals( _sourceParameter.Name,
						_caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase ) ) continue;
					if ( comment.Region == null ) continue;
					// The comment's region is cloned so that shifting it does not change the
					// comment's own region.
					IRegion region = comment.Region.Clone();
					// With a comment region starting at column 4 and the name value at text index
					// 17, the hit starts at column 21 and ends at 21 plus the name length.
					region.StartColumn += length;
					region.StartOffset += length;
					region.EndColumn = region.StartColumn + paramName.Length;
					region.EndOffset = region.StartOffset + paramName.Length;
					AttachMethodToProjectFileRegionTable( _parentMember, region, _parentMember.ProjectFile );
				}
			}
		}

		/// <summary>
		/// Gets the value of the name attribute following the given tag position.
		/// </summary>
		/// <param name="text">Comment text.</param>
		/// <param name="index">Position of the tag.</param>
		/// <param name="offset">Position of the name value.</param>
		/// <returns>Name value, or an empty string when not found.</returns>
		private string GetParamNameFromXmlComment( string text, int index, out int offset ) {
			offset = 0;
			// Matching begins one character after the tag start, and the first double-quoted name
			// attribute from that point on is taken; group 0 is the full match and group 1 is the
			// captured value.
			Match match = new Regex( "\\s+name\\s*=\\s*\"(?<name>[^\"]*)\"" ).Match( text, index + 1 );
			if ( match.Success ) {
				if ( match.Groups != null && match.Groups.Count == 2 ) {
					Group group = match.Groups[ 1 ];
					offset = group.Index;
					return group.Value;
				}
			}
			// Single-quoted attribute values are tried only when no double-quoted one was found.
			match = new Regex( "\\s+name\\s*=\\s*'(?<name>[^']*)'" ).Match( text, index + 1 );
			if ( match.Success ) {
				if ( match.Groups != null && match.Groups.Count == 2 ) {
					Group group = match.Groups[ 1 ];
					offset = group.Index;
					return group.Value;
				}
			}
			// The caller treats the empty result as no name and skips the match.
			return string.Empty;
		}

		/// <summary>
		/// Populate identifiers from variable expressions.
		/// </summary>
		/// <param name="variables">Variables to search for.</param>
		private void PopulateIdentifiersFromVariables( VariableCollection variables ) {
			// A null collection is allowed and yields nothing.
			if ( variables == null ) return;
			int count = variables.Count;
			for ( int i = 0; i < count; i++ ) {
				IVariable variable = variables[ i ];
				// Each variable's creation, init and query expressions are all scanned; any that
				// are null are skipped by the callee.
				PopulateIdentifiersFromExpression( variable.CreationExpression );
				PopulateIdentifiersFromExpression( variable.InitExpression );
				PopulateIdentifiersFromExpression( variable.QueryExpression );
			}
		}

		/// <summary>
		/// Populate identifiers from the parent member body.
		/// </summary>
		private void PopulateIdentifiersFromParameters() {
			// For a constructor, the initializer expression is scanned before the body; member
			// kinds other than methods and properties contribute nothing here.
			if ( _parentMember is IMethod ) {
				IMethod method = (IMethod) _parentMember;
				if ( method.IsConstructor ) PopulateIdentifiersFromExpression( method.InitExpression );
				if ( method.Block != null ) PopulateIdentifiersFromStatements( method.Block.Statements );
			} else if ( _parentMember is IPropertyBase ) {
				IPropertyBase property = (IPropertyBase) _parentMember;
				IBlock getBlock = property.GetBlock;
				IBlock setBlock = property.SetBlock;
				if ( getBlock != null ) PopulateIdentifiersFromStatements( getBlock.Statements );
				if ( setBlock != null ) PopulateIdentifiersFromStatements( setBlock.Statements );
			}
		}

		/// <summary>
		/// Add an identifier region to the results.
		/// </summary>
		private void AttachMethodToProjectFileRegionTable( object member, IIdentifier identifier, IProjectFile projectFile ) {
			// Checks _stop before the region overload is called.
			if ( _stop ) return;
			AttachMethodToProjectFileRegionTable( member, identifier.Region, projectFile );
		}

		/// <summary>
		/// Add a region to the results.
		/// </summary>
		private void AttachMethodToProjectFileRegionTable( object member, IRegion region, IProjectFile projectFile ) {
			if ( _stop ) return;
			// Each hit is wrapped in its own one-element collection and keyed by the file's full
			// name.
			RegionCollection regions = new RegionCollection( 1 );
			regions.Add( region );
			if ( _isSearchForPreview ) {
				try {
					// In preview mode each region maps to the member it belongs to, and a region
					// already present is not added again.
					if ( ! _memberRegionTable.Contains( region ) ) _memberRegionTable.Add( region, member );
				} catch ( Exception exc ) {
					((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(exc);
				}
			}
			ProjectFileSortedRegions sortedRegions = new ProjectFileSortedRegions( projectFile, regions );
			_projectFileRegions.Add( projectFile.FullName, sortedRegions );
		}

		/// <summary>
		/// Search for parameter usages at the member's call sites.
		/// </summary>
		private void SearchForParameterUsageInRegions() {
			// Anonymous methods have no call sites to search.
			if ( _parentMember is IAnonymousMethod ) return;
			IMethod method = _parentMember as IMethod;
			if ( method != null ) {
				// Constructors are found through references to the declaring type, and other
				// methods through references to the member itself.
				if ( method.IsConstructor ) {
					SearchForTypeCommand stcr = new SearchForTypeCommand( _currentProjectFile, _currentType, _pm );
					try {
						stcr.SearchForIdentifier = true;
						stcr.Run();
						SearchForParameterUsageInRegionsReferences( stcr.ProjectFileRegions, stcr.MemberIdentifierTable );
					} finally {
						// The helper command is disposed even if its Run throws.
						if ( stcr != null ) stcr.Dispose();
					}
				} else {
					SearchForMemberCommand smcr = new SearchForMemberCommand( _parentMember, _pm );
					try {
						smcr.SearchForIdentifier = true;
						smcr.Run();
						SearchForParameterUsageInRegionsReferences( smcr.ProjectFileRegions, smcr.MemberIdentifierTable );
					} finally {
						if ( smcr != null ) smcr.Dispose();
					}
				}
			}
		}

		private void SearchForParameterUsageInRegionsReferences( ProjectFileSortedRegionsDictionary projectFileRegions, System.Collections.Hashtable memberIdentifierTable ) {
			int countProjectFileRegions = projectFileRegions.Count;
			for ( int ip = 0; ip < countProjectFileRegions; ip++ ) {
				RegionCollection sortedRegions = projectFileRegions[ ip ].SortedRegions;
				int countSortedRegions = sortedRegions.Count;
				for ( int ir = 0; ir < countSortedRegions; ir++ ) {
					// The helper's table maps each found region back to the identifier at that
					// position; regions with no identifier are skipped.
					IIdentifier identifier = memberIdentifierTable[ sortedRegions[ ir ] ] as IIdentifier;
					if ( identifier == null ) continue;
					IExpression expression = identifier.Parent as IExpression;
					if ( expression != null ) {
						expression = expression.Parent as IExpression;
						while ( expression != null && ! expression.ExpressionType.Equals( ExpressionType.MemberAccess ) ) expression = expression.Parent as IExpression;
						if ( expression != null ) {
							if ( expression.InnerExpressions.Count == 2 ) expression = expression.InnerExpressions[ 1 ];
						}
					}
					IReturnType returnType = identifier.Parent as IReturnType;
					// When the identifier sits in a return type, as in an object creation, that
					// type's argument list is used instead.
					if ( returnType != null ) expression = returnType.ArgumentListExpression;
					if ( expression != null ) {
						// The inner expressions of the chosen expression are treated as the
						// arguments to check.
						AttachExpressionMethodUsageToProjectFileRegionTable( expression.ParentMember, expression.InnerExpressions );
					}
				}
				// Progress counts on from 2, after the single unit reported for the body search.
				if ( _pm != null ) _pm.Worked( ip + 2 );
			}
		}

		/// <summary>
		/// Add argument identifiers that name the parameter to the results.
		/// </summary>
		/// <param name="member">Member holding the arguments.</param>
		/// <param name="expressions">Argument expressions.</param>
		private void AttachExpressionMethodUsageToProjectFileRegionTable( IMember member, ExpressionCollection expressions ) {
			int count = expressions.Count;
			for ( int i = 0; i < count; i++ ) {
				IExpression expression = expressions[ i ];
				// Only arguments made of exactly one identifier are checked, and the comparison is
				// ordinal against the parameter's fully qualified name regardless of project case
				// sensitivity.
				if ( expression.Identifiers.Count != 1 ) continue;
				if ( string.Equals( expression.Identifiers[ 0 ].Name, _sourceParameter.FullyQualifiedName ) ) {
					AttachMethodToProjectFileRegionTable( member, expression.Identifiers[ 0 ], expression.ProjectFile );
				}
			}
		}

		/// <summary>
		/// Pupulate expression identifiers.
		/// </summary>
		/// <param name="expression">Expression to search for.</param>
		protected override void PopulateIdentifiersFromExpression(IExpression expression) {
			if ( expression == null ) return;
			IdentifierCollection ic = expression.Identifiers;
			int count = ic.Count;
			for ( int i = 0; i < count; i++ ) {
				IIdentifier identifier = ic[ i ];
				if ( _sourceName == null ) continue;
				if ( ! _sourceName.Equals( identifier.Name,
					_caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase ) ) continue;
				// Identifiers at or before the declaration region are ignored, which keeps the
				// declaration itself from being counted as a use.
				if ( identifier.Region.CompareTo( _sourceRegion ) <= 0 ) continue;
				// A resolver is built per candidate from the namespace declaration of the
				// expression's type in this file, and it decides whether the name really binds to
				// this parameter.
				NullIdentifierResolver finder = new NullIdentifierResolver( 
					expression.ParentType.TypeDeclarations[ expression.ProjectFile.FullName ].NamespaceDeclaration, _currentType, _sourceParameter );
				bool findResult = finder.ResolveIdentifierFromExpression( identifier, expression );
				if ( findResult ) {
					if ( _findUsageOnly ) {
						// In usage-only mode the first resolved reference is enough, so the whole
						// search is flagged to stop.
						_stop = true;
						return;
					}
					AttachMethodToProjectFileRegionTable( _parentMember, identifier, expression.ProjectFile );
				} else continue;
			}
			// Bodies of anonymous methods written inside the expression are scanned as statements.
			if ( expression.ExpressionType == ExpressionType.AnonymousMethod ) {
				IAnonymousMethod anonymousMethod = expression.AnonymousMethod;
				if ( anonymousMethod != null ) {
					if (anonymousMethod.Block != null) {
						if ( anonymousMethod.Block.Statements != null ) {
							PopulateIdentifiersFromStatements( anonymousMethod.Block.Statements );
						}
					}
				}
			}
			// Nested expressions are not visited once a stop has been requested.
			if ( _stop ) return;
			ExpressionCollection innerExpressions = expression.InnerExpressions;
			if ( innerExpressions != null ) {
				if ( innerExpressions.Count > 0 ) {
					// Inner expressions are handed to the base class's collection method, which
					// continues the recursive walk.
					PopulateIdentifiersFromExpressions( innerExpressions );
				}
			}
		}
	}
}
