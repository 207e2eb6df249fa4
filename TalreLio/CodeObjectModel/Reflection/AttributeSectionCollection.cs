/*
 * Holds the attribute sections of a code element in a typed list built on CollectionBase and
 * forwards bulk work to each section: parent assignment, partial cleanup and binary serialization.
 * Name lookups strip any namespace qualifier and accept a name with or without an Attribute
 * suffix. GetSuppressMessageAttributes builds on that lookup to pull the arguments of
 * SuppressMessage attributes into string arrays. RemoveByProjectFile rebuilds the list so that it
 * keeps only sections tied to other project files, and a nested enumerator gives foreach typed
 * access.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
    using System.IO;
    using SCG = System.Collections.Generic;

    [System.Serializable]
    public sealed class AttributeSectionCollection : System.Collections.CollectionBase
    {
        #region private variables

        /// <summary>
        /// Only stored and returned through AttributeRegion; the copy constructor and AddRange do
        /// not carry it over.
        /// </summary>
        private IRegion _attributeRegion;

        #endregion

        #region construction

        public AttributeSectionCollection()
        {
        }

        /// <summary>
        /// Copies the sections of value but not its region; a null value leaves the collection
        /// empty because the collection overload of AddRange skips null.
        /// </summary>
        public AttributeSectionCollection(AttributeSectionCollection value)
        {
            AddRange(value);
        }

        /// <summary>
        /// Here value must not be null, since the array overload of AddRange reads its Length
        /// directly.
        /// </summary>
        public AttributeSectionCollection(IAttributeSection[] value)
        {
            AddRange(value);
        }

        #endregion

        #region properties

        public IRegion AttributeRegion
        {
            get { return _attributeRegion; }
            set { _attributeRegion = value; }
        }

        #endregion

        #region indexers

        public IAttributeSection this[int index]
        {
            get { return (IAttributeSection)(List[index]); }
            set { List[index] = value; }
        }

        #endregion

        #region methods

        /// <summary>
        /// Returns the index that the underlying list reports for the new entry.
        /// </summary>
        public int Add(IAttributeSection value)
        {
            return List.Add(value);
        }

        public void AddRange(IAttributeSection[] value)
        {
            for (int i = 0; i < value.Length; i++)
            {
                this.Add(value[i]);
            }
        }

        public void AddRange(AttributeSectionCollection sections)
        {
            if (sections != null)
            {
                for (int i = 0, end = sections.Count; i < end; i++)
                {
                    this.Add(sections[i]);
                }
            }
        }

        public bool Contains(IAttributeSection value)
        {
            return (List.Contains(value));
        }

        public void CopyTo(IAttributeSection[] array, int index)
        {
            List.CopyTo(array, index);
        }

        public int IndexOf(IAttributeSection value)
        {
            return (List.IndexOf(value));
        }

        public void Insert(int index, IAttributeSection value)
        {
            List.Insert(index, value);
        }

        /// <summary>
        /// Returns a new array, so changing it does not affect the collection; an empty collection
        /// gives a zero-length array.
        /// </summary>
        public IAttributeSection[] GetArray()
        {
            IAttributeSection[] array = new IAttributeSection[Count];
            CopyTo(array, 0);
            return array;
        }

        /// <summary>
        /// foreach over this type binds to this method, so Current is typed as IAttributeSection
        /// rather than object.
        /// </summary>
        public AttributeSectionEnumerator GetEnumerator()
        {
            return new AttributeSectionEnumerator(this);
        }

        /// <summary>
        /// Calls PartialCleanup on each section in order; the sections stay in the collection.
        /// </summary>
        public void PartialCleanup()
        {
            int count = Count;
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    this[i].PartialCleanup();
                }
            }
        }

        public void Remove(IAttributeSection value)
        {
            List.Remove(value);
        }

        /// <summary>
        /// Writes the count as an Int32 followed by each section's own serialized form; when the
        /// collection is empty nothing is written, not even a zero count.
        /// </summary>
        public void Serialize(BinaryWriter writer)
        {
            int count = Count;
            if (count > 0)
            {
                writer.Write(count);
                for (int i = 0; i < count; i++)
                {
                    this[i].Serialize(writer);
                }
            }
        }

        /// <summary>
        /// Returns at once when empty or when projectFile is null, so null sections stay in that
        /// case. Otherwise the survivors are collected first and the list is then cleared and
        /// refilled, so nothing is removed from the list being walked. A section survives only if
        /// it is non-null and has a ProjectFile other than the given one, so sections with no
        /// ProjectFile are dropped too.
        /// </summary>
        public void RemoveByProjectFile(IProjectFile projectFile)
        {
            if (this.Count == 0 || projectFile == null)
            {
                return;
            }
            SCG.List<IAttributeSection> arr = new SCG.List<IAttributeSection>();
            int i = 0;
            while (i < this.Count)
            {
                IAttributeSection node = this[i];
                if (node != null)
                {
                    if (node.ProjectFile != null)
                    {
                        if (node.ProjectFile != projectFile)
                        {
                            arr.Add(node);
                        }
                    }
                }
                i++;
            }
            IAttributeSection[] values = new IAttributeSection[arr.Count];
            arr.CopyTo(values, 0);
            List.Clear();
            this.AddRange(values);
        }

        /// <summary>
        /// Hands the same parent object to each section in order.
        /// </summary>
        public void SetParent(object parent)
        {
            if (this.Count > 0)
            {
                for (int i = this.Count, j = 0; j < i; j++)
                {
                    this[j].SetParent(parent);
                }
            }
        }

        #region extra methods

        /// <summary>
        /// Each requested name is checked against every attribute of every section, so an attribute
        /// that matches two of the names is added twice; the result is never null.
        /// </summary>
        public AttributeCollection FindAttributesByName(System.String[] attributeNames, bool isCaseSensitive)
        {
            AttributeCollection result = new AttributeCollection();
            if (attributeNames != null)
            {
                for (int i = attributeNames.Length, j = 0; j < i; j++)
                {
                    string attributeName = attributeNames[j];
                    for (int k = 0; k < Count; k++)
                    {
                        IAttributeSection section = this[k];
                        AttributeCollection attributes = section.Attributes;
                        if (attributes != null)
                        {
                            int count = attributes.Count;
                            for (int l = 0; l < count; l++)
                            {
                                IAttribute attr = attributes[l];
                                System.String attributeName_ = attr.Name;
                                // Cuts the name after its last dot, so
                                // System.Diagnostics.CodeAnalysis.SuppressMessageAttribute becomes
                                // SuppressMessageAttribute; a dot at position 0 is not treated as
                                // a qualifier.
                                int index = attributeName_.LastIndexOf('.');
                                if (index > 0)
                                {
                                    if (index < attributeName_.Length)
                                    {
                                        attributeName_ = attributeName_.Substring(index + 1);
                                    }
                                }
                                // The suffixed form lets SuppressMessage match
                                // SuppressMessageAttribute.
                                System.String attributeNameWithSuffix = attributeName + "Attribute";
                                // Equal length plus a match at index 0 amounts to a whole-string
                                // comparison, ordinal or ordinal ignoring case as isCaseSensitive
                                // chooses.
                                if (attributeName_.Length == attributeName.Length)
                                {
                                    if (attributeName_.IndexOf(attributeName, isCaseSensitive ? System.StringComparison.Ordinal : System.StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        result.Add(attr);
                                        continue;
                                    }
                                }
                                if (attributeName_.Length == attributeNameWithSuffix.Length)
                                {
                                    if (attributeName_.IndexOf(attributeNameWithSuffix, isCaseSensitive ? System.StringComparison.Ordinal : System.StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        result.Add(attr);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns each attribute in the following fashion:
        /// [0] = category
        /// [1] = scope
        /// [2] = target
        /// [3] = messageId
        /// [4] = justification
        /// </summary>
        public System.String[][] GetSuppressMessageAttributes(bool isCaseSensitive)
        {
            // Returns null rather than an empty array when the collection is empty or no
            // SuppressMessage attribute is found. isCaseSensitive only affects matching the
            // attribute name, while the named parameters below are always matched ignoring case.
            if (this.Count > 0)
            {
                AttributeCollection nodes = this.FindAttributesByName(new string[] { "SuppressMessage" }, isCaseSensitive);
                if (nodes != null)
                {
                    int count = nodes.Count;
                    if (count > 0)
                    {
                        System.String[][] result = new System.String[count][];
                        for (int i = 0; i < count; i++)
                        {
                            IAttribute attr = nodes[i];
                            // Parameters 0 and 1 are read by position and go into slots [0] and
                            // [4]; scope, target and messageId stay null unless they are found
                            // among the later arguments.
                            System.String category = attr.GetParameterLiteral(0);
                            System.String justification = attr.GetParameterLiteral(1);
                            // other parameters
                            System.String scope = null;
                            System.String target = null;
                            System.String messageId = null;

                            ExpressionCollection arguments = attr.PositionalArguments;
                            if (arguments != null)
                            {
                                int argCount = arguments.Count;
                                // Only arguments from index 2 on are examined as name = value
                                // assignments, and an assignment must have exactly two inner
                                // expressions: the name on the left and the value on the right.
                                if (argCount > 2)
                                {
                                    // more arguments
                                    for (int j = 2; j < argCount; j++)
                                    {
                                        IExpression expr = arguments[j];
                                        if (expr != null)
                                        {
                                            if (expr.ExpressionType == ExpressionType.Assignment)
                                            {
                                                if (expr.InnerExpressions != null)
                                                {
                                                    if (expr.InnerExpressions.Count == 2)
                                                    {
                                                        // The left side's text is trimmed before the name
                                                        // test. An unrecognized name is ignored, and a
                                                        // repeated name keeps its last value.
                                                        System.String param = expr.InnerExpressions[0].ToString();
                                                        if (param != null)
                                                        {
                                                            param = param.Trim();
                                                            if (param.Equals("Scope", System.StringComparison.OrdinalIgnoreCase))
                                                            {
                                                                // The right side's text loses one surrounding pair
                                                                // of double quotes, so a quoted Member becomes
                                                                // Member.
                                                                scope = RemoveQuotes(expr.InnerExpressions[1].ToString());
                                                            }
                                                            else if (param.Equals("Target", System.StringComparison.OrdinalIgnoreCase))
                                                            {
                                                                target = RemoveQuotes(expr.InnerExpressions[1].ToString());
                                                            }
                                                            else if (param.Equals("MessageId", System.StringComparison.OrdinalIgnoreCase))
                                                            {
                                                                messageId = RemoveQuotes(expr.InnerExpressions[1].ToString());
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            result[i] = new string[] { category, scope, target, messageId, justification };
                        }
                        return result;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Trims, then removes at most one leading and one trailing double quote, each tested
        /// separately, so a value quoted on one side only loses just that quote. For a lone quote
        /// character, the first removal leaves nothing and the second test is skipped. Null is
        /// returned unchanged.
        /// </summary>
        private System.String RemoveQuotes(System.String value)
        {
            if (value != null)
            {
                value = value.Trim();
                int length = value.Length;
                if (length > 0)
                {
                    if (value[0] == '\"')
                    {
                        value = value.Substring(1);
                        length = value.Length;
                    }
                }
                if (length > 0)
                {
                    if (value[length - 1] == '\"')
                    {
                        value = value.Substring(0, length - 1);
                    }
                }
            }
            return value;
        }

        #endregion

        #endregion

        #region nested types

        /// <summary>
        /// Wraps the underlying list's enumerator and casts Current to IAttributeSection; it walks
        /// the live collection rather than a copy.
        /// </summary>
        public sealed class AttributeSectionEnumerator : System.Collections.IEnumerator
        {
            #region private variables

            private System.Collections.IEnumerator _enumerator;
            private System.Collections.IEnumerable _temp;

            #endregion

            #region construction

            public AttributeSectionEnumerator(AttributeSectionCollection mappings)
            {
                _temp = mappings;
                if (_temp != null)
                {
                    _enumerator = _temp.GetEnumerator();
                }
            }

            #endregion

            #region properties

            #region IEnumerator implementation

            public IAttributeSection Current
            {
                get { return (IAttributeSection)(_enumerator.Current); }
            }

            /// <summary>
            /// The explicit interface members give the same results as the public ones for callers
            /// that hold only an IEnumerator.
            /// </summary>
            object System.Collections.IEnumerator.Current
            {
                get { return _enumerator.Current; }
            }

            #endregion

            #endregion

            #region methods

            #region IEnumerator implementation

            public bool MoveNext()
            {
                return _enumerator.MoveNext();
            }

            bool System.Collections.IEnumerator.MoveNext()
            {
                return _enumerator.MoveNext();
            }

            public void Reset()
            {
                _enumerator.Reset();
            }

            void System.Collections.IEnumerator.Reset()
            {
                _enumerator.Reset();
            }

            #endregion

            #endregion
        }

        #endregion
    }
}
