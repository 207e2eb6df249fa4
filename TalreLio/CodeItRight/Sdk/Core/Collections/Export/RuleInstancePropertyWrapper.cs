/*
 * Stores one rule setting as Name and Value text elements for XML export. The parameterless
 * constructor exists for XmlSerializer.
 */
namespace TalreLio.CodeItRight.Sdk.Core.Collections.Export
{
   using System.Xml.Serialization;
   [System.Xml.Serialization.XmlRoot("RuleInstanceProperty")]
   public sealed class RuleInstancePropertyWrapper
   {
      [System.Xml.Serialization.XmlElement("Name")]
      public string Name;
      [System.Xml.Serialization.XmlElement("Value")]
      public string Value;
      public RuleInstancePropertyWrapper()
      {
      }
      public RuleInstancePropertyWrapper(string name, object value)
      {
         Name = name;
         // A null value becomes an empty string, so a Value element is still written. Other values
         // are stored as their ToString text.
         if (value != null)
         {
            Value = value.ToString();
            return;
         }
         Value = string.Empty;
      }
   }
}
