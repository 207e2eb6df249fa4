using System;
using System.Globalization;
using System.IO;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Design
{
	/// <summary>
	/// Represents a rule that can be used to check if the assemblies have valid (signed) strong names.
	/// </summary>
	[Serializable]
	[FxCopMapping("Microsoft.Design", new[] { "CA2210:AssembliesShouldHaveValidStrongNames" })]
	[ModificationDate("06/24/2016")]
	[Category("TalreLio.Design")]
   public class AssembliesShouldHaveValidStrongNames : TalreLioDesignRuleBase
	{
		/// <summary>
		/// Represents the title of the current rule.
		/// </summary>
		private const string TITLE = "Assemblies should have valid strong names";

		/// <summary>
		/// Represents the severity of the current rule.
		/// </summary>
		private const SeverityLevel SEVERITY = SeverityLevel.Error;

		/// <summary>
		/// Represents the element comparison scope of the current rule.
		/// </summary>
		private const RuleScopes SCOPES = RuleScopes.FileLevel;

		/// <summary>
		/// Represents the available targets that the current rule can support.
		/// </summary>
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Project;

		/// <summary>
		/// Initializes a new instance of <see cref="AssembliesShouldHaveValidStrongNames"/> class.
		/// </summary>
		public AssembliesShouldHaveValidStrongNames() : base()
		{
			Title = TITLE;
			Severity = SEVERITY;
			Targets = AvailableTargets;
			Scopes = AssembliesShouldHaveValidStrongNames.SCOPES;
		}

		/// <summary>
		/// Gets a string that uniquely identifies this rule.
		/// </summary>
		/// <returns> A string that uniquely identifies this rule.</returns>
		public override string ID
		{
			get { return "DE00016"; }
		}


		/// <summary>
		/// Determines which elements can be corrected by the given rule.
		/// </summary>
		/// <returns>The targets that the rule can correct.</returns>
		public override RuleTargets AvailableTargets
		{
			get { return RuleTargets.Project; }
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
					var projectInfo = Element as IProjectInfo;
					if (projectInfo != null)
					{
						var assemblyInfo = projectInfo.AssemblyInfo;
						if (assemblyInfo != null)
							return GetDesignRulesViolationDescription(assemblyInfo.Name);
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
					var projectInfo = Element as IProjectInfo;
					if (projectInfo != null)
					{
						var assemblyInfo = projectInfo.AssemblyInfo;
						if (assemblyInfo != null)
						{
							// An existing key file is offered only when the project file exists on
							// disk and the project names a key file.
							if (projectInfo.FileName != null && System.IO.File.Exists(projectInfo.FileName))
							{
								string keyFile = projectInfo.AssemblyOriginatorKeyFile;
								if (keyFile != null && keyFile.Length > 0)
								{
									return GetDesignRulesFixDescription(2, keyFile, assemblyInfo.Name);
								}
							}
							// Index 3 is the create-a-key text and index 2 the use-existing-key
							// text, matching the choice made above.
							return GetDesignRulesFixDescription(3, assemblyInfo.Name);
						}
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
				var projectInfo = Element as IProjectInfo;
				if (projectInfo != null)
				{
					var assemblyInfo = projectInfo.AssemblyInfo;
					if (assemblyInfo != null)
					{
						if (projectInfo.FileName != null && System.IO.File.Exists(projectInfo.FileName))
						{
							string keyFile = projectInfo.AssemblyOriginatorKeyFile;
							// A relative key path is first tested against the working directory,
							// then against the project's folder.
							if (keyFile != null && keyFile.Length > 0 && !System.IO.File.Exists(keyFile))
							{
								// For example project C:\p\a.csproj and key "k.snk" give
								// C:\p\k.snk.
								keyFile = Path.Combine(Path.GetDirectoryName(projectInfo.FileName), keyFile);
								if (keyFile == null || keyFile.Length == 0 || !System.IO.File.Exists(keyFile))
								{
									keyFile = null;
								}
							}
							if (keyFile != null && keyFile.Length > 0)
							{
								return new[]
								{
									string.Format(CultureInfo.InvariantCulture,
										"Use existing \"{0}\" key file for signing the assembly \"{1}\" with a strong name", keyFile,
										assemblyInfo.Name)
								};
							}
						}
						// With no usable key file, the single option is to create one, still at
						// index 0.
						return new[]
						{
							string.Format(CultureInfo.InvariantCulture,
								"Create a key file and sign the assembly \"{0}\" with a strong name using " +
								"System.Reflection.AssemblyKeyFileAttribute", assemblyInfo.Name)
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
			var projectInfo = element as IProjectInfo;
			if (projectInfo != null)
			{
				// ASP.NET and .NET Core projects are never reported by this rule.
				if (RuleUtilities.IsAspProject(projectInfo)) return false;
				if (RuleUtilities.IsDotNetCoreProject(projectInfo)) return false;
				bool hasStrongName = projectInfo.HasStrongName;
				if (!hasStrongName)
				{
					// Unsigned projects that declare InternalsVisibleTo are not reported.
					var internalsVisibleAttribute = RuleUtilities.HasAttribute(projectInfo,
						"System.Runtime.CompilerServices.InternalsVisibleToAttribute", projectInfo.CaseSensitive);
					if (internalsVisibleAttribute) return false;
					// A violation is reported only when every referenced assembly or project is
					// signed, because signing would fail against an unsigned reference.
					var check = !projectInfo.ReferencedAtLeastOneUnsignedAssemblyOrProject;
					_canCorrect = false;
					return check;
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
			base.Correct(correctionOptionIndex);
			switch (correctionOptionIndex)
			{
				case 0:
					// Both option texts sit at index 0, so Correct_0 handles both the existing-key
					// case and the create-key case.
					return Correct_0(Element);
				default:
					return false;
			}
		}

		/// <summary>
		/// Corrects the rule violation (alternative 1)
		/// </summary>
		/// <param name="elementInfo">The element that violates the current rule.</param>
		/// <returns>true if the correction could be applied, otherwise false.</returns>
		private bool Correct_0(IElementInfo elementInfo)
		{
			var projectInfo = elementInfo as IProjectInfo;
			if (projectInfo != null)
			{
				var assemblyInfo = projectInfo.AssemblyInfo;
				if (assemblyInfo != null)
				{
					string keyFile = projectInfo.AssemblyOriginatorKeyFile;
					if (keyFile != null && keyFile.Length > 0 && !System.IO.File.Exists(keyFile))
					{
						// Resolves a relative key path in the same way as AutoCorrectionOptions,
						// so the file used matches the option the user saw.
						keyFile = Path.Combine(Path.GetDirectoryName(projectInfo.FileName), keyFile);
						if (keyFile == null || keyFile.Length == 0 || !System.IO.File.Exists(keyFile))
						{
							keyFile = null;
						}
					}
					if (keyFile == null || keyFile.Length == 0)
						keyFile = Path.Combine(Path.GetDirectoryName(projectInfo.FileName), assemblyInfo.Name) + ".snk";
					assemblyInfo.Sign(keyFile);
					// After signing, any AssemblyKeyFileAttribute is commented out in the source
					// rather than removed.
					var attributeInfo = RuleUtilities.GetAttribute(assemblyInfo, "System.Reflection.AssemblyKeyFileAttribute",
						projectInfo.CaseSensitive);
					if (attributeInfo != null)
						attributeInfo.Comment();
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns true if the attribute is valid.
		/// </summary>
		/// <param name="attributeInfo">The attribute to check.</param>
		/// <returns>false if the first argument of the attribute is empty, otherwise true.</returns>
		private bool IsValid(IAttributeInfo attributeInfo)
		{
			if (attributeInfo != null)
			{
				string valueExp = attributeInfo.GetArgumentText(0);
				// An empty verbatim or regular string literal counts as no value, the same as
				// blank text.
				if (valueExp == null || valueExp.Trim().Length == 0 || valueExp == "\"\"" || valueExp == "@\"\"")
				{
					return false;
				}
			}
			return true;
		}
	}
}
