/*
 * Builds the documentation id for an indexer property and writes its reflection metadata as XML.
 * ReflectionName joins "P:", the escaped parent type name, ".Item" and the parameter list. The two
 * writer methods emit the same sequence of child elements and then hand over to the base class.
 * They differ only in the attribute they write first: "api" when the member is shown as inherited,
 * "id" when it is declared on its own type. Both write an attribute before any child element, so
 * the caller must already have an element open.
 */
using System;
using System.Text;
using System.Xml;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
  internal abstract class IndexerPropertyBase : PropertyDeclarationBase, IIndexer, IPropertyBase,
    IScope, IRoutine, IParameters, ISelectAdapter, IImplementsIdentifiers
  {
    protected IndexerPropertyBase()
    {
    }

    /// <summary>
    /// Example: parent "N.C" with parameters whose reflection names are "System.Int32" and
    /// "System.String" gives "P:N.C.Item(System.Int32,System.String)", assuming escaping leaves the
    /// name unchanged. When there is no parent type, the id is built from just "P:Item".
    /// </summary>
    public override string ReflectionName
    {
      get
      {
        StringBuilder sb = new StringBuilder();
        if (parentType != null)
        {
          // The fully qualified name goes through EscapeReflectionTypeName before use, so the id uses
          // its output rather than the raw source name.
          sb.Append("P:" + DocReflectionUtility.EscapeReflectionTypeName(parentType.FullyQualifiedName) + ".Item");
        }
        else
        {
          sb.Append("P:Item");
        }
        // When the parameter list is null or empty, no parentheses are added, so a parameterless
        // result is just "P:N.C.Item".
        if (Parameters != null && Parameters.Count > 0)
        {
          sb.Append('(');
          for (int i = Parameters.Count, k = 0; k < i; k++)
          {
            IParameter parameter = Parameters[k];
            if (parameter != null)
            {
              sb.Append(parameter.ReflectionName);
              if (k < i - 1)
              {
                sb.Append(',');
              }
            }
          }
          sb.Append(')');
        }
        return sb.ToString();
      }
    }

    public override void WriteInheritedReflectionInfo(HelpFileNamingMethod method,
      XmlWriter writer)
    {
      // The inherited form keys the member by its id in an "api" attribute. XmlWriter needs
      // attributes written before the child elements that follow.
      writer.WriteAttributeString("api", ReflectionName);
      writer.WriteStartElement("topicdata");
      writer.WriteAttributeString("group", "api");
      writer.WriteEndElement();

      writer.WriteStartElement("apidata");
      writer.WriteAttributeString("name", "Item");
      writer.WriteAttributeString("group", "member");
      writer.WriteAttributeString("subgroup", "property");
      writer.WriteEndElement();

      writer.WriteStartElement("memberdata");
      // Visibility is the enum's ToString text of the modifiers, with no mapping applied.
      writer.WriteAttributeString("visibility", Modifiers.ToString());
      if (IsStatic)
      {
        writer.WriteAttributeString("static", "true");
      }
      writer.WriteAttributeString("default", "true");
      writer.WriteEndElement();

      writer.WriteStartElement("proceduredata");
      // A member of an interface counts as abstract even if its own modifiers do not say so. The
      // attribute is left out entirely rather than written as "false".
      if (IsAbstract || parentType is IInterface)
      {
        writer.WriteAttributeString("abstract", "true");
      }
      // Unlike "abstract", "virtual" is always written. ToString gives "True" or "False", and
      // ToLower turns that into "true" or "false".
      writer.WriteAttributeString("virtual", (IsVirtual ||
        parentType is IInterface).ToString().ToLower());
      writer.WriteEndElement();

      writer.WriteStartElement("propertydata");
      if (CanGet)
      {
        writer.WriteAttributeString("get", "true");
      }
      if (CanSet)
      {
        writer.WriteAttributeString("set", "true");
      }
      writer.WriteEndElement();

      // The accessor names are fixed as get_Item and set_Item, matching the "Item" member name
      // used in ReflectionName.
      if (CanGet)
      {
        writer.WriteStartElement("getter");
        writer.WriteAttributeString("name", "get_Item");
        writer.WriteEndElement();
      }

      if (CanSet)
      {
        writer.WriteStartElement("setter");
        writer.WriteAttributeString("name", "set_Item");
        writer.WriteEndElement();
      }

      if (Parameters != null)
      {
        Parameters.WriteReflectionInfo(writer);
      }

      if (ReturnType != null)
      {
        // The return type is compared by its fully qualified name, so a "returns" element is left
        // out only for System.Void.
        if (!ReturnType.FullyQualifiedName.Equals("System.Void"))
        {
          writer.WriteStartElement("returns");
          ReturnType.WriteReflectionInfo(writer, this, parentType as ITypeParameters, true);
          writer.WriteEndElement();
        }
      }

      // The base call comes last, so any elements the base adds follow the indexer-specific ones.
      base.WriteInheritedReflectionInfo(method, writer);
    }

    public override void WriteReflectionInfo(System.Collections.Hashtable fileNameHashtable,
      HelpFileNamingMethod method, XmlWriter writer)
    {
      // Same element sequence as the inherited form above, but the member is keyed by an "id"
      // attribute.
      writer.WriteAttributeString("id", ReflectionName);
      writer.WriteStartElement("topicdata");
      writer.WriteAttributeString("group", "api");
      writer.WriteEndElement();

      writer.WriteStartElement("apidata");
      writer.WriteAttributeString("name", "Item");
      writer.WriteAttributeString("group", "member");
      writer.WriteAttributeString("subgroup", "property");
      writer.WriteEndElement();

      writer.WriteStartElement("memberdata");
      writer.WriteAttributeString("visibility", Modifiers.ToString());
      if (IsStatic)
      {
        writer.WriteAttributeString("static", "true");
      }
      writer.WriteAttributeString("default", "true");
      writer.WriteEndElement();

      writer.WriteStartElement("proceduredata");
      if (IsAbstract || parentType is IInterface)
      {
        writer.WriteAttributeString("abstract", "true");
      }
      writer.WriteAttributeString("virtual", (IsVirtual ||
        parentType is IInterface).ToString().ToLower());
      writer.WriteEndElement();

      writer.WriteStartElement("propertydata");
      if (CanGet)
      {
        writer.WriteAttributeString("get", "true");
      }
      if (CanSet)
      {
        writer.WriteAttributeString("set", "true");
      }
      writer.WriteEndElement();

      if (CanGet)
      {
        writer.WriteStartElement("getter");
        writer.WriteAttributeString("name", "get_Item");
        writer.WriteEndElement();
      }

      if (CanSet)
      {
        writer.WriteStartElement("setter");
        writer.WriteAttributeString("name", "set_Item");
        writer.WriteEndElement();
      }

      if (Parameters != null)
      {
        Parameters.WriteReflectionInfo(writer);
      }

      if (ReturnType != null)
      {
        if (!ReturnType.FullyQualifiedName.Equals("System.Void"))
        {
          writer.WriteStartElement("returns");
          ReturnType.WriteReflectionInfo(writer, this, parentType as ITypeParameters, true);
          writer.WriteEndElement();
        }
      }
      // The base output is appended after the indexer-specific elements, mirroring the inherited
      // form.
      base.WriteReflectionInfo(fileNameHashtable, method, writer);
    }
  }
}
