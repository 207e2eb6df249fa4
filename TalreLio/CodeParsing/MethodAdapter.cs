/*
 * Builds a method entry for the code object model, either from a reflection MethodBase or from a
 * binary stream, and can write it back out with Serialize3. The reflection constructor maps the
 * name, access and other modifiers, the parameters (through ParameterAdapter) and the return type.
 * The stream constructor reads fields in the same order Serialize3 writes them: name, modifiers,
 * attribute count, type parameter count, return type, then parameters. Name and DisplayName are
 * derived from the fully qualified name on first use and cached. GetMethodName returns "#ctor" for
 * C# projects when the name ends in that marker, and the display name otherwise.
 */
#region

using System;
using System.IO;
using System.Reflection;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

#endregion

namespace CodeParsing
{
    /// <summary>
    /// This class represents a method in the .NET framework
    /// </summary>
    internal sealed class MethodAdapter : MethodDeclaration2
    {
        #region Constants and Fields

        /// <summary>
        /// Sets the "Method name"
        /// </summary>
        private const string CONST_CONSTRUCTORINFO_NAME = "#ctor";

        /// <summary>
        /// The name of the method
        /// </summary>
        private string name;

        /// <summary>
        /// The display name of the method
        /// </summary>
        private string displayName;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MethodAdapter"/> class.
        /// </summary>
        /// <param name="declaringType">
        /// The type that this member belongs to.
        /// </param>
        /// <param name="methodInfo">
        /// A <see cref="System.Reflection.MethodBase"/> where to get the method information (parameters 
        /// and modifiers) from (and for 
        /// regular methods to get the return type).
        /// </param>
        public MethodAdapter(IType declaringType, MethodBase methodInfo)
        {
            // With a null methodInfo every field keeps its default, so Name later returns null.
            if (methodInfo != null)
            {
                string methodName = methodInfo.Name;
                // Every ConstructorInfo, including a static type initializer, gets the fixed
                // "#ctor" name, which GetMethodName later detects by its suffix.
                if (methodInfo is ConstructorInfo)
                {
                    // set constructor name
                    methodName = CONST_CONSTRUCTORINFO_NAME;
                }
                
                // Uses ReflectedType, the type the member was obtained through, not DeclaringType.
                // Example: method Run on nested type Ns.Outer+Inner gives "Ns.Outer+Inner.Run",
                // which the replacement below turns into "Ns.Outer.Inner.Run".
                this.FullyQualifiedNameStore = methodInfo.ReflectedType.FullName + "." + methodName;
                if (this.FullyQualifiedNameStore.IndexOf('+') >= 0)
                {
                    // nested classes in .NET are separated by a '+' instead of a '.'
                    this.FullyQualifiedNameStore = this.FullyQualifiedNameStore.Replace("+", ".");
                }
                // The parent comes from the caller's argument, not from reflection.
                this.parentType = declaringType;
                
                IProjectService projectService = (IProjectService) ServiceManager.Services.GetService(typeof(IProjectService));
                this.ProjectFileStore = projectService.CreateProjectFile();
                
                // convert the modifiers
                if (methodInfo.IsStatic)
                {
                    this.modifiers |= MemberModifiers.Static;
                }

                // At most one access modifier is added, and protected internal
                // (IsFamilyOrAssembly) is tested before the plain protected and internal cases. A
                // method that matches none of these branches, such as one whose
                // IsFamilyAndAssembly is true, gets no access flag.
                if (methodInfo.IsPublic)
                {
                    this.modifiers |= MemberModifiers.Public;
                }
                else if (methodInfo.IsPrivate)
                {
                    this.modifiers |= MemberModifiers.Private;
                }
                else if (methodInfo.IsFamilyOrAssembly)
                {
                    this.modifiers |= MemberModifiers.Protected;
                    
                    this.modifiers |= MemberModifiers.Internal;
                }
                else if (methodInfo.IsFamily)
                {
                    this.modifiers |= MemberModifiers.Protected;
                }
                else if (methodInfo.IsAssembly)
                {
                    this.modifiers |= MemberModifiers.Internal;
                }
                
                if (methodInfo.IsAbstract)
                {
                    this.modifiers |= MemberModifiers.Abstract;
                }
                
                // Reflection also reports abstract methods as virtual, so an abstract method ends
                // up with both Abstract and Virtual.
                if (methodInfo.IsVirtual)
                {
                    this.modifiers |= MemberModifiers.Virtual;
                }
                
                // convert the parameters
                ParameterInfo[] parameters = null;
                // If resolving a parameter type throws one of the four caught exceptions,
                // parameters stays null and the method is recorded with no parameters. Any other
                // exception propagates out of the constructor.
                try
                {
                    parameters = methodInfo.GetParameters();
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
                
                if (parameters != null && parameters.Length > 0)
                {
                    for (int i = 0; i < parameters.Length; i++)
                    {
                        ParameterInfo param = parameters[i];
                        Parameters.Add(new ParameterAdapter(this, param));
                    }
                }
                
                // convert return type
                var methodInfo2 = methodInfo as MethodInfo;
                // Only MethodInfo has a ReturnType. Constructors keep a null return type, which
                // Serialize3 writes as an empty TypeReference2 and the stream constructor turns
                // back into null.
                if (methodInfo2 != null)
                {
                    try
                    {
                        this.ReturnTypeStore = new TypeReference2(methodInfo2.ReturnType);
                    }
                    catch (FileNotFoundException)
                    {
                        // If the return type's assembly cannot be found, an empty type reference
                        // is stored instead of failing.
                        this.ReturnTypeStore = new TypeReference2();
                    }
                }
                else
                {
                    this.ReturnTypeStore = null;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MethodAdapter"/> class.
        /// </summary>
        public MethodAdapter(IType declaringType, BinaryReader reader)
        {
            // With a null reader the instance stays empty. Otherwise the reads below must keep the
            // exact order Serialize3 writes.
            if (reader != null)
            {
                this.FullyQualifiedNameStore = reader.ReadString();
                this.modifiers = (MemberModifiers) reader.ReadUInt32();
                this.parentType = declaringType;

                uint count = reader.ReadUInt32();
                for (uint i = 0; i < count; i++)
                {
                    // Serialize3 always writes a zero attribute count, so streams it produced
                    // yield no attributes here.
                    this.Attributes.Add(new AttributeCollection2(reader));
                }
                
                count = reader.ReadUInt32();
                for (int i = 0; i < count; i++)
                {
                    this.TypeParameters.Add(new TypeParameter(this, reader));
                }
            
                IProjectService projectService = (IProjectService) ServiceManager.Services.GetService(typeof(IProjectService));
                this.ProjectFileStore = projectService.CreateProjectFile();
                
                // A return type read with a null name means no return type, which restores the
                // null that constructors had before serialization.
                this.ReturnTypeStore = new TypeReference2(reader);
                if (this.ReturnTypeStore.Name == null)
                {
                    this.ReturnTypeStore = null;
                }
                
                // Each parameter is read by ParameterAdapter's stream constructor: name, modifier
                // byte, attribute count, then type.
                count = reader.ReadUInt32();
                for (uint i = 0; i < count; i++)
                {
                    this.Parameters.Add(new ParameterAdapter(this, reader));
                }
            }
        }
        #endregion

        #region  Methods and Properties

        /// <summary>
        /// Gets the Name of the <see cref="MethodAdapter"/> object.
        /// </summary>
        public override string Name
        {
            get
            {
                // The result is cached only when it can be computed. While FullyQualifiedNameStore
                // is null, null is returned and nothing is cached. Example: "Ns.Outer.Inner.Run"
                // gives "Run", and "Ns.Widget.#ctor" gives "#ctor".
                if (this.name == null)
                {
                    if (this.FullyQualifiedNameStore == null)
                    {
                        return null;
                    }

                    int index = this.FullyQualifiedNameStore.LastIndexOf('.');

                    this.name = index < 0 ? this.FullyQualifiedNameStore : this.FullyQualifiedNameStore.Substring(index + 1);

                }
                return this.name;
            }
        }

        /// <summary>
        /// Gets the DisplayName of the <see cref="MethodAdapter"/> object.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                if (this.displayName == null)
                {
                    string name = Name;
                    if (name != null)
                    {
                        // Cuts the name at the first backtick. Example: "Select`2" becomes
                        // "Select".
                        int idx = name.IndexOf('`');
                        if (idx >= 0)
                        {
                            name = name.Substring(0, idx);
                        }
                    }
                    this.displayName = name;
                }
                return this.displayName;
            }
        }

        /// <summary>
        /// Writes out the method into a stream using the specified writer.
        /// </summary>
        /// <param name="writer">
        /// The writer to write this instance with
        /// </param>
        public void Serialize3(BinaryWriter writer)
        {
            if (writer != null)
            {
                // The reader stores this string directly into FullyQualifiedNameStore.
                writer.Write(this.FullyQualifiedName);
                writer.Write((uint) this.modifiers);

                // No attribute sections and no type parameters are written, so both counts are zero.
                writer.Write((uint)0);
                writer.Write((uint)0);
                
                // A null return type is written as an empty reference so the reader always finds a
                // type record at this position.
                if (this.ReturnTypeStore != null)
                {
                    ((TypeReference2) this.ReturnTypeStore).Serialize10(writer);
                }
                else
                {
                    new TypeReference2().Serialize10(writer);
                }

                // Parameters are written in collection order, each by ParameterAdapter.Serialize8,
                // matching the reader's loop.
                writer.Write((uint)this.Parameters.Count);
                ParameterCollection coll = this.Parameters;
                int count = coll.Count;
                for (int i = 0; i < count; i++)
                {
                    var parameter = coll[i] as ParameterAdapter;
                    if (parameter != null)
                    {
                        parameter.Serialize8(writer);
                    }
                }
            }
        }

        #endregion

        public override string GetMethodName(IProject project)
        {
            if (project != null)
            {
                // The "#ctor" check applies only to C# projects. A null project or another
                // language falls through to DisplayName.
                if (project.Language == ProjectLanguage.CSharp)
                {
                    int count = this.FullyQualifiedNameStore.Length;
                    if (count >= 5) 
                    {						
                        // Tests the last five characters without allocating. Example:
                        // "Ns.Widget.#ctor" ends in '#','c','t','o','r', so "#ctor" is returned.
                        if (this.FullyQualifiedNameStore[count - 1] == 'r' && 
                            this.FullyQualifiedNameStore[count - 2] == 'o' &&
                            this.FullyQualifiedNameStore[count - 3] == 't' &&
                            this.FullyQualifiedNameStore[count - 4] == 'c' &&
                            this.FullyQualifiedNameStore[count - 5] == '#') 
                        {
                            return CONST_CONSTRUCTORINFO_NAME;
                        }
                    }
                }
            }

            // Here the name has any generic arity suffix removed.
            return this.DisplayName;
        }
    }
}
