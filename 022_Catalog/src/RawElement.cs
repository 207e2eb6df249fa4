/*
 * Wraps one ItemRecord row and answers flag queries from its Kind value. The record's blob is
 * fetched once in the constructor and serves both Digest and the lazy decoding of the owner type,
 * which requires a low nibble of 6 in the blob's first byte. Payload is loaded at most once, and
 * the source of the value depends on which Kind bits are set.
 */
namespace Catalog {
    internal sealed class RawElement : ReflectedTypeBase, IDescriptor2, IRecord {
        private ItemRecord record;
        private IMetaType ownerType;
        private object payload;
        private bool payloadLoaded;
        private byte[] blob;

        public RawElement(ReflectedType a, ItemRecord b, int c) : base(
                (IMetaType)a, c,
                b.Length, a.GetModule()) {
            record = b;
            payloadLoaded = false;
            // The blob is read eagerly here, so Digest and ReadOwnerType both use this one copy
            // instead of going back to the archive.
            blob =
                GetModule().GetArchive().GetBlob(record.Tag);
        }

        public IMetaType Owner() {
            if (ownerType == null) {
                ReadOwnerType();
            }

            return ownerType;
        }

        public ParamFlags Parent2() {
            return record.Kind;
        }

        public bool IsEnabled() {
            // Each access test masks Kind with ParamAccessMask and compares the result to one
            // value, so at most one of these six tests can be true for a given record.
            return (record.Kind & ParamFlags.ParamAccessMask) == ParamFlags.Public;
        }

        public bool IsVisible() {
            return (record.Kind & ParamFlags.ParamAccessMask) == ParamFlags.Private;
        }

        public bool IsReadOnly() {
            return (record.Kind & ParamFlags.ParamAccessMask) == ParamFlags.Family;
        }

        public bool IsHidden() {
            return (record.Kind & ParamFlags.ParamAccessMask) == ParamFlags.AssemblyAccess;
        }

        public bool IsSystem() {
            return (record.Kind & ParamFlags.ParamAccessMask) == ParamFlags.FamilyAndAssembly;
        }

        public bool IsArchived() {
            return (record.Kind & ParamFlags.ParamAccessMask) == ParamFlags.FamilyOrAssembly;
        }

        public bool IsCompressed() {
            return (record.Kind & ParamFlags.Static) == ParamFlags.Static;
        }

        public bool IsEncrypted() {
            return (record.Kind & ParamFlags.Final) == ParamFlags.Final;
        }

        public bool IsTemporary() {
            return (record.Kind & ParamFlags.Virtual) == ParamFlags.Virtual;
        }

        public bool IsLocked() {
            return (record.Kind & ParamFlags.HideBySig) == ParamFlags.HideBySig;
        }

        public bool IsDeleted() {
            // True when either the Abstract bit or the Sealed bit is set.
            return (record.Kind & ParamFlags.Abstract) == ParamFlags.Abstract ||
                   (record.Kind & ParamFlags.Sealed) == ParamFlags.Sealed;
        }

        public bool IsSealed() {
            return (record.Kind & ParamFlags.Pinned) == ParamFlags.Pinned;
        }

        public bool IsPinned() {
            return (record.Kind & ParamFlags.Optional) == ParamFlags.Optional;
        }

        public object Payload() {
            if (!payloadLoaded) {
                // With Optional set, the value comes from the constant reader and is keyed by
                // Length().
                if ((record.Kind & ParamFlags.Optional) != 0) {
                    payload = GetModule().GetArchive().ReadConstantValue(Length());
                }

                // When SpecialName is also set, this result overwrites the constant read just
                // above.
                if ((record.Kind & ParamFlags.SpecialName) != 0) {
                    payload = GetModule().GetArchive().GetManifestResourceData(Length());
                }

                // The flag is set even when neither bit matched, so a null payload is cached and
                // the archive is not read again.
                payloadLoaded = true;
            }

            return payload;
        }

        public byte[] Digest() {
            return blob;
        }

        private void ReadOwnerType() {
            MetadataReader reader = GetModule().GetArchive();

            ByteSource source = new ByteSource(blob);

            byte b = source.ReadByte();

            // Only the low four bits are checked: a first byte of 0x26 passes because its low
            // nibble is 6, while 0x05 throws an error naming the parent namespace, the label and
            // the byte.
            if ((15 & b) != 6) {
                throw TagMarkerA.CreateError(VirtualMarker.Concat(new string[] {
                    "ERROR0004: ", Parent().Namespace(), ", ", Label(), ", ", SingletonHolder15.ToText(ref b)
                }));
            }

            // Decoding continues from the byte after the marker, because the source has already
            // advanced past it.
            ownerType = ToMetaType(reader.ReadTypeSig(source));
        }
    }
}
