/*
 * Fetches Windows shell icons through native calls and turns them into bitmaps, and defines a list
 * view row that shows one spelling error with a wavy underline. Each SpellingErrorListItem's
 * constructor calls AddToView, which asks ShellIcons.GetFileBitmap for a bitmap for the error's
 * file and stores it in the parent's small image list under the file extension. GetFileBitmap
 * keeps its results in a static cache that every caller shares and that is never cleared. Draw
 * paints the row's background and source line, then measures where the misspelled word sits and
 * draws a zigzag under it.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Spelling;

#endregion

namespace DocumentationMaintenance
{
  internal class ShellIcons
  {
    /// <summary>
    /// Max.length of file full paths.
    /// </summary>
    private const int MaxPath = 260;

    /// <summary>
    /// Passed as the file attributes argument of SHGetFileInfo, not as a flag.
    /// </summary>
    private const uint ShgfiIcon = 16;
    private const uint ShgfiUsefileattributes = 128;

    [DllImport("User32.dll")]
    private static extern int DestroyIcon(IntPtr hIcon);

    [DllImport("Shell32.dll")]
    private static extern IntPtr SHGetFileInfo(
      string pszPath,
      uint dwFileAttributes,
      ref ShellFileInfo psfi,
      uint cbSizeFileInfo,
      uint uFlags);

    [DllImport("comctl32")]
    private static extern IntPtr ImageList_GetIcon(
      IntPtr himl,
      int intImageIndex,
      IconFlags uDrawingOption);

    /// <summary>
    /// Shared by all callers and never emptied, so callers get the same Bitmap instance back and
    /// must not dispose it.
    /// </summary>
    private static IDictionary<string, Bitmap> bitmapCache = new Dictionary<string, Bitmap>();

    public static Icon GetImageListIcon(IntPtr imageList, int index)
    {
      // Icon.FromHandle does not take ownership of the native handle, so the clone gives a managed
      // copy and the handle can be destroyed at once without leaking.
      IntPtr iconHandle = ImageList_GetIcon(imageList, index, IconFlags.None);
      Icon icon = (Icon)Icon.FromHandle(iconHandle).Clone();
      DestroyIcon(iconHandle);
      return icon;
    }

    public static Bitmap GetFileBitmap(string path, IconSize size, bool linkOverlay, Color backColor)
    {
      try
      {
        // The path is lowercased so case variants share one entry, and the back color is part of
        // the key because it is painted into the bitmap.
        string key = string.Concat(path.ToLowerInvariant(), ColorTranslator.ToHtml(backColor));
        if (bitmapCache.ContainsKey(key))
        {
          return bitmapCache[key];
        }

        Icon icon = GetFileIcon(path, size, linkOverlay);
        // The icon is drawn over a filled rectangle so its transparent pixels take the given
        // background color.
        Bitmap bitmap = new Bitmap(icon.Width, icon.Height);
        using (Graphics graphics = Graphics.FromImage(bitmap))
        {
          using (SolidBrush brush = new SolidBrush(backColor))
          {
            graphics.FillRectangle(brush, 0, 0, bitmap.Width, bitmap.Height);
            graphics.DrawIcon(icon, 0, 0);
          }
        }

        bitmapCache.Add(key, bitmap);
        return bitmap;
      }
      catch (Exception)
      {
        // On any failure an empty bitmap is returned and nothing is cached, so the next call for
        // the same key tries again.
        if (size == IconSize.Small)
        {
          return new Bitmap(32, 32);
        }

        return new Bitmap(16, 16);
      }
    }

    public static Icon GetFileIcon(string path, IconSize size, bool linkOverlay)
    {
      // SmallIconFlag is zero, so OR-ing it in changes nothing; a small icon is simply what you
      // get when LargeIconFlag is absent.
      ShellIconFlags flags = ShellIconFlags.IconOnly | ShellIconFlags.SysIconIndexFlag;
      if (linkOverlay)
      {
        flags |= ShellIconFlags.AddOverlay;
      }

      if (size == IconSize.Large)
      {
        flags |= ShellIconFlags.LargeIconFlag;
      }
      else
      {
        flags |= ShellIconFlags.SmallIconFlag;
      }

      ShellFileInfo info = default(ShellFileInfo);
      // The return value is not checked; the icon comes only from the handle written into info.
      SHGetFileInfo(path, ShgfiUsefileattributes, ref info, (uint)Marshal.SizeOf(info), (uint)flags);
      Icon icon = (Icon)Icon.FromHandle(info.IconHandle).Clone();
      DestroyIcon(info.IconHandle);
      return icon;
    }

    public static Icon GetFolderIcon(IconSize size, IconOverlayMode mode)
    {
      // Passes a null path, so the icon depends only on the attributes and flags.
      return GetFolderIcon(null, size, mode);
    }

    public static Icon GetFolderIcon(string path, IconSize size, IconOverlayMode mode)
    {
      ShellIconFlags flags = ShellIconFlags.IconOnly | ShellIconFlags.SysIconIndexFlag;
      if (mode == IconOverlayMode.Plain)
      {
        flags |= ShellIconFlags.NoOverlay;
      }

      if (IconSize.Large == size)
      {
        flags |= ShellIconFlags.LargeIconFlag;
      }
      else
      {
        flags |= ShellIconFlags.SmallIconFlag;
      }

      ShellFileInfo info = default(ShellFileInfo);
      // The same constant that GetFileIcon gets from ShgfiUsefileattributes goes here through
      // ShgfiIcon, as the attributes argument.
      SHGetFileInfo(path, ShgfiIcon, ref info, (uint)Marshal.SizeOf(info), (uint)flags);
      Icon icon = (Icon)Icon.FromHandle(info.IconHandle).Clone();
      DestroyIcon(info.IconHandle);
      return icon;
    }

    /// <summary>
    /// Options for retrieving an icon from an ImageList.
    /// </summary>
    [Flags]
    public enum IconFlags
    {
      /// <summary>
      /// Several names share a value, such as SmallIcon, DisplayName and TypeName at 4, so ToString
      /// on such a value may print any of them; this file passes only None.
      /// </summary>
      None = 0,
      Icon = 1,
      OpenIcon = 2,
      OpenIconAlias = 2,
      SmallIcon = 4,
      DisplayName = 4,
      TypeName = 4,
      Attributes = 16,
      IconLocation = 32,
      ExeType = 64,
      OverlayMask = 3840,
      SysIconIndex = 4096,
      LinkOverlay = 8192,
      Selected = 16384,
      AttributeSpecified = 32768
    }

    /// <summary>
    /// Contains information about a file object.
    /// </summary>
    private struct ShellFileInfo
    {
      public const int TypeNameLength = 80;

      #region Fields

      public IntPtr IconHandle;
      public int IconIndex;
      public uint Attributes;

      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxPath)]
      public string DisplayName;

      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = TypeNameLength)]
      public string TypeName;

      #endregion
    }

    /// <summary>
    /// Specifies the overlay mode of a folder icon.
    /// </summary>
    public enum IconOverlayMode
    {
      Plain = 0,
      Overlay = 1
    }

    /// <summary>
    /// Specifies the size of the retrieved icon.
    /// </summary>
    public enum IconSize
    {
      Small = 0,
      Large = 1
    }

    /// <summary>
    /// Flags for controling the ShGetFileInfo function.
    /// </summary>
    [Flags]
    private enum ShellIconFlags : uint
    {
      SmallIconFlag = 0,
      LargeIconFlag = 1,
      NoOverlay = 2,
      SelectedFlag = 4,
      OpenIconFlag = 8,
      IconOnly = 16,
      UseFileAttributes = 32,
      LinkOverlayFlag = 64,
      SysIconIndexFlag = 256,
      DisplayNameFlag = 512,
      TypeNameFlag = 1024,
      AttributesFlag = 2048,
      IconLocationFlag = 4096,
      ExeTypeFlag = 8192,
      SysSmallIcon = 16384,
      AddOverlay = 32768,
      AttributeSpecifiedFlag = 65536,
      ItemFromHandle = 131072
    }
  }

  /// <summary>
  /// A list view item that represents a spelling error.
  /// </summary>
  internal partial class SpellingErrorListItem : System.Windows.Forms.ListViewItem
  {
    private readonly Word word;
    private readonly WordElement wordElement;
    /// <summary>
    /// Filled on first use by GetItemFont, so drawing and measuring use the same font object.
    /// </summary>
    private Font font;
    private string fileName;

    /// <summary>
    /// Initializes a new instance of the <see cref="T:SpellingErrorListItem"/> class.
    /// </summary>
    /// <param name="parent">The parent list view.</param>
    /// <param name="word">The word that contains the spelling error.</param>
    /// <param name="wordElement">The spelling error.</param>
    internal SpellingErrorListItem(
      System.Windows.Forms.ListView parent,
      Word word,
      WordElement wordElement)
    {
      // Both fields must be set before AddToView runs, since it reads fileName and ImageKey; files
      // with the same extension therefore share one image.
      fileName = System.IO.Path.GetFileName(wordElement.SourceLine.SourceFile.FullName);
      ImageKey = System.IO.Path.GetExtension(wordElement.SourceLine.SourceFile.FullName);

      AddToView(parent);

      this.wordElement = wordElement;
      this.word = word;
      Text = this.wordElement.SourceLine.LineNumberDisplay.ToString();
      SubItems.Add(this.wordElement.SourceLine.LineContent);
    }

    /// <summary>
    /// Gets the spelling error.
    /// </summary>
    public WordElement Element()
    {
      {
        return wordElement;
      }
    }

    /// <summary>
    /// Gets the word.
    /// </summary>
    public Word Word()
    {
      {
        return word;
      }
    }

    /// <summary>
    /// Gets the font the row is drawn and measured with: the item's font, taken once.
    /// </summary>
    private Font GetItemFont()
    {
      return font ?? (font = Font);
    }

    /// <summary>
    /// Draws the list item.
    /// </summary>
    /// <param name="e">A <see cref="System.Windows.Forms.DrawListViewSubItemEventArgs"/> object that contains the data needed to draw the item.</param>
    internal void Draw(System.Windows.Forms.DrawListViewSubItemEventArgs e)
    {
      // Declared outside the try so the catch block can log the range; if measuring never ran, it
      // logs the default range of 0 and 0.
      CharacterRange[] ranges = new CharacterRange[1];
      Region[] regions = null;
      try
      {
        // One format is used for both DrawString and MeasureCharacterRanges, so the measured word
        // bounds line up with the drawn text; no wrapping or trimming keeps the line on one row.
        StringFormat format = new StringFormat();
        format.FormatFlags = StringFormatFlags.MeasureTrailingSpaces |
          StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
        format.Trimming = StringTrimming.None;

        RectangleF rect = e.Bounds;
        Brush foreBrush = SpellingErrorListView.GetCachedBrush(ForeColor);

        if (Selected)
        {
          e.Graphics.FillRectangle(SystemBrushes.Highlight, rect);
          foreBrush = SystemBrushes.HighlightText;
        }
        else
        {
          e.Graphics.FillRectangle(SpellingErrorListView.GetCachedBrush(BackColor), rect);
        }

        e.Graphics.DrawString(wordElement.SourceLine.LineContent, GetItemFont(), foreBrush, rect, format);
        // If the word is not found in the line, only the text is drawn and no underline is added;
        // otherwise just its first occurrence is underlined.
        if (wordElement.SourceLine.LineContent.IndexOf(wordElement.Word) < 0)
        {
          return;
        }

        ranges[0] = new CharacterRange(wordElement.SourceLine.LineContent.IndexOf(
          wordElement.Word), wordElement.Word.Length);

        format.SetMeasurableCharacterRanges(ranges);
        regions = e.Graphics.MeasureCharacterRanges(wordElement.SourceLine.LineContent,
          GetItemFont(), e.Bounds, format);

        // The color is read from the property service as an HTML color string, with red as the
        // default.
        Pen pen = new Pen(ColorTranslator.FromHtml(((IPropertyService)ServiceManager.Services.GetService(
          typeof(IPropertyService))).GetProperty("SpellingErrorColor", ColorTranslator.ToHtml(Color.Red))));

        try
        {
          for (int r = 0; r < regions.Length; ++r)
          {
            RectangleF region = regions[r].GetBounds(e.Graphics);

            // Draws a zigzag along the bottom of the word: each segment moves 2 pixels right and 2
            // pixels up, then the next goes back down. For X 10, width 6 and bottom 20 the lines
            // are (10,20)-(12,18), (12,18)-(14,20) and (14,20)-(16,18), and the loop stops at 16.
            int single = -2 * 1;
            int jump = 2;
            int down = (int)region.Y + (int)region.Height;
            int up = (int)region.X;

            while (up < region.X + region.Width)
            {
              e.Graphics.DrawLine(pen, up, down, up + jump, down + single);

              down += single;
              single = -1 * single;
              up += jump;
            }
          }
        }
        finally
        {
          if (pen != null)
          {
            pen.Dispose();
          }
        }
      }
      catch (System.Exception ex)
      {
        // Errors are logged and not rethrown, so one bad row does not stop the rest of the list
        // from painting; the second log line records the word, its index, the line and the bounds.
        UnhandledExceptionManager.LogExceptionHandler("SpellingErrorListItem->Draw: ", ex);
        UnhandledExceptionManager.LogHandler(string.Format("Draw: Word: \"{0}\"; IndexOf: {1}, Line: \"{2}\", Bounds: {3},{4},{5},{6}, Range: {7},{8}",
          wordElement.Word, wordElement.SourceLine.LineContent.IndexOf(wordElement.Word), wordElement.SourceLine.LineContent,
          e.Bounds.Left, e.Bounds.Top, e.Bounds.Width, e.Bounds.Height, ranges[0].First, ranges[0].Length));
        // regions stays null unless MeasureCharacterRanges returned, so its count is logged only
        // when measuring succeeded.
        if (regions != null)
        {
          UnhandledExceptionManager.LogHandler("Draw: MeasureCharacterRanges got regions: " + regions.Length);
        }
      }
    }

    /// <summary>
    /// Adds the icon of the file to the image list of the specified list view.
    /// </summary>
    internal void AddToView(System.Windows.Forms.ListView parent)
    {
      try
      {
        // Nothing is added when the list has no small image list, or when an image for this
        // extension is already there.
        if (parent.SmallImageList != null)
        {
          if (!parent.SmallImageList.Images.ContainsKey(ImageKey))
          {
            // Looks up the icon by file name only, without the directory, and bakes in the list's
            // back color as the bitmap's background.
            parent.SmallImageList.Images.Add(ImageKey, ShellIcons.GetFileBitmap(fileName, ShellIcons.IconSize.Large, false, parent.BackColor));
          }
        }
      }
      catch (Exception x)
      {
        ((IHandledExceptionService)ServiceManager.Services.GetService(
          typeof(IHandledExceptionService))).LogExceptionHandler(x);
      }
    }
  }
}
