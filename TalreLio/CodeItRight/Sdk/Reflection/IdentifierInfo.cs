/*
 * Captures an identifier's type, name and parent at construction and uses them for comparison.
 * Definition and Region are looked up again through CodeElementFactory on each read. Comparison is
 * equality-style: any mismatch gives -1, and an ordering other than that comes only from the
 * parents, when both can compare.
 */
namespace TalreLio.CodeItRight.Sdk.Reflection
{
   using System;

   using TalreLio.CodeObjectModel.Reflection;
   using TalreLio.CodeItRight.Sdk.Core.Reflection;

   [Serializable()]
   public class IdentifierInfo : IIdentifierInfo
   {
      #region Private Instance Members
      IdentifierType       _identifierType;
      string               _name;
      /// <summary>
      /// Holds the identifier's own parent object, not an info wrapper. Because the class uses
      /// default serialization, this object is serialized along with the instance.
      /// </summary>
      object               _parent;
      #endregion    // Private Instance Members


      public IdentifierInfo(IIdentifier identifier)
      {
         _identifierType = identifier.Type;
         _name = identifier.Name;
         _parent = identifier.Parent;
      }


      #region IIdentifierInfo Implementation
      IdentifierType IIdentifierInfo.Type
      {
         get { return (_identifierType); }
      }


      string IIdentifierInfo.Name
      {
         get { return (_name); }
      }


      object IIdentifierInfo.Definition
      {
         get { return (CodeElementFactory.GetIdentifier(this).Definition); }
      }


      object IIdentifierInfo.Parent
      {
         get { return (_parent); }
      }


      IRegionInfo IIdentifierInfo.Region
      {
         get
         {
            IRegion region = CodeElementFactory.GetIdentifier(this).Region;

            if (region != null)
            {
               return (CodeElementInfoFactory.GetRegionInfo(region));
            }

            return (null);
         }
      }
      #endregion IIdentifierInfo Implementation


      #region IComparable Implementation
      int IComparable.CompareTo(object value)
      {
         // A null or non-identifier argument becomes null through as, which yields -1.
         return (CompareTo(value as IIdentifierInfo));
      }
      #endregion IComparable Implementation


      #region Protected Member
      protected virtual int CompareTo(IIdentifierInfo compValue)
      {
         if (compValue != null)
         {
            if (_identifierType != compValue.Type)
            {
               return (-1);
            }
            if (_name != compValue.Name)
            {
               return (-1);
            } 
            // If either parent is missing or not IComparable, a matching type and name alone give
            // 0. For example, two identifiers named x of the same type with null parents compare
            // as 0.
            if ((_parent != null) && (compValue.Parent != null) &&
                (_parent is IComparable) && (compValue.Parent is IComparable))
            {
               return (((IComparable)_parent).CompareTo(compValue.Parent));
            }
            return (0);
         }
         return (-1);
      }
      #endregion Protected Member
   }
}
