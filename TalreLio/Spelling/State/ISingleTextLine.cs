using System;
using System.IO;

namespace TalreLio.Spelling.State
{
    /// <summary>
    /// An object that abstracts reading and writing to/from <see cref="StreamReader"/> and
    /// <see cref="StreamWriter"/> in item sized chunks.
    /// </summary>
    public interface ISingleTextLine : IComparable
    {
        #region Read

        /// <summary>
        /// Read a single line of text from the specified <see cref="StreamReader"/>.
        /// </summary>
        /// <param name="readFrom">Object to read text from.</param>
        void Read(StreamReader readFrom);

        #endregion

        #region Write

        /// <summary>
        /// Write a single line of text to the specified <see cref="StreamWriter"/>.
        /// </summary>
        /// <param name="writeTo">Object to write the text out to.</param>
        void Write(StreamWriter writeTo);

        #endregion
    }
}
