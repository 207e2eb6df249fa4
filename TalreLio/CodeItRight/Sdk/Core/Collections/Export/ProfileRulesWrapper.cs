/*
 * Builds the XML export form of a rule profile: a CodeItRightProfile element carrying a Version
 * attribute and one Profile child. The constructor wraps each rule in the collection, in index
 * order, and stores the wrappers with the profile name and the current local time in that child.
 * The parameterless constructor exists for XmlSerializer.
 */
namespace TalreLio.CodeItRight.Sdk.Core.Collections.Export
{
   using System;
   using System.Xml.Serialization;
   using EnvDTE;
   [System.Xml.Serialization.XmlType("CodeItRightProfile", IncludeInSchema = false)]
   public sealed class ProfileRulesWrapper
   {
      [System.Xml.Serialization.XmlAttribute("Version")]
      public string _version = "1.0";
      [System.Xml.Serialization.XmlElement("Profile")]
      public RuleInstancesWrapper _ruleInstances = new RuleInstancesWrapper();
      public ProfileRulesWrapper()
      {
      }
      public ProfileRulesWrapper(string profileName, RulesCollection rules)
      {
         // With a null collection, the Profile child is still written, but it has no name, date or
         // rule entries.
         if (rules != null)
         {
            int count = rules . Count;
            ProfileRuleWrapper[] wrappers = new ProfileRuleWrapper[count];
            int index;
            for (index = 0; index < count; index++)
            {
               wrappers[index] = new ProfileRuleWrapper(rules[index]);
            }
            _ruleInstances . RuleInstances = wrappers;
            _ruleInstances . Profile = profileName;
            RuleInstancesWrapper instances = _ruleInstances;
            System.DateTime now = System.DateTime.Now;
            // The "G" format follows the current culture, so the same moment is written
            // differently on machines with different locales.
            instances.Date = now.ToString("G", System.Globalization.CultureInfo.CurrentCulture);
         }
      }
   }
}
