/*
 * Models one method or constructor in the code model, built either from a reflection MethodBase or
 * from a BinaryReader stream, and written back out by Serialize2. The reflection constructor fills
 * the fully qualified name, modifier flags, parameters and return type. The binary constructor
 * reads fields in the same order Serialize2 writes them: name, modifiers, attribute count,
 * type-parameter count, member body, parameter count and then each parameter. Name and DisplayName
 * are worked out lazily from fullyQualifiedName and cached. GetMethodName relies on the "#ctor"
 * suffix that both constructors can store.
 */
namespace Parsing
{
  using System;
  using System.IO;
  using System.Reflection;

  using TalreLio.CodeObjectModel.Reflection;
  using TalreLio.Core.Services;

  /// <summary>Contains informations about a <see cref="MethodBase"/>.</summary>
  internal sealed class ReflectedMethod : CodeMethodBase
  {
    /// <summary>The name used for constructors.</summary>
    private const string ConstructorName = "#ctor";

    /// <summary>The cached name.</summary>
    private string name;

    /// <summary>The cached display name.</summary>
    private string displayName;

    /// <summary>Initializes a new instance of the <see cref="ReflectedMethod"/> class from a <see cref="MethodBase"/> instance.</summary>
    /// <param name="classNode">The class node instance that define the member.</param>
    /// <param name="member">The method.</param>
    public ReflectedMethod(IType classNode, MethodBase member)
    {
      // With a null member nothing is set, so Name later returns null.
      if (member != null)
      {
        string name = member.Name;

        // Reflection names constructors ".ctor" or ".cctor". Name splits on the last '.', so
        // "Widget..ctor" would become "ctor". Storing "#ctor" instead keeps the split right and
        // lets GetMethodName spot constructors.
        if (member is ConstructorInfo)
        {
          name = ConstructorName;
        }

        this.fullyQualifiedName = member.DeclaringType.FullName + "." + name;

        // Nested types report FullName with '+', so "Outer+Inner.Run" becomes "Outer.Inner.Run",
        // matching the dotted form that Name splits on.
        if (this.fullyQualifiedName.IndexOf('+') >= 0)
        {
          this.fullyQualifiedName = this.fullyQualifiedName.Replace("+", ".");
        }

        this.classNode = classNode;

        IProjectService parser = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
        this.projectFile = parser.CreateProjectFile();

        if (member.IsStatic)
        {
          this.Modifiers = this.Modifiers | MemberModifiers.Static;
        }

        // Only the first matching accessibility branch applies. Family-or-assembly gets both
        // Protected and Internal. A member that matches none of these checks gets no accessibility
        // flag.
        if (member.IsPublic)
        {
          this.Modifiers = this.Modifiers | MemberModifiers.Public;
        }
        else if (member.IsPrivate)
        {
          this.Modifiers = this.Modifiers | MemberModifiers.Private;
        }
        else if (member.IsFamilyOrAssembly)
        {
          this.Modifiers = this.Modifiers | MemberModifiers.Protected;
          this.Modifiers = this.Modifiers | MemberModifiers.Internal;
        }
        else if (member.IsFamily)
        {
          this.Modifiers = this.Modifiers | MemberModifiers.Protected;
        }
        else if (member.IsAssembly)
        {
          this.Modifiers = this.Modifiers | MemberModifiers.Internal;
        }

        if (member.IsVirtual)
        {
          this.Modifiers = this.Modifiers | MemberModifiers.Virtual;
        }

        if (member.IsAbstract)
        {
          this.Modifiers = this.Modifiers | MemberModifiers.Abstract;
        }

        // If resolving a parameter type fails with one of the caught exceptions, parameterInfos
        // stays null and the method is built with no parameters instead of throwing.
        ParameterInfo[] parameterInfos = null;

        try
        {
          // Could throw FileNotFoundException, TypeLoadException, SecurityException or FileLoadException if not found in GAC
          parameterInfos = member.GetParameters();
        }
        catch (FileNotFoundException)
        {
        }
        catch (TypeLoadException)
        {
        }
        catch (System.Security.SecurityException)
        {
        }
        catch (FileLoadException)
        {
        }

        if (parameterInfos != null && parameterInfos.Length != 0)
        {
          for (int i = 0; i < parameterInfos.Length; ++i)
          {
            ParameterInfo field = parameterInfos[i];
            this.Parameters.Add(new ReflectedParameter(this, field));
          }
        }

        MethodInfo methodInfo = member as MethodInfo;
        // ConstructorInfo is not a MethodInfo, so constructors end with a null type. Serialize2
        // writes an empty MemberBody in that case.
        if (methodInfo != null)
        {
          // if member is a MethodInfo, it also has a return type
          try
          {
            this.type = new MemberBody(methodInfo.ReturnType);
          }
          catch (FileNotFoundException)
          {
            // An unresolvable return-type assembly leaves an empty MemberBody rather than a null
            // type.
            this.type = new MemberBody();
          }
        }
        else
        {
          this.type = null;
        }
      }
    }

    /// <summary>Initializes a new instance of the <see cref="ReflectedMethod" /> class from a <see cref="BinaryReader" /> instance.</summary>
    /// <param name="classNode">The class node instance that define the member.</param>
    /// <param name="reader">A <see cref="BinaryReader"/> serialized data.</param>
    public ReflectedMethod(IType classNode, BinaryReader reader)
    {
      // Reads must follow Serialize2's write order exactly, or every later field is misread.
      if (reader != null)
      {
        this.fullyQualifiedName = reader.ReadString();
        this.Modifiers = (MemberModifiers)reader.ReadUInt32();

        this.classNode = classNode;

        uint numAttributes = reader.ReadUInt32();
        for (uint i = 0; i < numAttributes; ++i)
        {
          this.Attributes.Add(new AttributeSectionReader(reader));
        }

        numAttributes = reader.ReadUInt32();
        for (int i = 0; i < numAttributes; ++i)
        {
          this.TypeParameters.Add(new TypeParameterReader(this, reader));
        }

        IProjectService parser = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
        this.projectFile = parser.CreateProjectFile();

        // An empty MemberBody written for a null type reads back with a null Name, so the null
        // type of a constructor survives a round trip.
        this.type = new MemberBody(reader);
        if (((IClassContent)this.type).Name == null)
        {
          this.type = null;
        }

        numAttributes = reader.ReadUInt32();
        for (uint i = 0; i < numAttributes; ++i)
        {
          this.Parameters.Add(new ReflectedParameter(this, reader));
        }
      }
    }

    /// <summary>Gets the name.</summary>
    /// <value>The name.</value>
    public override string Name
    {
      get
      {
        // A null fullyQualifiedName returns null without caching, so later calls recompute it.
        if (this.name == null)
        {
          if (this.fullyQualifiedName == null)
          {
            return null;
          }

          int pos = this.fullyQualifiedName.LastIndexOf('.');

          // "Ns.Outer.Inner.Run" gives "Run"; a name with no '.' is returned whole.
          this.name = pos < 0 ? this.fullyQualifiedName : this.fullyQualifiedName.Substring(pos + 1);
        }

        return this.name;
      }
    }

    /// <summary>Gets the display name.</summary>
    /// <value>The display name.</value>
    public override string DisplayName
    {
      get
      {
        if (this.displayName == null)
        {
          string name = this.Name;
          if (name != null)
          {
            // Drops the generic arity suffix, so "Select`2" displays as "Select".
            int quoteIndex = name.IndexOf('`');
            if (quoteIndex >= 0)
            {
              name = name.Substring(0, quoteIndex);
            }
          }

          this.displayName = name;
        }

        return this.displayName;
      }
    }

    /// <summary>Serializes this instance to the specified writer.</summary>
    /// <param name="writer">A <see cref="BinaryWriter" /> serializato de class data.</param>
    public void Serialize2(BinaryWriter writer)
    {
      // A null writer writes nothing, which leaves the stream without this method's entry.
      if (writer != null)
      {
        writer.Write(this.FullyQualifiedName);
        writer.Write((uint)this.Modifiers);

        // No attribute sections and no type parameters are written, so both counts are zero.
        writer.Write((uint)0);
        writer.Write((uint)0);

        if (this.type != null)
        {
          ((MemberBody)this.type).Serialize(writer);
        }
        else
        {
          new MemberBody().Serialize(writer);
        }

        // The parameter count comes first because the binary constructor reads it before the
        // parameters. Each ReflectedParameter then writes its own name, modifier byte, attribute
        // count and type.
        writer.Write((uint)this.Parameters.Count);
        ParameterCollection parameterCollection = this.Parameters;
        for (int i = 0, n = parameterCollection.Count; i < n; ++i)
        {
          ReflectedParameter var = parameterCollection[i] as ReflectedParameter;
          if (var != null)
          {
            var.Serialize(writer);
          }
        }
      }
    }

    /// <summary>Get the method name.</summary>
    /// <param name="project">The project.</param>
    /// <returns>The method name.</returns>
    public override string GetMethodName(IProject project)
    {
      if (project != null)
      {
        // Only C# projects take this path. It is a suffix test for "#ctor", so "Ns.Widget.#ctor"
        // returns "#ctor". Any other name, or any other language, falls through to DisplayName.
        if (project.Language == ProjectLanguage.CSharp)
        {
          int len = this.fullyQualifiedName.Length;
          // Names shorter than five characters cannot end in "#ctor", and checking the length
          // first keeps the index reads in range.
          if (len >= 5)
          {
            if (this.fullyQualifiedName[len - 1] == 'r')
            {
              if (this.fullyQualifiedName[len - 2] == 'o')
              {
                if (this.fullyQualifiedName[len - 3] == 't')
                {
                  if (this.fullyQualifiedName[len - 4] == 'c')
                  {
                    if (this.fullyQualifiedName[len - 5] == '#')
                    {
                      return ConstructorName;
                    }
                  }
                }
              }
            }
          }
        }
      }

      return this.DisplayName;
    }
  }
}
