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
    [InlineData(true)]
    [InlineData(false)]
    public void UnlockAndCompletionMark_AreKeptAcrossRelaunch(bool keepPlayerPrefs)
    {
        Engine.Reset();
        Asset<CollectibleItem>("Card1").IsUnlocked = true;
        Asset<CollectibleCategory>("Oceans").IsMarkedCompleted = true;
        Engine.Reset(keepPlayerPrefs);
        Assert.Equal(keepPlayerPrefs, Asset<CollectibleItem>("Card1").IsUnlocked);
        Assert.Equal(keepPlayerPrefs, Asset<CollectibleCategory>("Oceans").IsMarkedCompleted);
        Assert.False(Asset<CollectibleItem>("Card2").IsUnlocked);
        Assert.False(Asset<CollectibleCategory>("Dinos").IsMarkedCompleted);
    }

    [Theory]
    [InlineData(0, 0, false)]
    [InlineData(3, 2, false)]
    [InlineData(3, 3, true)]
    public void Category_IsCompletedWhenItHasCardsAndAllAreUnlocked(int cards, int unlocked, bool completed)
    {
        Engine.Reset();
        var category = Asset<CollectibleCategory>("Oceans");
        category.Collectibles.AddRange(Enumerable.Range(1, cards).Select(i => Asset<CollectibleItem>("Card" + i)));
        category.Collectibles.Take(unlocked).ToList().ForEach(item => item.IsUnlocked = true);
        Assert.Equal(completed, category.GetIsCategoryCompleted());
        Assert.False(category.IsMarkedCompleted);
    }
}
