using System.Text;

namespace App.Analysis
{
    /// <summary>
    /// A framework call the registration tool makes through this holder.
    /// </summary>
    internal static class MailerHolder
    {
        internal static byte[] Call(Encoding encoding, string value)
        {
            return encoding.GetBytes(value);
        }
    }
}
