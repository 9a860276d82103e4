using System.Linq;
using SG;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class UIEffectTests : EngineTest
{
    /// <summary>
    /// A parentless object is switched off so it acts as an inactive template; a parented one keeps
    /// its local transform because SetParent is passed false.
    /// </summary>
    internal static GameObject Child(GameObject p, string name)
    {
        var g = new GameObject(name);
        if (p == null)
            g.SetActive(false);
        else
            g.transform.SetParent(p.transform, false);
        return g;
    }

    [Fact]
    public void ClickShowsPooledEffectFromScreenCentre()
    {
        var fx = Child(null, "fx");
        Child(fx, "ps").AddComponent<ParticleSystem>();
        // The effect prefab has a ParticleSystem child, so stopping that system is what the pool
        // later watches for.
        Resources.Register("prefab/effect_click_1", fx);
        GameController.Instance.Initialize(() => { });
        var gc = new GameObject("GlobalClick");
        Transform pool = Child(gc, "EffectPool_1").transform, shown = Child(gc, "DisPlaying").transform;
        gc.AddComponent<GlobalClick>();
        EngineLoop.Frame();
        Input.SetTouches(new Touch { position = new Vector2(100, 200) });
        EngineLoop.Frames(3);
        // The touch at (100, 200) is placed at its offset from (960, 540): 100 - 960 = -860 and
        // 200 - 540 = -340.
        Transform e = Assert.Single(shown.Cast<Transform>());
        Assert.Equal(new Vector3(-860, -340, 0), e.localPosition);
        e.GetComponentInChildren<ParticleSystem>().Stop();
        EngineLoop.Frame();
        // Once its particles stop, the same instance goes back into the pool rather than being
        // destroyed.
        Assert.Same(e, pool.GetChild(0));
        Input.SetTouches();
        EngineLoop.Frame();
        Input.SetButtonDown("Fire1", true);
        Input.mousePosition = new Vector3(960, 540, 0);
        EngineLoop.Frame();
        // The mouse click at (960, 540) reuses the pooled instance, and its offset from the centre
        // is zero.
        Assert.Same(e, shown.GetChild(0));
        Assert.Equal(Vector3.zero, e.localPosition);
    }

    [Theory]
    [InlineData("EN", Global.LgVersionType.EN)]
    [InlineData("FR", Global.LgVersionType.CN)]
    [InlineData(null, Global.LgVersionType.CN)]
    public void LgVersionComesFromPlayerPrefs(string saved, Global.LgVersionType want)
    {
        if (saved != null)
            PlayerPrefs.SetString("LgVersion", saved);
        // Flips between the values 0 and 1, so the assertion passes only if GlobalClick writes the
        // setting itself. A leftover value would not be enough.
        Global.lgVersion = (Global.LgVersionType)(1 - (int)want);
        new GameObject("g").AddComponent<GlobalClick>();
        EngineLoop.Frame();
        Assert.Equal(want, Global.lgVersion);
    }

    static HollowImage Hollow()
    {
        var h = new GameObject("dim").AddComponent<HollowImage>();
        h.HollowRect = new GameObject("hole").AddComponent<RectTransform>();
        h.HollowRect.anchoredPosition = new Vector2(20, 0);
        h.HollowRect.sizeDelta = new Vector2(20, 20);
        return h;
    }

    [Fact]
    public void HollowQuadsPassClicksInHoleGradientByHeight()
    {
        HollowImage h = Hollow(), g = Hollow();
        g.gameObject.AddComponent<Gradient>();
        EngineLoop.Frame();
        // The plain copy below lists 16 vertices, four quads around the hole. The Gradient copy is
        // expected to report 24.
        Assert.Equal(24, g.Vertices.Count);
        // Red rises linearly with height over -50..50: a vertex at y = 10 gives 255 * 0.6 = 153.
        Assert.All(g.Vertices, v => Assert.Equal((byte)(255 * ((v.position.y + 50) / 100f)), v.color.r));
        // The hole at (20, 0) with size 20 spans x 10..30 and y -10..10. The quads are a top band,
        // left and right strips beside the hole, and a bottom band.
        Assert.Equal("-50,50 -50,10 50,10 50,50 -50,10 -50,-10 10,-10 10,10 30,10 30,-10 50,-10 50,10 -50,-10 -50,-50 50,-50 50,-10",
            string.Join(" ", h.Vertices.Select(v => v.position.x + "," + v.position.y)));
        // A point inside the hole is rejected so the click passes through, while a point outside
        // it is kept.
        Assert.False(h.IsRaycastLocationValid(new Vector2(20, 0), null));
        Assert.True(h.IsRaycastLocationValid(new Vector2(40, 0), null));
        g.HollowRect = null;
        Assert.True(g.IsRaycastLocationValid(new Vector2(20, 0), null));
        h.HollowRect.anchoredPosition = new Vector2(-20, 0);
        EngineLoop.Frame();
        // Moving the hole to x = -20 shifts its left edge to -30, which is the third vertex of the
        // left strip.
        Assert.Equal(-30f, h.Vertices[6].position.x);
        HollowImage.Hide();
        Assert.False(h.gameObject.activeSelf);
    }

    [Fact]
    public void ScrollUVOffsetsMaterialByTime()
    {
        var s = new GameObject("s").AddComponent<ScrollUV>();
        var r = s.gameObject.AddComponent<Renderer>();
        s.MscrollSpeed_X = 0.5f;
        EngineLoop.Frames(4, 0.5f);
        // X offset is speed × elapsed time: 0.5 × (4 frames × 0.5 s) = 1.
        Assert.Equal(new Vector2(1, 0.2f), r.material.mainTextureOffset);
    }

    [Theory]
    [InlineData(RenderMode.ScreenSpaceOverlay, false, 300, 40, 20)]
    [InlineData(RenderMode.ScreenSpaceCamera, true, 300, 20, 10)]
    [InlineData(RenderMode.ScreenSpaceCamera, true, 840, 10, 10)]
    [InlineData(RenderMode.ScreenSpaceCamera, false, 300, 40, 20)]
    [InlineData(RenderMode.ScreenSpaceOverlay, false, 800, 0, 20)]
    public void HandleDragMovesPanelByPointerTravel(RenderMode m, bool cam, float x, float dx, float dy)
    {
        var c = new GameObject("c");
        c.AddComponent<RectTransform>().sizeDelta = new Vector2(720, 1280);
        c.transform.localPosition = new Vector3(100, 0, 0);
        c.transform.localScale = Vector3.one * 2;
        var cv = c.AddComponent<Canvas>();
        cv.renderMode = m;
        cv.worldCamera = cam ? new GameObject("cam").AddComponent<Camera>() : null;
        GameObject p = Child(c, "p"), h = Child(p, "h");
        p.AddComponent<Draggable>().Handle = h;
        EngineLoop.Frame();
        Assert.Single(h.GetComponents<DraggableHandle>()).OnDrag(new PointerEventData { position = new Vector2(x, 400), delta = new Vector2(40, 20) });
        Assert.Equal(new Vector3(dx, dy, 0), p.transform.localPosition);
    }

    [Fact]
    public void QueuedMessagesRollWithOwnRunNum()
    {
        new GameObject("msg").tag = "MessageCanvas";
        var t = Child(null, "LeagueMsgTemplate");
        t.AddComponent<RectTransform>();
        t.AddComponent<LeagueMessage>();
        var p = Child(t, "Panel");
        p.AddComponent<RectTransform>().sizeDelta = new Vector2(600, 50);
        Child(Child(p, "contentGroup").AddComponent<RectTransform>().gameObject, "marqueeContent").AddComponent<Text>().fontSize = 200;
        // "b" is queued to run twice and the others once, so the display order is aaa, b, b, cc.
        LeagueMessage.RollMessage("aaa", 1);
        LeagueMessage.RollMessage("b", 2);
        LeagueMessage.RollMessage("cc", 1);
        GameObject lm = Object.FindObjectOfType<LeagueMessage>().gameObject;
        Text tx = lm.GetComponentInChildren<Text>();
        Transform c = tx.transform.parent;
        // The content starts at x = 450 and moves 100 units per second, 50 per 0.5 s frame.
        Assert.Equal(450f, c.localPosition.x);
        EngineLoop.Frame(0.5f);
        Assert.Equal(400f, c.localPosition.x, 3);
        EngineLoop.Frames(19, 0.5f);
        Assert.Equal("b", tx.text);
        Assert.Equal(350f, c.localPosition.x);
        EngineLoop.Frames(31, 0.5f);
        Assert.Equal("b", tx.text);
        EngineLoop.Frame(0.5f);
        Assert.Equal("cc", tx.text);
        EngineLoop.Frames(18, 0.5f);
        // Once the queue is empty, the message object is hidden rather than destroyed.
        Assert.False(lm.activeSelf);
    }

    [Fact]
    public void ReloadFontClearsInstance()
    {
        var g = new GameObject("t");
        g.AddComponent<TemplatesOnEnterGame>();
        TemplatesOnEnterGame.instance.ReloadFont();
        // ReloadFont clears the static instance at once, removes the component by the next frame,
        // and leaves the GameObject alive.
        Assert.Null(TemplatesOnEnterGame.instance);
        EngineLoop.Frame();
        Assert.Null(g.GetComponent<TemplatesOnEnterGame>());
        Assert.True(g);
    }
}
