/*
 * Holds the property name/value pairs for a rule instance. XmlSerializer writes each one as a
 * repeated RuleInstanceProperty child, with no wrapping element around the array.
 */
namespace TalreLio.CodeItRight.Sdk.Core.Collections.Export
{
   using System.Xml.Serialization;
   [System.Xml.Serialization.XmlRoot("RuleInstanceProperties")]
   public sealed class RuleInstancePropertiesWrapper
   {
      [System.Xml.Serialization.XmlElement("RuleInstanceProperty")]
      public RuleInstancePropertyWrapper[] RuleInstanceProperties;
      public RuleInstancePropertiesWrapper()
      {
      }
   }
}
