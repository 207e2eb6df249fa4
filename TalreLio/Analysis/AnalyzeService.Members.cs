/*
 * Walks the code model of the files being analyzed, one element at a time, and checks each element
 * against the loaded rules. For each element kind, a cache delegate turns the model object into an
 * info object. ResolveRules or ValidateElement then matches rules against that info using the
 * file, type, member and parameter suppressions in force, and AddViolations records any matches.
 * AnalyzeMember sends a class member to the checker for its kind and then descends into its
 * initializer or body statements, while AnalyzeExpression recurses into nested expressions, so one
 * call covers a whole member subtree. Refresh pumps UI messages during a run and calls the
 * analysis panel's ConfirmCancelAnalysis.
 */
namespace Analysis { 
using System;
using System.ComponentModel;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.Core.Services;
using System.Windows.Forms;


    internal sealed partial class AnalyzeService: AbstractService, IAnalyzeService
{
	/// <summary>
	/// The expression kinds the walk checks against the rules (a member access too, so rules
	/// reading a property such as Response.Expires or this.Member see it).
	/// </summary>
	internal static readonly ExpressionType[] CheckedExpressionTypes = { ExpressionType.AnonymousMethod, ExpressionType.ElementAccess,
		ExpressionType.ArrayCreation, ExpressionType.MultiDimensionalArray, ExpressionType.Creation, ExpressionType.Invocation,
		ExpressionType.BaseAccess, ExpressionType.MemberAccess };

	/// <summary>
	/// Checks one expression node and then its children. Type-level suppressions are passed as
	/// null, so only file and member suppressions can silence a rule on an expression.
	/// </summary>
	private void AnalyzeExpression( IExpression expression, FxCopMappingAttribute[] fileSuppressions,
		FxCopMappingAttribute[] memberSuppressions )
	{
		if( expression != null ) {
			// Membership is a linear scan of CheckedExpressionTypes. For example, Invocation is
			// found at index 5 and is checked, while a kind missing from the array returns -1 and
			// is only traversed.
			if( Array.IndexOf( CheckedExpressionTypes, expression.ExpressionType ) >= 0 )
			{
				// Records a trace naming the expression kind and its start line, using -1 when the
				// node has no source region.
				LogUnhandledException( "AnalyzeService -> AnalyzeExpression -> expression, type:" + expression.ExpressionType + ", line: " + ( expression.Region ==
					null ? "-1" : expression.Region.StartLine.ToString() ) );
				TalreLio.CodeItRight.Sdk.Core.Reflection.IExpressionElementInfo info = expressionCache( expression );
				IRule[] rules = ResolveRules( info, expression.ProjectFile, null, fileSuppressions, null, memberSuppressions );
				// The cache is called with null right after resolution, on every checked
				// expression, whether or not any rule matched.
				TalreLio.CodeItRight.Sdk.Core.Reflection.IExpressionElementInfo resetInfo = expressionCache( null );
				// A null array and an empty array both mean no rule matched, so nothing is added.
				if( rules != null && rules.Length > 0 ){
					AddViolations( rules ); }
				else{
					info = null; }
			}
		}
		// Children are visited even when this node's own kind is not checked, so nested nodes can
		// still be reached. An empty collection is skipped.
		if( expression != null && expression.InnerExpressions != null ) {
			if( expression.InnerExpressions.Count > 0 ){
				AnalyzeExpressions( expression.InnerExpressions, fileSuppressions, memberSuppressions ); }
		}
	}

	/// <summary>
	/// Checks a parameter against all four suppression levels. The parameter's attributes add a
	/// parameter-level set on top of the file, type and member sets.
	/// </summary>
	private void AnalyzeParameter( IParameter parameter, IProjectFile projectFile, FxCopMappingAttribute[] fileSuppressions,
		FxCopMappingAttribute[] typeSuppressions, FxCopMappingAttribute[] memberSuppressions )
	{
		LogUnhandledException( "AnalyzeService -> AnalyzeParameter -> parameter: " + ( ((IClassContent) parameter).FullyQualifiedName == null ? "_null" :
			((IClassContent) parameter).FullyQualifiedName ) );
		// The owning member's info is needed twice: to build the parameter info, and to supply the
		// case sensitivity used when matching suppression attributes.
		TalreLio.CodeItRight.Sdk.Core.Reflection.IMemberInfo parentInfo = memberCache( ((IMemberChild) parameter).Parent );
		TalreLio.CodeItRight.Sdk.Core.Reflection.IParameterInfo info = parameterCache( parameter, parentInfo );
		FxCopMappingAttribute[] parameterSuppressions = null;
		// A parameter without attributes leaves parameterSuppressions null, and ValidateElement
		// receives it as-is.
		if( parameter.Attributes != null ){
			parameterSuppressions = ExclusionFilter.GetSuppressMessageRules( parameter.Attributes, parentInfo.CaseSensitive ); }
		IRule[] rules = ValidateElement( info, projectFile, null, fileSuppressions, typeSuppressions, memberSuppressions, parameterSuppressions );
		if( rules != null && rules.Length > 0 ){
			AddViolations( rules ); }
		else{
			parentInfo = null;
			info = null; }
	}

	/// <summary>
	/// Script parameters are validated with every suppression set null, so only the element and its
	/// file reach rule validation.
	/// </summary>
	private void AnalyzeJavaScriptFunctionParameter( IScriptParameter parameter, IProjectFile projectFile )
	{
		LogUnhandledException( "AnalyzeService -> AnalyzeJavaScriptFunctionParameter -> parameter: " + parameter.Name );
		TalreLio.CodeItRight.Sdk.Core.Reflection.IJavaScriptParameterInfo info = scriptParameterCache( parameter );
		IRule[] rules = ValidateElement( info, projectFile, null, null, null, null, null );
		if( rules != null ){
			if( rules.Length > 0 ){
				AddViolations( rules ); }
		}
		else{
			info = null; }
	}

	/// <summary>
	/// A preprocessor region's info is built from its file's info, so the file is resolved through
	/// projectFileCache first. Only file-level suppressions apply.
	/// </summary>
	private void AnalyzePPRegion( IPPRegion region, IProjectFile projectFile, FxCopMappingAttribute[] fileSuppressions )
	{
		LogUnhandledException( "AnalyzeService -> AnalyzePPRegion -> Region: " + region.Name + ", Line: " + ( region.Region == null ? "-1" : region.Region.StartLine
			.ToString() ) );
		TalreLio.CodeItRight.Sdk.Core.Reflection.IProjectFileInfo fileInfo = projectFileCache( projectFile );
		TalreLio.CodeItRight.Sdk.Core.Reflection.ICodeRegionInfo regionInfo = regionCache( region, fileInfo );
		IRule[] rules = ResolveRules( regionInfo, projectFile, null, fileSuppressions, null, null );
		if( rules != null && rules.Length > 0 ){
			AddViolations( rules ); }
		else{
			fileInfo = null;
			regionInfo = null; }
	}


	/// <summary>
	/// Validates the property declaration itself; AnalyzeMember walks its accessor bodies
	/// separately.
	/// </summary>
	private void AnalyzeProperty( IProperty property, IProjectFile projectFile, FxCopMappingAttribute[] fileSuppressions, FxCopMappingAttribute[] typeSuppressions,
		FxCopMappingAttribute[] memberSuppressions )
	{
		LogUnhandledException( "AnalyzeService -> AnalyzeProperty -> property: " + ((IClassContent) property).FullyQualifiedName );
		TalreLio.CodeItRight.Sdk.Core.Reflection.IMemberInfo info = propertyCache( property );
		IRule[] rules = ResolveRules( info, projectFile, null, fileSuppressions, typeSuppressions, memberSuppressions );
		if( rules != null ){
			if( rules.Length > 0 ){
				AddViolations( rules ); }
		}
		else{
			info = null; }
	}

	/// <summary>
	/// Works like AnalyzeProperty but uses indexerCache. The trace substitutes _null when the
	/// indexer has no fully qualified name.
	/// </summary>
	private void AnalyzeIndexer( IIndexer indexer, IProjectFile projectFile, FxCopMappingAttribute[] fileSuppressions, FxCopMappingAttribute[] typeSuppressions,
		FxCopMappingAttribute[] memberSuppressions )
	{
		LogUnhandledException( "AnalyzeService -> AnalyzeIndexer -> indexer: " + ( ((IClassContent) indexer).FullyQualifiedName == null ? "_null" : ((
			IClassContent) indexer).FullyQualifiedName ) );
		TalreLio.CodeItRight.Sdk.Core.Reflection.IMemberInfo info = indexerCache( indexer );
		IRule[] rules = ResolveRules( info, projectFile, null, fileSuppressions, typeSuppressions, memberSuppressions );
		if( rules != null && rules.Length > 0 ){
			AddViolations( rules ); }
		else{
			info = null; }
	}

	/// <summary>
	/// Routes a member to the checker for its kind, then walks what it contains. Enum members,
	/// constants, fields and events have their initializer walked; properties, indexers, operators,
	/// methods and events have their statements walked. The first matching interface wins, so a
	/// member matching several is analyzed once, under the earliest test. A member matching none is
	/// ignored, and flag is forwarded only to AnalyzeMethod.
	/// </summary>
	private void AnalyzeMember( IMember member, IProjectFile projectFile, FxCopMappingAttribute[] fileSuppressions,
		FxCopMappingAttribute[] typeSuppressions, FxCopMappingAttribute[] memberSuppressions, bool flag )
	{
		IEnumMember enumMember = member as IEnumMember;
		if( enumMember != null ) {
			AnalyzeEnumMember( enumMember, projectFile, fileSuppressions, typeSuppressions, memberSuppressions );
			if( ( (IInitExpression) enumMember ).InitExpression != null ){
				AnalyzeExpression( ( (IInitExpression) enumMember ).InitExpression, fileSuppressions, memberSuppressions ); }
		}
		else {
			IConstant constant = member as IConstant;
			if( constant != null ) {
				AnalyzeConstant( constant, projectFile, fileSuppressions, typeSuppressions, memberSuppressions );
				if( ( (IInitExpression) constant ).InitExpression != null ){
					AnalyzeExpression( ( (IInitExpression) constant ).InitExpression, fileSuppressions, memberSuppressions ); }
			}
			else {
				IField field = member as IField;
				if( field != null ) {
					AnalyzeField( field, projectFile, fileSuppressions, typeSuppressions, memberSuppressions );
					if( ( (IInitExpression) field ).InitExpression != null ){
						AnalyzeExpression( ( (IInitExpression) field ).InitExpression, fileSuppressions, memberSuppressions ); }
				}
				else {
					IProperty property = member as IProperty;
					if( property != null ) {
						AnalyzeProperty( property, projectFile, fileSuppressions, typeSuppressions, memberSuppressions );
						// Get and set accessors are walked independently, and an accessor whose
						// block is null is skipped.
						if( ( (IPropertyBase) property ).GetBlock != null ){
							AnalyzeStatements( ( (IBlockContent) ( (IPropertyBase) property ).GetBlock )
								.Statements, fileSuppressions, memberSuppressions ); }
						if( ( (IPropertyBase) property ).SetBlock != null ){
							AnalyzeStatements( ( (IBlockContent) ( (IPropertyBase) property ).SetBlock )
								.Statements, fileSuppressions, memberSuppressions ); }
					}
					else {
						IIndexer indexer = member as IIndexer;
						if( indexer != null ) {
							AnalyzeIndexer( indexer, projectFile, fileSuppressions, typeSuppressions, memberSuppressions );
							if( ( (IPropertyBase) indexer ).GetBlock != null ){
								AnalyzeStatements( ( (IBlockContent) ( (IPropertyBase) indexer ).GetBlock )
									.Statements, fileSuppressions, memberSuppressions ); }
							if( ( (IPropertyBase) indexer ).SetBlock != null ){
								AnalyzeStatements( ( (IBlockContent) ( (IPropertyBase) indexer ).SetBlock )
									.Statements, fileSuppressions, memberSuppressions ); }
						}
						else {
							// Operators are tested before IMethod because the cast below treats an
							// operator as an IMethod. With the tests swapped, operators would go
							// to AnalyzeMethod instead of AnalyzeOperator.
							IOperator op = member as IOperator;
							if( op != null ) {
								AnalyzeOperator( op, projectFile, fileSuppressions, typeSuppressions, memberSuppressions );
								if( ( (IMethod) op ).Block != null ){
									AnalyzeStatements( ( (IBlockContent) ( (IMethod) op ).Block )
										.Statements, fileSuppressions, memberSuppressions ); }
							}
							else {
								IMethod method = member as IMethod;
								if( method != null ) {
									AnalyzeMethod( method, projectFile, fileSuppressions, typeSuppressions, memberSuppressions, flag );
									if( method.Block != null ){
										AnalyzeStatements( ( (IBlockContent) method.Block ).Statements,
											fileSuppressions, memberSuppressions ); }
								}
								else {
									IEvent ev = member as IEvent;
									if( ev != null ) {
										AnalyzeEvent( ev, projectFile, fileSuppressions, typeSuppressions, memberSuppressions );
										// An event may have an initializer and explicit add and
										// remove blocks; each part that is present is walked in
										// turn.
										if( ( (IInitExpression) ev ).InitExpression != null ){
											AnalyzeExpression( ( (IInitExpression) ev )
												.InitExpression, fileSuppressions, memberSuppressions ); }
										if( ev.AddBlock != null ){
											AnalyzeStatements( ( (IBlockContent) ev.AddBlock ).Statements,
												fileSuppressions, memberSuppressions ); }
										if( ev.RemoveBlock != null ){
											AnalyzeStatements( ( (IBlockContent) ev.RemoveBlock )
												.Statements, fileSuppressions, memberSuppressions ); }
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
	/// Walks each anonymous method in the collection. Entries that are not IAnonymousMethod are
	/// skipped, and so is any method lying in an excluded region of its file, together with its
	/// body. A method without a project file is never tested for exclusion.
	/// </summary>
	private void AnalyzeAnonymousMethods( MethodCollection methods, string[] names, PPRegionCollection regions, FxCopMappingAttribute[] fileSuppressions,
		FxCopMappingAttribute[] memberSuppressions )
	{
		if( methods != null ) {
			// Count is read once before the loop, so items added to the collection during the walk
			// are not visited.
			for( int count = methods.Count, index = 0; index < count; index++ ) {
				IAnonymousMethod anonymousMethod = methods[ index ] as IAnonymousMethod;
				if( anonymousMethod != null ) {
					if( ( (IMember) anonymousMethod ).ProjectFile != null ){
						if( ExclusionFilter.IsInExcludedRegion( anonymousMethod, ( (IMember) anonymousMethod ).ProjectFile.FullName,
							regions ) ){
							continue; }
					}
					// The method is checked before its body statements. File suppressions are not
					// passed to this call, only to the body walk.
					AnalyzeAnonymousMethod( anonymousMethod, names, regions, memberSuppressions );
					if( anonymousMethod.Block != null ){
						AnalyzeStatements( ( (IBlockContent) anonymousMethod.Block ).Statements, fileSuppressions, memberSuppressions ); }
				}
			}
		}
	}

	private void AnalyzeAnonymousMethod( IAnonymousMethod anonymousMethod, string[] names, PPRegionCollection regions, FxCopMappingAttribute[] memberSuppressions )
	{
	}

	/// <summary>
	/// Validates the constant declaration only; AnalyzeMember walks its initializer afterwards.
	/// </summary>
	private void AnalyzeConstant( IConstant constant, IProjectFile projectFile, FxCopMappingAttribute[] fileSuppressions,
		FxCopMappingAttribute[] typeSuppressions, FxCopMappingAttribute[] memberSuppressions )
	{
		LogUnhandledException( "AnalyzeService -> AnalyzeConstant -> constant: " + ((IClassContent) constant).FullyQualifiedName );
		TalreLio.CodeItRight.Sdk.Core.Reflection.IMemberInfo info = constantCache( constant );
		IRule[] rules = ResolveRules( info, projectFile, null, fileSuppressions, typeSuppressions, memberSuppressions );
		if( rules != null ){
			if( rules.Length > 0 ){
				AddViolations( rules ); }
		}
		else{
			info = null; }
	}

	/// <summary>
	/// Validates the field declaration only; AnalyzeMember walks its initializer afterwards.
	/// </summary>
	private void AnalyzeField( IField field, IProjectFile projectFile, FxCopMappingAttribute[] fileSuppressions, FxCopMappingAttribute[] typeSuppressions,
		FxCopMappingAttribute[] memberSuppressions )
	{
		LogUnhandledException( "AnalyzeService -> AnalyzeField -> field: " + ((IClassContent) field).FullyQualifiedName );
		TalreLio.CodeItRight.Sdk.Core.Reflection.IMemberInfo info = fieldCache( field );
		IRule[] rules = ResolveRules( info, projectFile, null, fileSuppressions, typeSuppressions, memberSuppressions );
		if( rules != null ){
			if( rules.Length > 0 ){
				AddViolations( rules ); }
		}
		else{
			info = null; }
	}

	/// <summary>
	/// HTML tags are checked with no suppressions. The tag info is built with the file's whole tag
	/// collection, so projectFile must not be null here.
	/// </summary>
	private void AnalyzeHtmlTag( ITag tag, IProjectFile projectFile )
	{
		LogUnhandledException( "AnalyzeService -> AnalyzeHtmlTag -> var: " + tag.Name );
		TalreLio.CodeItRight.Sdk.Core.Reflection.IHtmlTagInfo info = htmlTagCache( tag, projectFile.Tags );
		IRule[] rules = ResolveRules( info, projectFile, null, null, null, null );
		if( rules != null ){
			if( rules.Length > 0 ){
				AddViolations( rules ); }
		}
		else{
			info = null; }
	}

	/// <summary>
	/// Global script variables are checked with every suppression set null, against the element and
	/// its file only.
	/// </summary>
	private void AnalyzeJavaScriptGlobalVariable( IScriptVariable variable, IProjectFile projectFile )
	{
		LogUnhandledException( "AnalyzeService -> AnalyzeJavaScriptGlobalVariable -> var: " + variable.Name );
		TalreLio.CodeItRight.Sdk.Core.Reflection.IJavaScriptGlobalVariableInfo info = globalVariableCache( variable );
		IRule[] rules = ResolveRules( info, projectFile, null, null, null, null );
		if( rules != null ){
			if( rules.Length > 0 ){
				AddViolations( rules ); }
		}
		else{
			info = null; }
	}

	/// <summary>
	/// Validates the event declaration. The trace substitutes _null when the event has no fully
	/// qualified name.
	/// </summary>
	private void AnalyzeEvent( IEvent ev, IProjectFile projectFile, FxCopMappingAttribute[] fileSuppressions, FxCopMappingAttribute[] typeSuppressions,
		FxCopMappingAttribute[] memberSuppressions )
	{
		LogUnhandledException( "AnalyzeService -> AnalyzeEvent -> event: " + ( ((IClassContent) ev).FullyQualifiedName == null ? "_null" : ((
			IClassContent) ev).FullyQualifiedName ) );
		TalreLio.CodeItRight.Sdk.Core.Reflection.IMemberInfo info = eventCache( ev );
		IRule[] rules = ResolveRules( info, projectFile, null, fileSuppressions, typeSuppressions, memberSuppressions );
		if( rules != null && rules.Length > 0 ){
			AddViolations( rules ); }
		else{
			info = null; }
	}

	/// <summary>
	/// Keeps the UI responsive during a long analysis and, once a report is loaded, asks the
	/// hosting panel to confirm cancellation.
	/// </summary>
	internal void Refresh()
	{
		// Application.DoEvents processes pending window messages, and any exception it raises is
		// discarded so it does not stop the caller.
		try {
			Application.DoEvents(); }
		catch( Exception ) {
		}
		if( reportLoaded ) {
			ViolationViewGridService gridService = (ViolationViewGridService) ServiceManager.Services.GetService( typeof( ViolationViewGridService ) );
			if( gridService != null ) {
				try {
					// The panel is found by climbing three control parents from the grid's
					// solution view. If that chain ends at another control type, the as-cast
					// yields null and no confirmation is asked.
					AnalyzeFilesPanel panel = gridService.SolutionView().Parent.Parent.Parent as AnalyzeFilesPanel;
					if( panel != null ){
						panel.ConfirmCancelAnalysis(); }
				}
				catch( Exception ex ) {
					// Only WarningException escapes, rethrown with its original stack by throw;.
					// Any other exception from the lookup or the confirmation is swallowed.
					if( ex is WarningException ){
						throw; }
				}
			}
		}
	}

	/// <summary>
	/// The six-argument form of ValidateElement for elements without parameter-level suppressions;
	/// it always passes null as the seventh argument.
	/// </summary>
	private IRule[] ResolveRules( TalreLio.CodeItRight.Sdk.Core.Reflection.IElementInfo element, IProjectFile projectFile, IProject project,
		FxCopMappingAttribute[] fileSuppressions, FxCopMappingAttribute[] typeSuppressions, FxCopMappingAttribute[] memberSuppressions )
	{
		return ValidateElement( element, projectFile, project, fileSuppressions, typeSuppressions, memberSuppressions, null );
	}
}
}
