/*
 * Sends a mail message through MAPI with a subject, body text, a list of items marshaled as
 * recipients and optional file attachments. Callers fill Title, Path, Items and FileNames and then
 * call Start. Start runs the send on a background STA thread and blocks until that thread has
 * built the unmanaged message. Run copies the managed data into unmanaged blocks: recipients go
 * through DataItemCollection's enumerator and attachments through AllocateAttachments. It then
 * signals mapiEvent, calls MAPISendMail, frees the attachment block and disposes the recipient
 * block. The event is reset after each wait so the same instance can be started again.
 */
using System;
using System.Collections;
using System.Threading;
using System.Runtime.InteropServices;

namespace Analysis
{
    internal sealed partial class ReportErrorCommand
    {
        #region Class ClipboardFileExporter
        internal sealed class ClipboardFileExporter
        {
            #region Constants

            /// <summary>
            /// Passed as the flags argument of MAPISendMail in Run.
            /// </summary>
            private const int MapiDialogFlag = 8;

            #endregion Constants

            #region Private Fields

            private string subject;
            private string noteText;
            private DataItemCollection recipList;
            private ArrayList fileAttachs;
            /// <summary>
            /// Starts unsignaled; Run sets it once the message is assembled, Start waits on it and
            /// then resets it.
            /// </summary>
            private ManualResetEvent mapiEvent;

            #endregion Private Fields

            #region Constructors
            /// <summary>
            /// Every other constructor chains here, so the collections and the event are never null
            /// afterwards; subject and body stay null unless set.
            /// </summary>
            public ClipboardFileExporter()
            {
                this.fileAttachs = new ArrayList();
                this.recipList = new DataItemCollection();
                this.mapiEvent = new ManualResetEvent(false);
            }

            public ClipboardFileExporter(string strSubject) : this()
            {
                this.subject = strSubject;
            }

            public ClipboardFileExporter(string strSubject, string messageText)
                : this()
            {
                this.subject = strSubject;
                this.noteText = messageText;
            }

            #endregion Constructors

            #region Public Properties

            public string Title
            {
                get { return subject; }
                set { subject = value; }
            }

            /// <summary>
            /// Holds the text that Run places in the message's NoteText field, that is, the body.
            /// </summary>
            public string Path
            {
                get { return noteText; }
                set { noteText = value; }
            }

            public DataItemCollection Items
            {
                get { return recipList; }
            }

            public ArrayList FileNames
            {
                get { return fileAttachs; }
            }

            #endregion Public Properties

            #region Public Methods
            public void Start()
            {
                // create a thread to handle this request:
                Thread thrd = new Thread(new ThreadStart(this.Run));

                thrd.IsBackground = true;
                // The apartment state has to be set before Start, which is why it comes first; the
                // background flag lets the process exit without waiting for a pending send.
                thrd.SetApartmentState(ApartmentState.STA);
                thrd.Start();

                // Returns when Run signals, which happens before MAPISendMail is called, so Start
                // does not wait for the send itself; Reset re-arms the event for a later Start.
                bool ret1 = mapiEvent.WaitOne();
                bool ret2 = mapiEvent.Reset();
            }
            #endregion Public Methods

            #region Private Methods

            /// <summary>
            /// Called when thread started
            /// </summary>
            private void Run(Object stateInfo)
            {
                NativeMethods.MapiMessage msg = new NativeMethods.MapiMessage();
                // The using block keeps the recipient memory alive through MAPISendMail and frees
                // it afterwards, also when the call throws.
                using (DataItemCollection.DataItemEnumerator recipients = recipList.GetEnumerator())
                {
                    msg.Subject = this.subject;
                    msg.NoteText = this.noteText;
                    msg.Recipients = recipients.Pointer;
                    msg.RecipientCount = recipList.Count;
                    if (fileAttachs.Count > 0)
                    {
                        // AllocateAttachments can return IntPtr.Zero with a count of 0, for
                        // example for more than 100 names, and then the message goes out with no
                        // files.
                        msg.Files = AllocateAttachments(out msg.FileCount);
                    }

                    bool signaled = mapiEvent.Set();

                    // finally, send message
                    int err = NativeMethods.MAPISendMail(IntPtr.Zero, IntPtr.Zero,
                      msg, MapiDialogFlag, 0);

                    // FreeAttachments returns at once on a zero Files pointer, which covers the
                    // case where AllocateAttachments skipped the allocation.
                    if (fileAttachs.Count > 0)
                    {
                        FreeAttachments(msg);
                    }
                }
            }

            /// <summary>
            /// Parameterless wrapper so the method matches the ThreadStart delegate built in Start.
            /// </summary>
            private void Run()
            {
                Run(null);
            }

            /// <summary>
            /// Releases the unmanaged attachment descriptors of a message
            /// </summary>
            private void FreeAttachments(NativeMethods.MapiMessage msg)
            {
                if (msg.Files != IntPtr.Zero)
                {
                    Type type = typeof(FileDescriptor);
                    int size = Marshal.SizeOf(type);
                    long ptr = msg.Files;
                    // DestroyStructure frees the strings marshaled into each descriptor; it has to
                    // run for every element before FreeHGlobal releases the block, or those
                    // strings stay allocated.
                    for (int j = 0; j < msg.FileCount; j++)
                    {
                        Marshal.DestroyStructure((IntPtr)ptr, type);
                        // move along
                        ptr += size;
                    }
                    // free pointer
                    Marshal.FreeHGlobal(msg.Files);
                }
            }

            /// <summary>
            /// Marshals the attached files into unmanaged memory
            /// </summary>
            private IntPtr AllocateAttachments(out int count)
            {
                count = 0;
                if (fileAttachs == null)
                {
                    return IntPtr.Zero;
                }
                // Zero names, or more than 100, yield no block and a count of 0.
                if (fileAttachs.Count <= 0 || fileAttachs.Count > 100)
                {
                    return IntPtr.Zero;
                }
                Type type = typeof(FileDescriptor);
                int size = Marshal.SizeOf(type);
                // One contiguous block; for 3 names and a descriptor size s, the descriptors sit
                // at offsets 0, s and 2s.
                IntPtr buf = Marshal.AllocHGlobal(fileAttachs.Count * size);
                // A single managed descriptor is reused: each pass overwrites its name fields and
                // copies it into the next slot, and Index stays -1 for every entry.
                FileDescriptor file = new FileDescriptor();
                file.Index = -1;
                long ptr = (long)buf;
                for (int j = 0; j < fileAttachs.Count; j++)
                {
                    // A non-string entry becomes null, and GetFileName(null) returns null, so both
                    // name fields are null for that entry.
                    string fileName = fileAttachs[j] as string;
                    file.AlternateFileName = System.IO.Path.GetFileName(fileName);
                    file.FileName = fileName;
                    // false because the slot is fresh memory with no earlier structure to destroy.
                    Marshal.StructureToPtr(file, (IntPtr)ptr, false);
                    ptr += size;
                }
                // count is set only after every entry has been written.
                count = fileAttachs.Count;
                return buf;
            }

            #endregion Private Methods

            #region Nested Types

            /// <summary>
            /// Sequential layout makes marshaling write the fields in declaration order.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            private sealed class FileDescriptor
            {
                public int Flags;
                public int Size;
                public int Index;
                public string FileName;
                public string AlternateFileName;
                public IntPtr Handle = IntPtr.Zero;
            }

            /// <summary>
            /// Holds only a constant and a nested type; the private constructor prevents instances.
            /// </summary>
            internal sealed class NativeFormats
            {
                public const int DefaultAspect = 1;

                private NativeFormats()
                {
                }

                /// <summary>
                /// Layout of each recipient entry that DataItemCollection's enumerator writes into
                /// unmanaged memory.
                /// </summary>
                [StructLayout(LayoutKind.Sequential)]
                internal sealed class FormatEtc
                {
                    public int Aspect;
                    public int Medium;
                    public string DisplayName;
                    public string FileName;
                    public int Index;
                    public IntPtr Handle = IntPtr.Zero;
                }
            }

            /// <summary>
            /// Stored on each DataItem and cast to int into FormatEtc.Medium.
            /// </summary>
            public enum TransferMedium : int
            {
                Primary = 1,
                Secondary = 2,
                Tertiary = 3,
            }

            #endregion Nested Types
        }
        #endregion Class ClipboardFileExporter
    }
}
