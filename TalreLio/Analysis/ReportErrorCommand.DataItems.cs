/*
 * Defines the items behind ClipboardFileExporter.Items and turns them into the unmanaged array
 * passed as message recipients. Each DataItem holds a file name, an optional display name and a
 * TransferMedium, and converts itself into a FormatEtc. DataItemCollection is a typed list whose
 * Add overloads all wrap their arguments in a DataItem. Its GetEnumerator returns a
 * DataItemEnumerator, which allocates one block, writes each item's FormatEtc into it and frees
 * the block on Dispose. The caller owns that block until it disposes the enumerator.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Analysis
{
    internal sealed partial class ReportErrorCommand
    {
        #region Class DataItem
        internal sealed class DataItem
        {
            public string FileName;
            public string DisplayName;
            /// <summary>
            /// Defaults to Primary, which ToFormatEtc writes as 1, unless a constructor sets
            /// another medium.
            /// </summary>
            public ClipboardFileExporter.TransferMedium Medium = ClipboardFileExporter.TransferMedium.Primary;
            public DataItem(string fileName)
            {
                this.FileName = fileName;
            }
            public DataItem(string fileName, string displayName)
            {
                this.FileName = fileName;
                this.DisplayName = displayName;
            }
            public DataItem(string fileName, ClipboardFileExporter.TransferMedium medium)
            {
                this.FileName = fileName;
                this.Medium = medium;
            }
            public DataItem(string fileName, string displayName, ClipboardFileExporter.TransferMedium medium)
            {
                this.FileName = fileName;
                this.DisplayName = displayName;
                this.Medium = medium;
            }
            /// <summary>
            /// With no display name, the file name goes into DisplayName and FileName stays null;
            /// for ("a.log", "Log"), DisplayName is "Log" and FileName is "a.log". Aspect is not
            /// set here, so it stays 0.
            /// </summary>
            internal ClipboardFileExporter.NativeFormats.FormatEtc ToFormatEtc()
            {
                ClipboardFileExporter.NativeFormats.FormatEtc format = new ClipboardFileExporter.NativeFormats.FormatEtc();
                if (this.DisplayName == null)
                {
                    format.DisplayName = this.FileName;
                }
                else
                {
                    format.DisplayName = this.DisplayName;
                    format.FileName = this.FileName;
                }
                format.Medium = (int)this.Medium;
                return format;
            }
        }
        #endregion Class DataItem

        #region Class DataItemCollection
        internal sealed class DataItemCollection : CollectionBase
        {
            public DataItemCollection() { }

            public void Add(DataItem item)
            {
                // Every Add overload ends here; duplicate items are kept as separate entries.
                int index = InnerList.Add(item);
            }
            public void Add(string fileName)
            {
                this.Add(new DataItem(fileName));
            }
            public void Add(string fileName, string displayName)
            {
                this.Add(new DataItem(fileName, displayName));
            }
            public void Add(string fileName, ClipboardFileExporter.TransferMedium medium)
            {
                this.Add(new DataItem(fileName, medium));
            }
            public void Add(string fileName, string displayName, ClipboardFileExporter.TransferMedium medium)
            {
                this.Add(new DataItem(fileName, displayName, medium));
            }

            public DataItem this[int index]
            {
                get
                {
                    // An index outside 0 to Count - 1 throws from the inner list.
                    return (DataItem)this.InnerList[index];
                }
            }

            /// <summary>
            /// Hides CollectionBase.GetEnumerator: instead of iterating, it allocates unmanaged
            /// memory, so the result has to be disposed, as Run does with a using block.
            /// </summary>
            internal new DataItemEnumerator GetEnumerator()
            {
                return new DataItemEnumerator(this);
            }

            /// <summary>
            /// Marshals the items of a collection into one block of unmanaged memory.
            /// </summary>
            internal struct DataItemEnumerator : IDisposable
            {
                private IntPtr pointer;
                private int count;

                public DataItemEnumerator(DataItemCollection collection)
                {
                    // The count is captured here and reused by Dispose, so later changes to the
                    // collection do not change how many entries are destroyed.
                    count = collection.Count;
                    // An empty collection allocates nothing and leaves Pointer zero, which Dispose
                    // then skips.
                    if (count == 0)
                    {
                        pointer = IntPtr.Zero;
                        return;
                    }
                    int size = Marshal.SizeOf(typeof(ClipboardFileExporter.NativeFormats.FormatEtc));
                    // For 2 items of size s this allocates 2s bytes and writes the entries at
                    // offsets 0 and s.
                    pointer = Marshal.AllocHGlobal(count * size);
                    long ptr = (long)pointer;
                    foreach (DataItem item in collection)
                    {
                        ClipboardFileExporter.NativeFormats.FormatEtc format = item.ToFormatEtc();
                        Marshal.StructureToPtr(format, (IntPtr)ptr, false);
                        ptr += size;
                    }
                }

                public IntPtr Pointer
                {
                    get
                    {
                        return pointer;
                    }
                }

                /// <summary>
                /// Destroys each entry's marshaled strings before freeing the block, then zeroes
                /// pointer and count, so a second Dispose on the same instance does nothing.
                /// </summary>
                public void Dispose()
                {
                    if (pointer != IntPtr.Zero)
                    {
                        Type type = typeof(ClipboardFileExporter.NativeFormats.FormatEtc);
                        int size = Marshal.SizeOf(type);
                        long ptr = (long)pointer;
                        for (int j = 0; j < count; j++)
                        {
                            Marshal.DestroyStructure((IntPtr)ptr, type);
                            ptr += size;
                        }
                        Marshal.FreeHGlobal(pointer);
                        pointer = IntPtr.Zero;
                        count = 0;
                    }
                }
            }
        }
        #endregion Class DataItemCollection
    }
}
