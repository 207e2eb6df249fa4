using System.Collections;
using TalreLio.GhostDoc.Import;
using Xunit;

namespace TalreLio.Tests
{
    // The configuration import compares the imported list of items with the current one.
    public class ImportListDifferenceTests
    {
        private static StringListDifference Compare(string[] source, string[] target)
        {
            var difference = new StringListDifference();
            difference.SourceItems.AddRange(source);
            difference.TargetItems.AddRange(target);
            return difference;
        }

        [Fact]
        public void SplitsItemsIntoSourceOnlyTargetOnlyAndCommon()
        {
            var difference = Compare(new[] { "A", "X", "B" }, new[] { "A", "B", "Y" });
            Assert.Equal(new ArrayList { "X" }, difference.GetItemsOnlyInSource());
            Assert.Equal(new ArrayList { "Y" }, difference.GetItemsOnlyInTarget());
            Assert.Equal(new ArrayList { "A", "B" }, difference.GetCommonItems());
            Assert.True(difference.IsOrderEqual());
        }

        [Fact]
        public void SwappedCommonItemsAreNotInOrder()
        {
            Assert.False(Compare(new[] { "A", "B" }, new[] { "B", "A" }).IsOrderEqual());
        }
    }
}
