using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using Utils;
using Vuforia;
using Xunit;

public class WorldEventTests
{
    /// <summary>
    /// Each notification logs "listener:event type:sender:item". The last part is empty when
    /// customArg is not a UnityEngine.Object.
    /// </summary>
    public class Listener : MonoBehaviour, IWorldEventListener
    {
        public static List<string> Log = new List<string>();
        /// <summary>
        /// Runs after the log entry is written, so a test can change the listener list in the
        /// middle of a dispatch.
        /// </summary>
        public Action OnNotify;

        void Awake()
        {
            // Because registration happens in Awake, Listeners registers each component in the
            // order its names are given.
            WorldEventDispatcher.Instance.RegisterListener(this);
        }

        public void NotifyWorldEvent(WorldEventType type, MonoBehaviour sender, object customArg)
        {
            Log.Add(name + ":" + type + ":" + sender.name + ":" + (customArg as UnityEngine.Object)?.name);
            OnNotify?.Invoke();
        }
    }

    static CollectibleItem Item(string name)
    {
        var item = ScriptableObject.CreateInstance<CollectibleItem>();
        item.name = name;
        return item;
    }

    static Listener[] Listeners(params string[] names)
    {
        return names.Select(n => new GameObject(n).AddComponent<Listener>()).ToArray();
    }

    [Fact]
    public void TrackerEvents_ReachListenersInOrder_SkippingAndDroppingADestroyedOne()
    {
        Engine.Reset();
        Listener.Log.Clear();
        Listener[] l = null;
        CollectibleTrackerOceans tracker = null;
        Engine.RegisterScene("ARScanner", () =>
        {
            l = Listeners("a", "b", "c");
            tracker = new GameObject("tracker", typeof(ImageTargetBehaviour)).AddComponent<CollectibleTrackerOceans>();
            tracker.CollectibleItem = Item("Card7");
        });
        Engine.LoadScene("ARScanner");
        Engine.Step(0.05f);
        // One step after loading, the tracker's initial Hidden event has reached a, b and c in
        // registration order.
        Assert.Equal(new[] { "a:ARActor_Hidden:tracker:Card7", "b:ARActor_Hidden:tracker:Card7", "c:ARActor_Hidden:tracker:Card7" }, Listener.Log);

        // The asserts below expect the dispatcher to skip the destroyed b and remove it from
        // ListenersList.
        UnityEngine.Object.Destroy(l[1]);
        Engine.Step(0.05f);
        Listener.Log.Clear();
        Engine.SetTrackableStatus(tracker.GetComponent<ImageTargetBehaviour>(), TrackableBehaviour.Status.TRACKED);
        Engine.Run(2, 0.05f);

        Assert.Equal(new[] { "a:ARActor_Shown:tracker:Card7", "c:ARActor_Shown:tracker:Card7" }, Listener.Log);
        Assert.Equal(new object[] { l[0], l[2] }, WorldEventDispatcher.Instance.ListenersList.Cast<object>());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ListenerChangingTheListWhileNotified_TakesEffectFromItsTurnOn()
    {
        Engine.Reset();
        Listener.Log.Clear();
        Listener[] l = Listeners("a", "b", "c", "d");
        WorldEventDispatcher events = WorldEventDispatcher.Instance;
        // d starts outside the list so that a's hook can append it later.
        events.RemoveListener(l[3]);
        l[0].OnNotify = () =>
        {
            events.RemoveListener(l[0]);
            events.RemoveListener(l[2]);
            events.RegisterListener(l[3]);
            events.RegisterListener(l[0]);
        };

        // a's hook changes the list from a, b, c to b, d, a. This dispatch still reaches b, skips
        // the removed c, and does not reach the appended d or a.
        events.DispatchEvent(WorldEventType.Narrator_StartTalk, l[1]);
        Assert.Equal(new[] { "a:Narrator_StartTalk:b:", "b:Narrator_StartTalk:b:" }, Listener.Log);
        Listener.Log.Clear();
        // This dispatch follows the new order b, d, a.
        events.DispatchEvent(WorldEventType.Narrator_StopTalking, l[1], Item("x"));
        Assert.Equal(new[] { "b:Narrator_StopTalking:b:x", "d:Narrator_StopTalking:b:x", "a:Narrator_StopTalking:b:x" }, Listener.Log);
    }

    [Fact]
    public void TrackersAndItems_ArePairedInAlphanumericNameOrder()
    {
        Engine.Reset();
        foreach (string n in new[] { "Card3", "Card10", "Card2" })
        {
            Engine.RegisterResource("Collectibles/Items/" + n, Item(n));
        }
        // UpdateNames sorts both sets alphanumerically and pairs them. Trackers (1), (2), (10) get
        // Card2, Card3, Card10, which the assert reads back in array order.
        var trackers = new[] { "ImageTarget (10)", "ImageTarget (2)", "ImageTarget (1)" }.Select(n => new GameObject(n).AddComponent<CollectibleTrackerOceans>()).ToArray();

        foreach (var t in trackers)
        {
            Engine.AnimationEvent(t.gameObject, "UpdateNames");
        }

        Assert.Equal(new[] { "Card10", "Card3", "Card2" }, trackers.Select(t => t.CollectibleItem.name));
    }

    /// <summary>
    /// Digit runs compare numerically, so 2 comes before 10. A shorter prefix sorts first. Card02
    /// sorts after Card2. Lowercase card1 sorts after Card2. null sorts first.
    /// </summary>
    [Theory]
    [InlineData("Card2", "Card10", -1)]
    [InlineData("Card", "Card1", -1)]
    [InlineData("Card02", "Card2", 1)]
    [InlineData("card1", "Card2", 1)]
    [InlineData(null, "Card1", -1)]
    public void AlphanumComparator_OrdersNamesWithDigitRunsAsNumbers(string a, string b, int sign)
    {
        Engine.Reset();
        var comparer = new AlphanumComparator();
        object x = a == null ? null : Item(a);
        object y = Item(b);

        Assert.Equal(sign, Math.Sign(comparer.Compare(x, y)));
        // Reversing the arguments must flip the sign.
        Assert.Equal(-sign, Math.Sign(comparer.Compare(y, x)));
    }
}
