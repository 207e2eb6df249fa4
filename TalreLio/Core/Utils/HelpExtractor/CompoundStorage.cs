/*
 * Opens a COM structured storage file and searches it for a stream by name, returning that
 * stream's text. GetPage walks the storage's elements depth-first. Each sub-storage is wrapped in
 * a temporary CompoundStorage, searched recursively and disposed straight after, and the search
 * stops at the first stream whose name matches. Each instance owns its IStorage and releases it in
 * Dispose.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using App.PropertyFiles;

namespace TalreLio.Core.Utils.HelpExtractor
{
    public sealed class CompoundStorage : IDisposable
    {
        private IStorage storage;
        private string name;
        private string path;

        /// <summary>
        /// Only this public constructor opens a file; the private ones wrap an IStorage that the
        /// new instance then owns and releases.
        /// </summary>
        public CompoundStorage(string name)
        {
            this.name = name;
            this.storage = ((IStorageFactory)new StorageFactory()).StgOpenStorage(this.name, IntPtr.Zero, 32, IntPtr.Zero, 0);
        }

        private CompoundStorage(string name, IStorage storage)
        {
            this.name = name;
            this.storage = storage;
        }

        private CompoundStorage(string name, string path, IStorage storage)
        {
            this.name = name;
            this.path = path;
            this.storage = storage;
        }

        public string GetPage(string pageName)
        {
            // Enumerate storage nodes
            IEnumStatStg enumStatStg;
            int num = storage.EnumElements(0, IntPtr.Zero, 0, out enumStatStg);
            int errorCode = enumStatStg.Reset();

            // Loop through storage enumeration
            System.Runtime.InteropServices.ComTypes.STATSTG statElement;
            int celtFetched;

            // Elements are fetched one at a time; the loop ends once Next stops returning zero.
            while (enumStatStg.Next(1, out statElement, out celtFetched) == 0)
            {
                String statName = statElement.pwcsName;

                // Get type of this storage node
                switch (statElement.type)
                {
                    case (int)ExamineType.Storage:
                        // Recurse
                        CompoundStorage compound = new CompoundStorage(statName, storage.OpenStorage(statName, IntPtr.Zero, 16, IntPtr.Zero, 0));
                        String lp = compound.GetPage(pageName);
                        compound.Dispose();

                        // Both null and an empty result mean the page was not in that sub-storage,
                        // so the search carries on with the next element.
                        if (lp != null)
                        {
                            if (lp.Length > 0)
                            {
                                // The enumerator is released before each return, so no exit leaves
                                // it held.
                                Marshal.ReleaseComObject(enumStatStg);
                                return lp;
                            }
                        }
                        break;

                    case (int)ExamineType.Stream:
                        // A stream, check if it is the correct one
                        if (statName.Equals(pageName))
                        {
                            // Load the stream
                            var pageStream = storage.OpenStream(statName, IntPtr.Zero, 16, 0);
                            ComStreamReader stream = new ComStreamReader(statName, pageStream);
                            string text = stream.ReadText();
                            Marshal.ReleaseComObject(pageStream);
                            Marshal.ReleaseComObject(enumStatStg);
                            return text;
                        }

                        break;
                }
            }

            Marshal.ReleaseComObject(enumStatStg);
            // An empty string rather than null signals that no stream matched.
            return String.Empty;
        }

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        /// <summary>
        /// Null unless the instance was built with the three-argument constructor.
        /// </summary>
        public string Path
        {
            get
            {
                return this.path;
            }
        }

        public void Dispose()
        {
            // Releasing once and clearing the field makes a second Dispose do nothing.
            if (this.storage != null)
            {
                Marshal.ReleaseComObject(this.storage);
                this.storage = null;
            }
        }
    }
}
