/*
 * Represents the root tree node of a loaded assembly, reads its name lazily from row 0 of the
 * module table, and always reports itself as loaded.
 */
namespace Catalog {
    internal sealed class RootElement : TreeNode {
        public RootElement(LoadedAssembly a, ByteSource b) : base(a, b) {
            SetArchive(a.GetArchive());
        }

        public override string Name() {
            if (cachedName == null) {
                // The first module-table row's Length is used as the string offset, and the result
                // is cached in cachedName.
                cachedName = GetArchive().ReadStringAt(
                    GetArchive().TildeStream().ModuleTable()[0].Length);
            }

            return cachedName;
        }

        public override bool IsLoaded() {
            return true;
        }
    }
}
