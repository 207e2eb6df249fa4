/*
 * Wraps a rule and a category name as a read-only row for data binding, exposing the rule's title,
 * the category and a date for display. The date is worked out each time Date is read. A
 * ModificationDateAttribute declared directly on the rule's runtime type wins; otherwise the last
 * write time of the file holding that type's assembly is used. A missing rule gives an empty name
 * and DateTime.MinValue, and any exception during the lookup gives DateTime.MaxValue.
 */
using System;
using System.Reflection;
using System.IO;
using TalreLio.CodeItRight.Sdk.Core.Rules;

namespace TalreLio.CodeItRight.Sdk.Core.Collections
{
    /// <summary>
    /// Encapsulates a rule created for databinding.
    /// </summary>
    /// <seealso cref="IRule"/>
    public sealed class AddRuleDataSource
    {
        #region Fields

        private IRule _rule;
        private string _category;

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves both fields null, so Name returns an empty string, Category returns null and Date
        /// returns DateTime.MinValue.
        /// </summary>
        public AddRuleDataSource()
        {
        }

        public AddRuleDataSource(IRule rule, string category)
        {
            _rule = rule;
            _category = category;
        }

        #endregion

        #region Properties

        public string Name
        {
            get
            {
                return (_rule != null) ? _rule.Title : String.Empty;
            }
        }

        public string Category
        {
            get
            {
                return _category;
            }
        }

        public DateTime Date
        {
            get
            {
                if (_rule == null)
                    return DateTime.MinValue;

                DateTime date;
                try
                {
                    // The runtime type of the rule is used, so the attribute or assembly of the
                    // concrete rule class decides the date, not IRule's.
                    date = GetModificationDate(_rule.GetType());
                }
                catch
                {
                    date = DateTime.MaxValue;
                }
                return date;
            }
        }

        public IRule Rule
        {
            get
            {
                return _rule;
            }
        }

        #endregion

        private static DateTime GetModificationDate(Type t)
        {
            DateTime modificationDate = DateTime.MinValue;
            // Passing false reads only attributes declared on the type itself, not those inherited
            // from base classes.
            object[] attributes = t.GetCustomAttributes(typeof(ModificationDateAttribute), false);
            if (attributes != null)
            {
                if (attributes.Length > 0)
                {
                    var t1 = attributes[0] as ModificationDateAttribute;
                    if (t1 != null)
                    {
                        modificationDate = t1.Date;
                    }
                    // Once any attribute entry is found the file date is never consulted, so an
                    // attribute wins over the assembly file.
                    return modificationDate;
                }
            }
            // Location is an empty string for assemblies loaded from bytes; File.Exists then
            // returns false and MinValue is returned.
            string p = t.Assembly.Location;
            if (p != null)
            {
                if (File.Exists(p))
                {
                    FileInfo info = new FileInfo(p);
                    return info.LastWriteTime;
                }
            }
            return modificationDate;
        }
    }
}
