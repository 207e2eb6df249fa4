using System;
using System.Collections;
using TalreLio.CodeObjectModel.Reflection;
using Xunit;

namespace TalreLio.Tests.CodeModel
{
    // A XAML tag hands its namespace to its attributes through IXamlTagAttribute: unprefixed ones and
    // those with the tag's prefix take the tag's, others the one their "xmlns:" prefix declares.
    public class XamlTagNamespaceTests
    {
        private static object Create(string typeName, params object[] args)
        {
            Type type = typeof(TagAttributeCollection).Assembly.GetType("CodeParsing." + typeName, true);
            return Activator.CreateInstance(type, args);
        }

        [Fact]
        public void AttributesTakeTheNamespaceTheirPrefixNames()
        {
            var attributes = new TagAttributeCollection();
            foreach (string name in new[] { "Width", "x:Name", "b:Top", "c:Left" })
            {
                attributes.Add((ITagAttribute)Create("XamlTagAttribute", name, "1", null, null));
            }
            object tag = Create("XamlTag", 20, "x:Button", null, null, null, attributes, null);

            tag.GetType().GetMethod("SetNamespace").Invoke(tag, new object[] { "urn:tag", new Hashtable { { "xmlns:b", "urn:b" } } });

            string[] found = new string[4];
            for (int i = 0; i < 4; i++)
            {
                found[i] = ((IXamlTagAttribute)attributes[i]).Namespace;
            }
            Assert.Equal(new[] { "urn:tag", "urn:tag", "urn:b", string.Empty }, found);
        }
    }
}
