/*
 * Holds IClassInterface references in an array that grows one slot per Add, or to the exact needed
 * size on AddRange, with count marking the used front of the array. Removals build a fresh array
 * and compact the survivors, and each replaced array is nulled out by Erase. For XML output,
 * WriteReflectionInfo splits the entries into classes and interfaces and matches each one against
 * a list of declared base types. It writes the matched type references, and for classes it walks
 * up each class's own base classes through WriteAncestorsReflectionInfo.
 */
using System;
using System.Xml;

namespace TalreLio.CodeObjectModel.Reflection
{
    public sealed class ClassCollection
    {
        /// <summary>
        /// Size of the array Add allocates when the collection is empty; each later Add that finds
        /// it full grows it by one slot, so capacity 1 becomes 2, then 3.
        /// </summary>
        private const int DefaultLength = 1;

        #region Private Fields

        /// <summary>
        /// Backing array: null before the first Add or AddRange and after Clear; slots from count
        /// up to its length hold null.
        /// </summary>
        private IClassInterface[] items;
        /// <summary>
        /// Number of entries, kept at indices 0 to count-1 of items.
        /// </summary>
        private int count = 0;

        #endregion

        #region Constructors

        public ClassCollection()
        {

        }

        /// <summary>
        /// The first Add replaces this array with a one-slot array, because Add reallocates
        /// whenever count is 0; AddRange into an empty collection also reallocates it, to the added
        /// size.
        /// </summary>
        public ClassCollection(int initialCapacity)
        {
            this.items = new IClassInterface[initialCapacity];
        }

        #endregion

        /// <summary>
        /// Returns a copy of the internal array when it is exactly full, otherwise a copy trimmed
        /// to count, so a later change to the collection does not clear it. Example: capacity 4
        /// with 3 items gives a new 3-element array. It returns null if no array has been
        /// allocated yet.
        /// </summary>
        public IClassInterface[] GetArray()
        {
            if (items != null)
            {
                if (count == items.Length)
                {
                    return (IClassInterface[])items.Clone();
                }
                else
                {
                    IClassInterface[] temp = new IClassInterface[count];
                    Array.Copy(items, 0, temp, 0, count);
                    return temp;
                }
            }
            return null;
        }

        /// <summary>
        /// Searches the whole backing array, unused slots included; those are null and a null
        /// argument is rejected first, so any index found is below Count. Returns -1 while no array
        /// exists.
        /// </summary>
        public int IndexOf(IClassBase classInterface)
        {
            if (items == null)
            {
                return -1;
            }

            if (classInterface == null)
            {
                return -1;
            }

            return Array.IndexOf(items, classInterface);
        }

        #region Mehtods

        public void Add(IClassInterface value)
        {
            if (value == null)
            {
                return;
            }

            // An empty collection always starts over with a fresh one-slot array, whether items is
            // null after Clear or was preallocated by the constructor.
            if (count == 0)
            {
                this.items = new IClassInterface[DefaultLength];
            }

            // Growth is one slot at a time, so adding n items one by one allocates the array n
            // times.
            if (count == this.items.Length)
            {
                Extend();
            }

            this.items[count] = value;
            count++;
        }

        /// <summary>
        /// Appends every entry of another collection in its order; null or empty input is ignored.
        /// </summary>
        public void AddRange(ClassCollection items)
        {
            if (items == null)
            {
                return;
            }

            int http = items.Count;

            if (http == 0)
            {
                return;
            }

            // GetArray hands back a separate trimmed array, so Extend erasing this collection's
            // array cannot wipe the values being copied, even when the source is this collection.
            IClassInterface[] temp = items.GetArray();

            if (temp == null)
            {
                return;
            }
            if (temp == this.items)
            {
                temp = (IClassInterface[])temp.Clone();
            }

            // An empty collection is resized to exactly the added count, so adding 3 gives a
            // 3-slot array; a non-empty one grows only when short, and then to exactly count plus
            // added, so 2 used of 2 plus 3 gives 5 slots.
            if (count == 0)
            {
                Extend(http);
            }
            else
            {
                if (this.items.Length < count + http)
                {
                    Extend(count + http);
                }
            }


            // The first free slot is index count, so the new entries follow the old ones.
            Array.Copy(temp, 0, this.items, count, http);

            count += http;
        }

        public int Count
        {
            get { return count; }
        }

        public bool Contains(IClassBase type)
        {
            return IndexOf(type) >= 0;
        }

        /// <summary>
        /// Reads the backing array without checking Count: an index between Count and the capacity
        /// yields null, one past the capacity throws, and with no array (empty or cleared) the
        /// access throws NullReferenceException.
        /// </summary>
        public IClassInterface this[int index]
        {
            get { return items[index]; }
        }

        /// <summary>
        /// Builds a new array of the same capacity holding the entries before index, then those
        /// after it shifted down one place; an empty collection or an index outside 0 to Count-1 is
        /// ignored.
        /// </summary>
        public void Remove(int index)
        {
            if (count == 0)
            {
                return;
            }

            if (index < 0 || index >= count)
            {
                return;
            }

            int length = items.Length;
            IClassInterface[] temp = new IClassInterface[length];

            if (index > 0)
            {
                Array.Copy(items, 0, temp, 0, index);
            }

            if (index < count - 1)
            {
                // Example: with capacity 4 and index 1, slots 2 and 3 go to temp slots 1 and 2;
                // copying up to the array end also carries the trailing null slots.
                Array.Copy(items, index + 1, temp, index, length - index - 1);
            }

            // Erase must come after both copies, since it nulls every slot of the old array.
            Erase();

            items = temp;
            count--;
        }

        /// <summary>
        /// Removes by position the first slot equal to type; later duplicates stay.
        /// </summary>
        public void Remove(IClassInterface type)
        {
            if (count == 0)
            {
                return;
            }

            if (type == null)
            {
                return;
            }

            int index = Array.IndexOf(items, type);
            if (index >= 0)
            {
                Remove(index);
            }
        }

        /// <summary>
        /// Drops the backing array, so the next Add allocates a fresh one-slot array.
        /// </summary>
        public void Clear()
        {
            Erase();

            count = 0;
        }
        #endregion

        #region Reflection generation

        /// <summary>
        /// Writes a family/ancestors element for class entries, skipped when interfacesOnly is set
        /// or none exist, then an implements element for interface entries; interfacesOnly never
        /// suppresses the interfaces.
        /// </summary>
        public void WriteReflectionInfo(XmlWriter writer, IClassInterface parentClass, ReturnTypeCollection baseTypes, bool interfacesOnly)
        {
            if (count > 0)
            {
                ClassCollection ancestors = new ClassCollection(count);
                ClassCollection interphases = new ClassCollection(count);

                // Devo filtrare le informazioni tra interfacce e classi.
                for (int i = 0; i < count; i++)
                {
                    IClassInterface currItem = items[i];

                    if (currItem == null)
                    {
                        continue;
                    }

                    // An entry counts as an interface when it is an IInterface or an ISystemClass
                    // whose ClassType is Interface; every other non-null entry is treated as a
                    // class.
                    if (currItem is IInterface ||
                        (currItem is ISystemClass && ((ISystemClass)currItem).ClassType == ClassType.Interface))
                    {
                        interphases.Add(currItem);
                    }
                    else
                    {
                        ancestors.Add(currItem);
                    }
                }

                // Gli antenati nel caso dell'ereditarietà sono solo uno
                if (!interfacesOnly)
                {
                    if (ancestors.Count > 0)
                    {
                        writer.WriteStartElement("family");
                        writer.WriteStartElement("ancestors");

                        //generate ref tag for inherits
                        int len = ancestors.Count;
                        for (int i = 0; i < len; i++)
                        {
                            // Passing true makes WriteType also write the entry's own ancestors,
                            // so the whole inheritance chain ends up flat inside this ancestors
                            // element.
                            WriteType(writer, parentClass, ancestors[i], baseTypes, true);
                        }

                        writer.WriteEndElement();
                        writer.WriteEndElement();
                    }
                }

                if (interphases.Count > 0)
                {
                    writer.WriteStartElement("implements");

                    //generate ref tag for implements
                    int len = interphases.Count;
                    for (int i = 0; i < len; i++)
                    {
                        // Interfaces are written without their own bases.
                        WriteType(writer, parentClass, interphases[i], baseTypes, false);
                    }

                    writer.WriteEndElement();
                }
            }
        }

        private void WriteType(XmlWriter writer, IClassInterface parentClass, IClassInterface currItem, ReturnTypeCollection baseTypes, bool getBaseFqn)
        {
            // Matching is case-sensitive unless the project of the parent class's first type
            // declaration says otherwise; any null link in that chain keeps the default.
            bool caseSensitive = true;

            if (parentClass != null && parentClass.TypeDeclarations != null
                && parentClass.TypeDeclarations.Count > 0
                && parentClass.TypeDeclarations[0].Unit != null
                && parentClass.TypeDeclarations[0].Unit.Project != null)
            {
                caseSensitive = parentClass.TypeDeclarations[0].Unit.Project.CaseSensitive;
            }

            // An entry with no matching base type is not written itself, but its ancestors still
            // are when getBaseFqn is set.
            IReturnType typeRef = GetItemReturnType(currItem, baseTypes, caseSensitive);

            if (typeRef != null)
            {
                typeRef.WriteReflectionInfo(writer, null, parentClass, true);
            }

            //retrieve the heritages of the hierarchical tree
            //(the heritages of my heritages)
            if (getBaseFqn)
            {
                if (currItem.BaseClasses != null)
                {

                    // Recurses with the ancestor as the new parent and its own BaseTypes as the
                    // list to match against.
                    currItem.BaseClasses.WriteAncestorsReflectionInfo(writer, currItem, currItem.BaseTypes);
                }
            }
        }

        /// <summary>
        /// Writes type references for class entries only, skipping interfaces by the same test as
        /// WriteReflectionInfo, and recurses into each one's base classes. For A : B : C, calling
        /// it on A's base classes writes B then C. Recursion stops at a class whose BaseClasses is
        /// null or holds no classes.
        /// </summary>
        public void WriteAncestorsReflectionInfo(XmlWriter writer, IClassInterface parentClass, ReturnTypeCollection baseTypes)
        {
            if (count > 0)
            {
                // Devo escludere le interfacce. Le classi non sono nient'altro
                // che antenati.
                ClassCollection ancestors = new ClassCollection(count);

                for (int i = 0; i < count; i++)
                {
                    IClassInterface currItem = items[i];

                    if (currItem == null)
                    {
                        continue;
                    }
                    if (currItem is IInterface)
                    {
                        continue;
                    }
                    if (currItem is ISystemClass)
                    {
                        if (((ISystemClass)currItem).ClassType == ClassType.Interface)
                        {
                            continue;
                        }
                    }
                    ancestors.Add(currItem);
                }

                if (ancestors.Count > 0)
                {
                    //generate ref tag for inherits
                    int len = ancestors.Count;
                    for (int i = 0; i < len; i++)
                    {
                        IClassInterface currItem = ancestors[i];

                        // Case sensitivity comes from parentClass, read the same way as in
                        // WriteType.
                        bool caseSensitive = true;

                        if (parentClass != null && parentClass.TypeDeclarations != null
                            && parentClass.TypeDeclarations.Count > 0
                            && parentClass.TypeDeclarations[0].Unit != null
                            && parentClass.TypeDeclarations[0].Unit.Project != null)
                        {
                            caseSensitive = parentClass.TypeDeclarations[0].Unit.Project.CaseSensitive;
                        }

                        IReturnType tyepRef =GetItemReturnType(currItem, baseTypes, caseSensitive);

                        if (tyepRef != null)
                        {
                            tyepRef.WriteReflectionInfo(writer, null, parentClass, true);
                        }

                        //retrieve the heritages of the hierarchical tree
                        //(the heritages of my heritages)
                        if (currItem.BaseClasses != null)
                        {

                            currItem.BaseClasses.WriteAncestorsReflectionInfo(
                                writer, currItem, currItem.BaseTypes);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first base type whose name matches the entry's full name, or null. A match
        /// also overwrites that base type's FullyQualifiedName with the entry's full name, which
        /// changes the caller's baseTypes list.
        /// </summary>
        private IReturnType GetItemReturnType(IClassInterface currItem, ReturnTypeCollection baseTypes, bool caseSensitive)
        {
            if (baseTypes != null)
            {
                for (int j = 0, jlen = baseTypes.Count; j < jlen; j++)
                {
                    IReturnType typeRef = baseTypes[j];
                    if (typeRef != null)
                    {
                        string name = typeRef.FullyQualifiedName;
                        if (name != null)
                        {
                            if (currItem.FullyQualifiedName != null)
                            {
                                if (name.Length == currItem.FullyQualifiedName.Length)
                                {
                                    // Same length: a whole-string comparison, ignoring case when
                                    // caseSensitive is false.
                                    if (string.Compare(name, currItem.FullyQualifiedName, !caseSensitive) == 0)
                                    {
                                        typeRef.FullyQualifiedName = currItem.FullyQualifiedName;

                                        return typeRef;
                                    }
                                }
                                else if (name.Length < currItem.FullyQualifiedName.Length)
                                {
                                    // A shorter name matches as a suffix of the full name, so Base
                                    // matches Ns.Base, compared with the invariant culture; a
                                    // longer name never matches.
                                    if (currItem.FullyQualifiedName.EndsWith(name, !caseSensitive, System.Globalization.CultureInfo.InvariantCulture))
                                    {
                                        typeRef.FullyQualifiedName = currItem.FullyQualifiedName;

                                        return typeRef;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }

        #endregion

        /// <summary>
        /// Grows capacity by exactly one: the used entries are copied into the new array before the
        /// old one is erased.
        /// </summary>
        private void Extend()
        {
            IClassInterface[] newItems = new IClassInterface[this.items.Length + 1];
            Array.Copy(this.items, 0, newItems, 0, count);
            Erase();
            this.items = newItems;
        }

        /// <summary>
        /// Reallocates to exactly length slots, keeping the first count entries, so length must be
        /// at least count. When no array exists yet, one is created only so that the zero-entry
        /// Array.Copy has a non-null source.
        /// </summary>
        private void Extend(int length)
        {
            IClassInterface[] newItems = new IClassInterface[length];
            if (this.items == null)
            {
                this.items = new IClassInterface[length];
            }
            Array.Copy(this.items, 0, newItems, 0, count);
            Erase();
            this.items = newItems;
        }

        /// <summary>
        /// Nulls every slot of the current array before dropping the reference, so callers must
        /// copy any contents they need first.
        /// </summary>
        private void Erase()
        {
            if (items != null)
            {
                int length = items.Length;
                if (length > 0)
                {
                    for (int i = 0; i < length; i++)
                    {
                        items[i] = null;
                    }
                }
                items = null;
            }
        }

        /// <summary>
        /// Keeps, in their original order, only entries whose TypeDeclarations has nothing under
        /// the file's FullName, and drops the rest. Example: with A declared in the file and B and
        /// C not, B and C remain with count 2, in a new array of the old capacity.
        /// </summary>
        public void RemoveByProjectFile(IProjectFile projectFile)
        {
            if (count == 0 || projectFile == null)
            {
                return;
            }

            IClassInterface[] temp = new IClassInterface[items.Length];
            int tempCount = 0;

            for (int i = 0; i < count; i++)
            {
                IClassInterface item = items[i];

                if (item.TypeDeclarations[projectFile.FullName] == null)
                {
                    temp[tempCount++] = item;
                }
            }

            // Clear erases the old array, and temp is installed afterwards so it is not erased
            // with it.
            Clear();

            items = temp;
            count = tempCount;
        }
    }
}
