/*
 * Checks the static Global facade: config read from INI files, default-server choice, the
 * statistics string, background-index cycling and lookups of managers and scene objects. Each test
 * writes INI files into its own temp directory, which becomes Application.persistentDataPath.
 * Global keeps lazily filled private static caches, so the constructor and Dispose null them
 * through reflection. Without that reset, values read in one test would leak into the next, since
 * all tests share one process-wide Global.
 */
using System;
using System.IO;
using System.Reflection;
using SG;
using UnityEngine;
using Xunit;

public class GlobalTests : EngineTest, IDisposable
{
    /// <summary>
    /// The Guid in "N" format is 32 hex digits with no dashes, so each test instance gets a fresh
    /// directory and never sees another test's INI files.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "gt" + Guid.NewGuid().ToString("N"));

    public GlobalTests()
    {
        Directory.CreateDirectory(dir + "/Config");
        // Global looks for its INI files under persistentDataPath, so this is what makes the files
        // written by Ini visible to it.
        Application.persistentDataPath = dir;
        Clear();
    }

    public void Dispose()
    {
        // Clearing again on teardown stops config read from this temp directory from surviving
        // into the next test class, after the directory is gone.
        Clear();
        Directory.Delete(dir, true);
    }

    static void Clear()
    {
        // Each name must match a private static field of Global; GetField returns null for an
        // unknown name, so a renamed field makes SetValue throw NullReferenceException here.
        foreach (string f in new[] { "_ServerConfig", "_ResConfig", "_BuildConfig", "_Channel", "_IsLoginSDK", "_IsNotificationSDK", "_IsDataSDK" })
            typeof(Global).GetField(f, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    void Ini(string name, string text)
    {
        File.WriteAllText(dir + "/Config/" + name, text);
    }

    [Fact]
    public void ReadsPersistentIniBeforeStreamingAssets()
    {
        Ini("server.ini", "[a]\ndefault=0\n[b]\ndefault=1\npublic=1\n");
        Ini("build.ini", "[BuildConfig]\nChannel=gp\nIsLoginSDK=0\nIsDataSDK=true\n");

        Assert.Equal("b", Global.GetDefaultServer());
        Assert.True(Global.WhetherPublicServer());
        Assert.Equal("gp", Global.Channel);
        Assert.False(Global.IsLoginSDK);
        Assert.False(Global.IsNotificationSDK);
        Assert.True(Global.IsDataSDK);
        // No res.ini is written into the temp directory, so the "1.0.0" version must come from a
        // source other than the persistent copy.
        Assert.Equal("1.0.0", Global.ResConfig.GetString("ResConfig", "Version", ""));
        Global.Channel = "x";
        Assert.Equal("x", Global.Channel);
    }

    /// <summary>
    /// Cases: no default key gives "" and false; a marked section with public=0 gives "a" and
    /// false; with two marked sections the first, a, wins, and b's public=1 is not used.
    /// </summary>
    [Theory]
    [InlineData("[a]\npublic=1\n", "", false)]
    [InlineData("[a]\ndefault=1\npublic=0\n", "a", false)]
    [InlineData("[a]\ndefault=1\n[b]\ndefault=1\npublic=1\n", "a", false)]
    public void DefaultServerIsFirstMarkedSection(string ini, string def, bool pub)
    {
        Ini("server.ini", ini);
        Assert.Equal(def, Global.GetDefaultServer());
        Assert.Equal(pub, Global.WhetherPublicServer());
    }

    /// <summary>
    /// Each row pairs a platform with the code expected first in the string and a reachability with
    /// its network label; only carrier data and LAN give named labels.
    /// </summary>
    [Theory]
    [InlineData(RuntimePlatform.Android, NetworkReachability.ReachableViaCarrierDataNetwork, "1", "MobileNetwork")]
    [InlineData(RuntimePlatform.IPhonePlayer, NetworkReachability.ReachableViaLocalAreaNetwork, "2", "WifiNetwork")]
    [InlineData(RuntimePlatform.WindowsPlayer, NetworkReachability.NotReachable, "3", "unknown")]
    [InlineData(RuntimePlatform.WebGLPlayer, NetworkReachability.NotReachable, "4", "unknown")]
    [InlineData(RuntimePlatform.WindowsEditor, NetworkReachability.NotReachable, "5", "unknown")]
    public void StatisticalInfoJoinsSixteenFields(RuntimePlatform p, NetworkReachability r, string code, string net)
    {
        Application.platform = p;
        Application.internetReachability = r;
        Input.location.lastData = new LocationInfo { longitude = 12.5f, latitude = 34.25f };
        Global.Channel = "ch";
        // Sixteen fields joined by "_": the channel appears twice and location is
        // "longitude,latitude", here "12.5,34.25".
        string s = string.Join("_", code, "ch", "ch", Global.AppVersion, Global.SKDVersion, Global.ClientIp, Global.DeviceID,
            Global.Manufacturer, Global.Brand, net, Global.NetworkOperator, Util.GetCounTry(), "unknown", "unknown", "12.5,34.25", "unknown");
        Assert.Equal(s, Global.StatisticalInfo());
    }

    [Fact]
    public void ChangeBgCyclesThroughThree()
    {
        Assert.Equal(0, Global.GetChangeBg);
        // The setter stores the raw value under "bg_ix" while the getter returns it modulo 3, so
        // 1, 2, 3, 4 read back as 1, 2, 0, 1.
        for (int i = 1; i <= 4; i++)
        {
            Global.GetChangeBg = i;
            Assert.Equal(i, PlayerPrefs.GetInt("bg_ix"));
            Assert.Equal(i % 3, Global.GetChangeBg);
        }
    }

    [Fact]
    public void ReachesManagersAndSceneObjects()
    {
        // This build.ini turns the login and notification SDK flags off for this test.
        Ini("build.ini", "[BuildConfig]\nIsLoginSDK=0\nIsNotificationSDK=0\n");
        // Before a GameController exists these getters throw NullReferenceException instead of
        // returning null.
        Assert.Throws<NullReferenceException>(() => Global.GameController);
        Assert.Throws<NullReferenceException>(() => Global.UIRoot);
        Assert.Throws<NullReferenceException>(() => Global.WorldCanvas);
        Assert.Throws<NullReferenceException>(() => Global.MessageCanvas);
        Assert.Throws<NullReferenceException>(() => Global.PopupsWindow);

        GameController gc = GameController.Instance;
        bool done = false;
        gc.Initialize(() => done = true);
        GameObject g = gc.gameObject;
        Assert.True(done);
        Assert.Same(gc, Global.GameController);
        Assert.Same(TSingleton<NetworkManager>.Instance, Global.NetworkManager);
        Assert.Same(TSingleton<PanelManager>.Instance, Global.PanelManager);
        Assert.Same(TSingleton<PopupsManager>.Instance, Global.PopupsManager);
        // TimerManager, AssetLoadManager, TaskManager and GestureManager are components on the
        // GameController's own GameObject.
        Assert.Same(g.GetComponent<TimerManager>(), Global.TimerManager);
        Assert.Same(g.GetComponent<AssetLoadManager>(), Global.AssetLoadManager);
        Assert.Same(g.GetComponent<TaskManager>(), Global.TaskManager);
        Assert.Same(g.GetComponent<GestureManager>(), Global.GestureManager);
        Assert.NotNull(Global.SoundManager);

        // UIRoot is found by object name, while the three canvases below are found by tag.
        GameObject ui = new GameObject("UIRoot");
        Assert.Same(ui, Global.UIRoot);
        foreach (string t in new[] { "WorldCanvas", "MessageCanvas", "PopupsWindow" })
            new GameObject("o") { tag = t };
        Assert.Equal("WorldCanvas", Global.WorldCanvas.tag);
        Assert.Equal("MessageCanvas", Global.MessageCanvas.tag);
        Assert.Equal("PopupsWindow", Global.PopupsWindow.tag);
    }
}
