/*
 * Wraps a parsed property so callers can ask whether it is a default property and turn it into
 * separate accessor methods. Both members look up the live IProperty through CodeElementFactory
 * from this info. The conversion builds virtual Get and Set methods with the parser service and
 * collects the property's references with RefactoringWrapper. It then hands the methods, the
 * property and the references to SavePropertyToMethodCommand, which applies the change.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using TalreLio.CodeItRight.Sdk.Commands;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.Sdk.Reflection {
  [Serializable()]
  public class PropertyInfo : PropertyBaseInfo, IPropertyInfo {
    #region Ctors
    public PropertyInfo(IProperty property) : base(property) {
    }

    protected PropertyInfo(SerializationInfo info, StreamingContext context)
      : base(info, context) {
    }
    #endregion

    #region IPropertyInfo Members

    bool IPropertyInfo.IsDefault {
      get {
        IProperty thisProperty = CodeElementFactory.GetProperty(this);
        // A property that can no longer be found in the parse model reports false rather than
        // throwing.
        if (thisProperty != null) {
          return thisProperty.IsDefault;
        }
        return false;
      }
    }

    void IPropertyInfo.ConvertToMethods() {
      IParserService pService = (IParserService) ServiceManager.Services.GetService(typeof(IParserService));
      
      IProperty property = CodeElementFactory.GetProperty(this);

      if (property == null) {
        throw new CirCorrectException("Internal error - Property \"" + Name + "\" not found in the given context.");
      }

      IMethod getMethod = null;
      IMethod setMethod = null;
      IClassInterface parent = property.Parent as IClassInterface;
      if (parent == null) {
        throw new CirCorrectException("Internal error - Property \"" + Name + "\" parent type not found in the given context.");
      }

      MemberModifiers memberModifiers;
      IMember founder;
      // The get method starts from the property's own modifiers; read-only properties have
      // ReadOnly cleared, and a virtual property keeps a virtual get method.
      if (property.CanGet == true) {
        memberModifiers = property.Modifiers;
        if (property.IsReadonly == true) {
          memberModifiers = memberModifiers & ~MemberModifiers.ReadOnly;
        }
        
        // In Visual Basic, explicit modifiers on the Get part replace the whole set computed
        // above, including the ReadOnly adjustment.
        if (property
          .ProjectFile
          .Project
          .Language.Equals(ProjectLanguage.VisualBasic) == true && 
          property.GetModifiers != MemberModifiers.None) {
        
          memberModifiers = property.GetModifiers;
        }

        // A clash with an existing member stops the conversion before the get method is created; a
        // property named Total needs GetTotal to be free.
        founder = parent.SearchMember("Get" + property.Name);
        if (founder != null) {
          throw new CirCorrectException("Member with name \"Get" + property.Name + "\" already exists.");
        }

        // The property's declared parameters become the get method's parameters, so an indexer
        // keeps its index arguments.
        getMethod = 
          pService.CreateVirtualMethod(
            ((IMember)property).ProjectFile,
            null,
            ((IMember) property).Parent,
            memberModifiers,
            property.ReturnType,
            "Get" + property.Name,
            property.DeclarationParameters);
      }

      if (property.CanSet == true) {
        IParameter parameter = null;
        // With parameters present, the setter's single argument is copied from the first one.
        // Otherwise it is a parameter named value of the property's type, so an int property Total
        // yields SetTotal(int value).
        if (property.Parameters.Count > 0) {
          IParameter param = property.Parameters[0];
          parameter = pService.CreateVirtualParameter(null, param.ReturnType, param.Modifier, param.FullyQualifiedName);
        } else {          
          parameter = pService.CreateVirtualParameter(null, property.ReturnType, 0, "value");
        }

        IReturnType returnType = pService.CreateVirtualReturnType("System.Void", new int[0], 0);

        ParameterCollection pc = new ParameterCollection(1);
        pc.Add(parameter);

        memberModifiers = property.Modifiers;
        // The XOR runs only when the ReadOnly bit is set, so it clears that bit and leaves the
        // other modifiers unchanged.
        if ((memberModifiers&MemberModifiers.ReadOnly) == MemberModifiers.ReadOnly) {
          memberModifiers = memberModifiers ^ MemberModifiers.ReadOnly;
        }

        if (property
          .ProjectFile
          .Project
          .Language.Equals(ProjectLanguage.VisualBasic) == true && 
          property.SetModifiers != MemberModifiers.None) {
        
          memberModifiers = property.SetModifiers;
        }

        founder = parent.SearchMember("Set" + property.Name);
        if (founder != null) {
          throw new CirCorrectException("Member with name \"Set" + property.Name + "\" already exists.");
        }

        setMethod = 
          pService.CreateVirtualMethod(
            ((IMember) property).ProjectFile,
            null,
            ((IMember) property).Parent,
            memberModifiers,
            returnType,
            "Set" + property.Name,
            pc);
      }

      // References are collected only after both methods are built, and both results are handed to
      // the command together with the new methods.
      Hashtable declaredMembersOnXs;
      ProjectFileSortedRegionsDictionary projects = 
        RefactoringWrapper.RunSearchForMemberCommand(property, out declaredMembersOnXs);

      // The using block disposes the command once Run returns, also when Run throws.
      using(SavePropertyToMethodCommand cmd = 
        new SavePropertyToMethodCommand(getMethod, setMethod, property, projects, declaredMembersOnXs)) {
        
        cmd.Run();
      }
    }

    #endregion
  }
}
