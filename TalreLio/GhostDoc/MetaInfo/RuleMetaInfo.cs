using TalreLio.LorvoLor;
using System;
using System.ComponentModel;

namespace TalreLio.GhostDoc.MetaInfo {
	/// <summary>
	///		Meta information about a rule
	/// </summary>
	public class RuleMetaInfo {
		/// <summary>
		/// Never reassigned after construction; every other field is filled once by CollectMetaInfo
		/// from the type's attributes.
		/// </summary>
		private readonly Type m_typRule;
		private RuleCategory m_eCategory;
		private Multiplicity m_eMultiplicity;
		private string m_strDisplayText;
		private string m_strDescription;
		private string m_strIcon;
		private Guid m_objSingleInstanceID;

		/// <summary>
		///		Collects the meta info for the given type
		/// </summary>
		/// <remarks>
		///		Sets the member variables of the meta info class by calling the attributes
		///		provided by the type.
		/// </remarks>
		/// <param name="ruleType">
		///		The type of the rule that is to be examined
		/// </param>
		/// <exception cref="RuleDefinitionException">
		///		Raised if a rule type has an invalid definition
		/// </exception>
		private void CollectMetaInfo(Type ruleType) {

			// Get the display text from the rule attribute
			RuleAttribute[] attributes = ruleType.GetCustomAttributes(typeof(RuleAttribute), true) as RuleAttribute[];
			// Attributes are read with inherit set to true, so a rule subclass without its own
			// attribute takes the base class's value; only the first attribute found is used.
			if (attributes != null && attributes.Length>0) {
				m_strDisplayText = attributes[0].DisplayText;
			} else {
				// An empty string rather than null keeps the DisplayText comparison in
				// RuleMetaInfoComparer from failing on a rule without a display text.
				m_strDisplayText = String.Empty;
			}

			// Get the description
			DescriptionAttribute[] descriptionAttributes =
				ruleType.GetCustomAttributes(typeof(DescriptionAttribute), true) as DescriptionAttribute[];
			if(descriptionAttributes != null && descriptionAttributes.Length > 0) {
				m_strDescription = descriptionAttributes[0].Description;
			} else {
				m_strDescription = String.Empty;
			}

			// Get the icon
			IconAttribute[] iconAttributes =
				ruleType.GetCustomAttributes(typeof(IconAttribute), true) as IconAttribute[];
			if(iconAttributes != null && iconAttributes.Length>0) {
				// Without an Icon attribute the icon stays null, not empty, unlike display text
				// and description.
				m_strIcon = iconAttributes[0].Name;
			}

			// Get multiplicity (SingleInstance or MultipleInstances) and ID (for single instance rules)
			SingleInstanceAttribute[] singleInstanceAttributes =
				ruleType.GetCustomAttributes(typeof(SingleInstanceAttribute), true) as SingleInstanceAttribute[];
			
			// SingleInstance is checked first, so a type carrying both multiplicity attributes
			// counts as a single instance rule.
			if(singleInstanceAttributes != null && singleInstanceAttributes.Length>0) {
				m_eMultiplicity = Multiplicity.SingleInstance;
				m_objSingleInstanceID = singleInstanceAttributes[0].ID;
			} else {
				MultipleInstancesAttribute[] multipleInstancesAttributes = 
					ruleType.GetCustomAttributes(typeof(MultipleInstancesAttribute), true) as MultipleInstancesAttribute[];

				if(multipleInstancesAttributes != null && multipleInstancesAttributes.Length > 0) {
					m_eMultiplicity = Multiplicity.MultipleInstances;
				} else {
					// Every rule type must declare one of the two multiplicity attributes;
					// construction of the meta info fails otherwise.
					throw new RuleDefinitionException(ruleType, "Neither SingleInstance nor MultipleInstances specified.");
				}
			}

			// Get the rule category
			RuleCategoryAttribute[] categoryAttributes =
				ruleType.GetCustomAttributes(typeof(RuleCategoryAttribute), true) as RuleCategoryAttribute[];
			
			if(categoryAttributes != null && categoryAttributes.Length > 0) {
				// Without a category attribute the category keeps the enum's default value, so
				// such rules are filed under that category.
				m_eCategory = categoryAttributes[0].RuleCategory;
			}

			// There might be no attribute for class filters or class rules with unknown category, for example.
			//
			// We could throw here but then we would have to use a lot of attributes that are sometimes only
			// used in *very* rare situations.
		}

		/// <summary>
		///		The type that is described by this meta info object
		/// </summary>
		public Type Type {
			get {
				return m_typRule;
			}
		}

		/// <summary>
		///		The multiplicity of the rule (SingleInstance, MultipleInstances)
		/// </summary>
		public Multiplicity Multiplicity {
			get {
				return m_eMultiplicity;
			}
		}

		/// <summary>
		///		The category this rule belongs to
		/// </summary>
		public RuleCategory Category {
			get {
				return m_eCategory;
			}
		}

		/// <summary>
		///		The display text of this rule
		/// </summary>
		public string DisplayText {
			get {
				return m_strDisplayText;
			}
		}

		/// <summary>
		///		The description for this rule
		/// </summary>
		public string Description {
			get {
				return m_strDescription;
			}
		}

		/// <summary>
		///		The icon for this rule
		/// </summary>
		public string Icon {
			get {
				return m_strIcon;
			}
		}

		/// <summary>
		///		Gets an ID for an instance of the associated rule
		/// </summary>
		/// <remarks>
		///		If Multiplicity = SingleInstance, the same ID will always be returned. Otherwise
		///		a new ID is created on demand.
		/// </remarks>
		/// <returns>
		///		An ID for an instance of the associated rule
		/// </returns>
		public Guid GetID() {
			// A single instance rule always yields the same ID from its attribute, so two
			// instances of it compare as the same rule; other rules get a fresh ID per call.
			if(m_eMultiplicity == Multiplicity.SingleInstance) {
				return m_objSingleInstanceID;
			}

			return Guid.NewGuid();
		}

		/// <summary>
		///		Initializes a new instance of the RuleMetaInfo class for the given rule type
		/// </summary>
		/// <param name="ruleType">
		///		The type of the represented rule
		/// </param>
		public RuleMetaInfo(Type ruleType) {
			m_typRule = ruleType;
			CollectMetaInfo(ruleType);
		}
	}
}
