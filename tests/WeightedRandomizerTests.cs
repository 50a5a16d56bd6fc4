/*
 * Checks that WeightedRandomizer.TakeOne picks indices in proportion to their weights and never
 * picks a zero weight, and that TakeRandomAndRemove removes the item it returns.
 */
using System.Collections.Generic;
using NUnit.Framework;

namespace Game.Tests
{
    public class WeightedRandomizerTests
    {
        [Test]
        public void TakeOnePicksByWeightAndNeverAZeroWeight()
        {
            var counts = new int[3];
            for (int i = 0; i < 4000; i++)
            {
                // With weights 1, 0 and 3, index 2 should take 3/4 of 4000 draws, about 3000, and
                // the test allows 300 either way.
                counts[WeightedRandomizer.TakeOne(new List<int> { 1, 0, 3 })]++;
            }
            Assert.AreEqual(0, counts[1]);
            Assert.That(counts[2], Is.InRange(2700, 3300));
        }

        [Test]
        public void TakeRandomAndRemoveEmptiesTheListOneItemAtATime()
        {
            var list = new List<string> { "a", "b", "c" };
            var taken = new HashSet<string>();
            while (list.Count > 0)
            {
                // The loop ends only because each call removes an item, and three distinct items
                // in the set mean each was returned once.
                taken.Add(list.TakeRandomAndRemove());
            }
            CollectionAssert.AreEquivalent(new[] { "a", "b", "c" }, taken);
        }
    }
}
