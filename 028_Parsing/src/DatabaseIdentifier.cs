/*
 * Identifier whose type and name live in a record kept by SqlService, addressed by recordId and
 * string command keys, instead of in fields. Cloning makes a copy through SingletonHolder104. When
 * SqlService.UseDB is set, the copy then gets its own record, filled from the current values.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeObjectModel.Serialization;
using TalreLio.Core.Services;

namespace Parsing
{
    internal abstract class DatabaseIdentifier : IdentifierBase
    {
        /// <summary>
        /// Key of the backing record; every read and write of Type and Name goes through it.
        /// </summary>
        protected int recordId;
        protected DatabaseIdentifier()
        {
        }
        public override IdentifierType Type
        {
            get
            {
                return (IdentifierType)SqlService.GetIntValue(this.recordId, "Identifier.Get.Type");
            }
            set
            {
                SqlService.SetIntValue(this.recordId, "Identifier.Set.Type", (int)value);
            }
        }
        public override string Name
        {
            get
            {
                return SqlService.GetStringValue(this.recordId, "Identifier.Get.Name");
            }
            set
            {
                SqlService.SetStringValue(this.recordId, "Identifier.Set.Name", value);
            }
        }

        public override object Clone()
        {
            IIdentifier obj2 = (IIdentifier)SingletonHolder104.Call(this);

            // Without the database, the copy keeps whatever recordId it came out of
            // SingletonHolder104 with.
            if (SqlService.UseDB)
            {
                ((DatabaseIdentifier)obj2).CreateDatabaseRecord();
            }
            return obj2;
        }

        internal virtual void CreateDatabaseRecord()
        {
            // Name and Type are read through the properties before the assignment happens, so they
            // come from the record recordId pointed to until now. The field then switches to the
            // new record.
            this.recordId = SqlService.CreateRecord(this.Name, this.Type);
        }

        public override void PartialCleanup()
        {
        }
        public override void Cleanup()
        {
        }
        public override void Serialize(System.IO.BinaryWriter writer)
        {
        }
    }
}
