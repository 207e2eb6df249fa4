/*
 * Reports a method whose assembly carries AllowPartiallyTrustedCallersAttribute when it references
 * a method in another project whose assembly lacks that attribute. It offers two fixes: add the
 * attribute to the called assembly, or comment it out of the checking one. Check walks the
 * method's single-identifier expressions and resolves each through the first IsAptcaMethodCall
 * overload into candidate methods. It then tests each candidate with the second overload. The
 * resolved target is kept in _callerMethod, which the description, option and correction members
 * read afterwards, so they give useful output only after Check has run for the current Element.
 */
using System;
using System.Collections;
using System.Security.Permissions;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Security
{
	/// <summary>
	/// Class provides checking of APTCA assebmlies.
	/// Determine methods contains calls to members; 
	/// find out if member is protected with an APTCA.
	/// </summary>
	[Serializable]
	[Category("TalreLio.Security")]
	[ModificationDate("12/08/2009")]
	[FxCopMapping("Microsoft.Security", "CA2116:AptcaMethodsShouldOnlyCallAptcaMethods")]
	public class AptcaMethodsShouldOnlyCallAptcaMethods : TalreLioSecurityRuleBase
	{
		#region Constants
		
		private const string TITLE = "Aptca methods should only call aptca methods";
		private const SeverityLevel SEVERITY = SeverityLevel.Error;
		private const RuleScopes SCOPES = RuleScopes.EntireNamespace |
		                                  RuleScopes.EntireProject |
		                                  RuleScopes.EntireSolution |
		                                  RuleScopes.Class |
		                                  RuleScopes.Delegate |
		                                  RuleScopes.Interface |
		                                  RuleScopes.Module |
		                                  RuleScopes.Structure |
		                                  RuleScopes.Method |
		                                  RuleScopes.Constructor |
		                                  RuleScopes.Destructor |
		                                  RuleScopes.Operator |
		                                  RuleScopes.Property;
		/// <summary>
		/// Only methods are targets, while SCOPES lets the rule run over the namespaces, projects,
		/// solutions and types that contain them.
		/// </summary>
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Method;
		
		/// <summary>
		/// Holds the method info of the resolved call target, written by the second
		/// IsAptcaMethodCall overload and reset per expression in Check; null empties the
		/// descriptions and options.
		/// </summary>
		private IMethodInfo _callerMethod;
		
		#endregion

		#region Public properties
		
		/// <summary>
		/// Gets available auto correction options
		/// </summary>
		public override string[] AutoCorrectionOptions
		{
			get
			{
				if (this.Element != null)
				{
					IMethodInfo thisMethod = this.Element as IMethodInfo;
					// Options exist only when Check left a call target; the add option appears
					// first only when that target's project is known, otherwise the single remove
					// option sits at index 0, which Correct accounts for.
					if (thisMethod != null && thisMethod.Parent != null
					    && thisMethod.Parent.Project != null && _callerMethod != null)
					{
						if (_callerMethod.Parent != null && _callerMethod.Parent.Project != null)
						{
							return new string[] {
							                                	"Add \"System.Security.AllowPartiallyTrustedCallersAttribute\" attribute to the \""
							                                	+ thisMethod.Parent.Project.Name + "\" assembly",
							                                	"Remove \"System.Security.AllowPartiallyTrustedCallersAttribute\" from the \""
							                                	+ _callerMethod.Parent.Project.Name + "\" assembly"};
						}
						else
						{
							return new string[] {
							                                	"Remove \"System.Security.AllowPartiallyTrustedCallersAttribute\" from the \""
							                                	+ thisMethod.Parent.Project.Name + "\" assembly"};
						}
					}
				}
				// Empty when there is no element or no recorded target, so no correction is
				// offered.
				return new string[]{};
			}
		}
		
		#endregion

		#region Public methods
		
		/// <summary>
		/// Returns true if element violates AptcaMethodsShouldOnlyCallAptcaMethods rule
		/// </summary>
		/// <param name="element">element to check</param>
		public override bool Check(IElementInfo element)
		{
			IMethodInfo aptcaMethod = element as IMethodInfo;
			
			// Constructors and destructors are never checked, even though SCOPES includes them.
			if (aptcaMethod != null && (aptcaMethod.IsConstructor == false) && (aptcaMethod.IsDestructor == false))
			{
				// The attribute is looked up on the assembly of the project declaring the method's
				// type; without it the method cannot break the rule and false is returned.
				IAttributeInfo aptcaAttribute = GetAptcaAttribute(aptcaMethod.Parent);
				if (aptcaAttribute != null)
				{
					//If method is public and has a security demand for fullTrust - no need to check method
					IAttributeInfo[] demandAttributes = SecurityRuleUtilities.GetSecurityActionAttributes(
						aptcaMethod, SecurityAction.Demand);
					if (demandAttributes != null && SecurityRuleUtilities.IsUnrestricted(demandAttributes) == true)
					{
						return false; //no violation
					}
					
					//If method is public and has a security linkdemand for fullTrust - no need to check method
					IAttributeInfo[] linkDemandAttributes = SecurityRuleUtilities.GetSecurityActionAttributes(
						aptcaMethod, SecurityAction.LinkDemand);
					if (linkDemandAttributes != null && SecurityRuleUtilities.IsUnrestricted(linkDemandAttributes) == true)
					{
						return false; //no violation
					}

					// Converts the info object into the code model method, whose body expressions
					// can be searched.
					TalreLio.CodeObjectModel.Reflection.IMethod thisMethod = CodeElementFactory.GetMethod( aptcaMethod );
					if ( thisMethod != null)
					{
						// Gathers simple-name and path-identifier expressions from the body; each
						// is a candidate reference to another member.
						ExpressionCollection methodExpressions = thisMethod.GetExpressions(ExpressionType.SimpleName | ExpressionType.PathIdentifier);
						if (methodExpressions != null)
						{
							// The count is cached once, and the loop stops at the first violating
							// expression, so at most one call is reported per method.
							for (int exprInd = methodExpressions.Count, i = 0; i < exprInd; i++ )
							{
								TalreLio.CodeObjectModel.Reflection.IExpression expression = methodExpressions[i];
								
								//identifiers with more than one path item are not processed
								if (expression.Identifiers != null && expression.Identifiers.Count == 1)
								{
									IIdentifier identifier = expression.Identifiers.LastItem;
									
									// Reset per expression because a .NET system target returns
									// true without touching the field, and an unresolvable
									// identifier returns false without setting it; the null test
									// then keeps a stale target from being reported. Example: an
									// unresolved local name gives false with null, so no
									// violation.
									_callerMethod = null;
									if (this.IsAptcaMethodCall(identifier, expression, thisMethod) == false
									    && _callerMethod != null)
									{
										return true;
									}
								}
							}
						}
					}
				}
			}
			return false;
		}
		
		#region Correct

		private bool Correct_0(IElementInfo elementInfo)
		{
			// Adds the attribute to the called method's assembly, then looks it up again only to
			// show its section; true is returned once added, even if that lookup finds nothing.
			if (_callerMethod != null && _callerMethod.Parent != null && _callerMethod.Parent.Project != null)
			{
				IAssemblyInfo callerAssembly = _callerMethod.Parent.Project.AssemblyInfo;
				if (callerAssembly != null)
				{
					callerAssembly.AddAttribute("System.Security.AllowPartiallyTrustedCallersAttribute", null);
					IAttributeInfo callerAptcaAttribute = GetAptcaAttribute(_callerMethod.Parent);
					if (callerAptcaAttribute != null)
					{
						this.SetDisplayedElement(callerAptcaAttribute.ParentAttributeSectionInfo);
					}
					return true;
				}
			}
			
			return false;
		}

		private bool Correct_1(IElementInfo elementInfo)
		{
			if (elementInfo != null)
			{
				// Works on the checked method from Element, not on the parameter, which only has
				// to be non-null.
				IMethodInfo thisMethod = this.Element as IMethodInfo;
				if (thisMethod != null && thisMethod.Parent != null && thisMethod.Parent.Project != null)
				{
					IAttributeInfo aptcaAttribute = GetAptcaAttribute(thisMethod.Parent);
					if (aptcaAttribute != null)
					{
						IAttributeSectionInfo attributeSection = aptcaAttribute.ParentAttributeSectionInfo;
						// The section's parent is shown rather than the attribute, since the
						// attribute is turned into a comment on the next line.
						this.SetDisplayedElement(attributeSection.Parent);
						aptcaAttribute.Comment();
						return true;
					}
				}
			}
			return false;
		}
		#endregion
		
		
		#endregion
		
		#region Constructors
		
		/// <summary>
		/// Initializes new instance of AptcaMethodsShouldOnlyCallAptcaMethods class with default settings.
		/// </summary>
		public AptcaMethodsShouldOnlyCallAptcaMethods()
		{
			this.Title = TITLE;
			this.Severity = SEVERITY;
			// Targets start as every available target, which is only Method.
			this.Targets = this.AvailableTargets;
			this.Scopes = SCOPES;
		}
		
		#endregion

		#region Properties

		#region Rule info properties
		
		/// <summary>
		/// Gets identifier of the AptcaMethodsShouldOnlyCallAptcaMethods rule
		/// </summary>
		public override string ID
		{
			get { return "SE00020"; }
		}

		/// <summary>
		/// Gets available targets of the AptcaMethodsShouldOnlyCallAptcaMethods class
		/// </summary>
		public override RuleTargets AvailableTargets
		{
			get { return AVAILABLE_TARGETS; }
		}
		
		#endregion
		
		#region Violation / Fix descriptions
		
		/// <summary>
		/// Gets descrition of the rule violation
		/// </summary>
		public override string ViolationDescription
		{
			get
			{
				if (this.Element != null)
				{
					IMethodInfo thisMethod = this.Element as IMethodInfo;
					if (thisMethod != null && thisMethod.Parent != null
					    && thisMethod.Parent.Project != null && _callerMethod != null)
					{
						// Arguments are the checked method's display name, its project name, and
						// the called method's display name.
						return GetSecurityRulesViolationDescription(
							thisMethod.DisplayName, 
							thisMethod.Parent.Project.Name, 
							_callerMethod.DisplayName);
					}
				}
				return string.Empty;
			}
		}
		
		/// <summary>
		/// Gets description what will be corrected
		/// </summary>
		public override string CorrectDescription
		{
			get
			{
				if (this.Element != null)
				{
					IMethodInfo thisMethod = this.Element as IMethodInfo;
					if (thisMethod != null && thisMethod.Parent != null
					    && thisMethod.Parent.Project != null && _callerMethod != null)
					{
						// Fix text 0 names both projects and matches the two-option list; text 1
						// names only the checking project when the called method's project is
						// unknown, matching the remove-only list.
						if (_callerMethod.Parent != null && _callerMethod.Parent.Project != null)
						{
							return GetSecurityRulesFixDescription(0, thisMethod.Parent.Project.Name, 
							                                      _callerMethod.Parent.Project.Name);
						}
						else
						{
							return GetSecurityRulesFixDescription(1, thisMethod.Parent.Project.Name);
						}
					}
				}
				return string.Empty;
			}
		}
		
		#endregion

		#endregion
		
		#region Private helper methods
		
		/// <summary>
		/// Corrects violation of the rule.
		/// </summary>
		/// <param name="correctionOptionIndex">index of the selected correction option</param>
		/// <returns>True, if correction is successful</returns>
		public override bool Correct(int correctionOptionIndex)
		{
			// The base correction runs first, before the rule-specific edit.
			base.Correct(correctionOptionIndex);
			switch (correctionOptionIndex)
			{
				// Index 0 means adding the attribute only when the called method's project is
				// known; otherwise the list has just the remove entry at index 0, so it falls to
				// Correct_1. Example: a target with no Parent yields one option, and choosing 0
				// comments out the checking assembly's attribute.
				case 0: return (_callerMethod != null && _callerMethod.Parent != null && _callerMethod.Parent.Project != null)
					? this.Correct_0(this.Element) : this.Correct_1(this.Element);
				case 1: return this.Correct_1(this.Element);
			}
			// Any other index does nothing and reports failure.
			return false;
		}
		
		/// <summary>
		/// Gets AllowPartiallyTrustedCallersAttribute attribute of a type info
		/// </summary>
		/// <param name="typeInfo">Extracted type info. Could be null.</param>
		/// <returns>AptcaAttribute instance</returns>
		private static IAttributeInfo GetAptcaAttribute(ITypeInfo typeInfo)
		{
			// A null type, project or assembly info at any step gives null, which callers treat as
			// no attribute; the name match uses the project's case sensitivity.
			if (typeInfo != null)
			{
				IProjectInfo project = typeInfo.Project;
				if (project != null)
				{
					IAssemblyInfo assembly = project.AssemblyInfo;
					if (assembly != null)
					{
						return RuleUtilities.GetAttribute(assembly,
						                                  "System.Security.AllowPartiallyTrustedCallersAttribute",
						                                  project.CaseSensitive);
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// Checks identifier to APTCA link demand
		/// </summary>
		/// <param name="identifier">An identifier to check</param>
		private bool IsAptcaMethodCall(
			TalreLio.CodeObjectModel.Reflection.IIdentifier identifier, 
			TalreLio.CodeObjectModel.Reflection.IExpression expression,
			TalreLio.CodeObjectModel.Reflection.IMember expressionMember)
		{
			// Defaults to C#; only a Visual Basic project of the referencing member switches the
			// language passed to each candidate check.
			ProjectLanguage projectLanguage = ProjectLanguage.CSharp;
			if (expressionMember != null && expressionMember.ProjectFile != null
			    && expressionMember.ProjectFile.Project != null
			    && expressionMember.ProjectFile.Project.Language == ProjectLanguage.VisualBasic)
			{
				projectLanguage = ProjectLanguage.VisualBasic;
			}
			
			// The expression's type is the class the identifier is resolved against; without it
			// nothing is resolved and false is returned with the field untouched.
			IType parentType = ExpressionCommonProxy.GetExpressionType(expression);
			if (parentType != null)
			{
				// ResolveIdentifierDefinition(identifier, expression, explicitResolution)
				// returns:
				// IMethod:            if the identifier is being resolved to one method
				// IMethodCollection:  if the identifier is being resolved to
				//                     overloaded methods
				// array of objects:   if the identifier is being resolved to `Parent' bese class and
				//                     to interface members
				// null:               otherwise
				object result = RuleUtilities.ResolveIdentifierDefinition(
					identifier, expression, parentType as IClassBase, true);
				IMethod method;
				if (result != null)
				{
					method = result as IMethod;
					if (method != null)
					{
						if (this.IsAptcaMethodCall(method, parentType, expressionMember, projectLanguage))
						{
							return true;
						}
					}

					else
					{
						// For overloads, one passing candidate is enough, so a call counts as
						// allowed if any overload with that name is permitted.
						MethodCollection methodCollection = result as MethodCollection;
						if (methodCollection != null)
						{
							for (int methodCollectionInd = methodCollection.Count, i = 0; i < methodCollectionInd; i++ )
							{
								method = methodCollection[i];
								if (this.IsAptcaMethodCall(method, parentType, expressionMember, projectLanguage) == true)
								{
									return true;
								}
							}
						}
						else
						{
							// Base-class and interface matches arrive as a list whose items are
							// single methods or overload collections, each checked the same way.
							ArrayList arrayList = result as ArrayList;
							if (arrayList != null)
							{
								for (int counter = arrayList.Count, i = 0; i < counter; i++ )
								{
									method = arrayList[i] as IMethod;
									if (method != null)
									{
										if (this.IsAptcaMethodCall(
											method, parentType, expressionMember, projectLanguage) == true)
										{
											return true;
										}
									}
									else
									{
										methodCollection = arrayList[i] as MethodCollection;
										if (methodCollection != null)
										{
											for (
												int methodCollectionInd = methodCollection.Count, j = 0;
												j < methodCollectionInd; j++ )
											{
												method = methodCollection[j];
												if (this.IsAptcaMethodCall(
													method, parentType, expressionMember, projectLanguage) == true)
												{
													return true;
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
			// False with the field set means every candidate failed, and the field then holds the
			// last candidate checked.
			return false;
		}
		
		/// <summary>
		/// Checks identifier to APTCA link demand
		/// </summary>		
		private bool IsAptcaMethodCall(
			TalreLio.CodeObjectModel.Reflection.IMethod method,
			TalreLio.CodeObjectModel.Reflection.IType parentType,
			TalreLio.CodeObjectModel.Reflection.IMember expressionMember,
			TalreLio.CodeObjectModel.Reflection.ProjectLanguage language)
		{
			// check overload method is platform method (.NET).
			if ((method.Parent != null) &&
			    ((method.Parent is ISystemClass || method.Parent is ISystemClassStub))) //is it .Net system class
			{
				// Calls into .NET classes or stubs count as allowed and leave the field unchanged.
				return true; // report no APTCA violations
			}
			// Recorded before the project tests, so every false result from here leaves this
			// target for the descriptions.
			_callerMethod = CodeElementInfoFactory.GetMethodInfo(method);
			//Check APTCA for caller assembly
			if (method != null && method.ProjectFile != null &&
			    expressionMember != null && expressionMember.ProjectFile != null)
			{
				TalreLio.CodeObjectModel.Reflection.IProject callerProject = method.ProjectFile.Project;
				TalreLio.CodeObjectModel.Reflection.IProject thisProject = expressionMember.ProjectFile.Project;
				if (callerProject != null && thisProject != null)
				{
					// A call within the same project crosses no assembly boundary and is allowed.
					if (callerProject == thisProject)
					{
						return true;
					}
					ITypeInfo callerTypeInfo = CodeElementInfoFactory.GetTypeInfo(method.Parent);
					if (callerTypeInfo != null)
					{
						// Otherwise the call is allowed only if the called type's assembly carries
						// the attribute.
						IAttributeInfo aptcaAttribute = GetAptcaAttribute(callerTypeInfo);
						if (aptcaAttribute != null)
						{
							return true;
						}
					}
				}
			}
			// Reached when the attribute is missing or either project or project file is unknown.
			return false;
		}
		
		#endregion
	}
}
