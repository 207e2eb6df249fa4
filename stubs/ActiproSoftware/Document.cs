// Stand-in for ActiproSoftware SyntaxEditor (a code editor control; not served on NuGet for net48 here).
// Only the members the project calls.
using System;
using System.Text;

namespace ActiproSoftware.SyntaxEditor
{
    /// <summary>
    /// The text of an editor; offsets count characters from the start, lines end at "\n".
    /// </summary>
    public class Document
    {
        private SyntaxEditor editor;
        private string text = String.Empty;
        private bool updatingEditor;
        private string languageFile;

        public Document()
        {
        }

        internal Document(SyntaxEditor editor)
        {
            this.editor = editor;
        }

        /// <summary>Shows this document in <paramref name="owner"/>; the editor's text becomes the document's.</summary>
        internal void Attach(SyntaxEditor owner)
        {
            editor = owner;
            Text = text;
        }

        /// <summary>Takes over text typed into the editor.</summary>
        internal void OnEditorTextChanged(string editorText)
        {
            if (!updatingEditor)
            {
                text = editorText ?? String.Empty;
            }
        }

        /// <summary>The syntax definition file last loaded (the stand-in colours nothing).</summary>
        public string LanguageFile
        {
            get { return languageFile; }
        }

        public void LoadLanguageFromXml(string path, int encryptionKey)
        {
            languageFile = path;
        }

        /// <summary>The text with every line end written as <paramref name="lineEndStyle"/> gives.</summary>
        public string ToString(LineEndStyle lineEndStyle)
        {
            return text.Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
        }

        public string Text
        {
            get { return text; }
            set
            {
                text = value ?? String.Empty;
                if (editor != null)
                {
                    updatingEditor = true;
                    try
                    {
                        editor.Text = text;
                    }
                    finally
                    {
                        updatingEditor = false;
                    }
                }
            }
        }

        public int ConvertPositionToOffset(Position position)
        {
            return ConvertPositionToOffset(text, position.Line, position.Character);
        }

        /// <summary>The offset of a zero-based line and character in <paramref name="text"/>, within its length.</summary>
        internal static int ConvertPositionToOffset(string text, int line, int character)
        {
            int offset = 0;
            for (int i = 0; i < line; i++)
            {
                int next = text.IndexOf('\n', offset);
                if (next < 0)
                {
                    return text.Length;
                }

                offset = next + 1;
            }

            return Math.Min(offset + character, text.Length);
        }

        public string GetText(int offset, int length)
        {
            return text.Substring(offset, length);
        }

        public void ApplyModification(DocumentModificationType type, int offset, int length)
        {
            ApplyModification(type, offset, length, String.Empty);
        }

        public void ApplyModification(DocumentModificationType type, int offset, int length, string newText)
        {
            StringBuilder builder = new StringBuilder(text);
            builder.Remove(offset, length);
            builder.Insert(offset, newText ?? String.Empty);
            Text = builder.ToString();
        }
    }
}
