// Stand-in for Visual Studio's open documents (EnvDTE.Documents, supplied by the IDE): the files open in the
// stand-in editor. Only the members the packages call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EnvDTE;

namespace VisualStudio.StandIn
{
    public class StandInDocuments : Documents
    {
        private readonly StandInDte dte;
        internal readonly List<StandInDocument> Items = new List<StandInDocument>();

        internal StandInDocuments(StandInDte dte)
        {
            this.dte = dte;
        }

        public DTE DTE { get { return dte; } }

        public DTE Parent { get { return dte; } }

        public int Count { get { return Items.Count; } }

        /// <summary>A document by its position (from 1) or by its file name or full name.</summary>
        public Document Item(object index)
        {
            if (index is int)
            {
                return Items[(int)index - 1];
            }
            string name = (string)index;
            return Items.FirstOrDefault(d => string.Equals(d.FullName, name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerator GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        /// <summary>Opens a file (or activates it when already open) and makes it the active document.</summary>
        public Document Open(string PathName, string Kind, bool ReadOnly)
        {
            var document = (StandInDocument)Item(Path.GetFullPath(PathName));
            if (document == null)
            {
                ProjectItem projectItem = dte.Solution.FindProjectItem(PathName);
                document = new StandInDocument(dte, PathName, projectItem);
                Items.Add(document);
            }
            document.Activate();
            return document;
        }

        public void SaveAll()
        {
            foreach (StandInDocument document in Items)
            {
                document.Save(null);
            }
        }

        public void CloseAll(vsSaveChanges Save)
        {
            foreach (StandInDocument document in Items.ToArray())
            {
                document.Close(Save);
            }
        }

        // The interfaces' members: those above forward there, the rest are not called by the packages.
        EnvDTE.DTE EnvDTE.Documents.DTE { get { return DTE; } }
        EnvDTE.DTE EnvDTE.Documents.Parent { get { return Parent; } }
        System.Collections.IEnumerator EnvDTE.Documents.GetEnumerator() { return GetEnumerator(); }
        EnvDTE.Document EnvDTE.Documents.Item(object index) { return Item(index); }
        int EnvDTE.Documents.Count { get { return Count; } }
        EnvDTE.Document EnvDTE.Documents.Add(string Kind) { throw new NotImplementedException(); }
        void EnvDTE.Documents.CloseAll(EnvDTE.vsSaveChanges Save) { CloseAll(Save); }
        void EnvDTE.Documents.SaveAll() { SaveAll(); }
        EnvDTE.Document EnvDTE.Documents.Open(string PathName, string Kind, bool ReadOnly) { return Open(PathName, Kind, ReadOnly); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
