/*
 * Carries a profile's name and date as attributes and its rules as repeated RuleInstance children.
 * ProfileRulesWrapper fills it and serializes it as its Profile element.
 */
namespace TalreLio.CodeItRight.Sdk.Core.Collections.Export
{
   using System.Xml.Serialization;
   [System.Xml.Serialization.XmlRoot("Profile")]
   public sealed class RuleInstancesWrapper
   {
      [System.Xml.Serialization.XmlAttribute("name")]
      public string Profile;
      [System.Xml.Serialization.XmlAttribute("date")]
      public string Date;
      [System.Xml.Serialization.XmlElement("RuleInstance")]
      public ProfileRuleWrapper[] RuleInstances;
      public RuleInstancesWrapper()
      {
      }
   }
}
