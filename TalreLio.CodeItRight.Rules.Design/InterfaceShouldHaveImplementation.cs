/*
 * Flags an interface that no type in the analysed code implements, and offers one fix: commenting
 * it out. Check asks RuleUtilities whether any type implements the interface. Correct routes
 * option 0 to Correct_0, which throws a CirCorrectException while the interface still has
 * references and otherwise comments out its declaration.
 */
using System;
using System.Collections;
using System.Globalization;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Design
{
   [Serializable]
   [Category("TalreLio.Design")]
   [ModificationDate("09/25/2009")]
   public class InterfaceShouldHaveImplementation : TalreLioDesignRuleBase
   {
      #region Constants
      private const string TITLE = "Interface should have an implementation";
      private const SeverityLevel SEVERITY = SeverityLevel.Warning;
      private const RuleScopes SCOPES = RuleScopes.DesignLogical;
      private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Interface;
      #endregion
      #region Properties
      /// <summary>
      /// A single entry at index 0, matching the only case in Correct. The list is empty when the
      /// current element is not an interface.
      /// </summary>
      public override string[] AutoCorrectionOptions
      {
         get
         {
            IInterfaceInfo interfaceInfo = Element as IInterfaceInfo;
            if (interfaceInfo != null)
            {
               return new string[1] { string.Format(CultureInfo.InvariantCulture,
                 "Comment out interface \"{0}\"", interfaceInfo.DisplayName) };
            }

            return new string[0];
         }
      }
      public override string ID
      {
         get { return "DE00018"; }
      }
      public override RuleTargets AvailableTargets
      {
         get { return AVAILABLE_TARGETS; }
      }
      /// <summary>
      /// The description uses the fully qualified name, while the correction option text uses
      /// DisplayName.
      /// </summary>
      public override string ViolationDescription
      {
         get 
         {
            if (Element != null)
            {
               ITypeInfo typeInfo = Element as ITypeInfo;
               if (typeInfo != null)
               {
                  return GetDesignRulesViolationDescription(typeInfo.FullyQualifiedName);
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
               ITypeInfo typeInfo = Element as ITypeInfo;
               if (typeInfo != null)
               {
                  return GetDesignRulesFixDescription(typeInfo.FullyQualifiedName);
               }
            }

            return string.Empty;
         }
      }
      #endregion
      #region Methods
      /// <summary>
      /// Only implementation is tested. An interface that is referenced but never implemented is
      /// still flagged, and Correct_0 is what stops such an interface from being commented out.
      /// </summary>
      public override bool Check(IElementInfo element)
      {
         if (element != null)
         {
            IInterfaceInfo interfaceInfo = element as IInterfaceInfo;
            if (interfaceInfo != null && !RuleUtilities.IsAnyTypeImplementsInterface(interfaceInfo))
            {
               _canCorrect = false;
               return true;
            }
         }

         return false;
      }
      private static bool Correct_0(IInterfaceInfo typeInfo)
      {
         Hashtable typesCache;
         if (typeInfo != null)
         {
            // Throw exception if interface has a references in code
            ProjectFileSortedRegionsDictionary refs = RuleUtilities.FindTypeUsage(typeInfo, true, out typesCache);
            // A null or empty result lets the interface be commented out. A single reference
            // region throws before any source is changed.
            if (refs != null && refs.Count > 0)
            {
               throw new CirCorrectException(string.Format(CultureInfo.InvariantCulture,
                  "Interface \"{0}\" has references in code", typeInfo.DisplayName));
            }

            typeInfo.Comment();

            return true;
         }

         return false;
      }
      #endregion
      #region Constructors
      public InterfaceShouldHaveImplementation()
      {
         Title = TITLE;
         Severity = SEVERITY;
         Targets = AvailableTargets;
         Scopes = SCOPES;
      }
      #endregion
      #region IRule Implementation
      /// <summary>
      /// Base Correct runs first. Every index other than 0 returns false.
      /// </summary>
      public override bool Correct(int correctionOptionIndex)
      {
         base.Correct(correctionOptionIndex);

         switch (correctionOptionIndex)
         {
            case 0:
               return Correct_0(Element as IInterfaceInfo);
         }

         return false;
      }
      #endregion
   }
}
