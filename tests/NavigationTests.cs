/*
 * Exercises node-based travel and the scene menus inside a loaded game scene. Enter builds a
 * category of five items and loads a menu scene that holds the transition manager. It then
 * switches into an Oceans scene whose nodes, rock, player rig, narrator, feed and linker are built
 * on load, and the tests read node links, visibility, audio clips and the player's pose while
 * stepping time. Menu builds four categories and a scene with a 2D or gaze-driven scene menu, then
 * returns the entries that menu generated. Rec logs world events as type and source name, and
 * keeps the payload of the last AfterSceneLoad.
 */
using System.Collections.Generic;
using System.Linq;
using CYTELIX.SceneTransitions;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class NavigationTests
{
    class Rec : MonoBehaviour, IWorldEventListener, ITransitionEventListener
    {
        /// <summary>
        /// Static, so every Rec in every loaded scene writes to the same log and payload; Enter
        /// clears the log and Menu resets P.
        /// </summary>
        public static List<string> Log = new List<string>();
        public static BaseTransitionPayload P;
        void Awake() { WorldEventDispatcher.Instance.RegisterListener(this); }
        public void NotifyWorldEvent(WorldEventType t, MonoBehaviour s, object a) { Log.Add(t + ":" + s.name); }
        public void NotifySceneChangeEvent(SceneChangeEventType t, BaseTransitionPayload p) { if (t == SceneChangeEventType.AfterSceneLoad) P = p; }
    }

    static readonly Vector3 O = default(Vector3);
    /// <summary>
    /// Node positions for items A to E in order. A is where the player spawns, B lies 20 ahead, C
    /// lies 8 left and 24 ahead, D lies 200 ahead, and E, whose item is locked, lies 20 to the
    /// left.
    /// </summary>
    static readonly Vector3[] Pos = { O, new Vector3(0, 0, 20), new Vector3(-8, 0, 24), new Vector3(0, 0, 200), new Vector3(-20, 0, 0) };
    Dictionary<string, NavigationNode> nodes = new Dictionary<string, NavigationNode>();
    CollectibleItem[] items;
    AudioClip click = Clip("click"), fill = Clip("fill");
    Narrator narrator;
    Transform player;
    Text title, desc;

    static void Run(float s) => Engine.Run(s, 0.05f);
    /// <summary>
    /// 3000 samples at 1000 Hz in one channel give a 3 s clip.
    /// </summary>
    static AudioClip Clip(string n) => AudioClip.Create(n, 3000, 1, 1000, false);

    static CollectibleItem Item(string name, bool unlocked)
    {
        var it = ScriptableObject.CreateInstance<CollectibleItem>();
        it.name = name;
        // Creature name and habitat are built from the item name, so item A shows habitat AH and
        // creature AC in the feed.
        Engine.SetField(it, "creatureName", name + "C");
        Engine.SetField(it, "habitat", name + "H");
        Engine.SetField(it, "isARCard", true);
        Engine.SetField(it, "introClips", new[] { Clip(name) });
        it.IsUnlocked = unlocked;
        return it;
    }

    static GameObject Go(string name, Transform parent, Vector3 pos, params System.Type[] types)
    {
        var g = new GameObject(name, types);
        g.transform.SetParent(parent);
        g.transform.position = pos;
        return g;
    }

    /// <summary>
    /// Besides the category resource, registers a same-named scene holding only a Rec, which lets
    /// Landed capture the payload on arrival; Enter and Menu register Oceans again afterwards with
    /// its full content.
    /// </summary>
    static CollectibleCategory Cat(string scene, int index, params CollectibleItem[] its)
    {
        var c = ScriptableObject.CreateInstance<CollectibleCategory>();
        c.name = scene;
        Engine.SetField(c, "sceneName", scene);
        Engine.SetField(c, "listIndex", index);
        c.Collectibles = its.ToList();
        Engine.RegisterResource("Collectibles/Collections/" + scene, c);
        Engine.RegisterScene(scene, () => Go("Rec", null, O, typeof(Rec)));
        return c;
    }

    // Nodes A..E (E locked), a rock between B and C.
    void Enter(int rockLayer = 0)
    {
        // Resetting the engine and clearing the static log keep scenes, resources and events from
        // earlier tests out of this one.
        Engine.Reset();
        Rec.Log.Clear();
        // Only E is locked; it is absent from A's links although it lies exactly as far from A as
        // B does.
        items = "ABCDE".Select(c => Item(c + "", c != 'E')).ToArray();
        var cat = Cat("Oceans", 0, items);
        Engine.RegisterScene("Menu2D", () => Go("Mgr", null, O, typeof(SceneTransitionManager)));
        Engine.RegisterScene("Oceans", () =>
        {
            var containers = items.Select((it, i) =>
            {
                var g = Go("Node" + it.name, null, Pos[i]);
                // All nodes share layer 8; the rock's layer decides whether it counts as an
                // obstacle between them.
                g.layer = 8;
                var n = nodes[it.name] = g.AddComponent<NavigationNode>();
                var au = g.AddComponent<NavigationNodeAudio>();
                Engine.SetField(au, "soundClick", click);
                Engine.SetField(au, "soundGazeFill", fill);
                Go("Canvas", g.transform, Pos[i], typeof(Canvas), typeof(CanvasGroup));
                return new NodeContainer { Node = n, Item = it };
            }).ToArray();
            // The rock sits at the midpoint of B (0,0,20) and C (-8,0,24), with radius 2 on a line
            // about 8.9 long, so it lies across the B–C line of sight.
            var rock = Go("Rock", null, new Vector3(-4, 0, 22), typeof(SphereCollider));
            rock.layer = rockLayer;
            rock.GetComponent<SphereCollider>().radius = 2;
            player = Go("Player", null, new Vector3(3, 4, 5), typeof(NavigationMotionController)).transform;
            var rig = Go("Rig", player, player.position);
            var c360 = Go("360", rig.transform, player.position);
            // The camera sits three levels below the player, so it moves with the player's
            // transform.
            Go("Cam", c360.transform, player.position, typeof(TALROVANMouse360Cam), typeof(Camera), typeof(AudioListener), typeof(GazeCaster)).tag = "MainCamera";
            var r3 = rig.AddComponent<TALROVANCamRig3>();
            Engine.SetField(r3, "container360", c360);
            Engine.SetField(r3, "containerVR", Go("VR", rig.transform, O, typeof(AudioListener)));
            Engine.SetField(r3, "autoEnableOnStart", true);
            narrator = Go("Narrator", null, O, typeof(Animator), typeof(AudioSource), typeof(Narrator)).GetComponent<Narrator>();
            var feed = Go("Feed", null, O, typeof(Image), typeof(CanvasGroup), typeof(VideoFeed)).GetComponent<VideoFeed>();
            Engine.SetField(feed, "titleText", title = Go("T", feed.transform, O, typeof(Text)).GetComponent<Text>());
            Engine.SetField(feed, "descriptionText", desc = Go("D", feed.transform, O, typeof(Text)).GetComponent<Text>());
            Engine.SetField(Go("Linker", null, O).AddComponent<NavigationNodeLinker>(), "nodeContainers", containers);
            Go("Rec", null, O, typeof(Rec));
        });
        Engine.LoadScene("Menu2D");
        Engine.Step();
        // The payload names item A, so the player should arrive at node A and hear A's narration
        // first.
        SceneTransitionManager.Instance.SwitchScenes(new ARTransitionPayload { TargetSceneType = SceneType.GameScene2D, CustomSceneName = "Oceans", Category = cat, Item = items[0] });
        // Runs until the first world event, A's Completed, or for at most 0.5 s.
        Engine.RunUntil(() => Rec.Log.Count > 0, 0.5f, 0.05f);
    }

    string Links(string n) => string.Join(",", Engine.GetField<List<NavigationNode>>(nodes[n], "reachableNodes").Select(x => x.name));
    bool Shown(string n) => nodes[n].gameObject.activeSelf;
    /// <summary>
    /// Fails the test unless the event is logged within 10 s.
    /// </summary>
    void Until(string e) => Assert.True(Engine.RunUntil(() => Rec.Log.Contains(e), 10, 0.05f));

    [Fact]
    public void EnteringLinksNodesAndSpawnsAtThePayloadCreature()
    {
        Enter();
        // The player has left (3,4,5) for node A, the payload's item, and A's Completed is the
        // only event so far.
        Assert.Equal(Pos[0], player.position);
        Assert.Equal("NavigationNode_Completed:NodeA", Rec.Log.Single());
        Assert.DoesNotContain(nodes.Keys, Shown);
        // A reaches B and C but neither locked E nor D, 200 away; the rock on layer 0 cuts B off
        // from C, so each of them links only back to A.
        Assert.Equal(new[] { "NodeB,NodeC", "NodeA", "NodeA", "" }, new[] { Links("A"), Links("B"), Links("C"), Links("D") });
        // The collider is 0.5 at the player's own node but between 5.5 and 6 at D, 200 away.
        Assert.Equal(0.5f, nodes["A"].GetComponent<SphereCollider>().radius);
        Assert.InRange(nodes["D"].GetComponent<SphereCollider>().radius, 5.5f, 6f);
        Run(0.9f);
        Assert.Single(Rec.Log);
        // Nothing else is raised in the first 0.9 s. Within 3.5 s more the narrator starts with
        // A's first intro clip, and the feed shows the habitat as title and the creature name as
        // description.
        Run(3.5f);
        Assert.Equal("Narrator_StartTalk:Narrator", Rec.Log[1]);
        Assert.Equal(items[0].GetIntroClips[0], narrator.GetComponent<AudioSource>().clip);
        Assert.Equal("AH|AC", title.text + "|" + desc.text);
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(0, "NodeA")]
    [InlineData(8, "NodeA,NodeC")]
    public void OnlyOtherGeometryBlocksALink(int rockLayer, string linksOfB)
    {
        // Layer 8 is the nodes' own layer, so a rock there does not block and B links to C as
        // well.
        Enter(rockLayer);
        Assert.Equal(linksOfB, Links("B"));
    }

    [Fact]
    public void GazingAtAShownNodeTravelsThereAndNarrates()
    {
        Enter();
        Until("Narrator_StopTalking:Narrator");
        // Nodes appear one after another once narration ends: B within 1 s, C about 0.7 s later.
        Assert.True(Engine.RunUntil(() => Shown("B"), 1, 0.05f));
        Assert.False(Shown("C"));
        Run(0.7f);
        Assert.True(Shown("C"));
        // The camera faces +z, straight at B, so the gaze fills on B with the fill sound; when the
        // fill completes, the click sound replaces it and Clicked is raised.
        Assert.Equal(fill, nodes["B"].GetComponent<AudioSource>().clip);
        Until("NavigationNode_Clicked:NodeB");
        Assert.Equal(click, nodes["B"].GetComponent<AudioSource>().clip);
        Run(0.6f);
        // Once travel begins, the other nodes hide again.
        Assert.False(Shown("C"));
        Run(1.2f);
        // Arrival falls between 1.8 s and 2.1 s after the click. Completed follows for B, and 2.1
        // s later B's intro clip is loaded into the narrator.
        Assert.NotEqual(Pos[1], player.position);
        Run(0.3f);
        Assert.Equal(Pos[1], player.position);
        Assert.Equal("NavigationNode_Completed:NodeB", Rec.Log.Last());
        Run(2.1f);
        Assert.Equal(items[1].GetIntroClips[0], narrator.GetComponent<AudioSource>().clip);
    }

    [Theory]
    [InlineData(5, true)]
    [InlineData(50, false)]
    public void TapWithLittleDragTravelsAndTurnsTheView(float drag, bool travels)
    {
        Enter();
        Until("Narrator_StopTalking:Narrator");
        Run(0.9f);
        // C's screen point is taken from the main camera after the nodes have been shown.
        Vector2 at = Camera.main.WorldToScreenPoint(Pos[2]);
        Engine.TouchDown(0, at);
        Engine.Step(0.05f);
        // A release 5 px from the press counts as a tap, 50 px as a drag. The click sound plays in
        // both cases, but only the tap raises Clicked.
        Engine.TouchUp(0, at + Vector2.right * drag);
        Engine.Step(0.05f);
        Assert.Equal(click, nodes["C"].GetComponent<AudioSource>().clip);
        Assert.Equal(travels, Rec.Log.Contains("NavigationNode_Clicked:NodeC"));
        if (!travels) return;
        Run(1.55f);
        // The player turns toward C: yaw = atan2(-8, 24) ≈ -18.43°, checked to one decimal. After
        // arrival the camera has the same yaw.
        Assert.Equal(-18.43f, Mathf.DeltaAngle(0, player.eulerAngles.y), 1);
        Until("NavigationNode_Completed:NodeC");
        Assert.Equal(Pos[2], player.position);
        Assert.Equal(-18.43f, Mathf.DeltaAngle(0, Camera.main.transform.eulerAngles.y), 1);
    }

    [Fact]
    public void ALongTripTakesSixSeconds()
    {
        Enter();
        // Moving straight to D, 200 units away, must not finish by 5.9 s and must finish by 6.1 s.
        player.GetComponent<NavigationMotionController>().MoveToTarget(nodes["D"], items[3], null);
        Run(5.9f);
        Assert.NotEqual(Pos[3], player.position);
        Run(0.2f);
        Assert.Equal(Pos[3], player.position);
    }

    /// <summary>
    /// Gives an object a 0.3 collider for gaze hits and a renderer whose material's _Alpha the
    /// tests read.
    /// </summary>
    static MeshRenderer Mr(GameObject g)
    {
        g.AddComponent<SphereCollider>().radius = 0.3f;
        var m = g.AddComponent<MeshRenderer>();
        m.material = new Material(Shader.Find("x"));
        return m;
    }

    // Menus: Desert has no unlocked AR card, the active scene's category is left out.
    List<BaseSceneNavigationItem> Menu(bool vr, bool anyUnlocked = true)
    {
        // Resetting P keeps a payload from an earlier test from satisfying Landed or the null
        // check.
        Engine.Reset();
        Rec.P = null;
        // J1 is always locked, so with anyUnlocked the first unlocked Jungle item is J2, the item
        // Landed expects.
        Cat("Jungle", 1, Item("J1", false), Item("J2", anyUnlocked), Item("J3", anyUnlocked));
        Cat("Desert", 0, Item("D1", false));
        Cat("Arctic", 3, Item("X1", anyUnlocked));
        // Oceans, at list index 2, is the scene loaded below, so its category must be left out of
        // the menu.
        Cat("Oceans", 2);
        BaseSceneNavigator nav = null;
        Engine.RegisterScene("Oceans", () =>
        {
            Go("Mgr", null, O, typeof(SceneTransitionManager), typeof(UnityEngine.EventSystems.EventSystem));
            // The Item object is the template for menu entries. The menu sits at (0,1,5) and the
            // navigator button at (0,0,5), both in front of the eye at the origin.
            var t = Go("Item", Go("Menu", null, new Vector3(0, 1, 5)).transform, new Vector3(0, 1, 5));
            var ng = Go("Nav", null, Vector3.forward * 5);
            if (vr)
            {
                Go("Eye", null, O, typeof(Camera), typeof(GazeCaster));
                t.transform.localScale = Vector3.one * 0.5f;
                Engine.SetField(t.AddComponent<GazeButtonAnimator>(), "meshRenderer", Mr(t));
                nav = ng.AddComponent<VRSceneNavigator>();
                Engine.SetField(nav, "navigatorListener", ng.AddComponent<GazeListener>());
                Engine.SetField(nav, "navigatorButton", Mr(ng));
            }
            else
            {
                Engine.SetField(t.AddComponent<UISceneNavigationItem>(), "image", Go("Icon", t.transform, O, typeof(RawImage)).GetComponent<RawImage>());
                nav = ng.AddComponent<UISceneNavigator>();
                Engine.SetField(nav, "button", ng.GetComponent<Button>());
            }
            Engine.SetField(nav, "sceneType", vr ? SceneType.GameSceneVR : SceneType.GameScene2D);
            Engine.SetField(nav, "sceneNavigationItemPrefab", vr ? (BaseSceneNavigationItem)t.AddComponent<VRSceneNavigationItem>() : t.GetComponent<UISceneNavigationItem>());
        });
        Engine.LoadScene("Oceans");
        var list = Engine.GetField<List<BaseSceneNavigationItem>>(nav, "navigationItems");
        // Entries are named after their categories and ordered by list index: Desert 0, Jungle 1,
        // Arctic 3, with Oceans' 2 skipped.
        Assert.Equal("Navigation_Desert,Navigation_Jungle,Navigation_Arctic", string.Join(",", list.Select(i => i.name)));
        Assert.DoesNotContain(list, i => i.gameObject.activeSelf);
        return list;
    }

    void Landed(SceneType type)
    {
        Run(1.5f);
        // Arriving in Jungle with item J2 shows the switch picks the category's first unlocked
        // item; the scene type follows the navigator's sceneType.
        Assert.Equal(type + ",Jungle,Jungle,J2", string.Join(",", Rec.P.TargetSceneType, Rec.P.CustomSceneName, Rec.P.Category.name, Rec.P.Item.name));
    }

    [Fact]
    public void UIMenuOpensStaggeredCollapsesAfter3sAndSwitchesScene()
    {
        var list = Menu(false);
        var button = Object.FindObjectOfType<Button>();
        Engine.Click(button);
        // At 0.2 s every entry is active but the third is still at zero scale, so the entries open
        // in turn; by 0.9 s the third has reached its slot 200 up.
        Run(0.2f);
        Assert.True(list.All(i => i.gameObject.activeSelf));
        Assert.Equal(O, list[2].transform.localScale);
        Run(0.7f);
        Assert.Equal(new Vector3(0, 200, 0), list[2].transform.localPosition);
        // With no further input, the menu is still open at 3.1 s and has closed by 3.8 s.
        Run(2.2f);
        Assert.True(list[0].gameObject.activeSelf);
        Run(0.7f);
        Assert.DoesNotContain(list, i => i.gameObject.activeSelf);
        Engine.Click(button);
        Run(0.5f);
        // Clicking the second entry, Jungle, starts the switch.
        Engine.Click(list[1].GetComponent<Button>());
        Landed(SceneType.GameScene2D);
    }

    [Fact]
    public void UIMenuClosedWhileOpeningReopensInPlace()
    {
        var list = Menu(false);
        var button = Object.FindObjectOfType<Button>();
        Engine.Click(button);
        Run(0.2f);
        // Closing 0.2 s into opening and reopening 1 s later must still bring the third entry back
        // to its slot within 0.7 s.
        Engine.Click(button);
        Run(1f);
        Engine.Click(button);
        Run(0.7f);
        Assert.Equal(new Vector3(0, 200, 0), list[2].transform.localPosition);
    }

    [Fact]
    public void VRMenuOpensOnGazeStaysWhileGazedAndSwitchesScene()
    {
        var list = Menu(true);
        var eye = Object.FindObjectOfType<GazeCaster>().transform;
        // Looking at the navigator button for 1.2 s opens the menu.
        eye.LookAt(Vector3.forward * 5);
        Run(1.2f);
        Assert.True(list.All(i => i.gameObject.activeSelf));
        // Desert has nothing unlocked, so it is not interactable and is drawn at alpha 0.15;
        // Jungle is interactable at alpha 1.
        Assert.Equal("False0.15,True1", string.Join(",", list.Take(2).Select(i => i.GetComponent<GazeListener>().Interactable + "" + i.GetComponent<MeshRenderer>().material.GetFloat("_Alpha"))));
        eye.LookAt(list[2].transform.position);
        Run(0.8f);
        // A gazed entry grows to 1.3 and returns to 1 once the gaze leaves it.
        Assert.Equal(Vector3.one * 1.3f, list[2].transform.localScale);
        eye.rotation = Quaternion.Euler(0, 180, 0);
        Run(1.9f);
        Assert.Equal(Vector3.one, list[2].transform.localScale);
        // The menu is still open 1.9 s after the gaze left it and closed 1 s later.
        Assert.True(list[0].gameObject.activeSelf);
        Run(1f);
        Assert.DoesNotContain(list, i => i.gameObject.activeSelf);
        eye.LookAt(Vector3.forward * 5);
        Run(1.5f);
        eye.LookAt(list[0].transform.position);
        Run(1.5f);
        // Gazing at Desert for 1.5 s switches nothing.
        Assert.Null(Rec.P);
        eye.LookAt(list[1].transform.position);
        Landed(SceneType.GameSceneVR);
    }

    [Fact]
    public void VRButtonStaysOffWithoutAnUnlockedCategory()
    {
        var list = Menu(true, false);
        Object.FindObjectOfType<GazeCaster>().transform.LookAt(Vector3.forward * 5);
        Run(2f);
        // With no unlocked category the button stays at 0.15 and gazing at it never opens the
        // menu.
        Assert.DoesNotContain(list, i => i.gameObject.activeSelf);
        Assert.Equal(0.15f, Object.FindObjectOfType<VRSceneNavigator>().GetComponent<MeshRenderer>().material.GetFloat("_Alpha"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void HaloFacesTheRigOrTheMainCamera(bool rig)
    {
        Engine.Reset();
        Transform t = null;
        Engine.RegisterScene("H", () =>
        {
            (t = Go("Cam", null, Vector3.back * 10, typeof(Camera)).transform).tag = "MainCamera";
            // With rig set, t becomes the rig rather than the camera, so the test moves the rig
            // while the camera stays at (0,0,-10).
            if (rig) t = Go("Rig", null, Vector3.right * 10, typeof(TALROVANCamRigActivator)).transform;
            Go("Halo", null, O, typeof(HaloCustom));
        });
        Engine.LoadScene("H");
        // The target moves only after load, so after one step the halo at the origin must face
        // (0,10,0), giving a forward of straight up.
        t.position = Vector3.up * 10;
        Engine.Step();
        Assert.True((Vector3.up - Object.FindObjectOfType<HaloCustom>().transform.forward).magnitude < 1e-5f);
    }
}
