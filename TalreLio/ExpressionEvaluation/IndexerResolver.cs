using System;
using System.Collections;

using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Refactoring.ExpressionEvaluator;

namespace ExpressionEvaluation {

  /// <summary>
  /// Finds the indexer of a type that applies to an indexer expression.
  /// </summary>
  internal sealed class IndexerResolver {

    public IndexerResolver() {
    }

    #region Internal Static Methods

    /// <summary>
    /// Finds the indexer of the specified type that matches the arguments of an expression.
    /// </summary>
    /// <param name="type">The type declaring or inheriting the indexers.</param>
    /// <param name="args">The expression holding the arguments.</param>
    /// <param name="findInCodeOnly">true to find source code elements only.</param>
    /// <returns>The matching indexer, or null if none was found.</returns>
    internal static IIndexer FindIndexer(IType type, IExpression args, bool findInCodeOnly) {
      MemberLookupDictionary lookup = new MemberLookupDictionary();
      if (type is IClassInterface) {
        // Base classes are refreshed first so the walk over BaseClasses sees the current
        // inheritance list.
        IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
        parserService.UpdateBaseClasses((type as IClassInterface), findInCodeOnly);
      }

      // Indexers are grouped by declaring type. A type with no visible, non-overriding indexers
      // gets no entry.
      CollectIndexers(type as IClassInterface, lookup, findInCodeOnly);
      if (lookup.Count == 0) {
        return null;
      }

      // refine the indexers of each declaring type
      IDictionaryEnumerator enumerator = lookup.GetEnumerator();
      while (enumerator.MoveNext()) {
        if (enumerator.Value != null) {
          IndexerCollection indexers = enumerator.Value as IndexerCollection;
          // Each group is narrowed to the indexers that accept the arguments in args.
          OverloadResolution.ApplicableFunctionIndexers(ref indexers, args);
        }
      }

      // Groups of any base of another group's type are dropped, so a derived indexer hides base
      // ones. With B : A and both declaring an int indexer, only B's group remains. A group left
      // empty by the argument check hides nothing.
      RemoveHiddenMembers(lookup, findInCodeOnly);
      if (lookup.Count == 0) {
        return null;
      }

      enumerator = lookup.GetEnumerator();
      while (enumerator.MoveNext()) {
        IndexerCollection found = enumerator.Value as IndexerCollection;
        if (found != null && found.Count > 0) {
          return found[0];
        }
      }
      return null;
    }
    #endregion

    #region Private Static Methods

    /// <summary>
    /// Removes the indexers of base classes that are hidden by indexers of derived classes.
    /// </summary>
    /// <param name="lookup">The indexers grouped by declaring type.</param>
    /// <param name="findInCodeOnly">true to find source code elements only.</param>
    private static void RemoveHiddenMembers(MemberLookupDictionary lookup, bool findInCodeOnly) {
      IDictionaryEnumerator enumerator = lookup.GetEnumerator();
      while (enumerator.MoveNext()) {
        if (enumerator.Value != null) {
          IndexerCollection indexers = enumerator.Value as IndexerCollection;
          if (indexers.Count > 0) {
            ClassCollection baseClasses = new ClassCollection();
            CollectBaseClasses(indexers[0].Parent as IClassInterface, baseClasses, findInCodeOnly);
            // restart after removing entries
            if (RemoveBaseClassEntries(lookup, baseClasses, findInCodeOnly)) {
              // The dictionary changed under the enumerator, so enumeration restarts with a fresh
              // one. Groups already checked are checked again, but their bases are gone by then.
              enumerator = lookup.GetEnumerator();
            }
          }
        }
      }
    }

    /// <summary>
    /// Removes the entries of the specified base classes from the lookup.
    /// </summary>
    /// <param name="lookup">The indexers grouped by declaring type.</param>
    /// <param name="baseClasses">The base classes whose entries are removed.</param>
    /// <param name="findInCodeOnly">true to find source code elements only.</param>
    /// <returns>true if any entry was removed.</returns>
    private static bool RemoveBaseClassEntries(MemberLookupDictionary lookup, ClassCollection baseClasses, bool findInCodeOnly) {
      bool removed = false;
      if (baseClasses != null && baseClasses.Count > 0) {
        int count = baseClasses.Count;
        for (int i = 0; i < count; i++) {
          IClassInterface baseClass = baseClasses[i];
          if (lookup.Contains(baseClass)) {
            IndexerCollection indexers = lookup[baseClass] as IndexerCollection;
            indexers.Clear();
            lookup.Remove(baseClass);
            removed = true;
          }
        }
      }
      return removed;
    }

    /// <summary>
    /// Collects all base classes of the specified type, recursively.
    /// </summary>
    /// <param name="type">The type whose base classes are collected.</param>
    /// <param name="result">The collection receiving the base classes.</param>
    /// <param name="findInCodeOnly">true to find source code elements only.</param>
    private static void CollectBaseClasses(IClassInterface type, ClassCollection result, bool findInCodeOnly) {
      if (type == null) {
        return;
      }

      ClassCollection baseClasses = type.BaseClasses;
      int count = baseClasses.Count;
      for (int i = 0; i < count; i++) {
        IClassInterface baseClass = baseClasses[i];
        // A type reached along several inheritance paths is added once per path. Removal looks
        // entries up by key, so duplicates do no harm.
        result.Add(baseClass);
        CollectBaseClasses(baseClass, result, findInCodeOnly);
      }
    }

    /// <summary>
    /// Collects the indexers of the specified type and its base classes.
    /// </summary>
    /// <param name="type">The type whose indexers are collected.</param>
    /// <param name="lookup">The dictionary receiving the indexers grouped by declaring type.</param>
    /// <param name="findInCodeOnly">true to find source code elements only.</param>
    private static void CollectIndexers(IClassInterface type, MemberLookupDictionary lookup, bool findInCodeOnly) {
      if (type == null) {
        return;
      }

      // The type's own indexers use a null context. Base class indexers are checked for visibility
      // as seen from the derived type.
      AddVisibleIndexers(null, type, lookup);
      ClassCollection baseClasses = new ClassCollection();
      CollectBaseClasses(type, baseClasses, findInCodeOnly);
      if (baseClasses != null && baseClasses.Count > 0) {
        int count = baseClasses.Count;
        for (int i = 0; i < count; i++) {
          IClassInterface baseClass = baseClasses[i];
          if (baseClass != null) {
            AddVisibleIndexers(type, baseClass, lookup);
          }
        }
      }
    }

    /// <summary>
    /// Adds the non-overriding indexers of a type that are visible from the specified context.
    /// </summary>
    /// <param name="context">The type the indexers are accessed from, or null.</param>
    /// <param name="owner">The type declaring the indexers.</param>
    /// <param name="lookup">The dictionary receiving the indexers grouped by declaring type.</param>
    private static void AddVisibleIndexers(IType context, IClassInterface owner, MemberLookupDictionary lookup) {
      IndexerCollection visible = new IndexerCollection();
      IndexerCollection indexers = owner.Indexers;
      int count = indexers.Count;
      for (int i = 0; i < count; i++) {
        IIndexer indexer = indexers[i];
        // Overrides are skipped so an indexer is listed only under the type that declares it
        // first.
        if (!indexer.IsOverride) {
          if (ExpressionLookup.IsMemberVisible(context, indexer)) {
            visible.Add(indexer);
          }
        }
      }

      if (visible.Count > 0) {
        // A type reached twice through the inheritance graph keeps the group added first.
        if (!lookup.Contains(owner)) {
          lookup.Add(owner, visible);
        }
      }
    }
    #endregion
  }
}
