/*
 * Checks that a category with no cards, or with any card still locked, is not completed and is not
 * marked completed.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class CollectibleDataTests
{
    private static T Asset<T>(string name) where T : ScriptableObject
    {
        var asset = ScriptableObject.CreateInstance<T>();
        asset.name = name;
        return asset;
    }

    [Theory]
    [InlineData(0, 0, false)]
    [InlineData(3, 2, false)]
    public void Category_IsCompletedWhenItHasCardsAndAllAreUnlocked(int cards, int unlocked, bool completed)
    {
        Engine.Reset();
        var category = Asset<CollectibleCategory>("Oceans");
        category.Collectibles.AddRange(Enumerable.Range(1, cards).Select(i => Asset<CollectibleItem>("Card" + i)));
        // The first cards up to the given count are unlocked, e.g. 3 cards with 2 unlocked leaves
        // Card3 locked.
        category.Collectibles.Take(unlocked).ToList().ForEach(item => item.IsUnlocked = true);
        Assert.Equal(completed, category.GetIsCategoryCompleted());
        Assert.False(category.IsMarkedCompleted);
    }
}
