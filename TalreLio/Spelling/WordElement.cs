/*
 * One occurrence of a word in a source file: its text, its start and end positions, the source
 * line it sits on and its parse flags.
 */
using System;
using TalreLio.Spelling.Parsers;

namespace TalreLio.Spelling
{
  public class WordElement : SourceElement
  {
    private readonly string word;
    private SourceLine sourceLine;
    private ParsedWordFlags flags;

    /// <summary>
    /// The element ends where the word's text ends on its line.
    /// </summary>
    public WordElement(SourcePosition start, string word, SourceLine sourceLine, ParsedWordFlags flags)
      : base(start, new SourcePosition(start.Line, start.Column + (uint) word.Length, start.SourceFile))
    {
      // With start (4,10) and word "color", the end position passed to the base is (4,15) in the
      // same file.
      this.word = word;
      this.sourceLine = sourceLine;
      this.flags = flags;
    }

    public string Word
    {
      get
      {
        return this.word;
      }
    }

    public ParsedWordFlags Flags
    {
      get
      {
        return this.flags;
      }
    }

    public SourceLine SourceLine
    {
      get
      {
        return this.sourceLine;
      }
    }

    public override void OffsetLine(int offset)
    {
      base.OffsetLine(offset);
      // The stored source line is shifted too, so the element and its line keep the same line
      // offset.
      this.sourceLine.OffsetLine(offset);
    }

    public override bool Equals(object obj)
    {
      WordElement wordElement = obj as WordElement;
      // Equality needs the same text (ordinal comparison) and equal start and end positions; flags
      // and source line are ignored.
      if (wordElement != null && wordElement.word == this.word && (object.Equals(wordElement.StartPosition, this.StartPosition) && object.Equals(wordElement.EndPosition, this.EndPosition)))
        return true;
      return false;
    }

    public override int GetHashCode()
    {
      return base.GetHashCode() + this.word.GetHashCode();
    }
  }
}
