/*
 * Turns an XML documentation string rooted at a doc element into preview text with one block for
 * each recognised tag. BuildDocComment parses the input, then reads the tags with fixed XPath
 * queries in a set order: summary, typeparam, param, returns, value, permission, exception,
 * remarks, example. Each block holds its tag, then FilterSeparator and the trimmed inner text,
 * then the closing tag, each on its own line. Input that does not parse gives an empty string.
 */
namespace DocumentationMaintenance
{ using System;
  using System.Text;
  using System.Windows.Forms;
  using System.Xml;

  internal partial class CommentEditorForm : Form
  {
    /// <summary>
    /// The output order is fixed by the code, not by the input. For example, remarks written before
    /// summary still come out after it, and any tag not queried here is dropped.
    /// </summary>
    private string BuildDocComment(string constraints)
    {
      XmlDocument xmlDocumentation = new XmlDocument();
      // With no resolver, LoadXml does not fetch external DTDs or entities named in the input.
      xmlDocumentation.XmlResolver = null;

      try
      {
        // Parse errors are swallowed. The empty-document check below then turns bad input into an
        // empty result.
        xmlDocumentation.LoadXml(constraints);
      }
      catch (Exception) { }

      if (xmlDocumentation != null)
      {
        // This is null when nothing was loaded, which sends control to the empty-string return.
        if (xmlDocumentation.DocumentElement != null)
        {
          var previewBuilder = new StringBuilder();

          // The summary block is always written, even without a /doc/summary element. In that case
          // it becomes "<summary>", an empty line, then "</summary>".
          previewBuilder.Append("<summary>");

          previewBuilder.Append(Environment.NewLine);

          string summary = null;
          // Only the first match is used. InnerText joins the text of all descendants, so nested
          // tags such as a see element lose their markup and keep only their text.
          var summaryXmlNode = xmlDocumentation.SelectSingleNode("/doc/summary");

          if (summaryXmlNode != null)
          {
            summary = summaryXmlNode.InnerText;
          }

          // Any summary element, even an empty one, gets FilterSeparator followed by an empty
          // string. A missing one gets nothing between the two line breaks.
          if (summary != null)
          {
            previewBuilder.Append(FilterSeparator);
            previewBuilder.Append(summary.Trim());
          }

          previewBuilder.Append(Environment.NewLine);
          previewBuilder.Append("</summary>");
          previewBuilder.Append(Environment.NewLine);

          // The [@name] filter skips typeparam elements without a name attribute, so the
          // Attributes lookup below never returns null. Every matching element is written, in
          // document order.
          var typeparamXmlNodes = xmlDocumentation.SelectNodes("/doc/typeparam[@name]");

          if (typeparamXmlNodes != null)
          {
            foreach (XmlNode typeparamXmlNode in typeparamXmlNodes)
            {
              // The attribute value is placed between the quotes exactly as read.
              previewBuilder.Append("<typeparam name=\"" + typeparamXmlNode.Attributes["name"].Value + "\">");

              // This test uses the untrimmed text. So <typeparam name="T"> </typeparam> still
              // takes this branch and yields the separator with empty text, while an empty element
              // collapses to <typeparam name="T"></typeparam> on one line.
              if (!string.IsNullOrEmpty(typeparamXmlNode.InnerText))
              {
                previewBuilder.Append(Environment.NewLine);
                previewBuilder.Append(FilterSeparator);
                previewBuilder.Append(typeparamXmlNode.InnerText.Trim());
                previewBuilder.Append(Environment.NewLine);
                previewBuilder.Append("</typeparam>");
              }
              else
              {
                previewBuilder.Append("</typeparam>");
              }

              previewBuilder.Append(Environment.NewLine);
            }
          }

          // The typeparam node variable is reused for param elements, with the same name filter
          // and layout rules.
          typeparamXmlNodes = xmlDocumentation.SelectNodes("/doc/param[@name]");

          if (typeparamXmlNodes != null)
          {
            foreach (XmlNode typeparamXmlNode in typeparamXmlNodes)
            {
              previewBuilder.Append("<param name=\"" + typeparamXmlNode.Attributes["name"].Value + "\">");

              if (!string.IsNullOrEmpty(typeparamXmlNode.InnerText))
              {
                previewBuilder.Append(Environment.NewLine);
                previewBuilder.Append(FilterSeparator);
                previewBuilder.Append(typeparamXmlNode.InnerText.Trim());
                previewBuilder.Append(Environment.NewLine);
                previewBuilder.Append("</param>");
              }
              else
              {
                previewBuilder.Append("</param>");
              }

              previewBuilder.Append(Environment.NewLine);
            }
          }

          // For returns, value, remarks and example only the first element counts, and emptiness
          // is tested after trimming. Whitespace-only content therefore gives the one-line form
          // <returns></returns>.
          XmlNode returnsXmlNode = xmlDocumentation.SelectSingleNode("/doc/returns");

          if (returnsXmlNode != null)
          {
            previewBuilder.Append("<returns>");

            // Trim runs again when the text is appended, so surrounding spaces and line breaks
            // never reach the preview.
            if (returnsXmlNode.InnerText.Trim().Length > 0)
            {
              previewBuilder.Append(Environment.NewLine);
              previewBuilder.Append(FilterSeparator);
              previewBuilder.Append(returnsXmlNode.InnerText.Trim());
              previewBuilder.Append(Environment.NewLine);
              previewBuilder.Append("</returns>");
            }
            else
            {
              previewBuilder.Append("</returns>");
            }

            previewBuilder.Append(Environment.NewLine);
          }

          // The returns node variable is reused here for the value element, and below for remarks
          // and example.
          returnsXmlNode = xmlDocumentation.SelectSingleNode("/doc/value");

          if (returnsXmlNode != null)
          {
            previewBuilder.Append("<value>");

            if (returnsXmlNode.InnerText.Trim().Length > 0)
            {
              previewBuilder.Append(Environment.NewLine);
              previewBuilder.Append(FilterSeparator);
              previewBuilder.Append(returnsXmlNode.InnerText.Trim());
              previewBuilder.Append(Environment.NewLine);
              previewBuilder.Append("</value>");
            }
            else
            {
              previewBuilder.Append("</value>");
            }

            previewBuilder.Append(Environment.NewLine);
          }

          // Permission and exception elements are selected by their cref attribute rather than
          // name. All matches are written, one block each, using the untrimmed emptiness test.
          typeparamXmlNodes = xmlDocumentation.SelectNodes("/doc/permission[@cref]");

          if (typeparamXmlNodes != null)
          {
            foreach (XmlNode typeparamXmlNode in typeparamXmlNodes)
            {
              previewBuilder.Append("<permission cref=\"" + typeparamXmlNode.Attributes["cref"].Value + "\">");

              if (!string.IsNullOrEmpty(typeparamXmlNode.InnerText))
              {
                previewBuilder.Append(Environment.NewLine);
                previewBuilder.Append(FilterSeparator);
                previewBuilder.Append(typeparamXmlNode.InnerText.Trim());
                previewBuilder.Append(Environment.NewLine);
                previewBuilder.Append("</permission>");
              }
              else
              {
                previewBuilder.Append("</permission>");
              }

              previewBuilder.Append(Environment.NewLine);
            }
          }

          typeparamXmlNodes = xmlDocumentation.SelectNodes("/doc/exception[@cref]");

          if (typeparamXmlNodes != null)
          {
            foreach (XmlNode typeparamXmlNode in typeparamXmlNodes)
            {
              previewBuilder.Append("<exception cref=\"" + typeparamXmlNode.Attributes["cref"].Value + "\">");

              if (!string.IsNullOrEmpty(typeparamXmlNode.InnerText))
              {
                previewBuilder.Append(Environment.NewLine);
                previewBuilder.Append(FilterSeparator);
                previewBuilder.Append(typeparamXmlNode.InnerText.Trim());
                previewBuilder.Append(Environment.NewLine);
                previewBuilder.Append("</exception>");
              }
              else
              {
                previewBuilder.Append("</exception>");
              }

              previewBuilder.Append(Environment.NewLine);
            }
          }

          // Remarks and example follow the single-element, trimmed rule used for returns.
          returnsXmlNode = xmlDocumentation.SelectSingleNode("/doc/remarks");

          if (returnsXmlNode != null)
          {
            previewBuilder.Append("<remarks>");

            if (returnsXmlNode.InnerText.Trim().Length > 0)
            {
              previewBuilder.Append(Environment.NewLine);
              previewBuilder.Append(FilterSeparator);
              previewBuilder.Append(returnsXmlNode.InnerText.Trim());
              previewBuilder.Append(Environment.NewLine);
              previewBuilder.Append("</remarks>");
            }
            else
            {
              previewBuilder.Append("</remarks>");
            }

            previewBuilder.Append(Environment.NewLine);
          }

          returnsXmlNode = xmlDocumentation.SelectSingleNode("/doc/example");

          if (returnsXmlNode != null)
          {
            previewBuilder.Append("<example>");

            if (returnsXmlNode.InnerText.Trim().Length > 0)
            {
              previewBuilder.Append(Environment.NewLine);
              previewBuilder.Append(FilterSeparator);
              previewBuilder.Append(returnsXmlNode.InnerText.Trim());
              previewBuilder.Append(Environment.NewLine);
              previewBuilder.Append("</example>");
            }
            else
            {
              previewBuilder.Append("</example>");
            }

            previewBuilder.Append(Environment.NewLine);
          }

          // Every block, including the last, ends with a line break. A valid root other than doc
          // gives only the summary block: "<summary>", a blank line, "</summary>", then a line
          // break.
          return previewBuilder.ToString();
        }
      }

      // Reached only when the input failed to parse and no root element exists.
      return string.Empty;
    }
  }
}
