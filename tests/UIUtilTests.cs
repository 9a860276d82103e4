/*
 * Tests UIUtil, the shared helper for creating panels, dialogs and tips and for coroutine-driven
 * list, move, scale, count and fade animations. The constructor runs before every test. It
 * initialises GameController, creates the roots tagged for popups and messages, and builds
 * inactive DialogBox and Tips templates with the child names UIUtil looks up. Animations run
 * either through Go, on GameController coroutines, or through Global.TaskManager. Each test then
 * steps frames and checks final positions, active state and callback counts.
 */
using System.Collections.Generic;
using System.Linq;
using SG;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UIUtilTests : EngineTest
{
    readonly Transform pop, msg;

    public UIUtilTests()
    {
        GameController.Instance.Initialize(() => { });
        pop = new GameObject("pop") { tag = "PopupsWindow" }.transform;
        msg = new GameObject("msg") { tag = "MessageCanvas" }.transform;
        var t = Child(null, "DialogBoxTemplate");
        t.AddComponent<DialogBox>();
        Child(t, "Content").AddComponent<Text>();
        // The dialog template's Button carries its own Text, and the test reads the label from
        // that Text.
        Child(t, "Button").AddComponent<Text>().gameObject.AddComponent<Button>();
        Child(t, "Mask").AddComponent<Button>();
        Child(Child(null, "TipsTemplate"), "Text").AddComponent<Text>().transform.parent.gameObject.AddComponent<TipsMessage>();
    }

    /// <summary>
    /// Reuses the other fixture's helper: a parentless object starts inactive.
    /// </summary>
    static GameObject Child(GameObject p, string n) => UIEffectTests.Child(p, n);

    static void Go(System.Collections.IEnumerator e) => GameController.Instance.StartCoroutine(e);

    GameObject Box() => pop.GetComponentInChildren<DialogBox>()?.gameObject;

    [Fact]
    public void CreateUIFromLoaderOrCache()
    {
        var r = Child(null, "shop").AddComponent<RectTransform>();
        r.anchorMin = Vector2.zero;
        r.anchorMax = Vector2.one;
        Resources.Register("ui/Shop", r.gameObject);
        GameObject got = null;
        UIUtil.CreateUI("Shop", msg, g => got = g);
        // Loading is asynchronous, so nothing is parented until a frame has run.
        Assert.Equal(0, msg.childCount);
        EngineLoop.Frame();
        // The created panel keeps the resource name and is put on layer 5.
        Assert.Equal("Shop5", got.name + got.layer);
        Assert.False(got.activeSelf);
        Assert.NotNull(got.GetComponent<ScriptBehaviour>());
        // Stretched anchors (0..1) give a zero sizeDelta once the panel fills its parent.
        Assert.Equal(Vector2.zero, ((RectTransform)got.transform).sizeDelta);
        Global.PanelManager.CachePanel("CityPanel", Child(null, "city").AddComponent<RectTransform>().gameObject);
        UIUtil.CreateUI("CityPanel", msg, g => got = g);
        // A cached CityPanel is parented at once, becomes the child after Shop, and is removed
        // from the cache. Its callback is still deferred to the next frame.
        var city = msg.GetChild(1).gameObject;
        Assert.Same(city, UIUtil.m_kCityPanel);
        Assert.Null(Global.PanelManager.GetCachedPanel("CityPanel"));
        Assert.NotSame(city, got);
        EngineLoop.Frame();
        Assert.Same(city, got);
    }

    [Theory]
    [InlineData(0, "确认", "UI_Press_OK", true)]
    [InlineData(1, "确认", "UI_Press_OK", false)]
    [InlineData(2, "重新输入", "UI_Press", true)]
    [InlineData(3, "确认,取消", "UI_Press_Cross", true)]
    public void DialogButtonsAndMask(int mode, string labels, string sound, bool maskHides)
    {
        Resources.Register("sound/" + sound, new AudioClip { name = sound });
        string got = null;
        System.Action ok = () => got = "ok";
        // Mode picks the call: 0 is the plain dialog, 1 passes false, so the mask does not close
        // the box, 2 is ShowCode, and 3 adds a cancel action, which gives two buttons.
        new System.Action[] { () => UIUtil.ShowDialogbox("hi", ok), () => UIUtil.ShowDialogbox("hi", ok, false),
            () => UIUtil.ShowCode("hi", ok), () => UIUtil.ShowDialogbox("hi", ok, () => got = "no") }[mode]();
        GameObject box = Box();
        var bs = box.GetComponentsInChildren<Button>().Where(b => b.name == "Button(Clone)").ToList();
        Assert.Equal(labels, string.Join(",", bs.Select(b => b.GetComponent<Text>().text)));
        Util.Get<Button>(box, "Mask").onClick.Invoke();
        Assert.Equal(!maskHides, box.activeSelf);
        // The last button is the cancel button in mode 3 and the only button otherwise. Its
        // callback and exactly one sound are checked after a frame.
        bs.Last().onClick.Invoke();
        EngineLoop.Frame();
        Assert.Equal(mode == 3 ? "no" : "ok", got);
        Assert.Equal(sound, GameController.Instance.GetComponent<AudioSource>().played.Single().name);
        Assert.False(box.activeSelf);
    }

    [Fact]
    public void NewTipsThenClearUICache()
    {
        UIUtil.ShowTips("old");
        Text tip = msg.GetComponentInChildren<Text>();
        Go(UIUtil.ShowNewTips("new"));
        // The old tip is hidden as soon as the coroutine starts. The new text appears in a
        // one-button dialog after 0.2 s.
        Assert.False(tip.isActiveAndEnabled);
        EngineLoop.Frame(0.2f);
        Assert.Equal("new", Util.Get<Text>(Box(), "Content").text);
        Assert.Single(Box().GetComponentsInChildren<Button>());
        UIUtil.ShowDialogbox("b", () => { });
        Assert.Equal(2, pop.GetComponentsInChildren<DialogBox>().Length);
        // Two boxes are open here, and clearing the cache removes every DialogBox under the popup
        // root.
        UIUtil.ClearUICache();
        Assert.Null(Box());
    }

    [Fact]
    public void NavigationBarLoadsThenInstantiates()
    {
        Resources.Register("ui/NavigationBar", new GameObject("nav"));
        UIUtil.navigationBarObj = null;
        UIUtil.LoadNavigationBar();
        // The bar prefab loads asynchronously, so the field stays null until a frame passes.
        Assert.Null(UIUtil.navigationBarObj);
        EngineLoop.Frame();
        Assert.Equal("nav(Clone)", UIUtil.GetNavigationBar().name);
    }

    /// <summary>
    /// Builds n siblings of 100 × 50 stacked at y = 0, -50, -100…, each with a Button child that
    /// the flights toggle.
    /// </summary>
    static List<Transform> Items(int n)
    {
        var p = new GameObject("p");
        var l = new List<Transform>();
        for (int i = 0; i < n; i++)
        {
            var r = Child(p, "i" + i).AddComponent<RectTransform>();
            r.sizeDelta = new Vector2(100, 50);
            r.localPosition = new Vector3(0, -50 * i, 0);
            Child(r.gameObject, "c").AddComponent<Button>();
            l.Add(r);
        }
        return l;
    }

    /// <summary>
    /// Checks that every item sits at x, one item height (50) below the previous one, starting from
    /// y0.
    /// </summary>
    static void At(List<Transform> l, float x, int y0 = 0)
    {
        for (int i = 0; i < l.Count; i++)
            Assert.Equal(new Vector3(x, y0 - 50 * i, 0), l[i].localPosition);
    }

    [Fact]
    public void ListFlysEndInPlace()
    {
        var l = Items(3);
        Transform p = l[0].parent;
        var grid = p.gameObject.AddComponent<GridLayoutGroup>();
        var btn = l[0].GetComponentInChildren<Button>();
        int n = 0;
        Go(UIUtil.ListFlayIn(l, () => n++, p));
        EngineLoop.Frames(10);
        // While flying, the layout group is disabled and buttons are not interactable, so layout
        // cannot fight the tweens and clicks cannot land.
        Assert.False(grid.enabled || btn.interactable);
        EngineLoop.Frames(60);
        At(l, 0);
        Assert.True(grid.enabled && btn.interactable);
        Assert.Equal(1, n);
        Go(UIUtil.ListFlayOut(l, () => n++, p));
        EngineLoop.Frames(60);
        // Fly-out ends off to the left at x = -200 and hides each item's child.
        At(l, -200);
        Assert.DoesNotContain(l, t => t.GetChild(0).gameObject.activeSelf);
        Assert.Equal(2, n);
        Go(UIUtil.ListFlayIn2Up(l, true, () => n++, p));
        EngineLoop.Frames(70);
        At(l, -200);
        Assert.True(grid.enabled && l.All(t => t.GetChild(0).gameObject.activeSelf));
        Assert.Equal(3, n);
        // Removing item 0 disables the grid at once. That item ends at (-400, 0) and moves to the
        // last sibling index, and the other two shift up to y = 0 and -50.
        UIUtil.ClearChild_FlayOut(l, 0, () => n++, p);
        Assert.False(grid.enabled);
        EngineLoop.Frames(60);
        Assert.Equal(new Vector3(-400, 0, 0), l[0].localPosition);
        Assert.Equal(2, l[0].GetSiblingIndex());
        At(l.GetRange(1, 2), -200);
        Assert.True(grid.enabled && n == 4);
    }

    [Fact]
    public void ListFlysWithVerticalLayoutOrNoParent()
    {
        var l = Items(2);
        var vertical = l[0].parent.gameObject.AddComponent<VerticalLayoutGroup>();
        var btn = l[1].GetComponentInChildren<Button>();
        int n = 0;
        // With no parent passed, the flight still restores interactivity. The later fly-out with a
        // parent turns the VerticalLayoutGroup back on.
        Go(UIUtil.ListFlayIn(l, () => n++));
        EngineLoop.Frames(60);
        Assert.True(btn.interactable);
        Go(UIUtil.ListFlayOut(l, () => n++, l[0].parent));
        EngineLoop.Frames(60);
        At(l, -200);
        Assert.True(vertical.enabled && n == 2);
    }

    [Fact]
    public void RightInsEndInPlace()
    {
        var l = Items(3);
        l.ForEach(t => t.gameObject.SetActive(false));
        int n = 0, s = 0;
        Go(UIUtil.AnimationRightIn(l, () => n++, () => s++));
        // The third item is placed at x = 100 before any frame, ready to slide in from the right.
        Assert.Equal(100f, l[2].localPosition.x);
        EngineLoop.Frames(60);
        At(l, 0);
        Assert.True(l.All(t => t.gameObject.activeSelf));
        // Both callbacks fire once per item, so three items give 3 each.
        Assert.Equal(3, n);
        Assert.Equal(3, s);
        Transform o = l[0];
        o.gameObject.SetActive(false);
        UIUtil.OneItemAnimationRightIn(o, () => n++, () => s++);
        EngineLoop.Frame();
        Assert.True(o.gameObject.activeSelf);
        EngineLoop.Frames(30);
        Assert.Equal(0f, o.localPosition.x);
        Assert.Equal(4, n);
        Assert.Equal(4, s);
    }

    [Theory]
    [InlineData(1, true, 10, 70)]
    [InlineData(2, true, 10, -30)]
    [InlineData(3, false, -90, 20)]
    [InlineData(4, false, 110, 20)]
    public void FlayInOrOut(int type, bool isIn, float ox, float oy)
    {
        Transform t = Items(1)[0];
        t.localPosition = new Vector3(10, 20, 0);
        int n = 0;
        UIUtil.Flay_InOrOut(t, Vector2.zero, type, isIn, () => n++);
        // Types 1–4 offset the item from (10, 20) by +50 y, -50 y, -100 x and +100 x. In-flights
        // start at the offset and end at the target, and out-flights go from the current spot to
        // the offset.
        Vector3 o = new Vector3(ox, oy, 0), a = isIn ? o : new Vector3(10, 20, 0), b = isIn ? Vector3.zero : o;
        EngineLoop.Frame(0.16f);
        // After 0.16 s the item is 75% of the way along.
        Assert.Equal(a + (b - a) * 0.75f, t.localPosition);
        EngineLoop.Frames(5, 0.16f);
        // Whether flying in or out, the item ends at the target. An out-flight also deactivates
        // it.
        Assert.Equal(Vector3.zero, t.localPosition);
        Assert.Equal(isIn, t.gameObject.activeSelf);
        Assert.Equal(1, n);
    }

    [Theory]
    [InlineData(true, false, true, 1)]
    [InlineData(true, true, true, 1)]
    [InlineData(false, false, false, 1)]
    [InlineData(false, true, false, 0)]
    [InlineData(true, true, true, 1, true)]
    public void EjectAndStop(bool eIn, bool stop, bool active, float scale, bool late = false)
    {
        // EjectIn is given an inactive parentless object and EjecOut an active one under a parent.
        var t = Child(eIn ? null : new GameObject("p"), "e").transform;
        int n = 0;
        if (eIn)
            UIUtil.EjectIn(t, () => n++);
        else
            UIUtil.EjecOut(t, () => n++);
        EngineLoop.Frames(late ? 30 : 1);
        if (stop)
            (eIn ? (System.Action)UIUtil.StopEjectInRightNow : UIUtil.StopEjecOutRightNow)();
        EngineLoop.Frames(30);
        Assert.Equal(active, t.gameObject.activeSelf);
        Assert.Equal(new Vector2(scale, scale), (Vector2)t.localScale);
        Assert.Equal(1, n);
    }

    [Fact]
    public void TextAniCountsUpToTarget()
    {
        var t = new GameObject("t").AddComponent<Text>();
        t.text = "0";
        int n = 0;
        Go(UIUtil.TextAni(t, 130, () => n++));
        EngineLoop.Frames(32);
        // Counting from 0, 32 frames reach 128, 4 per frame in this trace. The last step clamps to
        // 130 rather than overshooting.
        Assert.Equal("128", t.text);
        EngineLoop.Frames(3);
        Assert.Equal("130", t.text);
        Assert.Equal(1, n);
    }

    [Theory]
    [InlineData(0, 0f, 1f, true, 2)]
    [InlineData(1, 1f, 0f, false, 0)]
    [InlineData(2, 0f, 1f, true, 2)]
    [InlineData(0, 0f, 1f, true, 2, true)]
    [InlineData(2, 0f, 1f, true, 2, true)]
    public void FadesThroughTaskManager(int mode, float from, float to, bool active, int calls, bool hidden = false)
    {
        var gs = new List<GameObject> { new GameObject("a"), new GameObject("b") };
        var rs = gs.ConvertAll(g => g.AddComponent<Image>().GetComponent<CanvasRenderer>());
        gs.ForEach(g => g.SetActive(!hidden));
        rs.ForEach(r => r.SetAlpha(0.5f));
        int n = 0;
        Global.TaskManager.StartTask(mode < 2
            ? UIUtil.ForDIsplayOrHide(gs.ConvertAll(g => g.transform), mode == 1, 0.35f, 0.1f, null, () => n++)
            : UIUtil.AlphaStartToEnd(gs, from, to, 0.35f, 0.1f, () => n++), true);
        EngineLoop.Frame(0.05f);
        // After 0.05 s the first element has moved 1/7 of the way (0.05 / 0.35). The second waits
        // out its 0.1 s stagger and is still at 0.5.
        Assert.Equal(from + (to - from) / 7, rs[0].GetAlpha(), 3);
        Assert.Equal(0.5f, rs[1].GetAlpha());
        EngineLoop.Frames(20, 0.05f);
        Assert.All(rs, r => Assert.Equal(to, r.GetAlpha()));
        Assert.All(gs, g => Assert.Equal(active, g.activeSelf));
        // Show and alpha runs call back once per object, activating hidden ones, while hide
        // deactivates without calling back.
        Assert.Equal(calls, n);
    }

    [Fact]
    public void SetForHide()
    {
        var p = new GameObject("p");
        GameObject a = Child(p, "a"), a1 = Child(a, "a1"), b = Child(p, "b");
        // The list form deactivates each listed item together with its descendants. The Transform
        // form deactivates the children but leaves the parent itself active.
        UIUtil.SetForHide(new List<Transform> { a.transform });
        Assert.False(a.activeSelf || a1.activeSelf);
        Assert.True(b.activeSelf);
        UIUtil.SetForHide(p.transform);
        Assert.True(p.activeSelf);
        Assert.False(b.activeSelf);
    }
}
