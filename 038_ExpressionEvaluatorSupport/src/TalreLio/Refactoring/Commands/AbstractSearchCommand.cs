/*
 * Walks statement and expression trees for search commands that collect identifiers, and holds the
 * state those searches share. Subclasses override the two PopulateIdentifiersFromExpression hooks.
 * The base class recurses through nested statement collections and stops early once _stop is set.
 * Results go into _projectFileRegions and _regions, both created in the constructor, and into
 * _memberRegionTable, which exists only after SearchForPreview is set to true. Dispose resets
 * static evaluator and resolver state and clears the parser service's method generic arguments.
 */
#region Using Directives

using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using ExpressionEvaluatorSupport;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Commands;
using TalreLio.Core.Services;

#endregion

namespace TalreLio.Refactoring.Commands
{
	/// <summary>
	/// Run is empty here, so the search logic comes from subclasses through the expression hooks
	/// and the protected helpers.
	/// </summary>
	public class AbstractSearchCommand : AbstractCommand
	{
		protected IClassBase _currentType;
		protected IProjectFile _currentProjectFile;
		
		protected string _sourceName = string.Empty;
		protected ProjectFileSortedRegionsDictionary _projectFileRegions;
		protected RegionCollection _regions;
		protected IIdentifier _sourceIdentifier;
		protected IRegion _sourceRegion;

        /// <summary>
        /// Stays null until SearchForPreview is set to true, so readers of MemberRegionTable must
        /// allow for null.
        /// </summary>
        protected Hashtable _memberRegionTable;
        protected bool _isSearchForPreview;
        protected bool _findUsageOnly;
		/// <summary>
		/// Read only between statements in PopulateIdentifiersFromStatements, so the expression
		/// loops run to the end even after it is set.
		/// </summary>
		protected bool _stop;
		/// <summary>
		/// Defaults to true, so DisposeClassBaseClasses calls the parser service unless a caller
		/// turns this off.
		/// </summary>
		protected bool _disposeBaseClasses = true;
		
		protected ExpressionCollection _referencedExpressions;
		
		/// <summary>
		/// Set to null in Dispose, so the command should not be searched with again afterwards.
		/// </summary>
		protected ClassBaseCollection _typesToSkip = new ClassBaseCollection();
		
		protected AbstractSearchCommand()
		{
			_regions = new RegionCollection();
			_projectFileRegions = new ProjectFileSortedRegionsDictionary();
		}

        public bool FindUsageOnly
        {
            get
            {
                return _findUsageOnly;
            }
            set
            {
                _findUsageOnly = value;
            }
        }
        
        public ProjectFileSortedRegionsDictionary ProjectFileRegions
        {
        	get
        	{
        		return _projectFileRegions;
        	}
        }
        
        public ExpressionCollection ReferencedExpressions
        {
        	get
        	{
        		return _referencedExpressions;
        	}
        }

        public Hashtable MemberRegionTable
        {
            get
            {
                return _memberRegionTable;
            }
        }

        public bool SearchForPreview
        {
            get
            {
                return _isSearchForPreview;
            }
            set
            {
                _isSearchForPreview = value;
                
                // Each time true is assigned, a new empty table replaces the old one. Assigning
                // false keeps whatever table was there.
                if (_isSearchForPreview)
                {
                    _memberRegionTable = new Hashtable();
                }
            }
        }
        
        public bool DisposeBaseClasses
        {
        	get
        	{
        		return _disposeBaseClasses;
        	}
        	set
        	{
        		_disposeBaseClasses = value;
        	}
        }

        public override void Run()
        {            
        }
        
        /// <summary>
        /// Returns Internal as soon as any attribute section in the project's "Attributes" entry
        /// yields at least one InternalsVisibleTo attribute. Otherwise it returns Public, which
        /// also covers a null file, project, attribute table or entry.
        /// </summary>
        protected MemberModifiers ConfirmInternalModifier(IProjectFile projectFile)
		{
			string[] attributeCompareStrings =
				new string[] {"InternalsVisibleTo"};
			
			if (projectFile != null)
			{				
				IProject project = projectFile.Project;
				
				if (project != null)
				{
					// The caseSensitive flag passed to FindAttributesByName is true only for
					// Visual Basic projects.
					bool caseSensitive = project.Language == ProjectLanguage.VisualBasic;
		
					Hashtable assemblyAttributes = project.AssemblyAttributes;
		
					if (assemblyAttributes != null)
					{
						if (assemblyAttributes["Attributes"] != null)
						{
							IEnumerator assemblyAttributeKeys =
								((IEnumerable)(assemblyAttributes["Attributes"])).GetEnumerator();
		
							if (assemblyAttributeKeys != null)
							{
								while (assemblyAttributeKeys.MoveNext())
								{
									// Null entries and entries that are not
									// AttributeSectionCollection are skipped rather than ending
									// the scan.
									if (assemblyAttributeKeys.Current != null)
									{								
										AttributeSectionCollection attributeSection =
											assemblyAttributeKeys.Current as AttributeSectionCollection;
		
										if (attributeSection != null)
										{
											AttributeCollection internalsVisibleToAttributes =
												attributeSection.FindAttributesByName(attributeCompareStrings, caseSensitive);
		
											if (internalsVisibleToAttributes != null)
											{
												if (internalsVisibleToAttributes.Count > 0)
												{
													return MemberModifiers.Internal;
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			
			return MemberModifiers.Public;
		}
        
        protected void DisposeClassBaseClasses()
		{
			// When the flag is false, the parser service is not looked up at all.
			if (_disposeBaseClasses)
	        {
	        	((IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService
	        	 		(typeof(IParserService))).DisposeClassBaseClasses();
			}
		}
		
		protected void PopulateIdentifiersFromStatements(StatementCollection statements)
        {
			// The count is read once before the loop. _stop is checked after each statement,
			// nested calls included, so setting it unwinds the whole recursion after the current
			// statement.
			for (int statementIndex = 0, count = statements.Count;
			     	statementIndex < count; statementIndex++)
	        {
	        	PopulateIdentifiersFromStatement(statements[statementIndex]);
	        	
	        	if (_stop)
	        	{
	        		return;
	        	}
	        }
        }
        
        protected void PopulateIdentifiersFromStatement(IStatement statement)
        {
			// Expressions of a using statement are not searched, but its nested statements still
			// are.
			if (statement.StatementType != StatementType.Using)
			{
	        	PopulateIdentifiersFromExpressions(statement.Expressions);
			}
	        
	        if (statement.Statements.Count > 0)
	        {
        		PopulateIdentifiersFromStatements(statement.Statements);
	        }
        }
        
        protected void PopulateIdentifiersFromExpressions(ExpressionCollection expressions, IAttribute attribute)
        {
        	for (int expressionIndex = 0, count = expressions.Count;
        	     	expressionIndex < count; expressionIndex++)
			{
        		PopulateIdentifiersFromExpression(expressions[expressionIndex], attribute);
			}
        }
        
        protected void PopulateIdentifiersFromExpressions(ExpressionCollection expressions)
        {
        	for (int expressionIndex = 0, count = expressions.Count;
        	     	expressionIndex < count; expressionIndex++)
			{
        		PopulateIdentifiersFromExpression(expressions[expressionIndex]);
			}
        }
        
        /// <summary>
        /// These default hooks do nothing, so a subclass that overrides neither collects nothing.
        /// </summary>
        protected virtual void PopulateIdentifiersFromExpression(IExpression expression)
        {
        }
        
        protected virtual void PopulateIdentifiersFromExpression(IExpression expression, IAttribute attribute)
        {
        }
        
        protected void CleanupType(IType type)
        {
        	// The type being searched is left alone. Every other type is cleaned up or
        	// deserialized against _currentProjectFile.
        	if (type == _currentType)
        	{
        		return;
        	}
        	
        	type.Cleanup(_currentProjectFile);
        }
        
        protected void DeserializeType(IType type)
        {
        	if (type == _currentType)
        	{
        		return;
        	}
			
			type.Deserialize(_currentProjectFile);
        }
        
        protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			
			// Static resolver and evaluator state is cleared here, after base disposal.
			LambdaReturnTypeResolver.PopExpression();
			TalreLio.Refactoring.ExpressionEvaluator.CreationExpression.ClearEvaluationStack();
			TalreLio.Refactoring.ExpressionEvaluator.InvocationExpression.Reset();
			MyNamespaceResolver.Reset();
			SimpleNameResolver.Reset();
			
			IParserService parserService = (IParserService)TalreLio.Core.Services.
												ServiceManager.Services.GetService(typeof(IParserService));
            // Only cleared when present. A null list is left as it is.
            if (parserService.MethodGenericArguments != null)
            {
                parserService.MethodGenericArguments.Clear();
            }
			
			_typesToSkip = null;
		}
    }
}
