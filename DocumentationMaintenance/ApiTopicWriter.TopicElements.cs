/*
 * Writes XML fragments that describe API members for reflection-style topic files, reading every
 * symbol value through reflection accessors instead of typed properties. WriteApiDocument creates
 * an indented XmlWriter over a StringBuilder and wraps the type topic in an api element. Each
 * method goes through WriteMethodMember, which settles its help id and file naming and then calls
 * WriteContainers to write library, namespace, containing type, attributes and file elements. The
 * template and parameter helpers write constraint and parameter types through WriteTypeReference.
 * The Hashtable passed to WriteMethodMember is shared across calls and records names already used,
 * so overloads end up with distinct ids.
 */
using TalreLio.Core;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using System.Xml;
using System;
using System.Windows.Forms;
using System.Collections;
using TalreLio.Core.Utils;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace DocumentationMaintenance
{
  internal partial class ApiTopicWriter : AbstractService
  {
    /// <summary>
    /// Writes one template element per generic parameter, named from the symbol's Name, and nothing
    /// when constraints is null. The type and neutralNoNameSeperator arguments are not read here.
    /// </summary>
    private void WriteGenericTemplates(HelpFileNamingMethod type, IEnumerable constraints,
      XmlWriter writer, bool neutralNoNameSeperator)
    {
      if (constraints != null)
      {
        foreach (object genericParameterConstraint in constraints)
        {
          writer.WriteStartElement("template");
          writer.WriteAttributeString("name", (string)
            SymbolReflection.NameProperty().GetValue(
            genericParameterConstraint, null));

          IEnumerable interfaces = TypeParameterReflection.ConstraintTypesProperty()
            .GetValue(genericParameterConstraint, null) as IEnumerable;
          if (interfaces != null)
          {
            // Length is read by reflection, so the collection must expose a Length property. An
            // empty one writes no constrained element at all rather than an empty one.
            if ((int)ReflectionUtility.GetProperty("Length", interfaces) > 0)
            {
              writer.WriteStartElement("constrained");
              foreach (object interfaceName in interfaces)
              {
                writer.WriteStartElement("implements");

                WriteTypeReference(writer, interfaceName, true);

                writer.WriteEndElement();
              }
              writer.WriteEndElement();
            }
          }

          writer.WriteEndElement();
        }
      }
    }

    /// <summary>
    /// Writes a parameters element only when the list is non-null and its Length is above zero, so
    /// parameterless members get no element.
    /// </summary>
    private void WriteParameters(HelpFileNamingMethod type,
      IEnumerable parameters, XmlWriter writer)
    {
      if (parameters != null)
      {
        if ((int)ReflectionUtility.GetProperty("Length", parameters) > 0)
        {
          writer.WriteStartElement("parameters");

          foreach (object parameter in parameters)
          {
            writer.WriteStartElement("parameter");

            writer.WriteAttributeString("name", (string)
              SymbolReflection.NameProperty().GetValue(parameter, null));

            // Only parameter symbols have a ref kind, a params flag and a type. Any other object
            // falls to the else branch and gets a fallback type reference.
            if (ParameterSymbolReflection.GetParameterSymbolType()
              .IsInstanceOfType(parameter))
            {
              // The ref kind is unboxed as a byte, so the boxed value must be exactly that type.
              // Values 1 and 2 both wrap the type in referenceTo, and only 2 adds the out
              // attribute.
              byte modifier = (byte)ParameterSymbolReflection.GetRefKind()
                .GetValue(parameter, null);

              // out parameters
              if (modifier == 2)
              {
                writer.WriteAttributeString("out", "true");
              }

              // parameter arrays (params)
              if ((bool)ParameterSymbolReflection.GetIsParams()
                .GetValue(parameter, null))
              {
                writer.WriteAttributeString("params", "true");
              }

              object objType = ParameterSymbolReflection.GetSymbolType()
                .GetValue(parameter, null);

              // With no type, the parameter element keeps only its name and any out or params
              // flags.
              if (objType != null)
              {
                if (modifier == 1 || modifier == 2)
                {
                  writer.WriteStartElement("referenceTo");
                }

                WriteTypeReference(writer, objType, true);

                if (modifier == 1 || modifier == 2)
                {
                  writer.WriteEndElement();
                }
              }
            }
            else
            {
              // unknown parameters -> replace with something
              // generic like System.Object
              writer.WriteStartElement("type");
              writer.WriteAttributeString("api", "T:System.object");
              writer.WriteAttributeString("ref", "true");
              writer.WriteEndElement();
            }

            writer.WriteEndElement();
          }
          writer.WriteEndElement();
        }
      }
    }

    /// <summary>
    /// The library kind starts from the project. A Library project, or an element for which
    /// HasElements is false, gives DynamicallyLinkedLibrary, and otherwise it is
    /// WindowsApplication. With no project, both the assembly name and the kind start empty.
    /// </summary>
    public virtual void WriteContainers(IProject project,
      HelpFileNamingMethod type, object element, XmlWriter writer,
      bool neutralNoNameSeperator, string helpId)
    {
      // containers
      writer.WriteStartElement("containers");
      writer.WriteStartElement("library");

      bool supportsApplicationtype = HasElements(element);
      string assemblyName = (project != null) ? project.Name : string.Empty;
      string kind = (project != null) ?
        (project.OutputType == ProjectOutputType.Library || !supportsApplicationtype ?
        "DynamicallyLinkedLibrary" : "WindowsApplication")
        : string.Empty;

      object assembly = SymbolReflection.ContainingAssemblyProperty()
        .GetValue(element, null);
      // The symbol's own containing assembly overrides the project name. Kind is forced to
      // DynamicallyLinkedLibrary only when HasElements is false, and otherwise the project-based
      // value stays.
      if (assembly != null)
      {
        assemblyName = (string)SymbolReflection.NameProperty()
          .GetValue(assembly, null);
        if (!supportsApplicationtype)
        {
          kind = "DynamicallyLinkedLibrary";
        }
      }

      writer.WriteAttributeString("assembly", assemblyName);
      writer.WriteAttributeString("module", assemblyName);
      writer.WriteAttributeString("kind", kind);
      writer.WriteEndElement();

      object obj = SymbolReflection.ContainingNamespaceProperty()
        .GetValue(element, null);
      if (obj != null)
      {
        writer.WriteStartElement("namespace");
        writer.WriteAttributeString("api", "N:" +
          BuildFullName(obj));
        writer.WriteEndElement();
      }

      // containing type?
      object parentObj = SymbolReflection.ContainingTypeProperty()
        .GetValue(element, null);
      // Only nested members have a containing type. The ref attribute records whether that type is
      // a value type.
      if (parentObj != null)
      {
        writer.WriteStartElement("type");
        writer.WriteAttributeString("api", "T:" +
          BuildFullName(parentObj));
        byte eType = (byte)TypeSymbolAccessor.TypeKindProperty()
          .GetValue(parentObj, null);
        if (eType == 10 || eType == 5) // struct or enum
        {
          writer.WriteAttributeString("ref", "false");
        }
        else
        {
          writer.WriteAttributeString(
          "ref", "true");
        }
        writer.WriteEndElement();
      }

      // Closes containers, so the attributes and file elements follow as its siblings rather than
      // children.
      writer.WriteEndElement();
      WriteAttributes(writer, element);
      writer.WriteStartElement("file");
      // MemberName naming uses the readable file name unless the path it would give under the
      // startup folder reaches 260 characters. In that case it falls back to the hash of helpId,
      // the same name HashedMemberName always uses.
      if (type == HelpFileNamingMethod.MemberName)
      {
        if (Path.Combine(Application.StartupPath,
          string.Format("TalreLio.GhostDoc`XX\\html\\{0}.htm",
          ReflectionUtility.GetReflectionFileName(helpId))).Length >= 260)
        {
          writer.WriteAttributeString("name",
            Math.Abs(helpId.GetHashCode()).ToString());
        }
        else
        {
          writer.WriteAttributeString("name",
            ReflectionUtility.GetReflectionFileName(helpId));
        }
      }
      else
      {
        // HashedMemberName naming always uses the hashed id as the file name, so two different ids can only
        // collide through their hash codes.
        writer.WriteAttributeString("name",
          Math.Abs(helpId.GetHashCode()).ToString());
      }
      writer.WriteEndElement();
    }

    /// <summary>
    /// Writes only System.SerializableAttribute. The attributes wrapper is opened on the first
    /// match, so members without it get no attributes element, and hasAttributes makes sure the
    /// wrapper is opened and closed once.
    /// </summary>
    private void WriteAttributes(XmlWriter writer, object objAttributes)
    {
      IEnumerable attributes = SymbolReflection.GetAttributesMethod()
        .Invoke(objAttributes, null) as IEnumerable;

      if (attributes != null)
      {
        bool hasAttributes = false;
        foreach (object attribute in attributes)
        {
          object attributeType = AttributeDataReflection
            .AttributeClassProperty.GetValue(attribute, null);

          if (attributeType != null)
          {
            // The match depends on the attribute type's ToString returning the fully qualified
            // name.
            if (string.Equals(attributeType.ToString(),
              "System.SerializableAttribute"))
            {
              if (!hasAttributes)
              {
                writer.WriteStartElement("attributes");
                hasAttributes = true;
              }

              writer.WriteStartElement("attribute");
              writer.WriteStartElement("type");
              writer.WriteAttributeString("api", "T:" +
                BuildFullName(attributeType));
              writer.WriteAttributeString("ref", "true");
              writer.WriteEndElement();
              writer.WriteEndElement();
            }
          }
        }

        if (hasAttributes)
        {
          writer.WriteEndElement(); // close element
        }
      }
    }

    /// <summary>
    /// Walks children recursively. Type symbols become element entries whose api is T: plus the
    /// full name with "::" turned into ".", so "A::B" is written as "T:A.B". Namespace-or-type
    /// children are descended into through their type members.
    /// </summary>
    private void WriteElements(XmlWriter writer, IEnumerable children)
    {
      if (children != null)
      {
        foreach (object child in children)
        {
          writer.WriteStartElement("element");
          Type type = child.GetType();
          if (TypeSymbolAccessor.TypeSymbolType().IsAssignableFrom(type))
          {
            string name = BuildFullName(child).Replace("::", ".");
            writer.WriteAttributeString("api", "T:" + name);
            writer.WriteEndElement();
          }

          // A child can be both a type symbol and a namespace-or-type, so its nested types are
          // listed right after it.
          if (NamespaceOrTypeReflection.NamespaceOrTypeType().IsInstanceOfType(child))
          {
            IEnumerable childChildren = NamespaceOrTypeReflection.GetTypeMembers()
              .Invoke(child, null) as IEnumerable;
            WriteElements(writer, childChildren);
          }
        }
      }
    }

    /// <summary>
    /// Builds the method's help id from its full name, keeps ids unique through hashMethodNames,
    /// and then writes its containers with that id.
    /// </summary>
    private void WriteMethodMember(Hashtable hashMethodNames,
      IProject project, HelpFileNamingMethod type, object method,
      XmlWriter writer, bool neutralNoNameSeperator)
    {
      string name = BuildFullName(method);

      if (type == HelpFileNamingMethod.MemberName)
      {
        // MemberName naming cuts the name at the parameter list, so overloads share one name and are told
        // apart below. A '(' at position 0 is left in place.
        if (name.IndexOf('(') > 0)
        {
          // For example, "N.T.Run(System.Int32)" becomes "N.T.Run".
          name = name.Substring(0, name.IndexOf('('));
        }
      }

      // The duplicate handling applies only to method symbols under MemberName naming. Other
      // members keep the name exactly as built.
      if (MethodSymbolAccessor.MethodSymbolType().IsInstanceOfType(method) && type == HelpFileNamingMethod.MemberName)
      {
        if (hashMethodNames != null)
        {
          // A name already taken gets EnsurePostFix applied until it is unused. The Add below
          // therefore never meets a duplicate key.
          if (hashMethodNames.ContainsKey(name))
          {
            // do not generate hashed names twice
            while (hashMethodNames.ContainsKey(name))
            {
              // EnsurePostFix must produce a different name each time, or this loop never ends.
              name = EnsurePostFix(name);
            }

            IPropertyService propService = (IPropertyService)ServiceManager.Services.
                    GetService(typeof(IPropertyService));
            // If the derived name grows past the configured length, this member switches to
            // HashedMemberName naming, which gives it a hashed file name instead.
            if (name.Length > propService.GetProperty(
              "UseHashedMethodNameIfExceeds",
              Constants.Property.HashedMethodNameDefaultLength))
            {
              // The switch changes naming only for this call's WriteContainers. The extended name
              // is still recorded below.
              type = HelpFileNamingMethod.HashedMemberName;
            }
          }
        }

        // Every method name written under MemberName naming is recorded, so the next overload with the
        // same name goes through the loop above.
        if (hashMethodNames != null)
        {
          hashMethodNames.Add(name, null);
        }
      }

      // The help id is "M:" plus the final name, and WriteContainers derives the file name from
      // it.
      WriteContainers(project, type, method,
        writer, neutralNoNameSeperator, "M:" + name);
    }

    /// <summary>
    /// Writes nothing when there are no methods and no external references. Otherwise it appends a
    /// newline and one api element holding the type topic to builder.
    /// </summary>
    private void WriteApiDocument(IProject project, HelpFileNamingMethod method,
      StringBuilder builder, string namespaceName, string typeName, object typeElement,
      List<object> methods, List<object> externalReferences, bool neutralNoNameSeperator)
    {
      if (methods.Count > 0 || externalReferences != null && externalReferences.Count > 0)
      {
        XmlWriterSettings setting = new XmlWriterSettings();
        setting.Indent = true;
        // Leaving out the XML declaration lets several api fragments be appended to the same
        // builder.
        setting.OmitXmlDeclaration = true;
        setting.NewLineOnAttributes = false;
        XmlWriter writer = XmlWriter.Create(builder, setting);
        try
        {
          // The newline is appended straight to builder before any element is written, so each api
          // fragment starts on its own line.
          builder.Append(Environment.NewLine);
          writer.WriteStartElement("api");

          WriteTypeTopic(project, method, writer, typeElement,
            namespaceName, typeName, methods, externalReferences, neutralNoNameSeperator);
          writer.WriteEndElement();
        }
        finally
        {
          // Closing the writer flushes the buffered XML into builder, and the finally block does
          // this even if WriteTypeTopic throws.
          if (writer != null)
          {
            writer.Close();
          }
        }
      }
    }
  }
}
