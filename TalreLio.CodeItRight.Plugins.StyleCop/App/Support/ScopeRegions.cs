using System.Collections.Generic;

namespace App.Support
{
    /// <summary>
    /// Contains methods to assist in sorting StyleCop parse trees.
    /// </summary>
    internal static class ScopeRegions
    {
        /// <summary>
        /// Gets the region of a scope that is relevant for sorting, preferring its declaration.
        /// </summary>
        /// <param name="scope">The scope whose region is wanted.</param>
        /// <returns>The relevant region.</returns>
        private static TalreLio.CodeObjectModel.Reflection.IRegion GetRelevantRegion(
            TalreLio.CodeObjectModel.Reflection.IScope scope)
        {
            // This whole-scope region is the fallback for anything not matched below. It is also
            // returned unchanged for a namespace without usable identifiers.
            TalreLio.CodeObjectModel.Reflection.IRegion region = scope.Region;

            TalreLio.CodeObjectModel.Reflection.IMember member =
                scope as TalreLio.CodeObjectModel.Reflection.IMember;

            // For members, the identifier's region is used so that ordering follows the name
            // rather than attributes or the body. Clone keeps the source tree's region from being
            // changed by callers.
            if (member != null &&
                member.DeclarationIdentifier != null &&
                member.DeclarationIdentifier.Region != null)
            {
                return member.DeclarationIdentifier.Region.Clone();
            }

            // Indexers can lack a declaration identifier region, so their declaration region is
            // used instead. This check is reached only when the identifier path above has not
            // returned.
            if (member is TalreLio.CodeObjectModel.Reflection.IIndexer &&
                member.DeclarationRegion != null)
            {
                return member.DeclarationRegion.Clone();
            }

            TalreLio.CodeObjectModel.Reflection.IVariable variable =
                scope as TalreLio.CodeObjectModel.Reflection.IVariable;

            if (variable != null &&
                variable.DeclarationIdentifier != null &&
                variable.DeclarationIdentifier.Region != null)
            {
                return variable.DeclarationIdentifier.Region.Clone();
            }

            TalreLio.CodeObjectModel.Reflection.IComment comment =
                scope as TalreLio.CodeObjectModel.Reflection.IComment;

            if (comment != null)
            {
                // The comment region is cloned before StartColumn is reset to 1, so the comment's
                // own region is left unchanged. Starting at column 1 makes a comment count from
                // the start of its line, for example a comment at column 9 is treated as starting
                // at column 1.
                region = comment.Region.Clone();
                region.StartColumn = 1;

                return region;
            }

            TalreLio.CodeObjectModel.Reflection.ITypeDeclaration typeDeclaration =
                scope as TalreLio.CodeObjectModel.Reflection.ITypeDeclaration;

            if (typeDeclaration != null &&
                typeDeclaration.DeclarationIdentifier != null &&
                typeDeclaration.DeclarationIdentifier.Region != null)
            {
                return typeDeclaration.DeclarationIdentifier.Region.Clone();
            }

            TalreLio.CodeObjectModel.Reflection.INamespaceDeclaration namespaceDeclaration =
                scope as TalreLio.CodeObjectModel.Reflection.INamespaceDeclaration;

            // Each step in the chain is checked separately, because any of these parts can be
            // missing and the code would otherwise fail on a null.
            if (namespaceDeclaration != null &&
                namespaceDeclaration.DeclarationIdentifiers != null &&
                namespaceDeclaration.DeclarationIdentifiers.Count > 0 &&
                namespaceDeclaration.DeclarationIdentifiers.FirstItem != null &&
                namespaceDeclaration.DeclarationIdentifiers.FirstItem.Region != null)
            {
                region = namespaceDeclaration.DeclarationIdentifiers.FirstItem.Region.Clone();

                // For dotted names made of several identifiers, the first identifier's start is
                // joined with the last one's end. For example, a first identifier at columns 11-13
                // and a last at 19-24 give the span 11-24.
                if (namespaceDeclaration.DeclarationIdentifiers.Count > 1 &&
                    namespaceDeclaration.DeclarationIdentifiers.LastItem != null)
                {
                    TalreLio.CodeObjectModel.Reflection.IRegion lastRegion =
                        namespaceDeclaration.DeclarationIdentifiers.LastItem.Region;

                    if (lastRegion != null)
                    {
                        region.EndLine = lastRegion.EndLine;
                        region.EndColumn = lastRegion.EndColumn;
                        region.EndOffset = lastRegion.EndOffset;
                    }
                }
            }

            // Without this widening, a namespace keeps only its first identifier's span.
            return region;
        }

        /// <summary>
        /// Contains methods to assist in sorting StyleCop parse trees.
        /// </summary>
        internal sealed class ScopeBodyComparer : IComparer<TalreLio.CodeObjectModel.Reflection.IScope>
        {
            /// <summary>
            /// Contains methods to assist in sorting StyleCop parse trees.
            /// </summary>
            /// <param name="objectA">The first code node to compare.</param>
            /// <param name="objectB">The second code node to compare.</param>
            /// <returns>
            /// A signed integer that indicates the relative values of xand y, 
            /// as shown in the following table. 
            /// Value Meaning
            /// Less than zero 
            /// x is less than y.
            /// Zero 
            /// x equals y.
            /// Greater than zero 
            /// x is greater than y. 
            /// </returns>
            public int Compare(TalreLio.CodeObjectModel.Reflection.IScope objectA,
                TalreLio.CodeObjectModel.Reflection.IScope objectB)
            {
                // Nulls sort before non-nulls. When both are null the result is -1 either way
                // round, so the order between two nulls is not symmetric.
                if (objectA == null)
                {
                    return -1;
                }

                if (objectB == null)
                {
                    return 1;
                }

                // A is cloned and widened to column 1, while B is used as it is. Because of this
                // the comparison is not symmetric, and swapping the arguments can change the
                // result.
                TalreLio.CodeObjectModel.Reflection.IRegion scopeRegionA =
                    objectA.Region.Clone();
                scopeRegionA.StartColumn = 1;
                TalreLio.CodeObjectModel.Reflection.IRegion scopeRegionB = objectB.Region;

                // A region of A that lies inside B counts as equal, so a nested scope does not
                // sort before or after the scope that encloses it.
                if (scopeRegionA.IsInsideRegion(scopeRegionB))
                {
                    return 0;
                }

                return scopeRegionA.CompareTo(scopeRegionB);
            }
        }

        /// <summary>
        /// Contains methods to assist in sorting StyleCop parse trees.
        /// </summary>
        internal sealed class DeclarationRegionComparer : IComparer<TalreLio.CodeObjectModel.Reflection.IScope>
        {
            /// <summary>
            /// Contains methods to assist in sorting StyleCop parse trees.
            /// </summary>
            /// <param name="objectA">The first code node to compare.</param>
            /// <param name="objectB">The second code node to compare.</param>
            /// <returns>
            /// A signed integer that indicates the relative values of xand y, 
            /// as shown in the following table. 
            /// Value Meaning
            /// Less than zero 
            /// x is less than y.
            /// Zero 
            /// x equals y.
            /// Greater than zero 
            /// x is greater than y. 
            /// </returns>
            public int Compare(TalreLio.CodeObjectModel.Reflection.IScope objectA,
                TalreLio.CodeObjectModel.Reflection.IScope objectB)
            {
                if (objectA == null)
                {
                    return -1;
                }

                if (objectB == null)
                {
                    return 1;
                }

                // Only A is narrowed to its declaration region, while B keeps its full region. A
                // member's name inside B's full span therefore compares as equal.
                TalreLio.CodeObjectModel.Reflection.IRegion scopeRegionA =
                    ScopeRegions.GetRelevantRegion(objectA);

                TalreLio.CodeObjectModel.Reflection.IRegion scopeRegionB = objectB.Region;

                if (scopeRegionA.IsInsideRegion(scopeRegionB))
                {
                    return 0;
                }

                return scopeRegionA.CompareTo(scopeRegionB);
            }
        }

        /// <summary>
        /// Contains methods to assist in sorting StyleCop parse trees.
        /// </summary>
        internal sealed class DeclarationRangeComparer :
            IComparer<TalreLio.CodeObjectModel.Reflection.IScope>
        {
            /// <summary>
            /// Contains methods to assist in sorting StyleCop parse trees.
            /// </summary>
            /// <param name="objectA">The first code node to compare.</param>
            /// <param name="objectB">The second code node to compare.</param>
            /// <returns>
            /// A signed integer that indicates the relative values of xand y, 
            /// as shown in the following table. 
            /// Value Meaning
            /// Less than zero 
            /// x is less than y.
            /// Zero 
            /// x equals y.
            /// Greater than zero 
            /// x is greater than y. 
            /// </returns>
            public int Compare(TalreLio.CodeObjectModel.Reflection.IScope objectA,
                TalreLio.CodeObjectModel.Reflection.IScope objectB)
            {
                if (objectA == null)
                {
                    return -1;
                }

                if (objectB == null)
                {
                    return 1;
                }

                // Both sides use the declaration region and there is no containment check, so the
                // order follows declaration positions only, even for nested scopes.
                TalreLio.CodeObjectModel.Reflection.IRegion regionA =
                    ScopeRegions.GetRelevantRegion(objectA);
                TalreLio.CodeObjectModel.Reflection.IRegion regionB =
                    ScopeRegions.GetRelevantRegion(objectB);

                return regionA.CompareTo(regionB);
            }
        }
    }
}
