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
    }
}
