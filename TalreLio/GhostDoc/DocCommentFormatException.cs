/*
 * Exception for a documentation comment whose XML could not be read. One constructor also keeps
 * that XML and builds its message from where the comment came from. The class is marked
 * serializable and keeps the protected serialization constructor, so instances can cross
 * serialization boundaries.
 */
using TalreLio.LorvoLor;
using System;

namespace TalreLio.GhostDoc
{
    [Serializable()]
    public class DocCommentFormatException : ApplicationException
    {
        /// <summary>
        /// Set only by the constructor that takes the XML; it stays null for the other
        /// constructors.
        /// </summary>
        private string m_strDocCommentText;

        public string DocCommentText
        {
            get { return m_strDocCommentText; }
        }

        public DocCommentFormatException(string message)
            : base(message)
        {
        }

        public DocCommentFormatException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Existing, Inherited and OtherSource are accepted; any other source throws
        /// ArgumentException while the exception is being built.
        /// </summary>
        private static string FormatMessage(string format, DocCommentSource source)
        {
            string sourceName;

            switch (source)
            {
                case DocCommentSource.Existing:
                    sourceName = "existing";
                    break;
                case DocCommentSource.Inherited:
                    sourceName = "inherited";
                    break;
                case DocCommentSource.OtherSource:
                    sourceName = "other";
                    break;
                default:
                    throw new ArgumentException(
                        string.Format("DocCommentSource \"{0}\" not supported",
                            source),
                        "source");
            }

            // The chosen word replaces {0}. For example, DocCommentSource.Inherited gives "Invalid
            // format of inherited documentation comment".
            return string.Format(format, sourceName);
        }

        public DocCommentFormatException(Exception innerException, string xml,
            DocCommentSource source)
            : base(FormatMessage("Invalid format of {0} documentation comment", source), innerException)
        {
            m_strDocCommentText = xml;
        }

        protected DocCommentFormatException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) :
            base(info, context)
        {
        }
    }
}
