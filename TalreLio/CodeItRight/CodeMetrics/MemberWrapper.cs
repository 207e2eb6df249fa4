/*
 * Wraps a code-model member and builds its display label once, in the constructor; ToString
 * returns that label and CompareTo sorts by it. Types are turned into text by the ambience of the
 * member's project file. A null member, a member without a project file, or a member that is not a
 * method, property or event keeps an empty label. Method and indexer parameter types are listed
 * through GetParameters.
 */
using System;

using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;

using TalreLio.Core;
using TalreLio.Core.Services;

using TalreLio.CodeItRight;
using TalreLio.CodeItRight.Sdk;


namespace TalreLio.CodeItRight.CodeMetrics
{
   public sealed class MemberWrapper: IComparable
   {
      private IMember m_member;
      /// <summary>
      /// Starts empty and is only ever replaced by concatenated strings, so ToString never returns
      /// null.
      /// </summary>
      private string m_display = string.Empty;

      // Constructors.

      public MemberWrapper(IMember member)
      {
         m_member = member;
         if (member != null)
         {
            if (member.ProjectFile != null)
            {
               IAmbience ambience = AmbienceService.CurrentAmbience(member.ProjectFile);
               IMethod method     = member as IMethod;
               if (method != null)
               {
                  string parameters = GetParameters(ambience, method);
                  // For a method Foo taking two parameters the label reads Foo(p1, p2) : r, where
                  // p1, p2 and r are the ambience's text for the parameter and return types.
                  this.m_display    = method.DisplayName + '(' + parameters + ") : " + 
                     ambience.Convert(method.ReturnType, method.Unit);
               }
               
               else
               {
                  IPropertyBase property = member as IPropertyBase;
                  if (property != null)
                  {
                     // A property with neither accessor block falls to the else branch and is
                     // shown as Name : type.
                     if (property.GetBlock != null || property.SetBlock != null)
                     {
                        if (property.GetBlock != null)
                        {
                           if (property.ReturnType != null)
                              m_display = property.Name + ".get() : " + 
                                 ambience.Convert(property.ReturnType, property.Unit);
                        }


                        // When both accessors exist, this setter label overwrites the getter label
                        // from above, so only the set form remains.
                        if (property.SetBlock != null)
                        {
                           // A setter on a property with parameters lists those parameter types
                           // instead of the property's own type; the return then skips the
                           // value-type form below.
                           if (property.Parameters != null && property.Parameters.Count > 0)
                           {
                              string parameters = GetParameters(ambience, property);
                              this.m_display    = property.Name + ".set(" + parameters + ") : void";
                              return;
                           }


                           // Without a return type the getter label, if one was set above, is left
                           // in place.
                           if (property.ReturnType != null)
                              this.m_display = property.Name + ".set(" +
                                 ambience.Convert(property.ReturnType, property.Unit) + ") : void";
                        }
                     }
                     else
                     {
                        if (property.ReturnType != null)
                           m_display = property.Name + " : " + 
                              ambience.Convert(property.ReturnType, property.Unit);
                     }
                  }
                  else
                  {
                     IEvent event1 = member as IEvent;
                     if (event1 != null)
                     {
                        if (event1.AddBlock != null || event1.RemoveBlock != null)
                        {
                           if (event1.AddBlock != null)
                           {
                              if (event1.ReturnType != null)
                                 m_display = event1.Name + ".add(" +
                                    ambience.Convert(event1.ReturnType, event1.Unit) + ")";
                           }


                           // As with properties, a remove block overwrites the add label when both
                           // blocks exist.
                           if (event1.RemoveBlock != null && event1.ReturnType != null)
                              m_display = event1.Name + ".remove(" +
                                 ambience.Convert(event1.ReturnType, event1.Unit) + ")";
                        }
                        else
                        {
                           // With neither block the event shows as Name(type).
                           if (event1.ReturnType != null)
                              m_display = event1.Name + "(" +
                                 ambience.Convert(event1.ReturnType, event1.Unit) + ")";
                        }
                     }
                  }
               }
            }
         }
      }


      // Static members.

      private static string GetParameters(IAmbience ambience, IParameters parameters)
      {
         string ret = string.Empty;


         ParameterCollection coll = parameters.Parameters;
         for (int i = 0; i < coll.Count; i ++)
         {
            IParameter parameter = coll[i];
            // Each type is converted in the unit of the parameter's parent, with a trailing
            // separator that is trimmed below.
            ret += ambience.Convert(parameter.ReturnType, parameter.Parent.Unit) + ", ";
         }


         // Drops the final comma and space, so with two parameters "int, string, " becomes "int,
         // string"; with none the result stays empty.
         if (ret.Length > 0) ret = ret.Substring(0, ret.Length - 2);
         return ret;
      }


      #region Properties

      public IMember Member
      {
         get { return m_member; }
      }

      #endregion


      #region Public methods

      public override string ToString()
      {
         return m_display;
      }

      #endregion


      #region IComparable Members

      /// <summary>
      /// The label is compared with obj's label, or with obj read as a string, ordinal and
      /// case-sensitive, so sorting follows character codes rather than culture rules.
      /// </summary>
      int IComparable.CompareTo(object obj)
      {
         // An argument that is neither a wrapper nor a string gives a null name; CompareOrdinal
         // then places this label after it.
         string name = obj is MemberWrapper ? ((MemberWrapper)obj).m_display : obj as string;
         int    ret  = string.CompareOrdinal(m_display, name);
         return ret;
      }

      #endregion
   }

}
