/*
 * Defines two generic composite keys, holding two or three values, with value equality so they can
 * serve as dictionary or set keys. Items are set only in the constructor and have private setters,
 * so a key's hash cannot change once it is stored. Items are compared position by position through
 * each type's default comparer, so order matters: (x, y) and (y, x) are different keys.
 */
namespace App.Support
{
  using System.Collections.Generic;
  using System;

  internal sealed class TypePairKey<A, T1> : IEquatable<TypePairKey<A, T1>>
  {
    #region Public Properties

    public A Item1
    {
      get;
      private set;
    }

    public T1 Item2
    {
      get;
      private set;
    }

    #endregion

    #region Constructors

    public TypePairKey(A a, T1 b)
    {
      Item1 = a;
      Item2 = b;
    }

    #endregion

    #region Public Methods

    public bool Equals(TypePairKey<A, T1> other)
    {
      if (ReferenceEquals(null, other))
      {
        return false;
      }

      if (ReferenceEquals(this, other))
      {
        return true;
      }

      // The default comparers accept null items, so two keys holding null in the same position are
      // equal there.
      return EqualityComparer<A>.Default.Equals(Item1, other.Item1) && EqualityComparer<T1>.Default.Equals(Item2, other.Item2);
    }

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj))
      {
        return false;
      }

      if (ReferenceEquals(this, obj))
      {
        return true;
      }

      // Requires the exact same runtime type; because the class is sealed, this only rejects
      // objects of other types.
      if (obj.GetType() != GetType())
      {
        return false;
      }

      return Equals((TypePairKey<A, T1>)obj);
    }

    public override int GetHashCode()
    {
      // Multiplication binds tighter than XOR, so this computes (hash1 * 397) ^ hash2; overflow
      // wraps in the default unchecked context.
      return EqualityComparer<A>.Default.GetHashCode(Item1) * 397 ^ EqualityComparer<T1>.Default.GetHashCode(Item2);
    }

    #endregion
  }

  internal sealed class TypePairNameKey<A, T1, T2> : IEquatable<TypePairNameKey<A, T1, T2>>
  {
    #region Public Properties

    public A Item1
    {
      get;
      private set;
    }

    public T1 Item2
    {
      get;
      private set;
    }

    public T2 Item3
    {
      get;
      private set;
    }

    #endregion

    #region Constructors

    public TypePairNameKey(A a, T1 b, T2 c)
    {
      Item1 = a;
      Item2 = b;
      Item3 = c;
    }

    #endregion

    #region Public Methods

    public bool Equals(TypePairNameKey<A, T1, T2> other)
    {
      if (ReferenceEquals(null, other))
      {
        return false;
      }

      if (ReferenceEquals(this, other))
      {
        return true;
      }

      return EqualityComparer<A>.Default.Equals(Item1, other.Item1) && EqualityComparer<T1>.Default.Equals(Item2, other.Item2) && EqualityComparer<T2>.Default.Equals(Item3, other.Item3);
    }

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj))
      {
        return false;
      }

      if (ReferenceEquals(this, obj))
      {
        return true;
      }

      if (obj.GetType() != GetType())
      {
        return false;
      }

      return Equals((TypePairNameKey<A, T1, T2>)obj);
    }

    /// <summary>
    /// Folds in each item with the same multiply-by-397-then-XOR step as TypePairKey, giving ((h1 *
    /// 397) ^ h2) * 397 ^ h3.
    /// </summary>
    public override int GetHashCode()
    {
      int hashCode = EqualityComparer<A>.Default.GetHashCode(Item1);
      hashCode = (hashCode * 397) ^ EqualityComparer<T1>.Default.GetHashCode(Item2);
      hashCode = (hashCode * 397) ^ EqualityComparer<T2>.Default.GetHashCode(Item3);
      return hashCode;
    }

    #endregion
  }
}
