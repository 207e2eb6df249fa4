/*
 * Implements a design rule that flags an abstract class when no type derives from it, and offers
 * two automatic corrections. Check converts the element to class info and reports a violation when
 * the class is abstract and RuleUtilities finds no derived type. AutoCorrectionOptions and
 * CorrectDescription build their text from the class name and the abstract keyword text that
 * ConvertModifiers returns for the first project file. Correct maps an option index to Correct_0,
 * which clears the abstract modifier, or to Correct_1, which comments the class out.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;

using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Utils;

namespace TalreLio.CodeItRight.Rules.Design
{
  /// <summary>
  /// Rule settings come from the private constants, which the constructor copies into the base
  /// properties.
  /// </summary>
  [Serializable]
  [ModificationDate("10/22/2010")]
  [Category("TalreLio.Design")]
  public class AbstractClassShouldHaveAtLeastOneDerivedClass : TalreLioDesignRuleBase
  {
    private const string TITLE = "Abstract class should have at least one derived class";
    private const SeverityLevel SEVERITY = SeverityLevel.Error;
    private const RuleScopes SCOPES = RuleScopes.All;
    private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Class;

    public override string ID 
    { 
      get { return "DE00017"; } 
    }

    public override string[] AutoCorrectionOptions
    {
      get
      {
        // Options are offered only when the element is a class with at least one project file;
        // otherwise an empty array is returned.
        IClassInfo classInfo = Element as IClassInfo;
        if (classInfo != null)
        {
          IProjectFileInfo[] projectItems = classInfo.GetProjectFiles();
          if (projectItems != null && projectItems.Length > 0)
          {
            // The order of entries must match the switch in Correct: index 0 removes the modifier
            // and index 1 comments out the type.
            string[] correctionOptions = new string[2];
            correctionOptions[0] = string.Format(
              CultureInfo.InvariantCulture,
              "Remove {0} modifier for the type \"{1}\"",
              AmbienceProxy.ConvertModifiers(projectItems[0], MemberInfoModifiers.Abstract),
              classInfo.DisplayName);

            correctionOptions[1] = string.Format(
              CultureInfo.InvariantCulture,
              "Comment out abstract type \"{0}\"",
              classInfo.DisplayName);

            return correctionOptions;
          }
        }

        return new string[0];
      }
    }

    public override RuleTargets AvailableTargets
    {
      get { return AVAILABLE_TARGETS; }
    }

    public override bool Check(IElementInfo element)
    {
      if (element != null)
      {        
        IClassInfo classInfo = element.ToClassInfo();
        if (classInfo != null)
        {
          if (classInfo.IsAbstract)
          {
            // A class is reported only when it is abstract and
            // RuleUtilities.IsAnyTypeDerivedFromType finds no derived type; non-class and null
            // elements return false.
            if (!RuleUtilities.IsAnyTypeDerivedFromType(classInfo))
            {
              _canCorrect = false;
              return true;
            }
          }
        }
      }

      return false;
    }

    public override bool Correct(int correctionOptionIndex)
    {
      // The base Correct runs first, then the index is dispatched; any index other than 0 or 1
      // returns false without changing code.
      base.Correct(correctionOptionIndex);

      switch (correctionOptionIndex)
      {
        case 0:
          return Correct_0(Element.ToClassInfo());
        case 1:
          return Correct_1(Element.ToClassInfo());
        default:
          {
            return false;
          }
      }
    }

    public override string ViolationDescription
    {
      get
      {
        if (Element != null)
        {
          ITypeInfo ciClass = Element as ITypeInfo;
          if (ciClass != null)
          {
            // The fully qualified name is the only argument passed to the violation description
            // template; a non-type element gives an empty string.
            return GetDesignRulesViolationDescription(new object[] { ciClass.FullyQualifiedName });
          }
        }

        return string.Empty;
      }
    }

    public override string CorrectDescription
    {
      get
      {
        if (Element != null)
        {
          ITypeInfo ciClass = Element as ITypeInfo;
          if (ciClass != null)
          {
            IProjectFileInfo[] projectItems = ciClass.GetProjectFiles();
            if (projectItems != null && projectItems.Length > 0)
            {
              // The fix template receives the type name followed by the abstract keyword text for
              // the first project file.
              return GetDesignRulesFixDescription(new object[] { 
                ciClass.FullyQualifiedName, 
                AmbienceProxy.ConvertModifiers(projectItems[0], MemberInfoModifiers.Abstract) });
            }
          }
        }

        return string.Empty;
      }
    }

    public AbstractClassShouldHaveAtLeastOneDerivedClass()
    {
      Title = TITLE;
      Severity = SEVERITY;
      Targets = AvailableTargets;
      Scopes = SCOPES;
    }

    #region *** Correct methods ***

    /// <summary>
    /// Throws for a null class, a class that is not abstract, or a class with any abstract member,
    /// since such members would stop the type from compiling as concrete. Returns false when the
    /// class has no project files.
    /// </summary>
    private static bool Correct_0(IClassInfo classInfo)
    {
      if (classInfo == null)
      {
        throw new CirCorrectException("Internal error - Type is not specified.");
      }

      IProjectFileInfo[] projectItems = classInfo.GetProjectFiles();
      if (projectItems != null && projectItems.Length > 0)
      {
        if (!classInfo.IsAbstract)
        {
          throw new CirCorrectException(string.Format("Type \"{0}\" not marked as {1}.", classInfo.DisplayName, AmbienceProxy.ConvertModifiers(projectItems[0], MemberInfoModifiers.Abstract)));
        }
        
        IMemberInfo[] members = classInfo.GetMembers();
        if (members != null)
        {
          for (int i = 0; i < members.Length; i++)
          {
            IMemberInfo memberInfo = members[i];
            if (memberInfo.IsAbstract)
            {
              throw new CirCorrectException("The modifier can't be removed because the type has abstract member(s).");
            }
          }
        }

        // XOR toggles only the Abstract bit and leaves the other modifier bits as they are; for
        // example, Public|Abstract becomes Public.
        classInfo.SetModifier(classInfo.Modifiers ^ MemberInfoModifiers.Abstract);

        return true;
      }

      return false;
    }

    private static bool Correct_1(IClassInfo classInfo)
    {
      if (classInfo != null)
      {
        Hashtable foundReferences;
        // FindTypeUsage looks for references to the class; any usage region makes it throw,
        // because commenting out a used type would break the code that refers to it.
        ProjectFileSortedRegionsDictionary projectRegionsDictionary = RuleUtilities.FindTypeUsage(classInfo, true, out foundReferences);
        if (projectRegionsDictionary != null &&
          projectRegionsDictionary.Count > 0)
        {
          throw new CirCorrectException(String.Format(
            CultureInfo.InvariantCulture,
            "Internal error - Class \"{0}\" has references in code.",
            classInfo.DisplayName));
        }

        // сomment out element
        classInfo.Comment();
      }

      // Both paths end here returning false, whether or not Comment ran.
      return false;
    }

    #endregion
  }
}
