/*
 * Holds a note's user, text and timestamp as XML attributes for export. A null note leaves all
 * three null, so none of the attributes is written.
 */
using System.Xml.Serialization;
using TalreLio.CodeItRight.Sdk.Core.Rules;

namespace TalreLio.CodeItRight.Sdk.Core.Collections.Export
{
    public sealed class ExclusionNote
    {
        /// <summary>
        /// User name
        /// </summary>
        [XmlAttribute("user")]
        public string User;

        /// <summary>
        /// Comment
        /// </summary>
        [XmlAttribute("text")]
        public string Text;

        /// <summary>
        /// Time in string format
        /// </summary>
        [XmlAttribute("date")]
        public string Date;

        public ExclusionNote()
        {
        }

        public ExclusionNote(Note note)
        {
            if (note != null)
            {
                User = note.User;
                Text = note.Text;
                
                // The invariant culture fixes the digits and the calendar. A time of 14:05:09.123
                // appears after the date part as 14.05.09.123.
                Date = note.Date.ToString("yyyy-MM-dd.HH.mm.ss.fff", System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }
}
