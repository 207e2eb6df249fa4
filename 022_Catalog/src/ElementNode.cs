/*
 * Wraps one SlotRecord row as a field-like member and resolves its related types on demand.
 * FieldType, Owner and Initializer share one scan, LoadTypes, which looks up this node's Length()
 * in the archive's record map and fills whichever of the three cached fields the matching records
 * name. The declaring type is resolved separately through the module by the record's Base value,
 * while Attributes and IsConstant read the record's flags directly.
 */
namespace Catalog {
    internal sealed class ElementNode : ReflectedTypeBase, IMetaField, IRecord {
        private SlotRecord record;
        private IMetaType declaringType;
        private IMetaGenericType fieldType;
        private IMetaGenericType owner;
        private IMetaGenericType initializer;

        public ElementNode(ReflectedType a, SlotRecord b, int c) : base(
                (IMetaType)a, c,
                b.Length, a.GetModule()) {
            record = b;
        }

        /// <summary>
        /// Triggers the shared scan only while its own cache is empty, so when no record sets this
        /// type, each call scans again and still returns null.
        /// </summary>
        public IMetaGenericType FieldType() {
            if (fieldType == null) {
                LoadTypes();
            }

            return fieldType;
        }

        public IMetaGenericType Owner() {
            if (owner == null) {
                LoadTypes();
            }

            return owner;
        }

        public IMetaGenericType Initializer() {
            // Scans only when all three caches are empty, because one scan sets every type that
            // exists; if the others were filled and this one stays null, scanning again would not
            // change it.
            if (initializer == null && owner == null && fieldType == null) {
                LoadTypes();
            }

            return initializer;
        }

        public BufferOptions Attributes() {
            return record.Slot;
        }

        public bool IsConstant() {
            // True when either the Option512 or the Option1024 bit is set in the record's flags.
            return (record.Slot & BufferOptions.Option512) == BufferOptions.Option512 ||
                   (record.Slot & BufferOptions.Option1024) == BufferOptions.Option1024;
        }

        public IMetaType FieldDeclaringType() {
            if (declaringType == null) {
                // Caches the first non-null result; a null result from Find is looked up again on
                // the next call.
                declaringType = GetModule().Find(record.Base);
            }

            return declaringType;
        }

        private void LoadTypes() {
            // A missing key, or a value that is not an ArrayList, gives null, and the scan then
            // leaves all three types unset.
            System.Collections.ArrayList records =
                InstanceHolder39.Lookup(GetModule().GetArchive().TildeStream().RecordMap(), (object)Length()) as System.Collections.ArrayList;

            if (records != null) {
                for (int i = records.Count,
                         index = 0;
                    index < i;
                    index++) {
                    CodeRecord prd = (CodeRecord)records[index];

                    // Each record's Index picks a generic argument of the parent, which becomes
                    // the candidate type for that record.
                    IMetaGenericType type =
                        (IMetaGenericType)(object)Parent().GetGenericArgument(prd.Index);

                    // The record's Code chooses the target field; if two records share a code, the
                    // later one wins.
                    if (prd.Code == ShortLevel.Delta) {
                        fieldType = type;
                    }

                    if (prd.Code == ShortLevel.Epsilon) {
                        owner = type;
                    }

                    if (prd.Code == ShortLevel.Zeta) {
                        initializer = type;
                    }
                }
            }
        }
    }
}
