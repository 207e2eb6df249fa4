/*
 * Reads XAML markup one node at a time and turns each element, end element, text, comment or CDATA
 * node into an IXamlTag with a source region. ReadNextTag drives a LineTrackingXmlReader and
 * records the name and value regions of each attribute. Every 1-based line and column is converted
 * into an absolute offset through the markup table passed to the constructor. The tag last
 * returned is kept for LastTag. The compilation unit, class, method and statement context are set
 * from outside, and Reset drops the unit, reader and last tag.
 */
namespace CodeParsing
{
    using System;
    using System.Xml;
    using TalreLio.CodeObjectModel.Reflection;

    internal sealed class XamlTagParser
    {
        private ICompilationUnit _compilationUnit;
        private LineTrackingXmlReader reader;
        /// <summary>
        /// One Point per markup line, indexed by line number minus one; ConvertRegion adds its Y to
        /// a column to get an offset.
        /// </summary>
        private Point[] _markupTable;
        private int _depth;
        private IMethod _targetMethod;
        private IClass _currentClass;
        private IStatement _currentIStatement;
        private ProjectLanguage _language;
        private IXamlTag _lastTag;
        private bool _hasContent;
        private int column = 1;
        private int line = 1;

        public XamlTagParser(LineTrackingXmlReader xmlReader, ProjectLanguage language, Point[] markupTable)
        {
            reader = xmlReader;
            _language = language;
            _markupTable = markupTable;
        }

        public ICompilationUnit CompilationUnit
        {
            get { return _compilationUnit; }
            set { _compilationUnit = value; }
        }

        public ProjectLanguage Language
        {
            get { return _language; }
            set { _language = value; }
        }

        public int LineOffset
        {
            get { return line; }
            set { line = value; }
        }

        public int ColumnOffset
        {
            get { return column; }
            set { column = value; }
        }

        public IXamlTag LastTag
        {
            get { return _lastTag; }
        }

        public int Depth
        {
            get { return _depth; }
            set { _depth = value; }
        }

        public bool HasContent
        {
            get { return _hasContent; }
            set { _hasContent = value; }
        }

        /// <summary>
        /// Returns the next supported node as a tag and skips other node types. If the input ends
        /// first, it returns a tag of type 17 with an empty value.
        /// </summary>
        public IXamlTag ReadNextTag()
        {
            XamlTag tag = null;
            int tagType = 20;
            string tagValue = string.Empty;
            TagAttributeCollection tagAttributes = null;
            // These locals hide the line and column fields, so positions in this method come only
            // from the reader.
            int line = 0,
                column = 0,
                endLine = 0,
                endColumn = 0;

            while (reader.Read())
            {
                tagType = 20;
                tagValue = string.Empty;
                tagAttributes = null;
                line = 0;
                column = 0;
                endLine = 0;
                endColumn = 0;

                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // An empty element such as <Button/> gets 18, and an element with a
                        // separate closing tag gets 1.
                        tagType = reader.IsEmptyElement ? 18 : 1;
                        tagValue = reader.Name;
                        break;
                    case XmlNodeType.Text:
                        tagType = 3;
                        tagValue = reader.Value;
                        break;
                    case XmlNodeType.Comment:
                        tagType = 6;
                        tagValue = reader.Value;
                        break;
                    case XmlNodeType.EndElement:
                        tagType = 2;
                        tagValue = reader.Name;
                        break;
                    case XmlNodeType.CDATA:
                        tagType = 19;
                        tagValue = reader.Value;
                        break;
                    default:
                        // Any other node type, such as whitespace, is skipped and the loop reads
                        // on.
                        continue;
                }

                // store current position as beginning point
                // for computing the codeObject position in source

                line = reader.LineNumber;
                column = reader.ColumnNumber;

                if (tagValue.IndexOf('\n') == -1)
                {
                    endLine = line;
                    endColumn = column + tagValue.Length - 1;
                }
                else
                {
                    string[] lines = tagValue.Split('\n');
                    endLine = line + lines.Length - 1;
                    endColumn = lines[lines.Length - 1].Length;
                }

                if (reader.HasAttributes)
                {
                    string value = string.Empty, name = string.Empty;

                    tagAttributes = new TagAttributeCollection();
                    IRegion region = null, subRegion = null;

                    // Each attribute gets a region for its name. For example, "Width" at column 10
                    // spans columns 10 to 14. A separate sub-region is built for its value, measured
                    // from the value's own position inside the quotes.
                    while (reader.MoveToNextAttribute())
                    {
                        name = reader.Name;
                        region = ConvertRegion(reader.LineNumber,
                            reader.ColumnNumber, reader.LineNumber,
                            reader.ColumnNumber + name.Length - 1);

                        value = reader.Value;
                        // ReadAttributeValue moves onto the value's text node, so the position
                        // read next belongs to the value rather than the name.
                        reader.ReadAttributeValue();

                        subRegion = ConvertRegion(reader.LineNumber,
                            reader.ColumnNumber, reader.LineNumber,
                            reader.ColumnNumber + value.Length - 1);

                        tagAttributes.Add(new XamlTagAttribute(name, value, region,
                            subRegion));
                    }

                    // Returns from the attributes to the element node before the rewind below.
                    reader.MoveToElement();
                }

                // The end point is taken from the reader after rewinding to the mark named
                // "ElementRegion" and reading once; Rewind_Reset is then called with the same mark
                // name.
                reader.Rewind("ElementRegion");
                reader.Read();

                // store current position as end point
                // for computing the codeObject position in source

                endLine = reader.LineNumber;
                endColumn = reader.ColumnNumber;

                reader.Rewind_Reset("ElementRegion");

                // The project file and unit come from _compilationUnit when it is set and are null
                // otherwise; tagAttributes stays null for nodes without attributes.
                tag = new XamlTag(
                    tagType, tagValue, ConvertRegion(line, column, endLine, endColumn),
                    _compilationUnit == null ? null :
                        _compilationUnit.ProjectFile, _compilationUnit, tagAttributes, null);

                // Read after the rewind calls, so this is the reader's depth at that point.
                tag.Depth = reader.Depth;

                break;
            }

            // check if last token was an error

            if (reader.EOF && tag == null)
            {
                // The region starts and ends at the reader's final position, with -1 for both
                // offsets, because the markup table is not consulted.
                line = endLine = reader.LineNumber;
                column = endColumn = reader.ColumnNumber;

                tag = new XamlTag(
                    17, string.Empty, RegionFactory.CreateRegion(line, column, -1, endLine, endColumn, -1),
                    _compilationUnit == null ? null : _compilationUnit.ProjectFile, _compilationUnit, null, null);
            }
            // Set even when tag is null, so LastTag always matches the latest return value.
            _lastTag = tag;

            return tag;
        }

        /// <summary>
        /// The language, markup table, depth, offsets and context survive a reset.
        /// </summary>
        public void Reset()
        {
            _compilationUnit = null;
            reader = null;
            _lastTag = null;
        }

        public XmlReader GetXmlReader()
        {
            return reader;
        }

        public void SetContext(IClass c, IMethod m)
        {
            _currentClass = c;
            _targetMethod = m;
        }

        /// <summary>
        /// Sets the same fields as LineOffset and ColumnOffset.
        /// </summary>
        public void SetOffsets(int lineOffset, int columnOffset, int markupOffset)
        {
            line = lineOffset;
            column = columnOffset;
        }

        public void SetStatement(IStatement currentStatement)
        {
            _currentIStatement = currentStatement;
        }

        private IRegion ConvertRegion(int beginLine, int beginColumn, int endLine, int endColumn)
        {
            Point source = _markupTable[beginLine - 1];
            int beginln = source.Y + beginColumn;
            source = _markupTable[endLine - 1];
            int endln = source.Y + endColumn;

            // The region keeps both the line and column pairs and the computed offsets.
            return RegionFactory.CreateRegion(beginLine, beginColumn, beginln, endLine, endColumn, endln);
        }
    }
}
