/*
 * Finds every reference to one method or property parameter and records each hit's region per
 * project file. Run walks the member body first, then a routine's variable initializers and
 * anonymous method bodies, then the name attributes of param and paramref tags in the member's XML
 * comment, and finally adds the declaration itself. For C++ projects it also runs a type or member
 * search and scans the argument lists found there for the parameter's fully qualified name. Every
 * hit passes through AddIdentifier into _projectFileRegions, and into _memberRegionTable when
 * searching for preview. The inherited _stop flag cuts the walk short; this class sets it when
 * _findUsageOnly is on and a usage is confirmed.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;
using System.Text.RegularExpressions;
using System.Collections;
using TalreLio.Core.Services;
using TalreLio.Refactoring.Commands;

namespace ExpressionEvaluation
{
	internal sealed class ParameterUsageSearchCommand : AbstractSearchCommand
	{
		IParameter _sourceParameter;
		IMember _parentMember;
		/// <summary>
		/// The constructor overwrites this with the project's setting, which chooses Ordinal or
		/// OrdinalIgnoreCase for every name comparison in this class.
		/// </summary>
		bool _caseSensitive = true;
		
		/// <summary>
		/// Needs parameter.Parent with a project file; _currentType stays null when the parent's
		/// parent is not an IClassBase. The declaration's name and region are what expression hits
		/// are compared against.
		/// </summary>
		public ParameterUsageSearchCommand(IParameter parameter, IProgressMonitor monitor)
		{
			_sourceParameter = parameter;
			_parentMember = parameter.Parent;
			_currentProjectFile = _parentMember.ProjectFile;
			_currentType = _parentMember.Parent as IClassBase;
			_sourceIdentifier = _sourceParameter.DeclarationIdentifier;
			_sourceName = _sourceIdentifier.Name;
			_sourceRegion = _sourceIdentifier.Region;
			_caseSensitive = _currentProjectFile.Project.CaseSensitive;
			
			_pm = monitor;
		}
		
		protected override void Dispose(bool disposing)
		{
			// Base disposal and DisposeClassBaseClasses both run only when disposing is true.
			if (disposing)
			{
				base.Dispose (disposing);
				
				DisposeClassBaseClasses();
			}
		}
		
		public override void Run()
		{
			// Cleared on each run so a stop from an earlier run does not end this one.
			_stop = false;
			
			if (_pm != null)
			{
				// One unit of work is announced; Worked(1) reports it once the declaration has
				// been added.
				_pm.BeginProgress(String.Empty, 1);
			}
			
			//search for parameter usages in member body
			SearchForParameterInMember();
			
			if (_stop) return;
			
			IRoutine parentRoutine = _parentMember as IRoutine;
			if (parentRoutine != null)
			{
				// Each variable's creation, init and query expressions are searched.
				PopulateIdentifiersFromVariables(parentRoutine.Variables);
				
				if (_stop) return;
				
				//search in anonymous methods
				MethodCollection anonymousMethods = _parentMember.AnonymousMethods;
				
				if (anonymousMethods != null)
				{
					for (int i = 0, count = anonymousMethods.Count; i < count; i++)
					{
						IMethod anonymousMethod = anonymousMethods[i];

						PopulateIdentifiersFromVariables(anonymousMethod.Variables);
						
						if (anonymousMethod.Block != null)
						{
							PopulateIdentifiersFromStatements(anonymousMethod.Block.Statements);
						}
					}
					
					// _stop is tested only after every anonymous method has been walked, but
					// AddIdentifier ignores hits once it is set.
					if (_stop)
						return;
				}
				
				//search for parameter in xml comments if is method
				try
				{
					// Skipped when only the existence of a usage is asked; failures are logged so
					// the rest of the search still runs.
					if (!_findUsageOnly) SearchForParameterInXmlComment();
				}
				catch (Exception ex)
				{
					IHandledExceptionService service = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
					service.LogExceptionHandler(ex);
				}
			}
			
			if (_stop)
                return;
			
			//search for declaration
			AddIdentifier(_parentMember, _sourceParameter.DeclarationIdentifier, _currentProjectFile);
			
			if (_pm != null)
			{
				_pm.Worked(1);
			}

            //search for param in the destructor in managed C++
            if (_currentProjectFile.Project.Language == ProjectLanguage.CPlusPlus)
            {
                // Params parameters and usage-only searches skip the destructor scan.
                if (!_sourceParameter.IsParams && !_findUsageOnly)
                {
                    SearchForParameterInDestructor();
                }
            }
			
			if (_pm != null)
			{
				_pm.Done();
			}
		}
		
		private void SearchForParameterInXmlComment()
		{
			if (_parentMember != null)
			{
				ICompilationUnit cu = _parentMember.Unit;

				if (cu != null)
				{
					CommentCollection comments = cu.GetXmlComment(_parentMember);

					if (comments != null)
					{
						// Requires whitespace after the tag name, so this pattern does not match
						// paramref tags, which get their own pass below.
						Regex paramRegex = new Regex(@"<\s*param\s+");
						SearchForParameterInXmlParamComment(comments, paramRegex);

						Regex paramRefRegex = new Regex(@"<\s*paramref\s+");
						SearchForParameterInXmlParamComment(comments, paramRefRegex);
					}
				}
			}
		}
		
		private void SearchForParameterInXmlParamComment(CommentCollection comments, Regex paramRegex)
		{
			int count = comments.Count;

			// Comments and matches are walked from last to first; this changes only the order in
			// which hits are added.
			for (int i = count - 1; i >= 0; i--)
			{
				IComment comment = comments[i];

				string commentText = comment.Text;
				if (commentText == null)
					continue;

				MatchCollection paramMatches = paramRegex.Matches(commentText);
				if (paramMatches == null)
					continue;

				if (paramMatches.Count > 0)
				{
					int pmCount = paramMatches.Count;
					for (int j = pmCount - 1; j >= 0; j--)
					{
						Match paramMatch = paramMatches[j];

						if (paramMatch.Success)
						{
							int index = 0;
							string paramName = GetParameterNameFromXmlComment(commentText, paramMatch.Index, out index);

							if (paramName != null)
							{
								if (paramName.Length > 0)
								{
									// Empty names from GetParameterNameFromXmlComment are skipped
									// before this comparison.
									if (String.Equals(paramName, _sourceParameter.Name, _caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
									{
										if (comment.Region != null)
										{
											// Cloned so the comment's own region is left
											// unchanged. Example: a region starting at column 5, a
											// name value at index 13 and the name "count" give
											// StartColumn 18 and EndColumn 23.
											IRegion foundRegion = comment.Region.Clone();
											foundRegion.StartColumn += index;
											foundRegion.StartOffset += index;
											foundRegion.EndColumn = foundRegion.StartColumn + paramName.Length;
											foundRegion.EndOffset = foundRegion.StartOffset + paramName.Length;
											AddIdentifier(_parentMember, foundRegion, _parentMember.ProjectFile);
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Searches commentText from tagIndex + 1 to its end, trying a double-quoted name attribute
		/// first and then a single-quoted one. Groups.Count is 2 when the match holds the whole
		/// match plus the name group. For the text &lt;param name="x"&gt; with tagIndex 0, index
		/// becomes 13 and "x" is returned. If neither pattern matches, index stays 0 and an empty
		/// string comes back.
		/// </summary>
		private string GetParameterNameFromXmlComment(string commentText, int tagIndex, out int index)
		{
			index = 0;

			Regex nameRegex = new Regex("\\s+name\\s*=\\s*\"(?<name>[^\"]*)\"");
			Match nameMatch = nameRegex.Match(commentText, tagIndex + 1);

			if (nameMatch.Success)
			{
				if (nameMatch.Groups != null)
				{
					if (nameMatch.Groups.Count == 2)
					{
						Group nameGroup = nameMatch.Groups[1];
						index = nameGroup.Index;
						return nameGroup.Value;
					}
				}
			}

			nameRegex = new Regex("\\s+name\\s*=\\s*'(?<name>[^']*)'");
			nameMatch = nameRegex.Match(commentText, tagIndex + 1);

			if (nameMatch.Success)
			{
				if (nameMatch.Groups != null)
				{
					if (nameMatch.Groups.Count == 2)
					{
						Group nameGroup = nameMatch.Groups[1];
						index = nameGroup.Index;
						return nameGroup.Value;
					}
				}
			}

			return String.Empty;
		}

		private void PopulateIdentifiersFromVariables(VariableCollection variables)
		{
			if (variables != null)
			{
				int count = variables.Count;
				IVariable variable = null;

				for (int i = 0; i < count; i++)
				{
					variable = variables[i];

					PopulateIdentifiersFromExpression(variable.CreationExpression);
					PopulateIdentifiersFromExpression(variable.InitExpression);
					PopulateIdentifiersFromExpression(variable.QueryExpression);
				}
			}
		}

		/// <summary>
		/// Only method and property bodies are searched here; other member kinds add nothing.
		/// </summary>
		private void SearchForParameterInMember()
		{
			if (_parentMember is IMethod)
			{
				IMethod method = (IMethod)_parentMember;

				if (method.IsConstructor)
				{
					// A constructor's initializer expression can reference the parameter before
					// the body does.
					PopulateIdentifiersFromExpression(method.InitExpression);
				}

				if (method.Block != null)
				{
					PopulateIdentifiersFromStatements(method.Block.Statements);
				}
			}
			else if(_parentMember is IPropertyBase)
			{
				IPropertyBase property = (IPropertyBase)_parentMember;
				IBlock getBlock = property.GetBlock;
				IBlock setBlock = property.SetBlock;

				if (getBlock != null)
				{
					PopulateIdentifiersFromStatements(getBlock.Statements);
				}

				if(setBlock != null)
				{
					PopulateIdentifiersFromStatements(setBlock.Statements);
				}
			}
		}

		/// <summary>
		/// Each hit becomes its own one-region ProjectFileSortedRegions, added under the file's
		/// full name. In preview mode the first parent recorded for a region is kept, and table
		/// failures are logged.
		/// </summary>
		private void AddIdentifier(object parent, IIdentifier identifier, IProjectFile projectFile)
		{
			if (_stop) return;

			RegionCollection regions = new RegionCollection(1);
			IRegion region = identifier.Region;
			regions.Add(region);

			if (_isSearchForPreview)
			{
				try
				{
					if (!_memberRegionTable.Contains(region))
					{
						_memberRegionTable.Add(region, parent);
					}
				}
				catch (Exception ex)
				{
					IHandledExceptionService service = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
					service.LogExceptionHandler(ex);
				}
			}

			ProjectFileSortedRegions sortedRegions = new ProjectFileSortedRegions(projectFile, regions);
			_projectFileRegions.Add(projectFile.FullName, sortedRegions);
		}

		/// <summary>
		/// Same as the overload above, but takes a region built directly, as the XML comment search
		/// does.
		/// </summary>
		private void AddIdentifier(object parent, IRegion region, IProjectFile projectFile)
		{
			if (_stop) return;

			RegionCollection regions = new RegionCollection(1);
			regions.Add(region);

			if (_isSearchForPreview)
			{
				try
				{
					if (!_memberRegionTable.Contains(region))
					{
						_memberRegionTable.Add(region, parent);
					}
				}
				catch (Exception ex)
				{
					IHandledExceptionService service = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
					service.LogExceptionHandler(ex);
				}
			}

			ProjectFileSortedRegions sortedRegions = new ProjectFileSortedRegions(projectFile, regions);
			_projectFileRegions.Add(projectFile.FullName, sortedRegions);
		}
		
		/// <summary>
		/// For each identifier whose name matches, only those whose region compares greater than
		/// the declaration's are passed to a NullIdentifierResolver. It is built from the namespace
		/// declaration of the expression's parent type in this file, and it decides whether the
		/// identifier binds to the parameter. The method then recurses into anonymous method bodies
		/// and inner expressions.
		/// </summary>
		protected override void PopulateIdentifiersFromExpression(IExpression expression)
		{
			if (expression != null)
			{
				IdentifierCollection identifiers = expression.Identifiers;
				int iCount = identifiers.Count;

				for (int i = 0; i < iCount; i++)
				{
					IIdentifier identifier = identifiers[i];
					
					if (_sourceName != null)
					{
						if (String.Equals(_sourceName, identifier.Name, _caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
						{
							// Identifiers at or before the declaration region are skipped.
							if (((IComparable)((IScope)identifier).Region).CompareTo(_sourceRegion) > 0)
							{
								IType parentType = expression.ParentType;
								
								NullIdentifierResolver statementWalker = new NullIdentifierResolver(
							        parentType.TypeDeclarations[expression.ProjectFile.FullName].NamespaceDeclaration, _currentType, _sourceParameter);
								
								bool foundParameter = statementWalker.ResolveIdentifierFromExpression(identifier, expression);

								if(foundParameter)
								{
									if(_findUsageOnly)
									{
										// A usage-only search ends at the first confirmed usage.
										_stop = true;
										return;
									}
									
									AddIdentifier(_parentMember, identifier, expression.ProjectFile);
								}
							}
						}
					}
				}
				
				if(expression.ExpressionType == ExpressionType.AnonymousMethod)
				{
					IAnonymousMethod method = expression.AnonymousMethod;
					
					if(method != null)
					{
						if(method.Block != null)
						{
							if(method.Block.Statements != null)
							{
								PopulateIdentifiersFromStatements(method.Block.Statements);
							}
						}
					}
				}
				
				// An anonymous method body may have set _stop, so inner expressions are not walked
				// after that.
				if(_stop) return;
				
				ExpressionCollection innerExpressions = expression.InnerExpressions;
				
				if(innerExpressions != null)
				{
					if(innerExpressions.Count > 0)
					{
						PopulateIdentifiersFromExpressions(innerExpressions);
					}
				}
			}
		}

		/// <summary>
		/// Anonymous methods are skipped. Constructors search references to the containing type,
		/// and other methods search references to the member itself. Both searches set
		/// SearchForIdentifier, and the sub-command is disposed in finally even if Run throws.
		/// </summary>
		private void SearchForParameterInDestructor()
		{
			if (_parentMember is IAnonymousMethod)
			{
				return;
			}
			else if (_parentMember is IMethod)
			{
				IMethod method = (IMethod)_parentMember;

				if (method.IsConstructor)
				{
					SearchForTypeCommand searchForTypeCommand = new SearchForTypeCommand(_currentProjectFile, _currentType, _pm);

					try
					{
						searchForTypeCommand.SearchForIdentifier = true;
						searchForTypeCommand.Run();

						SearchForParameterInDestructor(searchForTypeCommand.ProjectFileRegions, searchForTypeCommand.MemberIdentifierTable);
					}
					finally
					{
						if (searchForTypeCommand != null)
							searchForTypeCommand.Dispose();
					}
				}
				else
				{
					SearchForMemberCommand searchForMemberCommand = new SearchForMemberCommand(_parentMember, _pm);

					try
					{
						searchForMemberCommand.SearchForIdentifier = true;
						searchForMemberCommand.Run();

						SearchForParameterInDestructor(searchForMemberCommand.ProjectFileRegions, searchForMemberCommand.MemberIdentifierTable);
					}
					finally
					{
						if (searchForMemberCommand != null)
							searchForMemberCommand.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// For each region found, the identifier is looked up in the sub-command's table. From its
		/// parent expression the code climbs to the nearest MemberAccess and takes that
		/// expression's second inner expression. If the identifier's parent is a return type, its
		/// argument list expression is used instead. Progress reports i + 2 per file.
		/// </summary>
		private void SearchForParameterInDestructor(ProjectFileSortedRegionsDictionary projectFileRegions, Hashtable memberRegionTable)
		{
			for (int i = 0, count = projectFileRegions.Count; i < count; i++)
			{
				ProjectFileSortedRegions projectFileSortedRegions = projectFileRegions[i];

				RegionCollection sortedRegions = projectFileSortedRegions.SortedRegions;

				for (int j = 0, count2 = sortedRegions.Count; j < count2; j++)
				{
					IRegion region = sortedRegions[j];
					IIdentifier identifier = memberRegionTable[region] as IIdentifier;

					if (identifier != null)
					{
						IExpression expr = identifier.Parent as IExpression;
						if (expr != null)
						{
							expr = expr.Parent as IExpression;

							while (expr != null && expr.ExpressionType != ExpressionType.MemberAccess)
							{
								expr = expr.Parent as IExpression;
							}

							if (expr != null)
							{
								if (expr.InnerExpressions.Count == 2)
								{
									expr = expr.InnerExpressions[1];
								}
							}
						}

						IReturnType returnType = identifier.Parent as IReturnType;
						if (returnType != null)
						{
							expr = returnType.ArgumentListExpression;
						}

						if (expr != null)
						{
							SearchForParameter(expr.ParentMember, expr.InnerExpressions);
						}
					}
				}

				if (_pm != null)
				{
					_pm.Worked(i + 2);
				}
			}
		}

		private void SearchForParameter(IMember parentMember, ExpressionCollection expressions)
		{
			IExpression expression = null;

			for (int i = 0, count = expressions.Count; i < count; i++)
			{
				expression = expressions[i];

				// Only expressions made of a single identifier are checked, and String.Equals here
				// is ordinal and case-sensitive whatever _caseSensitive holds.
				if (expression.Identifiers.Count == 1)
				{
					if (String.Equals(expression.Identifiers[0].Name, _sourceParameter.FullyQualifiedName))
					{
						AddIdentifier(parentMember, expression.Identifiers[0], expression.ProjectFile);
					}
				}
			}
		}
	}
}
