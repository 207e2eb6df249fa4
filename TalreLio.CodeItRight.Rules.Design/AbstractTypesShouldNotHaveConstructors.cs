using System;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Design
{
	/// <summary>
	/// Represents a rule that can be used to check if abstract types does not have constructors.
	/// </summary>
	[Serializable]
	[ModificationDate("10/22/2010")]
	[FxCopMapping("Microsoft.Design", new[] { "CA1012:AbstractTypesShouldNotHaveConstructors" })]
	[Category("TalreLio.Design")]
	public class AbstractTypesShouldNotHaveConstructors : TalreLioDesignRuleBase
	{
		/// <summary>
		/// Represents the title of the current rule.
		/// </summary>
		private const string TITLE = "Abstract types should not have public constructors";

		/// <summary>
		/// Represents the severity of the current rule.
		/// </summary>
		private const SeverityLevel SEVERITY = SeverityLevel.Information;

		/// <summary>
		/// Represents the element comparison scope of the current rule.
		/// </summary>
		private const RuleScopes SCOPES = RuleScopes.AtClassLevel;

		/// <summary>
		/// Represents the available targets that the current rule can support.
		/// </summary>
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.AllTypes;

		/// <summary>
		/// Initializes a new instance of <see cref="AbstractTypesShouldNotHaveConstructors"/> class.
		/// </summary>
		public AbstractTypesShouldNotHaveConstructors() : base()
		{
			Title = TITLE;
			Severity = SEVERITY;
			Targets = AvailableTargets;
			Scopes = AbstractTypesShouldNotHaveConstructors.SCOPES;
		}

		/// <summary>
		/// Gets a string that uniquely identifies this rule.
		/// </summary>
		/// <returns> A string that uniquely identifies this rule.</returns>
		public override string ID
		{
			get { return "DE00001"; }
		}

		/// <summary>
		/// Determines which elements can be corrected by the given rule.
		/// </summary>
		/// <returns>The targets that the rule can correct.</returns>
		public override RuleTargets AvailableTargets
		{
			get { return RuleTargets.AllTypes; }
		}

		/// <summary>
		/// Gets the rule violation description.
		/// </summary>
		public override string ViolationDescription
		{
			get
			{
				if (Element != null)
				{
					// Only type elements get a description; anything else, or a type with no
					// project file, yields an empty string.
					var typeInfo = Element as ITypeInfo;
					if (typeInfo != null)
					{
						var fileInfos = typeInfo.GetProjectFiles();
						if (fileInfos != null && fileInfos.Length > 0)
							return GetDesignRulesViolationDescription(typeInfo.FullyQualifiedName,
								AmbienceProxy.ConvertModifiers(fileInfos[0], MemberInfoModifiers.Abstract));
					}
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Gets the description of what the correction will do if it is applied.
		/// </summary>
		public override string CorrectDescription
		{
			get
			{
				if (Element != null)
				{
					var typeInfo = Element as ITypeInfo;
					if (typeInfo != null)
					{
						var fileInfos = typeInfo.GetProjectFiles();
						if (fileInfos != null && fileInfos.Length > 0)
							return GetDesignRulesFixDescription(AmbienceProxy.ConvertModifiers(fileInfos[0],
								MemberInfoModifiers.Protected), AmbienceProxy.ConvertModifiers(fileInfos[0],
									MemberInfoModifiers.Abstract), typeInfo.FullyQualifiedName);
					}
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Gets the correction options that can appear when a rule violation has been detected.
		/// </summary>
		public override string[] AutoCorrectionOptions
		{
			get
			{
				var classInfo = Element as IClassInfo;
				if (classInfo != null)
				{
					var fileInfos = classInfo.GetProjectFiles();
					if (fileInfos != null && fileInfos.Length > 0)
					{
						// The order of these options must match the case indexes in Correct: 0
						// makes the constructors protected, 1 removes abstract.
						return new[]
						       	{
						       		"Change the constructor(s) modifier to " +
						       		AmbienceProxy.ConvertModifiers(fileInfos[0], MemberInfoModifiers.Protected),
						       		"Remove " + AmbienceProxy.ConvertModifiers(fileInfos[0], MemberInfoModifiers.Abstract) +
						       		" modifier for the type"
						       	};
					}
				}
				return new string[] { };
			}
		}

		/// <summary>
		/// Executes the rule.
		/// </summary>
		/// <param name="element">The code element that is checked if violates the rule.</param>
		/// <returns>true if the given code element does not violate the current rule, otherwise false.</returns>
		public override bool Check(IElementInfo element)
		{
			if (element != null)
			{
				// Returning true here marks a violation, which is the reverse of the documented
				// return value.
				var classInfo = element.ToClassInfo();
				if (classInfo != null && classInfo.IsAbstract)
				{
					var members = classInfo.GetMembers();
					if (members != null)
					{
						for (int i = 0, n = members.Length; i < n; i++)
						{
							var methodInfo = members[i] as IMethodInfo;
							// Static constructors are skipped because their accessibility cannot
							// be changed.
							if (methodInfo != null && methodInfo.IsPublic && methodInfo.IsConstructor && !methodInfo.IsStatic)
							{
								// The first public instance constructor is remembered as the
								// displayed element, and the search stops there.
								SetDisplayedElement(methodInfo);
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Corrects the rule violation.
		/// </summary>
		/// <param name="correctionOptionIndex">Index to the fix option that can be used when correction has been made.</param>
		/// <returns>true if the correction can be applied, otherwise false.</returns>
		public override bool Correct(int correctionOptionIndex)
		{
			// The base call runs before dispatch, so it happens even for an unknown option index.
			base.Correct(correctionOptionIndex);
			switch (correctionOptionIndex)
			{
				case 0:
					// Element is converted again here, so a non-class element reaches the fix as
					// null and raises CirCorrectException.
					return Correct_0(Element.ToClassInfo());
				case 1:
					return Correct_1(Element.ToClassInfo());
				default:
					return false;
			}
		}

		/// <summary>
		/// Corrects the rule violation (alternative 1)
		/// </summary>
		/// <param name="classInfo">The type that violates the current rule.</param>
		/// <returns>true if the correction could be applied, otherwise false.</returns>
		private static bool Correct_0(IClassInfo classInfo)
		{
			if (classInfo == null)
			{
				throw new CirCorrectException("Internal error - Type is not specified.");
			}
			var fileInfos = classInfo.GetProjectFiles();
			if (fileInfos != null && fileInfos.Length > 0)
			{
				if (!classInfo.IsAbstract)
				{
					throw new CirCorrectException(string.Format("The type \"{0}\" not marked as {1}.",
						classInfo.FullyQualifiedName, AmbienceProxy.ConvertModifiers(fileInfos[0], MemberInfoModifiers.Abstract)));
				}
				var members = classInfo.GetMembers();
				if (members != null)
				{
					for (int i = 0, n = members.Length; i < n; i++)
					{
						var methodInfo = members[i] as IMethodInfo;
						// Only the first public constructor found is changed; any others stay
						// public and the type may still be flagged when checked again.
						if (methodInfo != null && methodInfo.IsPublic && methodInfo.IsConstructor)
						{
							// This check runs only once a public constructor is found, so a sealed
							// type with none just returns false.
							if (classInfo.IsSealed)
							{
								throw new CirCorrectException(string.Format("The type \"{0}\" is marked as {1}.",
									classInfo.FullyQualifiedName,
									AmbienceProxy.ConvertModifiers(fileInfos[0], MemberInfoModifiers.Sealed)));
							}
							var newModifiers = methodInfo.Modifiers;
							// Replaces the existing accessibility flags with protected while
							// keeping the other modifiers.
							RuleUtilities.SetAccessibilityModifiers(ref newModifiers, MemberInfoModifiers.Protected);
							methodInfo.SetModifier(newModifiers);
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Corrects the rule violation (alternative 2)
		/// </summary>
		/// <param name="classInfo">The type that violates the current rule.</param>
		/// <returns>true if the correction could be applied, otherwise false.</returns>
		private static bool Correct_1(IClassInfo classInfo)
		{
         if (classInfo == null)
			{
				throw new CirCorrectException("Internal error - Type is not specified.");
			}
			var fileInfos = classInfo.GetProjectFiles();
			if (fileInfos != null && fileInfos.Length > 0)
			{
				if (!classInfo.IsAbstract)
				{
					throw new CirCorrectException(string.Format("The type \"{0}\" not marked as {1}.",
						classInfo.FullyQualifiedName, AmbienceProxy.ConvertModifiers(fileInfos[0], MemberInfoModifiers.Abstract)));
				}
				var members = classInfo.GetMembers();
				if (members != null)
				{
					for (int i = 0, n = members.Length; i < n; i++)
					{
						IMemberInfo memberInfo = members[i];
						// A type that still has abstract members must stay abstract, so the whole
						// fix stops at the first abstract member.
						if (memberInfo.IsAbstract)
						{
							throw new CirCorrectException("Type modifier cannot be removed as it has abstract member(s).");
						}
					}
				}
				// XOR clears the flag only because IsAbstract was confirmed above; on a type that
				// is not abstract it would set the flag.
				classInfo.SetModifier(classInfo.Modifiers ^ MemberInfoModifiers.Abstract);
				return true;
			}
			return false;
		}
	}
}
