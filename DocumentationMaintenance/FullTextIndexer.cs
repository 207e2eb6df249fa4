/*
 * Builds a full-text search index over a directory tree of HTML pages and writes it out as JSON
 * files. The constructor loads a set of excluded words. IndexDirectory strips markup from each
 * page, counts the words that qualify, and appends to a document list and an inverted index, both
 * kept on the instance. Repeated IndexDirectory calls therefore accumulate before SaveIndexFiles
 * writes the document list to one file and splits the index into one file per leading character.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;

using TalreLio.Core.Services;

namespace DocumentationMaintenance
{
    internal class FullTextIndexer
    {
        private static Regex titleRegex = new Regex("<title>(?<Title>.*)</title>",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>
        /// The backreference makes the closing tag match the opening name, and the lazy match
        /// removes each block separately; head is included, so title text is indexed only if it
        /// also appears in the body.
        /// </summary>
        private static Regex eliminateWholeScriptsAndStyles = new Regex(
            "<\\s*(script|style|head).*?>.*?<\\s*/\\s*(\\1)\\s*?>",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private static Regex eliminateHtmlTags = new Regex(@"<[^>]+>");
        /// <summary>
        /// Drops the letter before an apostrophe plus up to two after it, so "don't" becomes "do",
        /// which the three-letter minimum then discards.
        /// </summary>
        private static Regex removeContractions = new Regex(@"\w'\w{1,2}");
        private static Regex removeNewLinesAndWhiteSpace = new Regex(@"\s+");
        /// <summary>
        /// Runs of non-word characters split into empty strings, which the length filters later
        /// discard.
        /// </summary>
        private static Regex splitWords = new Regex(@"\W");

        private Dictionary<string, string> _exclusionSet;

        private CultureInfo _cultureInfo;

        private List<string> _documents;

        /// <summary>
        /// Maps each word to postings that pack a document index and an in-document count into one
        /// long.
        /// </summary>
        private Dictionary<string, List<long>> invertedList;

        public FullTextIndexer(string exclusionPath, CultureInfo cultureInfo)
        {
            var encoding = Encoding.Default;

            if (string.IsNullOrEmpty(exclusionPath) || !File.Exists(exclusionPath))
            {
                throw new ArgumentException("Exclusion file cannot be null or an empty string and must exist");
            }

            var text = FileUtilityService.ReadWithEncoding(exclusionPath, ref encoding);
            text = removeNewLinesAndWhiteSpace.Replace(text, " ");
            _cultureInfo = cultureInfo;
            _exclusionSet = new Dictionary<string, string>();
            foreach (var word in splitWords.Split(text))
            {
                // Only words of three or more characters are kept, the same minimum applied when
                // indexing.
                if (word.Length > 2)
                {
                    _exclusionSet[word] = word;
                }
            }

            _documents = new List<string>();
            this.invertedList = new Dictionary<string, List<long>>();
        }

        public void IndexDirectory(string path)
        {
            var localWordList = new Dictionary<string, int>();

            var encoding = Encoding.Default;

            Match titleMatch;
            string text, titleText, relativePath;
            string[] words;
            int skipTill;
            // skipTill is the offset that strips the root and its separator: for "C:\docs" it is
            // 8, so "C:\docs\a\b.htm" becomes "a/b.htm" below.
            if (path.ElementAt(path.Length - 1) == '\\')
            {
                skipTill = path.Length;
            }
            else
            {
                skipTill = path.Length + 1;
            }

            // The "?" wildcard matches zero or one character, so both .htm and .html files are
            // found.
            foreach (var documentPath in Directory.EnumerateFiles(path, "*.htm?", SearchOption.AllDirectories))
            {
                text = FileUtilityService.ReadWithEncoding(documentPath, ref encoding);

                // Extract the Title so that it can be added to the document list.
                titleMatch = titleRegex.Match(text);
                if (titleMatch.Success)
                {
                    titleText = titleMatch.Groups["Title"].Value.Trim();
                }
                else
                {
                    // Pages without a title tag fall back to their file name.
                    titleText = Path.GetFileNameWithoutExtension(documentPath);
                }

                // add white space around tags for intervening tags. This will ensure we do not lose any words
                // when we remove html tags.
                text = text.Replace("><", "> <");
                // Remove all the script and style sections, along with their content
                text = eliminateWholeScriptsAndStyles.Replace(text, " ");
                text = eliminateHtmlTags.Replace(text, " ");
                // Decoding runs after the tags are gone, so an encoded "&lt;" in the text can't be
                // taken for markup.
                text = WebUtility.HtmlDecode(text);
                // remove all contractions
                text = removeContractions.Replace(text, string.Empty);
                text = removeNewLinesAndWhiteSpace.Replace(text, " ");

                // Generate term frequency within document
                words = splitWords.Split(text.ToLower(_cultureInfo));

                // Title, relative path and token count are joined with NUL characters; the count
                // covers every split token, including empty, short and excluded ones.
                relativePath = string.Join("\0", titleText, documentPath.Substring(skipTill).Replace('\\', '/'), words.Length.ToString(CultureInfo.InvariantCulture));

                //First convert the document string into a list of words.
                localWordList.Clear();
                foreach (var w in words)
                {
                    // Skips short words, words starting with a digit and excluded words, leaving
                    // only those that count toward the index.
                    if (w.Length < 3) { continue; }
                    if (char.IsNumber(w[0])) { continue; }
                    if (_exclusionSet.ContainsKey(w)) { continue; }

                    if (localWordList.ContainsKey(w))
                    {
                        localWordList[w] += 1;
                    }
                    else
                    {
                        localWordList[w] = 1;
                    }
                }
                // Second, for each unique word within the current document
                // place it in the global document list and the inverted index.
                if (localWordList.Count != 0)
                {
                    // Pages with no qualifying words get no entry, so document indexes stay dense
                    // and Count - 1 is this page's index.
                    _documents.Add(relativePath);
                    foreach (var key in localWordList.Keys)
                    {
                        if (!(invertedList.ContainsKey(key)))
                        {
                            invertedList[key] = new List<long>();
                        }
                        // The document index goes in the upper bits and the count in the low 16
                        // bits: document 2 with 5 occurrences gives (2 << 16) + 5 = 131077. Counts
                        // above 65535 wrap because of the mask.
                        invertedList[key].Add(((long)(_documents.Count - 1) << 16) + (localWordList[key] & 0x0000FFFF));
                    }
                }
            }
        }

        public void SaveIndexFiles(string dirPath)
        {
            var distributedMap = new Dictionary<char, Dictionary<string, List<long>>>();
            var jsSerializer = new JavaScriptSerializer();
            // Raised so that a large document list or index shard can be serialized without
            // hitting the default length limit.
            jsSerializer.MaxJsonLength = int.MaxValue;

            // With an empty path, no directory is created and the files go to the current
            // directory.
            if (!string.IsNullOrEmpty(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }

            using (var writer = File.CreateText(Path.Combine(dirPath, "FTI_Files.json")))
            {
                writer.Write(jsSerializer.Serialize(_documents));
            }

            char first;
            foreach (var token in invertedList.Keys)
            {
                // Tokens are at least three characters long, so token[0] always exists.
                first = token[0];
                if (!distributedMap.ContainsKey(first))
                {
                    distributedMap[first] = new Dictionary<string, List<long>>();
                }
                distributedMap[first][token] = invertedList[token];
            }

            foreach (var chKey in distributedMap.Keys)
            {
                // The file is named by the character's numeric code, so 'a' goes to FTI_97.json
                // and no character that is illegal in a file name reaches the file system.
                using (var writer = File.CreateText(Path.Combine(dirPath, string.Format(CultureInfo.InvariantCulture, "FTI_{0}.json", (int)chKey))))
                {
                    writer.Write(jsSerializer.Serialize(distributedMap[chKey]));
                }
            }
        }

    }
}
