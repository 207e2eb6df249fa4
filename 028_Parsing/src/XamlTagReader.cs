/*
 * Turns the next relevant node of a LocationXmlReader into an IXamlTag carrying a type code, name
 * or text, attributes and a source region. `ReadTag` skips XML declarations and any node types it
 * does not map. It records the start position and collects each attribute with its own name and
 * value regions. It then returns the reader to the element and builds the tag, with its end
 * position taken from the reader after it moves to an "ElementRegion" marker. Regions get absolute
 * offsets from the `lines` table through `GetRegion`. The last tag read is kept for `CurrentTag`.
 */
using System;
using System.Xml;

using TalreLio.CodeObjectModel.Reflection;

namespace Parsing
{
    internal sealed class XamlTagReader
    {
        #region Constructors and destructor

        /// <summary>
        /// `lines` holds one entry per source line, first line at index 0. `GetRegion` adds its Y
        /// to a column to get an absolute offset.
        /// </summary>
        public XamlTagReader(LocationXmlReader reader, ProjectLanguage language, Point[] lines)
        {
            this.reader = reader;
            this.language = language;
            this.lines = lines;
        }

        #endregion

        #region Properties and indexers: Public

        public ICompilationUnit CompilationUnit
        {
            get { return cu; }
            set { cu = value; }
        }

        public ProjectLanguage Language
        {
            get { return language; }
            set { language = value; }
        }

        public Int32 CurrentLine
        {
            get { return line; }
            set { line = value; }
        }

        public Int32 CurrentColumn
        {
            get { return col; }
            set { col = value; }
        }

        public IXamlTag CurrentTag
        {
            get { return token; }
        }

        public Int32 BaseOffset
        {
            get { return baseOffset; }
            set { baseOffset = value; }
        }

        public Boolean HasNextNode
        {
            get { return hasNextNode; }
            set { hasNextNode = value; }
        }

        #endregion

        public IXamlTag ReadTag()
        {
            IXamlTag res = null;
            Int32 type = 20;
            String value = String.Empty;
            TagAttributeCollection a = null;
            Int32 startLine = 0;
            Int32 startCol = 0;
            Int32 endLine = 0;
            Int32 endCol = 0;

            // The locals are reset on each pass, but the loop only ever completes one pass: every
            // mapped node breaks out after building a tag, and every other node continues.
            while (reader.Read())
            {
                type = 20;
                value = String.Empty;
                a = null;
                startLine = 0;
                startCol = 0;
                endLine = 0;
                endCol = 0;

                switch (reader.NodeType)
                {
                    case XmlNodeType.XmlDeclaration:
                        continue;

                    case XmlNodeType.Element:
                        // Empty elements get code 18, elements with content get code 1; the other
                        // branches assign their own fixed codes.
                        type = reader.IsEmptyElement ? 18 : 1;
                        value = reader.Name;
                        break;

                    case XmlNodeType.EndElement:
                        type = 2;
                        value = reader.Name;
                        break;

                    case XmlNodeType.Text:
                        type = 3;
                        value = reader.Value;
                        break;

                    case XmlNodeType.CDATA:
                        type = 19;
                        value = reader.Value;
                        break;

                    case XmlNodeType.Comment:
                        type = 6;
                        value = reader.Value;
                        break;

                    default:
                        continue;
                }

                // obtain line and column start values
                startLine = reader.LineNumber;
                startCol = reader.LinePosition;
                // A single-line value ends on its last character, so start column 4 with "Grid"
                // gives end column 7. For multi-line text such as "a\nbc", the end line is one
                // past the start, and the end column is the length of the last piece, 2.
                if (value.IndexOf('\n') == -1)
                {
                    endLine = startLine;
                    endCol = startCol + value.Length - 1;
                }
                else
                {
                    String[] lines = value.Split('\n');
                    endLine = startLine + lines.Length - 1;
                    endCol = lines[lines.Length - 1].Length;
                }

                // deal with attributes
                if (reader.HasAttributes)
                {
                    String name = String.Empty;
                    String attrValue = String.Empty;
                    a = new TagAttributeCollection();
                    IRegion nameRegion = null;
                    IRegion valueRegion = null;
                    // The name region uses the reader's position on the attribute.
                    // `ReadAttributeValue` then steps into the value node, so the value region
                    // uses the value's own position.
                    while (reader.MoveToNextAttribute())
                    {
                        name = reader.Name;
                        nameRegion = GetRegion(
                            reader.LineNumber,
                            reader.LinePosition,
                            reader.LineNumber,
                            reader.LinePosition + name.Length - 1);
                        reader.ReadAttributeValue();
                        attrValue = reader.Value;
                        valueRegion = GetRegion(
                            reader.LineNumber,
                            reader.LinePosition,
                            reader.LineNumber,
                            reader.LinePosition + attrValue.Length - 1);
                        a.Add(new XamlTagAttribute(name, attrValue, nameRegion, valueRegion));
                    }
                    // Returns the reader from the attribute to the element, so the depth and the
                    // next reads start from the element itself.
                    reader.MoveToElement();
                }

                // The end line and column used for the tag's region come from the reader's
                // position after this move and one `Read`. They replace the values computed from
                // the text above.
                reader.MoveToRegionStart("ElementRegion");
                reader.Read();
                endLine = reader.LineNumber;
                endCol = reader.LinePosition;
                reader.ReadEndElement("ElementRegion");
                res = new XamlTag(type, value, GetRegion(startLine, startCol,
                    endLine, endCol), cu != null ? cu.ProjectFile : null,
                    cu, a, null);
                // Depth is read after the region marker is consumed, so it reflects the reader's
                // position at that point.
                res.Depth = reader.Depth;
                break;
            }

            // end of file
            if (reader.EOF && res == null)
            {
                startLine = endLine = reader.LineNumber;
                startCol = endCol = reader.LinePosition;
                res = new XamlTag(17, String.Empty, RegionFactory.CreateRegion(startLine,
                    startCol, -1, endLine, endCol, -1), cu != null ?
                    cu.ProjectFile : null, cu, null, null);
            }

            token = res;
            return res;
        }

        /// <summary>
        /// Only the compilation unit, reader and last tag are cleared. `lines`, language and
        /// position stay, so a new reader must be given through a new instance.
        /// </summary>
        public void Reset()
        {
            cu = null;
            reader = null;
            token = null;
        }

        public XmlReader GetXmlReader()
        {
            return reader;
        }

        public void SetContext(IClass type, IMethod methodMember)
        {
            this.type = type;
            this.methodMember = methodMember;
        }

        /// <summary>
        /// Only line and column are stored; the offset argument is not kept.
        /// </summary>
        public void SetPosition(Int32 currentLine, Int32 currentColumn,
            Int32 offset)
        {
            line = currentLine;
            col = currentColumn;
        }

        public void SetStatement(IStatement stmt)
        {
            curStatement = stmt;
        }

        #region Methods: Private

        private IRegion GetRegion(Int32 startLine, Int32 startColumn,
            Int32 endLine, Int32 endColumn)
        {
            Int32 indexStart = lines[startLine - 1].Y + startColumn;
            Int32 indexEnd = lines[endLine - 1].Y + endColumn;
            return RegionFactory.CreateRegion(startLine, startColumn, indexStart, endLine,
                endColumn, indexEnd);
        }

        #endregion

        #region Fields

        private ICompilationUnit cu;
        private LocationXmlReader reader;
        private Int32 line = 1;
        private Int32 col = 1;
        private IXamlTag token;
        private Point[] lines;
        private Int32 baseOffset;
        private ProjectLanguage language;
        private IClass type;
        private IMethod methodMember;
        private IStatement curStatement;
        private Boolean hasNextNode;

        #endregion
    }
}
