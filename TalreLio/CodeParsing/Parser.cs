/*
 * Provides type identifiers whose fully qualified name is held in a SQL record keyed by recordId
 * rather than in a field. The factory returns the in-memory TypeIdentifier when SqlService.UseDB
 * is off and the database-backed variant otherwise. The database variant creates its record in the
 * constructor, and cloning gives the copy its own record when the database is in use.
 */
namespace CodeParsing {
    internal abstract class StoredTypeIdentifier : DatabaseIdentifierBase, TalreLio.CodeObjectModel.Reflection.ITypeIdentifier {
        protected StoredTypeIdentifier() {
        }

        public virtual string FullyQualifiedName {
            get {
                // Each read queries the record, so the value is whatever is currently stored under
                // recordId.
                return TalreLio.Core.Services.SqlService.GetStringValue(recordId, "TypeIdentifier.Get.FullyQualifiedName");
            }
            set {
                TalreLio.Core.Services.SqlService.SetStringValue(recordId, "TypeIdentifier.Set.FullyQualifiedName", value);
            }
        }

        public override object Clone() {
            // MemberwiseClone copies recordId too, so without a new record the clone and the
            // original would share one row, and a setter on either would change both.
            TalreLio.CodeObjectModel.Reflection.IIdentifier clone = (TalreLio.CodeObjectModel.Reflection.IIdentifier)this.MemberwiseClone();
            if (TalreLio.Core.Services.SqlService.UseDB) {
                ((DatabaseIdentifierBase)clone).CreateDatabaseRecord();
            }

            return clone;
        }

        internal override void CreateDatabaseRecord() {
            // The FullyQualifiedName getter still reads through the old recordId before it is
            // replaced, so the new record starts with the source record's name.
            this.recordId = TalreLio.Core.Services.SqlService.CreateRecord(this.FullyQualifiedName, this.Name, this.Type);
        }
    }

    internal sealed class DatabaseTypeIdentifier : StoredTypeIdentifier {
        public DatabaseTypeIdentifier(string fullyQualifiedName, string name, TalreLio.CodeObjectModel.Reflection.IRegion region, TalreLio.CodeObjectModel.Reflection.IdentifierType type, object parent) {
            this.region = region;
            this.parent = parent;
            this.recordId = TalreLio.Core.Services.SqlService.CreateRecord(fullyQualifiedName, name, type);
            // When the Definition flag is set, the parent is recorded
            // as the definition.
            if ((type & TalreLio.CodeObjectModel.Reflection.IdentifierType.Definition) == TalreLio.CodeObjectModel.Reflection.IdentifierType.Definition) {
                this.definition = parent;
            }

            this.CollapseEndLine();
        }
    }

    internal sealed class TypeIdentifierFactory {
        private TypeIdentifierFactory() {
        }

        public static TalreLio.CodeObjectModel.Reflection.ITypeIdentifier Create(string fullyQualifiedName, string name, TalreLio.CodeObjectModel.Reflection.IRegion region, TalreLio.CodeObjectModel.Reflection.IdentifierType type, object parent) {
            if (!TalreLio.Core.Services.SqlService.UseDB) {
                return new TypeIdentifier(fullyQualifiedName, name, region, type, parent);
            }

            return new DatabaseTypeIdentifier(fullyQualifiedName, name, region, type, parent);
        }
    }
}
