/*
 * Wraps a COM IStream as a .NET Stream so that framework code can read, write, seek and size it.
 * IStream reports a count or a position through a pointer. To receive it, the adapter pins a boxed
 * value, passes the box's address and unboxes the result afterwards. Close commits and releases
 * the COM stream. After that, the members that touch it throw ObjectDisposedException and CanRead
 * turns false. ComStreamReader adds a name and an optional file path, and drains the stream from
 * its current position into UTF-16 text or into a file.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;

using TalreLio.Core.Win32;

namespace App.PropertyFiles
{
    internal class ComStreamAdapter : Stream
    {
        private IStream stream;

        public ComStreamAdapter(IStream stream)
        {
            this.stream = stream;
            // A null IStream is rejected, so only Close ever clears the field.
            if (this.stream == null)
            {
                throw new ArgumentNullException("IStream");
            }
        }

        /// <summary>
        /// Lets ComStreamReader check for disposal; after Close it returns null.
        /// </summary>
        protected IStream GetComStream() => stream;

        public override bool CanRead => !((stream == null));

        public override bool CanSeek => true;

        public override bool CanWrite => true;

        public override long Length
        {
            get
            {
                if (stream == null)
                {
                    throw new ObjectDisposedException("IStream");
                }
                System.Runtime.InteropServices.ComTypes.STATSTG statistics = default;
                // The statistics are fetched on every call, so the length reflects writes made
                // since the last call.
                stream.Stat(out statistics, 1);
                return statistics.cbSize;
            }
        }

        public override void SetLength(long Value)
        {
            if (stream == null)
            {
                throw new ObjectDisposedException("IStream");
            }
            stream.SetSize(Value);
        }

        public override long Position
        {
            get => Seek(0L, SeekOrigin.Current);
            set
            {
                // The setter seeks from the beginning and discards the returned position.
                long newPosition = Seek(value, SeekOrigin.Begin);
            }
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            if (stream == null)
            {
                throw new ObjectDisposedException("IStream");
            }
            long newPosition = 0L;
            // IStream.Seek writes the new position through a pointer. A boxed long is pinned, its
            // address is passed, and unboxing reads the written value back. SeekOrigin is cast
            // directly to the COM origin code.
            object boxedPosition = newPosition;
            System.Runtime.InteropServices.GCHandle handle = default;
            try
            {
                handle = GCHandle.Alloc(boxedPosition, GCHandleType.Pinned);
                IntPtr positionPointer = handle.AddrOfPinnedObject();
                stream.Seek(offset, (int)origin, positionPointer);
                newPosition = (long)boxedPosition;
            }
            finally
            {
                if (handle.IsAllocated)
                {
                    // Freed in finally, so the pin is released even when the COM call throws.
                    handle.Free();
                }
            }
            return newPosition;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (stream == null)
            {
                throw new ObjectDisposedException("IStream");
            }
            int bytesRead = 0;
            object boxedCount = bytesRead;
            System.Runtime.InteropServices.GCHandle handle = default;
            try
            {
                handle = GCHandle.Alloc(boxedCount, GCHandleType.Pinned);
                IntPtr countPointer = handle.AddrOfPinnedObject();
                // IStream.Read takes no offset and fills its array from the start. A nonzero
                // offset therefore reads into a temporary array and copies only the bytes actually
                // read. Example: offset 10, count 100 and 40 bytes returned copies 40 bytes into
                // buffer[10..49]. The early return still runs the finally block.
                if (offset != 0)
                {
                    byte[] tempBuffer = new byte[count];
                    stream.Read(tempBuffer, count, countPointer);
                    bytesRead = (int)boxedCount;
                    Array.Copy(tempBuffer, 0, buffer, offset, bytesRead);
                    return bytesRead;
                }
                stream.Read(buffer, count, countPointer);
                bytesRead = (int)boxedCount;
            }
            finally
            {
                if (handle.IsAllocated)
                {
                    handle.Free();
                }
            }
            return bytesRead;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (stream == null)
            {
                throw new ObjectDisposedException("IStream");
            }
            // IntPtr.Zero means the written-byte count is not reported back.
            if (offset == 0)
            {
                stream.Write(buffer, count, IntPtr.Zero);
                return;
            }
            // IStream.Write takes no offset, so count bytes starting at offset are copied into a
            // new array first.
            int length = count;
            byte[] tempBuffer = new byte[length];
            Array.Copy(buffer, offset, tempBuffer, 0, length);
            stream.Write(tempBuffer, length, IntPtr.Zero);
        }

        public override void Close()
        {
            if (stream != null)
            {
                // Commits before releasing. A second Close finds the stream null and does nothing.
                stream.Commit(0);
                MemoryUtil.ReleaseComObject<IStream>(ref stream);
                stream = null;
                GC.SuppressFinalize(this);
            }
        }

        public override void Flush()
        {
            if (stream == null)
            {
                throw new ObjectDisposedException("IStream");
            }
            // Flush maps to Commit.
            stream.Commit(0);
        }

    }

    internal sealed class ComStreamReader : ComStreamAdapter
    {
        private string name;
        private string filePath;

        internal ComStreamReader(string name, IStream stream) : base(stream)
        {
            // filePath stays null with this constructor, so CopyToFile needs the three-argument
            // one.
            this.name = name;
        }

        internal ComStreamReader(string name, string filePath, IStream stream) : base(stream)
        {
            this.name = name;
            this.filePath = filePath;
        }

        public string GetName() => name;

        public string GetFilePath() => filePath;

        public string ReadText()
        {
            if (GetComStream() == null)
            {
                throw new ObjectDisposedException("IStream");
            }
            // Reads 1000-byte chunks from the current position, without rewinding, until Read
            // returns 0.
            byte[] buffer = new byte[1000];
            int bytesRead;
            var memoryStream = new MemoryStream();
            try
            {
                while ((bytesRead = Read(buffer, 0, 1000)) > 0)
                {
                    memoryStream.Write(buffer, 0, bytesRead);
                }
                byte[] bytes = memoryStream.ToArray();
                // The whole byte array is decoded as UTF-16 little-endian.
                string text = Encoding.Unicode.GetString(bytes);
                return text;
            }
            finally
            {
                if (memoryStream != null)
                {
                    memoryStream.Dispose();
                }
            }
        }

        public void CopyToFile()
        {
            if (GetComStream() == null)
            {
                throw new ObjectDisposedException("IStream");
            }
            byte[] buffer = new byte[1000];
            int bytesRead;
            // FileMode.Create overwrites any existing file. A null filePath makes the FileStream
            // constructor throw ArgumentNullException.
            Stream fileStream = new FileStream(filePath, FileMode.Create);
            try
            {
                // Copies from the current position to the end of the COM stream. The COM stream is
                // left open afterwards.
                while ((bytesRead = Read(buffer, 0, 1000)) > 0)
                {
                    fileStream.Write(buffer, 0, bytesRead);
                }
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Dispose();
                }
            }
        }
    }
}
