using System;
using System.Diagnostics.CodeAnalysis;

using System.Globalization;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Performance
{
	/// <summary>
	/// Rule for object performance:
	/// - use literals where appropriate
	/// </summary>
	[Serializable]
	[Category("TalreLio.Performance")]
	[FxCopMapping("Microsoft.Performance", new string[] { "CA1802:UseLiteralsWhereAppropriate" })]
	[ModificationDate("10/22/2010")]
	public class UseConstantsWhereAppropriate : TalreLioPerformanceRuleBase
	{
		#region Constants

		// Title, severity, targets and scopes are pushed into the base rule by the constructor.
		// Only field definitions are offered to this rule.
		private const string TITLE              = "Use constants where appropriate";
		private const SeverityLevel SEVERITY    = SeverityLevel.Warning;
		private const RuleScopes SCOPES         = RuleScopes.TypeInternals;
		private const string CATEGORY           = "Performance";
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.FieldDefinition;

		#endregion

		#region Fields

		// Written only when Check returns true. It carries the choice over to
		// AutoCorrectionOptions, which reads it later for the same element.
		private CorrectOptions _options;

		#endregion

		#region Properties

		/// <summary>
		/// Update IRule.AutoCorrectionOptions: initialize if already initialized
		/// </summary>
		public override string[] AutoCorrectionOptions
		{
			// A correction option is offered only when the field has an initializer and Check
			// cleared it for a modifier change. Otherwise the rule is marked as not correctable
			// and only a hint is shown.
			get
			{
				IFieldInfo fieldInfo = Element as IFieldInfo;
				if (fieldInfo != null)
				{
					IProjectFileInfo projectFileInfo = fieldInfo.ProjectFile;
					if (projectFileInfo != null)
					{
						if ((fieldInfo.InitExpression != null) && (_options == CorrectOptions.ChangeModifier))
						{
							return new string[]
							{
								string.Format(CultureInfo.InvariantCulture, "Replace the {0} and {1} modifiers with the {2} modifier",
								                AmbienceProxy.ConvertModifiers(projectFileInfo, MemberInfoModifiers.Static),
								                AmbienceProxy.ConvertModifiers(projectFileInfo, MemberInfoModifiers.Readonly),
								                AmbienceProxy.ConvertModifiers(projectFileInfo, MemberInfoModifiers.Const))
							};
						}
						else
						{
							// Fields with attributes, or without an initializer, must stay
							// readonly, so no automatic change is offered.
							_canCorrect = false;
							return new string[] {"see description..."};
						}
					}
				}
				// Returned when the current element is not a field or has no project file; this
				// means no options at all.
				return new string[0];
			}
		}

		#endregion

		#region Methods
		/// <summary>
		/// See if the object meets this rule. 
		/// </summary>
		/// <param name="element">Object that is checked.</param>
		/// <returns><b>true</b> if the object meets the requirements, or <b>false</b> otherwise.</returns>
		public override bool Check(IElementInfo element)
		{
			IFieldInfo fieldInfo = element as IFieldInfo;
			if (fieldInfo != null)
			{
				// Only fields that are both static and readonly are candidates. Correct_0 depends
				// on both bits being set.
				if (fieldInfo.IsStatic && fieldInfo.IsReadonly)
				{
					IReturnTypeInfo returnTypeInfo = fieldInfo.ReturnType;
					if (returnTypeInfo != null)
					{
						// Arrays are skipped because an array value cannot be written as a
						// constant.
						if (returnTypeInfo.IsArray == false)
						{
							CorrectOptions correctOption = CorrectOptions.ChangeModifier;

							// if field has attributes it must remain 'readonly'
							IAttributeSectionInfo[] attributeSectionInfos = fieldInfo.GetAttributes();
							if (attributeSectionInfos != null)
							{
								if (attributeSectionInfos.Length > 0)
								{
									// Any attribute section, even one, keeps the field flagged but
									// blocks the modifier change.
									correctOption = CorrectOptions.DoNotChangeModifier;
								}
							}

							// A field with no initializer is never reported, since a constant
							// needs a value.
							IExpression fieldInitExpression = RuleUtilities.GetFieldInitExpression(fieldInfo);
							if (fieldInitExpression != null)
							{
								// verify that the expression can be priorly computed 
								// (i.e. placed on the right-side of the const declaration),
								// which isn't so when dealing with identifiers that reference other 
								// non-constant field or variables, anonymous methods, etc.
								if (IsComputableAtCompileTime(fieldInitExpression))
								{
									// fine tune the message that is output to the console
									_options = correctOption;
									// Returning true marks a violation.
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Replaces the static and readonly modifiers of the field with the const modifier.
		/// </summary>
		private bool Correct_0(IElementInfo elementInfo)
		{
			// Uses the rule's current Element; the elementInfo argument is not read.
			IFieldInfo fieldInfo = Element as IFieldInfo;
			if ((fieldInfo != null) && (fieldInfo.InitExpression != null))
			{
				MemberInfoModifiers modifiers = fieldInfo.Modifiers;
				// XOR clears Static and Readonly only because Check guarantees both are set. On a
				// field lacking either bit it would set that bit instead.
				modifiers ^= MemberInfoModifiers.Static;
				modifiers ^= MemberInfoModifiers.Readonly;
				modifiers |= MemberInfoModifiers.Const;
				fieldInfo.SetModifier(modifiers);
				return true;
			}
			return false;
		}

		// Walks the expression tree. It returns false as soon as an identifier resolves to
		// something that is not a constant. Null input, an empty identifier list, or identifiers
		// that do not resolve all count as computable. For example, "A + 1" where A is a const
		// gives true, while a reference to a non-const field gives false.
		private bool IsComputableAtCompileTime(IExpression expression)
		{
			// secure processing
			if (expression != null)
			{
				IdentifierCollection identifierCollection = expression.Identifiers;
				if (identifierCollection != null)
				{
					int collectionCount = identifierCollection.Count;
					if (collectionCount > 0)
					{
						// Without a resolved expression type, the identifiers are not checked, but
						// inner expressions still are.
						IType expressionType = ExpressionCommonProxy.GetExpressionType(expression);
						if (expressionType != null)
						{
							for (int index = 0; index < collectionCount; ++index)
							{
								IIdentifier identifier = identifierCollection[index];
								if (identifier != null)
								{
									object identifierDefinition = 
										RuleUtilities.ResolveIdentifierDefinition(identifier, 
										                                          expression, 
										                                          expressionType as IClassBase, 
										                                          true);
									if (identifierDefinition != null)
									{
										IConstant expressionConst = identifierDefinition as IConstant;
										if (expressionConst == null)
										{
											// ok, exits now, there's no priori computation possible
											return false;
										}
									}
								}
							}
						}
					}
					
					// inner expressions must be processed too
					if (expression.InnerExpressions != null)
					{
						int expressionCollectionCount = expression.InnerExpressions.Count;
						for (int index = 0; index < expressionCollectionCount; ++index)
						{
							IExpression innerExpression = expression.InnerExpressions[index];
							if (innerExpression != null)
							{
								if (IsComputableAtCompileTime(innerExpression) == false)
								{
									return false;
								}
							}
						}
					}
				}
			}
			return true;
		}

		#endregion

		#region Constructor

		// The constructor copies the rule metadata into the base class. Targets comes from the
		// AvailableTargets override.
		public UseConstantsWhereAppropriate()
			: base()
		{
			Title = TITLE;
			Severity = SEVERITY;
			Targets = AvailableTargets;
			Scopes = SCOPES;
		}

		#endregion

		#region TalreLioRuleBase Implementation

		/// <summary>
		/// Gets a value indicating the unique ID of the rule.
		/// </summary>
		public override string ID
		{
			get
			{
				// A stable rule identifier; changing it detaches the rule from existing settings
				// and reports.
				return "PE00009";
			}
		}

		/// <summary>
		/// Gets a value indicating the <see cref="TalreLio.CodeItRight.Sdk.Core.Rules.RuleTargets"/> that this rule handles.
		/// </summary>
		public override RuleTargets AvailableTargets
		{
			get
			{
				return AVAILABLE_TARGETS;
			}
		}

		/// <summary>
		/// Allows the user to get a short description specifying the object that violates a rule.
		/// For example, for the ClassNaming rule it will write: "Bad class name 'GClass'"
		/// </summary>
		public override string ViolationDescription
		{
			get
			{
				if (Element != null)
				{
					IFieldInfo fieldInfo = Element as IFieldInfo;
					if (fieldInfo != null)
					{
						IProjectFileInfo projectFileInfo = fieldInfo.ProjectFile;
						if (projectFileInfo != null)
						{
							// The modifier names come from the project file, so they read in the
							// project's language.
							return GetPerformanceRulesViolationDescription(fieldInfo.Name, 
							                                               AmbienceProxy.ConvertModifiers(projectFileInfo, MemberInfoModifiers.Static),
							                                               AmbienceProxy.ConvertModifiers(projectFileInfo, MemberInfoModifiers.Readonly));
						}
					}
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Gets a short description telling the end-user about how the object is corrected.
		/// </summary>
		public override string CorrectDescription
		{
			get
			{
				if (Element != null)
				{
					IFieldInfo fieldInfo = Element as IFieldInfo;
					if (fieldInfo != null)
					{
						IProjectFileInfo projectFileInfo = fieldInfo.ProjectFile;
						if (projectFileInfo != null)
						{
							return GetPerformanceRulesFixDescription(AmbienceProxy.ConvertModifiers(projectFileInfo, MemberInfoModifiers.Static),
							                                         AmbienceProxy.ConvertModifiers(projectFileInfo, MemberInfoModifiers.Readonly),
							                                         AmbienceProxy.ConvertModifiers(projectFileInfo, MemberInfoModifiers.Const));
						}
					}
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Performs the actual object code correction.
		/// </summary>
		/// <param name="correctionOptionIndex">Indicates the number of the user selected option via IRule.AutoCorrectionOptions.</param>
		/// <returns><b>true</b> if the object was corrected, or <b>false</b> if no correction was needed.</returns>
		public override bool Correct(int correctionOptionIndex)
		{
			// The base call runs first for every index, even unsupported ones.
			base.Correct(correctionOptionIndex);
			switch (correctionOptionIndex)
			{
				// replace 'static readonly' with 'const'
				case 0: return Correct_0(Element);
			}
			// Any index other than 0 is a no-op that returns false.
			return false;
		}

		private enum CorrectOptions
		{
			ChangeModifier,
			DoNotChangeModifier
		}
		#endregion
	}
}
