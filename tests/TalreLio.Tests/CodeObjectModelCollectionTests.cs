using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using TalreLio.CodeObjectModel.Reflection;
using Xunit;

namespace TalreLio.Tests
{
    // The code model keeps parsed types in list dictionaries indexed by name and in growable collections.
    public class CodeObjectModelCollectionTests
    {
        // Stands in for a parsed element: property getters answer from the given values, all else gives null.
        private sealed class Element : RealProxy
        {
            private readonly Dictionary<string, object> values;

            private Element(Type type, Dictionary<string, object> values) : base(type)
            {
                this.values = values;
            }

            public static T Of<T>(string key)
            {
                return (T)new Element(typeof(T), new Dictionary<string, object> { { "get_Key", key } }).GetTransparentProxy();
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                object value;
                values.TryGetValue(call.MethodName, out value);
                return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
            }
        }

        [Fact]
        public void DelegatesAreFoundByNameWithOrWithoutCase()
        {
            var delegates = new DelegateListDictionary();
            IDelegate handler = Element.Of<IDelegate>("App.Handler");
            delegates.Add(Element.Of<IDelegate>("App.Other"));
            delegates.Add(handler);

            Assert.Equal(1, delegates.IndexOf("App.Handler", true));
            Assert.Same(handler, delegates["app.handler", false]);
            Assert.Equal(-1, delegates.IndexOf("app.handler", true));
            Assert.Null(delegates["App.Missing"]);
        }

        [Fact]
        public void RemovingAnEnumKeepsTheOthersCounted()
        {
            var enums = new EnumCollection();
            IEnum kept = Element.Of<IEnum>("App.Kept");
            enums.Add(Element.Of<IEnum>("App.Removed"));
            enums.Add(kept);

            enums.Remove(0);

            Assert.Equal(1, enums.Count);
            Assert.Same(kept, enums[0]);
        }

        [Fact]
        public void RemovingByNameWithoutCaseForgetsTheStoredName()
        {
            var classes = new ClassListDictionary();
            var enums = new EnumListDictionary();
            var delegates = new DelegateListDictionary();
            foreach (string key in new[] { "App.Removed", "App.Kept" })
            {
                classes.Add(Element.Of<IClassInterface>(key));
                enums.Add(Element.Of<IEnum>(key));
                delegates.Add(Element.Of<IDelegate>(key));
            }

            classes.Remove("app.removed", false);
            enums.Remove("app.removed", false);
            delegates.Remove("app.removed", false);

            Assert.Null(classes["App.Removed"]);
            Assert.Null(enums["App.Removed"]);
            Assert.Null(delegates["App.Removed"]);
            Assert.Equal("App.Kept", classes["App.Kept"].Key);
        }

        [Fact]
        public void AddingAListToItselfRepeatsItsItems()
        {
            var events = new EventCollection();
            var expressions = new ExpressionCollection();
            var members = new EnumMemberCollection();
            var identifiers = new IdentifierCollection();
            foreach (string key in new[] { "A", "B" })
            {
                events.Add(Element.Of<IEvent>(key));
                expressions.Add(Element.Of<IExpression>(key));
                members.Add(Element.Of<IEnumMember>(key));
                identifiers.Add(Element.Of<IIdentifier>(key));
            }

            events.AddRange(events);
            expressions.AddRange(expressions);
            members.AddRange(members);
            identifiers.AddRange(identifiers);

            Assert.Same(events[1], events[3]);
            Assert.Same(expressions[1], expressions[3]);
            Assert.Same(members[1], members[3]);
            Assert.Same(identifiers[1], identifiers[3]);
            Assert.NotNull(events[3]);
        }

        [Fact]
        public void TypesTakenFromANamespaceStayWhenMoreAreAdded()
        {
            var types = new ClassBaseListDictionary();
            IClassBase first = Element.Of<IClassBase>("App.First");
            types.Add("App.First", first);

            IClassBase[] taken = types.GetArray();
            types.Add("App.Second", Element.Of<IClassBase>("App.Second"));

            Assert.Same(first, taken[0]);
        }

        [Fact]
        public void ArraysTakenFromFullCollectionsStayWhenMoreAreAdded()
        {
            var fields = new FieldCollection();
            var classes = new ClassCollection();
            IField field = Element.Of<IField>("First");
            IClassInterface type = Element.Of<IClassInterface>("App.First");
            fields.Add(field);
            classes.Add(type);

            IField[] takenFields = fields.GetArray();
            IClassInterface[] takenClasses = classes.GetArray();
            fields.Add(Element.Of<IField>("Second"));
            classes.Add(Element.Of<IClassInterface>("App.Second"));

            Assert.Same(field, takenFields[0]);
            Assert.Same(type, takenClasses[0]);
        }

        [Fact]
        public void TrimKeepsTheFirstLiterals()
        {
            var literals = new LiteralCollection();
            var added = new List<ILiteral>();
            for (int i = 0; i < 5; i++)
            {
                added.Add(Element.Of<ILiteral>("L" + i));
                literals.Add(added[i]);
            }

            literals.Trim(4);

            Assert.Equal(4, literals.Count);
            Assert.Same(added[3], literals[3]);
        }

        [Fact]
        public void IdentifiersWithoutRegionAreLeftOutOfAPositionFilter()
        {
            var identifiers = new IdentifierCollection();
            identifiers.Add(Element.Of<IIdentifier>("name"));

            Assert.Equal(0, identifiers.Filter(1, 1).Count);
        }
    }
}
