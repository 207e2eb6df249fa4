/*
 * Picks the indexer that fits an expression from a class-like type and its whole base-class chain.
 * Accessible, non-override indexers are grouped by declaring class, and overload resolution
 * narrows each group against the expression. Any group whose class is a base of another remaining
 * group's class is then dropped, so a derived declaration hides the base one. The first indexer of
 * the first non-empty remaining group is returned, or null when nothing applies.
 */
#region Using directives

using System;
using System.Collections;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

#endregion

namespace ExpressionEvaluatorSupport
{
	#region Indexers

	internal sealed class IndexerLookup
	{
		internal static IIndexer FindApplicableIndexer(IType typeDefinition, IExpression expression, bool reportUnderlines)
		{
			MemberLookupDictionary indexers = new MemberLookupDictionary();
			// Base classes are refreshed through the parser service before the search, so
			// GetBaseClasses walks the current inheritance.
			if (typeDefinition is IClassInterface)
			{
				((IParserService)ServiceManager.Services.GetService(typeof(IParserService))).UpdateBaseClasses((IClassBase)(typeDefinition as IClassInterface), reportUnderlines);
			}

			SearchIndexers(typeDefinition as IClassInterface, indexers, reportUnderlines);
			// If no class in the hierarchy has an accessible indexer, no indexer can apply.
			if (indexers.Count == 0)
			{
				return null;
			}

			IDictionaryEnumerator enumerator = indexers.GetEnumerator();
			while (enumerator.MoveNext())
			{
				if (enumerator.Value !=  null)
				{
					IndexerCollection coll = enumerator.Value as IndexerCollection;
					// Overload resolution narrows each class's collection through the ref
					// argument, keeping only the indexers applicable to the expression.
					TalreLio.Refactoring.ExpressionEvaluator.OverloadResolution.ApplicableFunctionIndexers(
						                                                         ref coll,
						                                                         expression);					
				}
			}
			RemoveOverriddenIndexerMembers(indexers, reportUnderlines);
			if (indexers.Count == 0)
			{
				return null;
			}

			enumerator = indexers.GetEnumerator();
			// Returns the first indexer of the first remaining class entry that still has
			// candidates. The order of the enumeration decides which one is returned when several classes remain.
			while (enumerator.MoveNext())
			{
				IndexerCollection found = enumerator.Value as IndexerCollection;
				if (found != null && found.Count > 0)
				{
					return found[0];
				}
			}
			return null;

		}

		/// <summary>
		/// For each remaining class, removes every entry keyed by one of its base classes; e.g.
		/// with entries for D and its base B, B's entry is removed and D's is kept. Removing
		/// changes the dictionary, so enumeration restarts from the beginning and entries already
		/// visited are checked again.
		/// </summary>
		private static void RemoveOverriddenIndexerMembers(MemberLookupDictionary indexers, bool reportUnderlines)
		{
			IDictionaryEnumerator enumerator = indexers.GetEnumerator();
			while(enumerator.MoveNext())
			{
				if (enumerator.Value != null)
				{
					IndexerCollection coll = enumerator.Value as IndexerCollection;
					if (coll.Count > 0)
					{
						ClassCollection baseClassCollection = new ClassCollection();
						// The class whose bases are collected is taken from the parent of the
						// group's first indexer.
						GetBaseClasses(((IMember)coll[0]).Parent as IClassInterface, baseClassCollection, reportUnderlines);
						if (RemoveBaseOverriddenIndexerFrom(indexers, baseClassCollection, reportUnderlines))
						{
							enumerator = indexers.GetEnumerator();
						}
					}
				}
			}
		}

		/// <summary>
		/// Clears and removes the entry of each listed base class that is present as a key. Returns
		/// true when anything was removed, so the caller restarts its enumeration.
		/// </summary>
		private static bool RemoveBaseOverriddenIndexerFrom(MemberLookupDictionary indexers, ClassCollection baseClassCollection, bool reportUnderlines)
		{
			bool restartEnumeration = false;
			if (baseClassCollection != null && baseClassCollection.Count > 0)
			{
				for (int i = 0, count = baseClassCollection.Count; i < count; i++)
				{
					IClassInterface classInterface = baseClassCollection[i];
					if (indexers.ContainsKey(classInterface))
					{
						(indexers[classInterface] as IndexerCollection).Clear();
						indexers.Remove(classInterface);
						restartEnumeration = true;
					}
				}
			}

			return restartEnumeration;
		}

		/// <summary>
		/// Appends every direct and indirect base class depth-first. A class reached through two
		/// paths is appended more than once.
		/// </summary>
		private static void GetBaseClasses(IClassInterface definition, ClassCollection baseClassCollection, bool reportUnderlines)
		{
			if (definition == null)
			{
				return;
			}

			ClassCollection baseClassCollectionTemp = definition.BaseClasses;
			for (int i = baseClassCollectionTemp.Count, j = 0; j < i; j++)
			{
				IClassInterface baseClass = baseClassCollectionTemp[j];
				baseClassCollection.Add(baseClass);
				GetBaseClasses(baseClass, baseClassCollection, reportUnderlines);
			}
		}

		private static void SearchIndexers(IClassInterface definition, MemberLookupDictionary indexers, bool reportUnderlines)
		{
			if (definition == null)
			{
				return;
			}

			// The class itself is searched with a null current type. Each base class is then
			// searched with the class as the current type for the accessibility check.
			SearchIndexers(null, definition, indexers);

			ClassCollection list = new ClassCollection();
			GetBaseClasses(definition, list, reportUnderlines);
			if (list != null)
			{
				if (list.Count > 0)
				{
					for (int i = list.Count, j = 0; j < i; j++)
					{
						IClassInterface baseClass = list[j];
						if (baseClass != null)
						{
							SearchIndexers(definition, baseClass, indexers);
						}
					}
				}
			}
		}

		private static void SearchIndexers(IType currentType, IClassInterface baseClass, MemberLookupDictionary indexers)
		{
			IndexerCollection localIndexers = new IndexerCollection();

			IndexerCollection baseClassIndexers = baseClass.Indexers;
			for (int j = baseClassIndexers.Count, k = 0; k < j; k++)
			{
				IIndexer indexer = baseClassIndexers[k];
				// Override indexers are left out, and the remaining ones must be accessible from
				// currentType.
				if (!indexer.IsOverride)
				{
					if (ExpressionTypeFinder.IsAccessibleFrom(currentType, indexer))
					{
						localIndexers.Add(indexer);
					}
				}
			}

			if (localIndexers.Count > 0)
			{
				// A class reached twice through the base list keeps its first group. An empty
				// group is never added, so each entry holds at least one indexer at the time it is
				// added.
				if (!indexers.ContainsKey(baseClass))
				{
					indexers.Add(baseClass, localIndexers);
				}
			}
		}
	}

	#endregion
}
