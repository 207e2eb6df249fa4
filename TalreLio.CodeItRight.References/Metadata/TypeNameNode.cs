/*
 * Builds a binary-serializable tree describing a type's name, from either a reflection Type or an
 * ITypeInfo, and writes it depth-first through WriteTo. Each constructor normalizes the name by
 * trimming trailing array and pointer characters, turning '+' nesting separators into '.', and
 * dropping a trailing '&'. It then walks element types to count wrapping depth into countChild and
 * to collect array ranks, outermost first, into ranks. The ITypeInfo path also nests a node for a
 * distinct element type and adds one child node per generic argument, and WriteTo emits every
 * field in a fixed order that a reader must follow.
 */
using System;
using System.IO;
using System.Collections;

namespace Metadata
{
    internal sealed class TypeNameNode : IBinaryWritable
    {
        private ArrayList rankList;
        string name;
        /// <summary>
        /// Number of element-type levels under this type, raised by AppendRank; for int[][] it ends
        /// at 2.
        /// </summary>
        int countChild;
        /// <summary>
        /// Array ranks from outermost to innermost, copied from rankList at the end of
        /// construction; stays null when there is no array layer, which WriteTo writes as a zero
        /// count.
        /// </summary>
        int[] ranks;
        AttributeList containerChild;
        TypeNameNode refersTo;
        int refersToContainerIndex;
        // the default constructor
        public TypeNameNode()
        {
            rankList = new ArrayList();
            name = String.Empty;
            containerChild = new AttributeList();
            // -1 marks "not set"; WriteTo casts it to UInt32, so it goes out as 4294967295.
            refersToContainerIndex = -1;
        }
        // the constructor taking a Type
        public TypeNameNode(Type t)
            : this()
        {
            if (t != null)
            {
                // Generic parameters get a positional name instead of their declared one: the
                // first parameter of a generic type becomes "`0", while the first parameter of a
                // generic method becomes "``0".
                if (t.IsGenericParameter)
                {
                    if (t.DeclaringMethod == null)
                    {
                        name = "`" + t.GenericParameterPosition.ToString();
                    }
                    else
                    {
                        name = "``" + t.GenericParameterPosition.ToString();
                    }
                }else
                {
                    name = t.FullName != null ? t.FullName : t.Name;
                    // Strips array and pointer suffixes one character at a time, so
                    // "System.Int32[,]" loses ']', ',' and '[' and becomes "System.Int32"; the
                    // rank information is recovered from the Type itself below.
                    while (name.EndsWith("[", StringComparison.Ordinal) || name.EndsWith("]", StringComparison.Ordinal) || name.EndsWith(",", StringComparison.Ordinal) || name.EndsWith("*", StringComparison.Ordinal))
                    {
                        name = name.Substring(0, name.Length-1);
                    }
                }
                if (name.IndexOf('+') >= 0)
                {
                    // Nested types appear in FullName as "Outer+Inner"; this makes them
                    // "Outer.Inner".
                    name = name.Replace("+", ".");
                }
                // By-ref types such as "System.Int32&" lose the marker here, after the suffix
                // loop, so a name like "System.Int32[]&" keeps its brackets.
                if (name.EndsWith("&", StringComparison.Ordinal))
                {
                    name = name.Substring(0, name.Length - 1);
                }
                // Both walks read the original Type, not the trimmed name, so depth and ranks
                // survive the stripping above.
                AppendRank(t);
                AppendIfArray(t);
                if (rankList.Count > 0)
                {
                    ranks = (int[])rankList.ToArray(typeof(int));
                }
            }
        }
        // the constructor taking a Type representation object
        public TypeNameNode(ITypeInfo representation)
            : this()
        {
            if (representation != null)
            {
                // Unlike the Type constructor, this overwrites the -1 default with the value
                // supplied by the representation.
                refersToContainerIndex = representation.ElementSize();
                ITypeInfo collabed = representation;
                if (representation.FullName() != null)
                {
                    if (representation.FullName().Length > 0)
                    {
                        ITypeInfo defined = representation.GetElementType();
                        if (defined != null && !ReferenceEquals(defined, representation))
                        {
                            // When a defining type exists (a generic definition is its own and is
                            // not referred to again), it is written as a nested referred-to
                            // node and this node takes the generic name.
                            refersTo = new TypeNameNode(defined);
                            name = representation.FullName();
                        }
                        else
                        {
                            name = representation.FullName();
                        }
                        {
                            // Same suffix trimming as the Type path, with an explicit stop once
                            // the name is empty so the index never goes below zero.
                            for (char e = name[name.Length - 1]; e == '[' || e == ']' || e == ',' || e == '*';)
                            {
                                name = name.Substring(0, name.Length - 1);
                                if (name.Length == 0) break;
                                e = name[name.Length - 1];
                            }
                        }
                    }
                }
                if (name != null)
                {
                    if (name.IndexOf('+') >= 0)
                    {
                        name = name.Replace("+", ".");
                    }
                }
                if (name != null)
                {
                    if (name.Length > 0)
                    {
                        if (name[name.Length - 1] == '&')
                            name = name.Substring(0, name.Length - 1);
                    }

                }
                // The walks run on the representation, so ranks and depth do not depend on what
                // the name trimming left.
                AppendRank(collabed);
                AppendIfArray(collabed);
                if (rankList.Count > 0)
                {
                    ranks = (int[])rankList.ToArray(typeof(int));
                }
                // Each generic argument becomes its own child node, built recursively, in the
                // order the representation returns them.
                var collaboratingTypeParameters = representation.GetGenericArguments();
                if (collaboratingTypeParameters != null && collaboratingTypeParameters.Length > 0)
                {
                    int m = collaboratingTypeParameters.Length;
                    for (int n = 0; n < m; n++)
                    {
                        ITypeInfo g = collaboratingTypeParameters[n];
                        containerChild.Add(new TypeNameNode(g));
                    }
                }
            }
        }
        /// <summary>
        /// Writes this type name node to the given writer.
        /// </summary>
        /// <param name="bw">A BinaryWriter object into which the node
        /// is written</param>
        public void WriteTo(BinaryWriter bw)
        {
            if (bw != null)
            {
                // Field order is name, countChild, rank count and ranks, refersTo flag and node,
                // child count and children, then refersToContainerIndex.
                bw.Write(name);
                bw.Write(countChild);
                if (ranks == null)
                {
                    bw.Write((UInt32)0);
                }
                else
                {
                    int c = ranks.Length;
                    bw.Write((UInt32)c);
                    for (UInt32 i = 0; i < c; i++)
                    {
                        bw.Write(ranks[i]);
                    }
                }
                if (refersTo == null)
                {
                    bw.Write((UInt32)0);
                }
                else
                {
                    // A 1 flag tells a reader that a full nested node follows immediately.
                    bw.Write((UInt32)1);
                    refersTo.WriteTo(bw);
                }
                int c0 = containerChild.Count;
                // The count is written before the children so a reader knows how many nodes to
                // read.
                bw.Write((UInt32)c0);
                for (int i = 0; i < c0; i++)
                {
                    TypeNameNode rep = containerChild[i] as TypeNameNode;
                    if (rep != null)
                    {
                        rep.WriteTo(bw);
                    }
                }
                bw.Write((UInt32)refersToContainerIndex);
            }
        }
        private void AppendIfArray(Type t)
        {
            if (t.IsArray)
            {
                if (t != typeof(System.Array))
                {
                    AppendIfArray(t.GetElementType());
                    // Inserting at the front after recursing puts outer ranks first: for int[,][]
                    // the inner int[] adds 1, then the outer adds 2, giving [2,1].
                    rankList.Insert(0, t.GetArrayRank());
                }
            }
        }
        private void AppendIfArray(ITypeInfo t)
        {
            if ( t.IsArray())
            {
                if (string.Compare(t.FullName(), "System.Array", StringComparison.Ordinal) != 0)
                {
                    AppendIfArray(t.GetWrappedType());
                    // Mirrors the Type version, taking the rank from the array shape and recursing
                    // through the wrapped type.
                    rankList.Insert(0, t.GetArrayShape().GetCollaboratingTypeRank());
                }
            }
        }
        private void AppendRank(Type t)
        {
            // Counts every element-type layer, including pointers and by-refs, not only arrays;
            // int*[] gives 2.
            if (t.HasElementType)
            {
                AppendRank(t.GetElementType());
                ++this.countChild;
            }
        }
        private void AppendRank(ITypeInfo t)
        {
            // System.Array counts as an array but wraps itself, so it ends the walk as in AppendIfArray.
            if (t.IsArray() && string.Compare(t.FullName(), "System.Array", StringComparison.Ordinal) != 0)
            {
                AppendRank(t.GetWrappedType());
                ++this.countChild;
            }
        }
    }
}
