namespace TalreLio.CodeItRight.Rules.Performance
{
	using System;
	using TalreLio.CodeItRight.Sdk;
	using TalreLio.CodeItRight.Sdk.Core;
	using TalreLio.CodeItRight.Sdk.Core.Reflection;
	using TalreLio.CodeItRight.Sdk.Core.Rules;
	using TalreLio.CodeItRight.Sdk.Utils;
	using TalreLio.CodeObjectModel.Reflection;
	
	/// <summary>
	/// From "Microsoft.Performance" namespace: "CA1819 : Properties should not return arrays"
	/// </summary>
	[Serializable]
	[FxCopMapping("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
	[Category("TalreLio.Performance")]
	[ModificationDateAttribute("01/20/2010")]
	public class PropertiesShouldNotReturnArrays : TalreLioPerformanceRuleBase {
		
		private const string TITLE					= "Properties should not return arrays";
		private const SeverityLevel SEVERITY		= SeverityLevel.Warning;
		private const RuleScopes SCOPES				= RuleScopes.AllCodeItActions;
		private const string CATEGORY				= "Performance";
		private const RuleTargets AVAILABLE_TARGETS	= RuleTargets.Property;
		
		/// <summary>
		/// Ctor
		/// </summary>
		public PropertiesShouldNotReturnArrays() {
			
			Title		= TITLE;
			Severity	= SEVERITY;
			Targets		= AvailableTargets;
			Scopes		= SCOPES;
		}
		
		/// <summary>
		/// Rule ID.
		/// </summary>
		public override string ID {
			get { return "PE00005"; }
		}
		/// <summary>
		/// Gets a flag indicating the available targets.
		/// </summary>
		public override RuleTargets AvailableTargets {
			get { return AVAILABLE_TARGETS; }
		}
		
		/// <summary>
		/// Determines whether the element violates this rule.
		/// </summary>
		/// <param name="element">The current element.</param>
		/// <returns>True if target code element violates this rule, otherwise returns false.</returns>
		public override bool Check(IElementInfo element) {
			
			IPropertyInfo property = element as IPropertyInfo;
			// Abstract, virtual and override properties are skipped because their signature is
			// fixed by, or shared with, other types in the hierarchy, so converting one alone
			// would break that contract.
			if ((property != null) && (property.IsAbstract == false) && (property.IsOverride == false) && (property.IsVirtual == false)) {
				
				// A property with neither accessor has nothing to convert, so it is never
				// reported.
				if ((property.CanGet == false) && (property.CanSet == false)) return false;
				
				IReturnTypeInfo returnType = property.ReturnType;
				
				if ((returnType != null) && (returnType.IsArray == true)) {
					
					// Parent can be null, so the ITask check runs only when a declaring type is
					// known.
					if (property.Parent != null) {
						
						// Construction rule: do not report MSBuild tasks (implements 'Microsoft.Build.Framework.ITask').
						if (property.Parent.IsImplementsInterface("Microsoft.Build.Framework.ITask") == true) return false;
					}
					
					// XmlSerialization rule: do not report property with XmlElement, XmlAttribute... attribute.
					if (HasXmlSerializationAttribute(property) == true) return false;
					
					// Override rule: don't report overridden members
					if(RuleUtilities.IsMemberOverride(property) == true) return false;
					
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Gets an array containing the text of the auto correction options.
		/// </summary>
		public override string[] AutoCorrectionOptions {
			
			get {
				
				IPropertyInfo property = Element as IPropertyInfo;
				
				if (property != null) {
					
					// Exactly one option is offered, and its index 0 is the only value Correct
					// handles.
					return new string[] {"Convert \"" + property.Name + "\" property to getter and/or setter method."};
				}
				
				return new string[0];
			}
		}
		
		/// <summary>
		/// Gets the rule violation description.
		/// </summary>
		public override string ViolationDescription {
			
			get {
				
				if (Element != null) {
					
					IPropertyInfo propertyInfo = Element as IPropertyInfo;
					
					// The description needs the property, parent type and return type names, so a
					// missing parent or return type yields an empty string.
					if ((propertyInfo != null) && (propertyInfo.Parent != null) && (propertyInfo.ReturnType != null)) {
						
						object[] arguments = new object[] {propertyInfo.Name, propertyInfo.Parent.Name, propertyInfo.ReturnType.Name};
						
						return GetPerformanceRulesViolationDescription(arguments);
					}
				}
				
				return string.Empty;
			}
		}
		
		/// <summary>
		/// Gets the description of the correction.
		/// </summary>
		public override string CorrectDescription {
			
			get {
				
				if (Element != null) {
					
					IPropertyInfo propertyInfo = Element as IPropertyInfo;
					
					if (propertyInfo != null) {
						
						object[] arguments = new object[] {propertyInfo.Name};
						
						return GetPerformanceRulesFixDescription(arguments);
					}
				}
				
				return string.Empty;
			}
		}
		
		/// <summary>
		/// Corrects the code violation of the specified correction option index.
		/// </summary>
		/// <param name="correctionOptionIndex">An integer indicating one of the values available in AutoCorrectionOptions.</param>
		/// <returns>True if the code violation is corrected, false otherwise.</returns>
		public override bool Correct(int correctionOptionIndex) {
			
			base.Correct(correctionOptionIndex);
			
			switch (correctionOptionIndex) {
				case 0: return Correct_0(Element);
			}
			
			return false;
		}
		
		/// <summary>
		/// After conversion the property no longer exists, so the new getter is looked up first and
		/// the setter only if no getter is found, so that the displayed element moves to a method
		/// that does exist.
		/// </summary>
		private bool Correct_0(IElementInfo elementInfo) {
			
			IPropertyInfo property = elementInfo as IPropertyInfo;
			
			if (property != null) {
				
				property.ConvertToMethods();
				
				ITypeMembersInfo parentTypeInfo = property.Parent as ITypeMembersInfo;
				
				if (parentTypeInfo != null) {
					
					// The lookup assumes ConvertToMethods names the methods "Get" and "Set" plus
					// the property name, for example "GetItems" and "SetItems" for a property
					// named Items.
					IMemberInfo[] methodInfoArray = parentTypeInfo.SearchMember("Get" + property.Name);
					
					if ((methodInfoArray == null) || (methodInfoArray.Length == 0)) {
						
						methodInfoArray = parentTypeInfo.SearchMember("Set" + property.Name);
					}
					
					if ((methodInfoArray != null) && (methodInfoArray.Length > 0)) {
						
						SetDisplayedElement(methodInfoArray[0]);
						
						return true;
					}
				}
			}
			
			// Returns false when the conversion ran but neither method could be found, even though
			// the source has already been changed.
			return false;
		}
		
		/// <summary>
		/// Returns true if any attribute on the property resolves to a type in the System.Xml or
		/// System.Xml.Serialization namespace, matching with or without case as the project
		/// language does.
		/// </summary>
		private static bool HasXmlSerializationAttribute(IPropertyInfo propertyInfo) {
			
			bool caseSensitive = propertyInfo.CaseSensitive;
			
			IAttributeSectionInfo[] attributeSectionInfoArray = propertyInfo.GetAttributes();
			
			if (attributeSectionInfoArray != null) {
				
				ITypeInfo parentTypeInfo = propertyInfo.Parent;
				
				for (int i = 0, length = attributeSectionInfoArray.Length; i < length; i++) {
					
					IAttributeSectionInfo attributeSectionInfo = attributeSectionInfoArray[i];
					
					INamespaceDeclaration namespaceDeclaration = null;
					
					// The declaring type is resolved again for every attribute section, because
					// each section may come from a different project file, for example one part of
					// a partial type.
					IType IType = CodeElementFactory.GetType(parentTypeInfo);
					
					if (
						(IType != null) &&
						(IType.TypeDeclarations != null) &&
						(IType.TypeDeclarations.Count > 0)
						) {
						
						// The declaration is picked by the section's file path so that attribute
						// names resolve against the using directives of that file.
						ITypeDeclaration ITypeDeclaration = IType.TypeDeclarations[attributeSectionInfo.ProjectFile.FullName];
						
						if (ITypeDeclaration != null) {
							
							namespaceDeclaration = ITypeDeclaration.NamespaceDeclaration;
						}
					}
					IAttributeInfo[] attributeInfoArray = attributeSectionInfo.GetAttributes();
					
					if (attributeInfoArray != null) {
						
						for (int j = 0, length2 = attributeInfoArray.Length; j < length2; j++) {
							
							IAttributeInfo attributeInfo = attributeInfoArray[j];
							
							// namespaceDeclaration stays null when no declaration matches the
							// file, and GetCurrentAttributeType then returns null.
							IType attributeCodeElement = GetCurrentAttributeType(namespaceDeclaration, attributeInfo.Name, caseSensitive);
							if (attributeCodeElement != null) {
								
								INamespace attributeTypeNamespace = attributeCodeElement.Namespace;
								
								// Only those two exact namespaces count; a sub-namespace such as
								// System.Xml.Schema does not match.
								if (String.Compare(attributeTypeNamespace.FullyQualifiedName, "System.Xml", (caseSensitive) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0) {
									return true;
								} else if (String.Compare(attributeTypeNamespace.FullyQualifiedName, "System.Xml.Serialization", (caseSensitive) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0) {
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
		/// An attribute may be written with or without its "Attribute" suffix, so the short name is
		/// tried first and then the suffixed one, for example XmlElement and then
		/// XmlElementAttribute.
		/// </summary>
		private static IType GetCurrentAttributeType(INamespaceDeclaration namespaceDeclaration, string attributeName, bool isCaseSensitive) {
			
			if (namespaceDeclaration == null) return null;
			
			IType IType = namespaceDeclaration.SearchType(attributeName, true, isCaseSensitive, false);
			
			if (IType == null) {
				
				IType = namespaceDeclaration.SearchType(string.Format("{0}Attribute", attributeName), true, isCaseSensitive, false);
			}
			
			return IType;
		}
	}
}
