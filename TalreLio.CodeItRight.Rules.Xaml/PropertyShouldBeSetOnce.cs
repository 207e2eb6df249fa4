/*
 * Flags a XAML project file when an element sets the same property twice, either by repeating an
 * attribute or by adding a property element whose member is already set. Check gets the parsed tag
 * list for the file and runs EnumerateMembers on each tag. EnumerateMembers fills a fresh name set
 * from the tag's attributes through EnumerateAttributes, adds its direct property-element
 * children, and recurses into descendants. The first duplicate is stored in one of two fields,
 * with the attribute field taking precedence. Those fields then drive the displayed element, the
 * option text and both descriptions, so those members only have values after Check has returned
 * true.
 */
namespace TalreLio.CodeItRight.Rules.Xaml
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using TalreLio.CodeItRight.Sdk;
	using TalreLio.CodeItRight.Sdk.Core.Rules;
	using TalreLio.CodeItRight.Sdk.Core.Reflection;
	using TalreLio.CodeItRight.Sdk.Rules;
	using TalreLio.CodeItRight.Sdk.Utils;
	using TalreLio.Core.Services;
	using TalreLio.CodeObjectModel.Reflection;

	[Serializable]
	[CategoryAttribute("TalreLio.Xaml")]
	[FxCopMapping("Microsoft.Xaml", new string[] { "MSX1000:PropertiesCanOnlyBeSetOnce" })]
	[ModificationDate("10/16/2012")]
	public class PropertyShouldBeSetOnce : TalreLioXamlRuleBase
	{
		#region Constants and Variables
		
		private const string TITLE = "Property should be set once";
		private const SeverityLevel SEVERITY = SeverityLevel.Warning;
		private const RuleScopes SCOPES = (RuleScopes)1417215;
		private const RuleTargets AVAILABLE_TARGETS = RuleTargets.ProjectFiles;
		
		// Holds either the tag that owns a duplicate attribute or the duplicated property element
		// itself; every Check resets it.
		private IXamlTagInfo _propertyTagInfo;
		// Set only when the duplicate is an attribute; when it is non-null, its name wins over the
		// tag's name in every message this class builds.
		private IXamlTagAttributeInfo _propertyAttributeInfo;
		
		#endregion

		#region Properties

		public override string[] AutoCorrectionOptions
		{
			get
			{
				IProjectFileInfo projectFileInfo = Element as IProjectFileInfo;
				
				if (projectFileInfo != null)
				{	
					string propertyName = (_propertyAttributeInfo != null ? _propertyAttributeInfo.Name : _propertyTagInfo.Name);
					
					// The single option names the duplicated member, e.g. "Set 'Height' property
					// only once" for a repeated Height attribute.
					string[] options = { string.Format(CultureInfo.InvariantCulture, "Set '{0}' property only once", propertyName) };
					
					return options;
				}
				
				return new string[0];
			}
		}

		public override bool CanCorrect
		{ 
			get 
			{ 
				// The getter reports false whatever value is given to the setter, which only
				// forwards that value to the base class.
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
			// Clearing both fields first keeps a result from an earlier element out of this one's
			// messages.
			_propertyTagInfo = null;
			_propertyAttributeInfo = null;
			
			IProjectFileInfo projectFileInfo = element as IProjectFileInfo;
			
			if (projectFileInfo != null && projectFileInfo.Project != null)
			{
				if (!ReservedKeywords.IsXamlExtension(Path.GetExtension(projectFileInfo.FullName)))
				{
					return false;
				}
				
				IParserService parserService = ServiceManager.Services.GetService(typeof(IParserService)) as IParserService;
				
				if (parserService != null)
				{
					ICompilationUnit unit = parserService.GetCompilationUnitFromProjectFileName(projectFileInfo.Project.Name, projectFileInfo.FullName);
					
					if (unit != null)
					{
						TagCollection tags = unit.ServerTags;
						
						if (tags != null)
						{
							int count = tags.Count;
							
							// Each tag is tried as the root of its own scan, and EnumerateMembers
							// also descends into children, so a nested tag can be scanned more
							// than once; the first duplicate found ends the check.
							for (int i = 0; i < count; i ++)
							{
								IXamlTag tag = tags[i] as IXamlTag;
								
								if (tag != null)
								{
									if (EnumerateMembers(tags, i, projectFileInfo))
									{
										// The attribute is displayed in preference because, when
										// it is set, _propertyTagInfo only holds the tag that owns
										// it.
										if (_propertyAttributeInfo != null)
										{
											SetDisplayedElement(_propertyAttributeInfo);
										}
										else
										{
											SetDisplayedElement(_propertyTagInfo);
										}
										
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
		
		public PropertyShouldBeSetOnce()
		{
			Title = TITLE;
			Severity = SEVERITY;
			// Targets comes from the AvailableTargets override, which returns ProjectFiles.
			Targets = AvailableTargets;
			Scopes = SCOPES;
			Languages = Languages.Xaml;
		}

		public override string ID { get { return "XA00005"; } }
		public override RuleTargets AvailableTargets { get { return AVAILABLE_TARGETS; } }
		
		public override string ViolationDescription
		{
			get 
			{
				IProjectFileInfo file = this.Element as IProjectFileInfo;
				
				if (file != null)
				{
					// The resource text receives the file name as {0} and the duplicated member
					// name as {1}; two string arguments bind to the params overload, which takes
					// no index.
					return GetXamlRulesViolationDescription(file.Name, (_propertyAttributeInfo != null ? _propertyAttributeInfo.Name : _propertyTagInfo.Name));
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
					return GetXamlRulesFixDescription((_propertyAttributeInfo != null ? _propertyAttributeInfo.Name : _propertyTagInfo.Name));
				}
				
				return string.Empty;
			}
		}
		
		public override bool Correct(int correctionOptionIndex)
		{
			base.Correct(correctionOptionIndex);
			
			return false;
		}
		
		// Works on a flat tag list in which children follow their parent with a greater Depth;
		// returns true after recording the first duplicate found at or below the tag at index.
		private bool EnumerateMembers(TalreLio.CodeObjectModel.Reflection.TagCollection tags, int index, IProjectFileInfo projectFileInfo)
		{
			// A new set per tag, so names are only compared among members of the same element.
			IDictionary<string, IXamlTag> uniqueProperties = new Dictionary<string, IXamlTag>(); 
			IXamlTag tag = tags[index] as IXamlTag;
			
			// Attributes are added first, so for Height="10" followed by <Window.Height>, the
			// property element is the one reported.
			if (EnumerateAttributes(tag.Namespace, tag.Attributes, projectFileInfo, uniqueProperties, false))
			{
				_propertyTagInfo = CodeElementInfoFactory.GetXamlTagInfo(tag, CodeElementFactory.GetProjectFile(projectFileInfo));
				
				return true;
			}
			else
			{
				if (tag.Type == TagType.Open_Close)
				{
					return false;
				}
			}
			
			int tagCount = tags.Count;
			int currentDepth = tag.Depth;
			++ index;
			
			// Walks forward until the list ends, a tag that is not IXamlTag appears, or a tag at
			// the parent's depth or shallower marks the end of its content.
			for (IXamlTag xamlTag = index < tagCount ? tags[index] as IXamlTag : default(IXamlTag); xamlTag != null && xamlTag.Depth > currentDepth; xamlTag = ++index < tagCount ? tags[index] as IXamlTag : default(IXamlTag))
			{
				if (xamlTag.Type == TagType.Close)
				{
					continue;
				}
				
				// Only direct children can be property elements of this tag; deeper tags are
				// handled by the recursive call below.
				if (xamlTag.Depth == currentDepth + 1)
				{
					// The name of the child tag
					string childTagName = xamlTag.Name;
					
					// The unique name composed of the tag name and the element name like <Window.Height>
					string uniqueMemberName = GetUniqueMemberName(xamlTag);
					
					if (!uniqueProperties.ContainsKey(uniqueMemberName))
					{
						// Registers only names of the form Owner.Member, where Owner is this tag's
						// name and something follows the dot: under Grid, "Grid.RowDefinitions" is
						// added but "Button" and "Border.Child" are not.
						if (childTagName.IndexOf('.') > 0 && childTagName.Length > tag.Name.Length + 1 && childTagName.StartsWith(tag.Name + "."))
						{
							uniqueProperties.Add(uniqueMemberName, xamlTag);
						}
					}
					else
					{
						_propertyTagInfo = CodeElementInfoFactory.GetXamlTagInfo(xamlTag, CodeElementFactory.GetProjectFile(projectFileInfo));
						
						return true;
					}
				}

				// Each descendant, at any depth, gets its own scan with its own name set, and a
				// duplicate anywhere below ends the search.
				if (EnumerateMembers(tags, index, projectFileInfo))
				{
					return true;
				}
			}
			
			return false;
		}
		
		// Checks attributes in namespace ns against the shared name set and records the first
		// repeat; when onlyAttachedProperties is true, only dotted names are considered.
		private bool EnumerateAttributes(string ns, TagAttributeCollection tagAttributes, IProjectFileInfo projectFileInfo, IDictionary<string, IXamlTag> uniqueProperties, bool onlyAttachedProperties)
		{
			if (tagAttributes != null)
			{
				int count = tagAttributes.Count;
				
				for (int i = 0; i < count; i ++)
				{
					IXamlTagAttribute tagAttribute = tagAttributes[i] as IXamlTagAttribute;
						
					if (tagAttribute != null && tagAttribute.Namespace == ns)
					{
						if (!onlyAttachedProperties || (onlyAttachedProperties && tagAttribute.Name.IndexOf('.') >= 0))
						{
							string uniqueMemberName = GetUniqueMemberName(tagAttribute);
														
							if (!uniqueProperties.ContainsKey(uniqueMemberName))
							{
								// Stores the owning tag so that attributes and property elements
								// share one set keyed by member name.
								uniqueProperties.Add(uniqueMemberName, tagAttribute.Parent as IXamlTag);
							}
							else
							{
								_propertyAttributeInfo = CodeElementInfoFactory.GetXamlTagAttributeInfo(tagAttribute, CodeElementFactory.GetProjectFile(projectFileInfo));
								
								return true;
							}
						}
					}
				}
			}
			
			return false;
		}
		
		// Dotted names stay as written, plain names gain the parent's name, and a parentless tag
		// "Window" becomes "Window.Window"; a prefix adds "prefix:" in front.
		private string GetUniqueMemberName(IXamlTag tag)
		{
			string xamlBody = tag.Name.IndexOf('.') > 0 ? tag.Name : (tag.Parent != null ? tag.Parent.Name : tag.Name) + "." + tag.Name;
			
			string uniqueMemberName = (tag.Prefix != null && tag.Prefix.Length > 0 ? tag.Prefix + ":" : string.Empty) + xamlBody;
			
			return uniqueMemberName;
		}
		
		private string GetUniqueMemberName(IXamlTagAttribute tagAttribute)
		{
			// Width on Button gives "Button.Width" and an attached Grid.Row stays "Grid.Row",
			// which lets an attribute collide with the matching property element.
			string xamlBody = (tagAttribute.Name.IndexOf('.') > 0 ? tagAttribute.Name : tagAttribute.Parent.Name + "." + tagAttribute.Name);
			
			string uniqueMemberName = (tagAttribute.Prefix != null && tagAttribute.Prefix.Length > 0 ? tagAttribute.Prefix + ":" : string.Empty) + xamlBody;
			
			return uniqueMemberName;
		}
		
		#endregion
	}
}
