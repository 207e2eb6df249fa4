/*
 * Reports a XAML project file as a violation when the parser has marked its compilation unit as
 * having errors during compile. Check first filters by file extension, then fetches the unit
 * through the parser service and, on errors, stores the parser's validation message in a field
 * that ViolationDescription later formats with the file name. No automatic correction is made:
 * CanCorrect reads false and Correct returns false.
 */
namespace TalreLio.CodeItRight.Rules.Xaml
{
	using System;
	using System.IO;
	using TalreLio.CodeItRight.Sdk;
	using TalreLio.CodeItRight.Sdk.Core.Rules;
	using TalreLio.CodeItRight.Sdk.Core.Reflection;
	using TalreLio.CodeItRight.Sdk.Rules;
	using TalreLio.CodeItRight.Sdk.Utils;
	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.Core.Services;

	[Serializable]
	[ModificationDate("11/10/2011")]
	[CategoryAttribute("TalreLio.Xaml")]
	[FxCopMapping("Microsoft.Xaml", new string[] { "MSX1001:XamlValidation" })]
	public class XamlShouldBeWellFormed : TalreLioXamlRuleBase
	{
		#region Constants and Variables
		
		private const string TITLE = "Xaml should be well-formed";
		private const SeverityLevel SEVERITY = SeverityLevel.Warning;
		private const RuleScopes SCOPES = (RuleScopes)1417215;
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.ProjectFiles;
		// Written by Check only on a reported violation and read by ViolationDescription, so it is
		// meaningful only after Check has returned true.
		private string _errorMessage;
		
		#endregion

		#region Properties

		public override string[] AutoCorrectionOptions
		{
			get
			{
				IProjectFileInfo projectFileInfo = Element as IProjectFileInfo;
				
				if (projectFileInfo != null)
				{
					// The single option sends the user to the resolution text; an empty array is
					// returned when Element is not a project file.
					string[] options = { "Please check the resolution for the exact issue manually." };
					
					return options;
				}
				
				return new string[0];
			}
		}

		public override bool CanCorrect
		{ 
			get 
			{ 
				// The getter returns false whatever the setter stores in the base class.
				return false;
			} 
			set 
			{ 
				base.CanCorrect = value;
			} 
		}

		public override bool SkipOnCheckAll { get { return true; } }

		#endregion

		#region Implementation

		public override bool Check(IElementInfo element)
		{
			IProjectFileInfo projectFileInfo = element as IProjectFileInfo;
			
			if (projectFileInfo != null && projectFileInfo.Project != null)
			{
				// Files without a XAML extension end the check here, before any parser lookup.
				if (!ReservedKeywords.IsXamlExtension(Path.GetExtension(projectFileInfo.FullName)))
				{
					return false;
				}
				
				IParserService parserService = ServiceManager.Services.GetService(typeof(IParserService)) as IParserService;
				
				if (parserService != null)
				{
					// The unit is looked up by the owning project's name together with the file's
					// full path.
					ICompilationUnit unit = parserService.GetCompilationUnitFromProjectFileName(projectFileInfo.Project.Name, projectFileInfo.FullName);
					
					// Only files the parser flagged with errors are reported; the message comes
					// from the parser rather than from this rule.
					if (unit != null && unit.ErrorsDuringCompile)
					{
						IProjectFile projectFile = CodeElementFactory.GetProjectFile(projectFileInfo);
						TagCollection tags = unit.ServerTags;
						
						// Reads the content of each tag's region, but the returned value is not
						// used.
						for (int i = 0; i < tags.Count; i ++)
						{
							ITag tag = tags[i];
														
		                    FileUtilityService.GetProjectFileRegionContent(projectFile, tag.Region);
						}
											
						// Kept for ViolationDescription, which formats it together with the file
						// name.
						_errorMessage = unit.XamlValidationMessage;
						
						return true;
					}
				}
				
			}
			
			return false;
		}
		
		public XamlShouldBeWellFormed()
		{
			Title = TITLE;
			Severity = SEVERITY;
			// AvailableTargets returns the ProjectFiles constant, so the rule targets project
			// files.
			Targets = AvailableTargets;
			Scopes = SCOPES;
			Languages = Languages.Xaml;
		}

		public override string ID { get { return "XA00003"; } }
		public override RuleTargets AvailableTargets { get { return AVAILABLE_TARGETS; } }
		
		public override string ViolationDescription
		{
			get 
			{
				IProjectFileInfo file = this.Element as IProjectFileInfo;
				
				if (file != null)
				{
					return GetXamlRulesViolationDescription(file.Name, _errorMessage);
				}
				
				return string.Empty;
			}
		}
		
		public override string CorrectDescription
		{
			get 
			{
				IProjectFileInfo file = this.Element as IProjectFileInfo;
				
				if (file != null)
				{
					// Unlike the violation text, the fix text is built without the file name or
					// the message.
					return GetXamlRulesFixDescription();
				}
				
				return string.Empty;
			}
		}
		
		public override bool Correct(int correctionOptionIndex)
		{
			// The base implementation still runs, but false is returned, so no correction is
			// reported as applied.
			base.Correct(correctionOptionIndex);
			
			return false;
		}
		
		#endregion
	}
}
