/*
 * Keeps a name-to-summary table of overrides and answers a lookup either by exact key or, for keys
 * containing a (?<pattern named group, by treating the key as a regular expression. Regex keys are
 * compiled once and cached, and the named groups captured from the input are substituted into the
 * stored summary. The table is loaded from and saved to XML through the storable collection, with
 * string wrappers for both directions.
 */
using TalreLio.LorvoLor;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

using TalreLio.Core.ExceptionHandling;

namespace TalreLio.GhostDoc
{
  public partial class SummaryOverrides
  {
    /// <summary>
    /// Keys are either literal names or regex patterns; values are summary texts that may contain
    /// {groupName} placeholders.
    /// </summary>
    private StorableNameValueCollection m_colIncludedSummaryOverrides =
      new StorableNameValueCollection("SummaryOverrides", "SummaryOverride", true);

    /// <summary>The cache of created <see cref="Regex"/> instances.</summary>
    private readonly Dictionary<string, Regex> _regexCache =
      new Dictionary<string, Regex>();

    public void Clear()
    {
      m_colIncludedSummaryOverrides.Clear();
      // The cache is emptied together with the table, so no compiled pattern outlives the keys it
      // came from.
      _regexCache.Clear();
    }

    public void CopyTo(SummaryOverrides summaryOverrides)
    {
      foreach (string strKey in m_colIncludedSummaryOverrides.AllKeys)
      {
        summaryOverrides.Include(strKey, m_colIncludedSummaryOverrides[strKey]);
      }
    }

    public void Include(string name, string value)
    {
      // The first entry wins: a name that is already present keeps its value, and the new one is
      // ignored.
      if (m_colIncludedSummaryOverrides[name] == null)
      {
        m_colIncludedSummaryOverrides.Add(name, value);
      }
    }

    public void Include(string[][] summaryOverrides)
    {
      if (summaryOverrides != null)
      {
        // Each pair supplies the name at index 0 and the value at index 1; a null array is simply
        // skipped.
        foreach (string[] pair in summaryOverrides)
        {
          Include(pair[0], pair[1]);
        }
      }
    }

    public void Remove(string name)
    {
      m_colIncludedSummaryOverrides.Remove(name);
    }

    public bool IsSummaryOverride(string summaryOverride)
    {
      // do exact match first, since this is cheapest
      if (m_colIncludedSummaryOverrides[summaryOverride] != null)
      {
        return true;
      }

      // check if inclusion name is a regexp

      for (int i = 0; i < m_colIncludedSummaryOverrides.Keys.Count; i++)
      {
        string inclusionKey = m_colIncludedSummaryOverrides.Keys[i];
        // Only keys containing the literal text (?<pattern are compiled as regexes; every other
        // key is passed over without any regex work.
        if (inclusionKey.IndexOf("(?<pattern") >= 0)
        {
          try
          {
            Regex regex = null;
            // On a cache miss the key is compiled with RegexOptions.Compiled and stored, so later
            // lookups reuse the same instance.
            if (!_regexCache.ContainsKey(inclusionKey))
            {
              regex = new Regex(inclusionKey, RegexOptions.Compiled);
              _regexCache.Add(inclusionKey, regex);
            }
            else
            {
              regex = _regexCache[inclusionKey];
            }
            if (IsMatch(regex, summaryOverride, "pattern"))
            {
              return true;
            }
          }
          catch (Exception ex)
          {
            // A key that fails to compile or match is logged, and the loop goes on to the next
            // key, so one bad pattern does not stop the search.
            UnhandledExceptionManager.LogExceptionHandler
              ("SummaryOverrides.IsSummaryOverride: ", ex);
          }
        }
      }
      return false;
    }

    public string this[string summaryOverride]
    {
      get
      {
        // IsSummaryOverride screens out names that match nothing, so null is returned before any
        // substitution is attempted.
        if (!IsSummaryOverride(summaryOverride))
        {
          return null;
        }

        // first we try to get an exact match for the summary override
        string includedSummaryOverride = m_colIncludedSummaryOverrides[summaryOverride];

        // found - return this one
        if (includedSummaryOverride != null)
        {
          return includedSummaryOverride;
        }

        // Keys are tried in collection order, and the first regex key that matches supplies the
        // summary.
        for (int i = 0; i < m_colIncludedSummaryOverrides.Keys.Count; i++)
        {
          string inclusionKey = m_colIncludedSummaryOverrides.Keys[i];
          if (inclusionKey.IndexOf("(?<pattern") >= 0)
          {
            // there are named captures in this pattern
            try
            {
              Regex regex = null;
              if (!_regexCache.ContainsKey(inclusionKey))
              {
                regex = new Regex(inclusionKey, RegexOptions.Compiled);
                _regexCache.Add(inclusionKey, regex);
              }
              else
              {
                regex = _regexCache[inclusionKey];
              }
              Dictionary<string, string> dict = new Dictionary<string, string>();
              // On a match, each captured group whose name contains pattern replaces its {name}
              // placeholder in lowercase; for example, key ^(?<patternItem>\w+)Count$ with value
              // The number of {patternItem}. and input ItemCount gives The number of item.
              if (MatchNamedCaptures(regex, summaryOverride, "pattern", dict))
              {
                string summary = m_colIncludedSummaryOverrides[inclusionKey];
                foreach (KeyValuePair<string, string> kvp in dict)
                {
                  summary = summary.Replace("{" + kvp.Key + "}", kvp.Value.ToLower(CultureInfo.InvariantCulture));
                }
                return summary;
              }
            }
            catch (Exception ex)
            {
              UnhandledExceptionManager.LogExceptionHandler
                ("SummaryOverrides.this: ", ex);
            }
          }
        }
        return null;
      }
    }

    public SummaryOverrides(XmlReader xmlReader)
    {
      Read(xmlReader);
    }

    public SummaryOverrides()
    {
    }

    public void Read(XmlReader xmlReader)
    {
      m_colIncludedSummaryOverrides.Read(xmlReader);
    }

    public void ReadFromString(string xml)
    {
      // A null or empty string leaves the current table unchanged.
      if (xml != null && xml.Length > 0)
      {
        using (var ms = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml)))
        {
          using (var textReader = new System.IO.StreamReader(ms))
          {
            using (var reader = new XmlTextReader(textReader))
            {
              // Setting XmlResolver to null stops the reader from resolving external resources
              // referenced in the text.
              reader.XmlResolver = null;
              Read(reader);
            }
          }
        }
      }
    }

    public void Write(XmlWriter xmlWriter)
    {
      m_colIncludedSummaryOverrides.Write(xmlWriter);
    }

    public override string ToString()
    {
      using (var ms = new System.IO.MemoryStream())
      {
        using (var textWriter = new System.IO.StreamWriter(ms))
        {
          using (var writer = new XmlTextWriter(textWriter))
          {
            Write(writer);
          }
        }
        // ToArray is called after the writers are disposed, which flushes the buffered XML into
        // the stream; a MemoryStream still allows ToArray once closed.
        var buffer = ms.ToArray();
        if (buffer != null && buffer.Length > 0)
        {
          return System.Text.Encoding.UTF8.GetString(buffer);
        }
      }
      return string.Empty;
    }

    public NameValueCollection GetIncluded()
    {
      // Returns the live collection itself, so changes made through it affect this object's table.
      return m_colIncludedSummaryOverrides;
    }

    private static bool IsMatch(Regex regex, string input, string pattern)
    {
      var match = regex.Match(input);
      if (match != null && match.Success)
      {
        return true;
      }
      return false;
    }

    private static bool MatchNamedCaptures(Regex regex, string input, string pattern, Dictionary<string, string> namedCaptureDictionary)
    {
      var match = regex.Match(input);
      if (match != null && match.Success)
      {
        var groups = regex.Match(input).Groups;
        var groupNames = regex.GetGroupNames();
        foreach (string groupName in groupNames)
        {
          // Empty names and groups that captured nothing are skipped, and only names containing
          // the given pattern text are collected.
          if (!string.IsNullOrEmpty(groupName) && groupName.IndexOf(pattern) >= 0 && groups[groupName].Captures.Count > 0)
          {
            namedCaptureDictionary.Add(groupName, groups[groupName].Value);
          }
        }
        return true;
      }
      return false;
    }
  }
}
