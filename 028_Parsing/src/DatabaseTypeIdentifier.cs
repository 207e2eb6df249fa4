/*
 * Extends the record-backed identifier with a fully qualified name kept in the same SqlService
 * record under its own command keys. Its record creation passes that name along with the name and
 * type. Cloning follows the base pattern: copy, then create a fresh record when SqlService.UseDB
 * is set.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeObjectModel.Serialization;
using TalreLio.Core.Services;

namespace Parsing
{
    internal abstract class DatabaseTypeIdentifier : DatabaseIdentifier, ITypeIdentifier
    {
        protected DatabaseTypeIdentifier()
        {
        }
        #region ITypeIdentifier Members
        public virtual string FullyQualifiedName
        {
            get
            {
                return SqlService.GetStringValue(this.recordId, "TypeIdentifier.Get.FullyQualifiedName");
            }
            set
            {
                SqlService.SetStringValue(this.recordId, "TypeIdentifier.Set.FullyQualifiedName", value);
            }
        }
        #endregion


        #region ICloneable Members
        /// <summary>
        /// CreateDatabaseRecord is virtual, so when the copy is of this type the override below
        /// runs and the new record includes the fully qualified name.
        /// </summary>
        public override object Clone()
        {
            IIdentifier obj2 = (IIdentifier)SingletonHolder104.Call(this);

            if (SqlService.UseDB)
            {
                ((DatabaseIdentifier)obj2).CreateDatabaseRecord();
            }
            return obj2;
        }
        #endregion
        internal override void CreateDatabaseRecord()
        {
            // All three values are read from the current record before recordId is replaced by the
            // id of the newly created one.
            this.recordId = SqlService.CreateRecord(this.FullyQualifiedName, this.Name, this.Type);
        }
    }
}
