/*
 * Supplies XPath helpers. XmlHelpers turns exception chains into one message, serializes the
 * children of a node, copies iterator results into an array and rewrites relative paths.
 * VariableContext is an XsltContext that answers XPath variable references from a dictionary of
 * StringVariable values. EvaluateToString clones a compiled expression and attaches such a context
 * before evaluating, so the same XPathExpression can be reused with different variable sets.
 * NamespaceManager wraps one VariableContext and exposes two separate stores on it: the prefix
 * table that XsltContext inherits from XmlNamespaceManager, and the variable dictionary. Nothing
 * keeps the two stores in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Provides a number of additional XML helper method.
    /// </summary>
    internal static class XmlHelpers
    {
        #region Properties (1)

        /// <summary>
        /// Gets a filled string with exception messages.
        /// </summary>
        /// <param name="e">The exception that describes the error.</param>
        /// <returns>A filled string with exception messages.</returns>
        /// <remarks>
        /// This method writes the exception message into the <see
        /// cref="M:System.String"/>.
        /// </remarks>
        /// <exception cref="ArgumentException">
        /// <paramref name="e"/> is a <see langword="null"/> reference.
        /// </exception>
        public static string DescribeException(Exception e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            string exceptionString = e.Message;

            #region XmlException
            XmlException xmlException = e as XmlException;
            if (xmlException != null)
            {
                exceptionString = string.Format("{0} (LineNumber: {1}; LinePosition: {2}; SourceUri: '{3}')",
                    exceptionString,
                    xmlException.LineNumber,
                    xmlException.LinePosition,
                    xmlException.SourceUri);
            }
            #endregion

            #region XsltException
            XsltException xsltException = e as XsltException;
            if (xsltException != null)
            {
                exceptionString = string.Format("{0} (LineNumber: {1}; LinePosition: {2}; SourceUri: '{3}')",
                    exceptionString,
                    xsltException.LineNumber,
                    xsltException.LinePosition,
                    xsltException.SourceUri);
            }
            #endregion

            // Recursion appends each inner exception's full description after a space. A chain of
            // three exceptions therefore yields three messages, outermost first, and the recursion
            // depth equals the chain length.
            if (e.InnerException != null)
            {
                exceptionString = string.Format(
                    "{0} {1}",
                    exceptionString,
                    DescribeException(e.InnerException));
            }

            return exceptionString;
        }
        #endregion

        #region Methods (10)

        /// <summary>
        /// Gets the xml of all child nodes of the node.
        /// </summary>
        /// <param name="node">
        /// A XPathNavigator positioned on the root node of
        /// the parent whose child node set is to be selected.
        /// </param>
        /// <exception cref="ArgumentException">
        /// <paramref name="node"/> is a <see langword="null"/>
        /// reference.
        /// </exception>
        public static string GetInnerXml(XPathNavigator node)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            // Works on a clone, so the caller's navigator stays where it was after the child walk
            // below.
            XPathNavigator navigator = node.Clone();
            // Fragment conformance allows several top-level nodes and bare text, which a child
            // list often contains.
            XmlWriterSettings settings = new XmlWriterSettings()
            {
                ConformanceLevel = ConformanceLevel.Fragment,
                OmitXmlDeclaration = true
            };

            System.Text.StringBuilder output = new System.Text.StringBuilder();
            XmlWriter writer = XmlWriter.Create(output, settings);

            // Moves to the first child, then across its siblings, writing each one's subtree. For
            // <a>x<b/></a> the result is x followed by the serialized b element. A node without
            // children yields an empty result.
            for (bool isChildNodesInstantiated = navigator.MoveToFirstChild();
                isChildNodesInstantiated;
                isChildNodesInstantiated = navigator.MoveToNext())
            {
                navigator.WriteSubtree(writer);
            }
            // Closing flushes the writer into the StringBuilder. Without it, the tail of the
            // output could be missing.
            writer.Close();

            return output.ToString();
        }

        /// <summary>
        /// Gets an array of using the nodes yielded by an
        /// <see cref="System.Xml.XPath.XPathNodeIterator"/>
        /// </summary>
        /// <param name="iterator">
        /// Iterator whose nodes are to be placed in
        /// the array.
        /// </param>
        /// <returns>
        /// An array containing copies of the nodes
        /// from <paramref name="iterator"/>.
        /// </returns>
        public static XPathNavigator[] ToNavigatorArray(XPathNodeIterator iterator)
        {
            // The array is sized from Count first, and then MoveNext fills one slot per node.
            // There is no null check, so a null iterator throws here.
            XPathNavigator[] nodes = new XPathNavigator[iterator.Count];
            for (int i = 0; i < nodes.Length; i++)
            {
                iterator.MoveNext();
                // Current is one navigator that moves as the iterator advances, so each node is
                // cloned to keep its own position.
                nodes[i] = iterator.Current.Clone();
            }

            return nodes;
        }

        /// <summary>
        /// Returns the value of an xpath expression by evaluating it against the specifid
        /// node.
        /// </summary>
        /// <param name="navigable">The navigable item to evaluate the xpath expression against.</param>
        /// <param name="xpath">The xpath expression.</param>
        /// <param name="resolver">A context that resolves all variables in the xpath expression.</param>
        /// <returns>The value the xpath expression evaluates to as string.</returns>
        /// <exception cref="XPathException"><paramref name="xpath"/> contains an invalid expression.</exception>
        public static string EvaluateToString(
            IXPathNavigable navigable,
            XPathExpression xpath,
            VariableContext resolver)
        {
            // SetContext changes the expression it is called on. Cloning keeps the caller's shared
            // expression free of this resolver.
            XPathExpression path = xpath.Clone();
            path.SetContext(resolver);
            // The result is a string, number, boolean or node set, turned into text by .NET
            // ToString rather than by XPath string(). For example, true() gives "True" and count()
            // of three nodes gives "3".
            return navigable.CreateNavigator().Evaluate(path).ToString();
        }

        /// <summary>
        /// Returns the value of an xpath expression by evaluating it against the specifid
        /// node.
        /// </summary>
        /// <param name="navigable">The navigable item to evaluate the xpath expression against.</param>
        /// <param name="xpath">The xpath expression.</param>
        /// <param name="namespaces">An array containing prefix and uri pairs.</param>
        /// <returns>The value the xpath expression evaluates to as string.</returns>
        /// <exception cref="XPathException"><paramref name="xpath"/> contains an invalid expression.</exception>
        public static string EvaluateToString(
            IXPathNavigable navigable,
            XPathExpression xpath,
            params string[] namespaces)
        {
            // The array is read as name/value pairs, and each pair becomes a string variable, not
            // a namespace mapping. ("p", "x") binds $p to "x". A repeated name keeps its last
            // value, and an odd length throws when the final unpaired name is read.
            VariableContext resolver = new VariableContext();
            for (int i = 0; i < namespaces.Length; i += 2)
            {
                resolver.SetVariableValue(namespaces[i], namespaces[i + 1]);
            }

            return EvaluateToString(navigable, xpath, resolver);
        }

        /// <summary>
        /// Resolves a relative xpath expression against another relative xpath expression.
        /// </summary>
        /// <param name="xpath">The relative xpath expression to resolve.</param>
        /// <param name="baseXPath">The base expression to resolve the first expression against.</param>
        /// <returns>The resolved xpath expression.</returns>
        public static string ResolveRelativeUrl(string xpath, string baseXPath)
        {
            // Only a relative path against a non-empty base is rewritten. Absolute or empty paths,
            // or a missing base, are returned unchanged.
            if (!string.IsNullOrEmpty(xpath)
                && (xpath[0] != '/')
                && !string.IsNullOrEmpty(baseXPath))
            {
                List<string> xpathNodes
                    = new List<string>(xpath.Split('/'));
                List<string> myNodes
                    = new List<string>(baseXPath.Split('/'));

                // Split always yields at least one element, so the base's last segment is always
                // dropped. Example: xpath "a/b/c" against base "a/x/y" leaves the base as [a, x].
                if (myNodes.Count > 0)
                {
                    // remove the very last element
                    myNodes.RemoveAt(myNodes.Count - 1);
                }

                // Strips the shared leading segments, compared case-insensitively under the
                // current culture. In the example, "a" goes, leaving [b, c] and [x].
                while ((xpathNodes.Count > 0)
                    && (myNodes.Count > 0)
                    && string.Equals(xpathNodes[0], myNodes[0], StringComparison.CurrentCultureIgnoreCase))
                {
                    xpathNodes.RemoveAt(0);
                    myNodes.RemoveAt(0);
                }

                // Adds one ".." for each base segment left, so the example becomes "../b/c".
                foreach (string node in myNodes)
                {
                    xpathNodes.Insert(0, "..");
                }

                xpath = string.Join("/", xpathNodes.ToArray());
            }

            return xpath;
        }
        #endregion Methods
    }

    /// <summary>
    /// Represents an <see cref="XsltContext"/> that associates values
    /// with prefixes as xslt variables.
    /// </summary>
    internal class VariableContext : XsltContext
    {
        #region Fields (1)

        /// <summary>
        /// Keyed by variable name only. ResolveVariable ignores the prefix, so $x and $p:x share
        /// one entry.
        /// </summary>
        private Dictionary<string, IXsltContextVariable> mVariables
            = new Dictionary<string, IXsltContextVariable>();

        #endregion Fields

        #region Methods (8)

        /// <summary>
        /// Gets the value for the specified prefix.
        /// </summary>
        /// <param name="prefix">The prefix to get the value for.</param>
        /// <returns>The value associated with the prefix.</returns>
        public string GetVariableValue(string prefix)
        {
            // Throws KeyNotFoundException when the prefix was never set.
            return Convert.ToString(mVariables[prefix].Evaluate(this));
        }

        /// <summary>
        /// Sets a new value for a prefix.
        /// </summary>
        /// <param name="prefix">The prefix to set the value for.</param>
        /// <param name="value">The value.</param>
        public void SetVariableValue(string prefix, string value)
        {
            // The indexer replaces any earlier value for the same key.
            mVariables[prefix]
                = new StringVariable(value);
        }

        /// <summary>
        /// Determines whether a value is associated with the prefix.
        /// </summary>
        /// <param name="prefix">The prefix.</param>
        /// <returns><see langword="true"/> if the prefix is known.</returns>
        public bool ContainsVariable(string prefix)
        {
            return mVariables.ContainsKey(prefix);
        }

        /// <summary>
        /// Removes all variables.
        /// </summary>
        public void ClearVariables()
        {
            mVariables.Clear();
        }

        /// <summary>
        /// Resolves an xsl variable.
        /// </summary>
        /// <param name="prefix">The namespace prefix of the variable.</param>
        /// <param name="name">The name of the variable.</param>
        /// <returns>The <see cref="IXsltContextVariable"/> registered under <paramref name="name"/>.</returns>
        public override IXsltContextVariable ResolveVariable(string prefix, string name)
        {
            // A name with no entry throws KeyNotFoundException, so an expression that refers to an
            // unset variable fails when it is resolved.
            return mVariables[name];
        }

        /// <summary>
        /// Resolves an xsl function.
        /// </summary>
        /// <param name="prefix">The namespace prefix of the function.</param>
        /// <param name="name">The name of the function.</param>
        /// <param name="argumentTypes">An array containing the XPath types of the expected arguments.</param>
        /// <returns>
        /// The <see cref="IXsltContextFunction"/> representing the xsl function.
        /// </returns>
        /// <exception cref="System.NotSupportedException">always thrown.</exception>
        public override IXsltContextFunction ResolveFunction(
            string prefix,
            string name,
            XPathResultType[] argumentTypes)
        {
            // Any function the XPath engine asks this context to resolve fails, so expressions can
            // only use functions the engine resolves itself.
            throw new NotSupportedException();
        }

        /// <summary>
        /// This method also used for namespace resolution. Used to determine the order of
        /// two namespaces. Since all namespaces are unique there is no ordering and always
        /// 0 is returned.
        /// </summary>
        /// <param name="baseUri">Unused.</param>
        /// <param name="nextBaseUri">Unused.</param>
        /// <returns>Always 0.</returns>
        public override int CompareDocument(string baseUri, string nextBaseUri)
        {
            return 0;
        }

        /// <summary>
        /// Stayes the <see cref="VariableContext"/> from stripping whitespaces from a
        /// document.
        /// </summary>
        /// <param name="node">Unused.</param>
        /// <returns>Always <see langword="true"/>.</returns>
        public override bool PreserveWhitespace(XPathNavigator node)
        {
            return true;
        }
        #endregion Methods (8)

        #region Properties (2)

        /// <summary>
        /// Always returns <see langword="true"/> to keep <see cref="XPathNavigator"/> from
        /// stripping whitespaces from XML documents.
        /// </summary>
        public override bool Whitespace
        {
            get
            {
                return true;
            }
        }

        #endregion Properties (2)
    }

    /// <summary>
    /// Holds one fixed string. It reports itself as a String-typed global variable, neither local
    /// nor a parameter, and Evaluate returns that string whatever context it is given.
    /// </summary>
    internal struct StringVariable : IXsltContextVariable
    {
        private string mValue;

        public StringVariable(string value)
        {
            mValue = value;
        }

        #region IXsltContextVariable Members
        public bool IsLocal
        {
            get { return false; }
        }

        public bool IsParam
        {
            get { return false; }
        }

        public XPathResultType VariableType
        {
            get { return XPathResultType.String; }
        }

        public object Evaluate(XsltContext context)
        {
            return mValue;
        }
        #endregion IXsltContextVariable Members
    }

    /// <summary>
    /// Encapsulates a <see cref="VariableContext"/> to make it be easier
    /// used. All methods of the embedded object can be accessed
    /// directly by this class.
    /// </summary>
    /// <remarks>
    /// This class manages one namespace context only. Multiple contexts have to use
    /// separate objects.
    /// </remarks>
    internal class NamespaceManager
    {
        /// <summary>
        /// Each manager owns its own context, so prefixes and variables set through one manager are
        /// never seen by another.
        /// </summary>
        private VariableContext mResolver = new VariableContext();

        /// <summary>
        /// Creates a new <see cref="NamespaceManager"/> instance.
        /// </summary>
        public NamespaceManager()
        {
        }

        /// <summary>
        /// Adds a prefix / namespace uri pair to the <see cref="NamespaceManager"/>.
        /// </summary>
        /// <param name="prefix">The prefix the namespace is associated with.</param>
        /// <param name="uri">The namespace uri.</param>
        public void AddNamespace(string prefix, string uri)
        {
            // Writes to the inherited namespace prefix table, not to the variable dictionary.
            // GetNamespace and TryUpdateNamespace read this same table.
            mResolver.AddNamespace(prefix, uri);
        }

        /// <summary>
        /// Gets the namespace uri registered for the prefix.
        /// </summary>
        /// <param name="prefix">The prefix.</param>
        /// <returns>The namespace uri or <see langword="null"/>.</returns>
        public string GetNamespace(string prefix)
        {
            return mResolver.LookupNamespace(prefix);
        }

        /// <summary>
        /// Removes the namespace registered for the prefix.
        /// </summary>
        /// <param name="prefix">The prefix.</param>
        /// <returns><see langword="false"/> if no namespace was registered for the prefix.</returns>
        public bool TryUpdateNamespace(string prefix)
        {
            // RemoveNamespace needs both the prefix and its uri, so the current uri is looked up
            // first. The method returns false when the prefix has no mapping.
            string uri = GetNamespace(prefix);
            if (uri == null)
            {
                return false;
            }

            mResolver.RemoveNamespace(prefix, uri);
            return true;
        }

        public void Initialize()
        {
        }

        public void SetNamespace(string prefix, string uri)
        {
            // Stores the uri as a string variable, not in the namespace table, so GetNamespace
            // does not see it. GetNamespaceUri, NamespaceUriAt and HasNamespace read this store.
            mResolver.SetVariableValue(prefix, uri);
        }

        public string GetNamespaceUri(string prefix)
        {
            // Throws KeyNotFoundException when SetNamespace or SetNamespaceUri never stored the
            // prefix.
            return mResolver.GetVariableValue(prefix);
        }

        public bool HasNamespace(string prefix)
        {
            return mResolver.ContainsVariable(prefix);
        }

        public void ClearNamespaces()
        {
            // Clears only the variable dictionary. Mappings added with AddNamespace stay in place.
            mResolver.ClearVariables();
        }

        /// <summary>
        /// Gets the uri for the specified prefix.
        /// </summary>
        /// <param name="prefix">The prefix to get the namespace uri for.</param>
        /// <returns>The namespace uri associated with the prefix.</returns>
        public string NamespaceUriAt(string prefix)
        {
            return mResolver.GetVariableValue(prefix);
        }

        /// <summary>
        /// Sets a new namespace uri for a prefix.
        /// </summary>
        /// <param name="prefix">The prefix to set the namespace uri for.</param>
        /// <param name="uri">The namespace uri.</param>
        public void SetNamespaceUri(string prefix, string uri)
        {
            mResolver.SetVariableValue(prefix, uri);
        }

        /// <summary>
        /// Gets the underlying <see cref="XsltContext"/>.
        /// </summary>
        public XsltContext GetContext()
        {
            // Returns the live instance, so later changes through this manager also reach
            // expressions that already use this context.
            return mResolver;
        }

        /// <summary>
        /// Adds all namespaces of a <see cref="XPathNavigator"/>.
        /// </summary>
        /// <param name="nav">The nav.</param>
        public void LoadNamespaces(XPathNavigator nav)
        {
            // Selects child elements named namespace under the navigator's current node and adds
            // each one's prefix and uri attributes to the namespace table. For example, <namespace
            // prefix="d" uri="urn:x"/> maps d to urn:x.
            IEnumerator enumerator = nav.Select("namespace").GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    XPathNavigator navigator = (XPathNavigator)enumerator.Current;
                    string prefix = navigator.GetAttribute("prefix", string.Empty);
                    string uri = navigator.GetAttribute("uri", string.Empty);

                    AddNamespace(prefix, uri);
                }
            }
            finally
            {
                // Disposes the enumerator when it supports IDisposable, the same way foreach
                // would.
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }
    }
}
