/*
 * Tests the Android login SDK adapter, the SDK GameObjects GameController creates, and local
 * notification scheduling and cancelling. Every Java call is recorded in AndroidJavaClass.Calls,
 * and the adapter only makes calls when Application.isEditor is false. Notification tests read the
 * recorded pending and cancelled entries of LocalNotification, and restore the static handlers
 * they replace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SdkTests : EngineTest
{
    /// <summary>
    /// Only the Java method names, in call order.
    /// </summary>
    static string[] Java() => AndroidJavaClass.Calls.Select(c => c.method).ToArray();

    [Fact]
    public void InitializeCreatesLoginSdkAndSdkObjectsAndQuitReachesSdk()
    {
        bool done = false;
        GameController.Instance.Initialize(() => done = true);

        Assert.True(done);
        Assert.IsType<LoginSdkAndroid>(GameController.Instance.LoginSdk);
        Assert.NotNull(GameObject.Find("AlveNixSDK").GetComponent<AlveNixSDK>());
        Assert.NotNull(GameObject.Find("ServerNotificationSdk").GetComponent<ServerNotificationSDK>());
        Assert.NotNull(GameObject.Find("LocalNotificationSdk").GetComponent<LocalNotificationSDK>());

        // Out of the editor, quitting reaches the SDK, which first hides the floating view and
        // then exits.
        Application.isEditor = false;
        Application.Quit();
        Assert.Equal(new[] { "HideFloat", "ExitGame" }, Java());
    }

    /// <summary>
    /// Each method is invoked twice: first in the editor, where no Java call may happen, then
    /// outside it, where the space-separated names must be called in order.
    /// </summary>
    [Theory]
    [InlineData("ReqLogin", "Login")]
    [InlineData("Logout", "LoginOut")]
    [InlineData("RestartGame", "RestartApp")]
    [InlineData("OnApplicationQuit", "HideFloat ExitGame")]
    [InlineData("ShowUserCenter", "ShowUserCenter")]
    [InlineData("ShowSDKInterface", "ShowFloat")]
    [InlineData("HideSDKInterface", "HideFloat")]
    public void AdapterCallsJavaOffEditorOnly(string method, string java)
    {
        var sdk = new LoginSdkAndroid();
        var m = typeof(LoginSdkAndroid).GetMethod(method);
        m.Invoke(sdk, null);
        Assert.Empty(AndroidJavaClass.Calls);

        Application.isEditor = false;
        m.Invoke(sdk, null);
        Assert.Equal(java.Split(' '), Java());
        Assert.All(AndroidJavaClass.Calls, c => Assert.Equal("com.calsavik.slg.AlveNixSDK", c.className));
    }

    [Fact]
    public void OnLoginSendsTokenUserInfoAndShowsFloat()
    {
        Application.isEditor = false;
        var sdk = new LoginSdkAndroid();
        var p = new Dictionary<string, object> { ["token"] = "tk", ["server"] = "s1", ["userId"] = "u9", ["roleName"] = "Ann" };
        sdk.OnLogin(p);

        Assert.Equal(new[] { "SetUserToken", "SetUserInfo", "ShowFloat" }, Java());
        // The token goes with a true flag, then server, userId and roleName as user info, then
        // ShowFloat with no arguments.
        Assert.Equal(new object[] { "tk", true }, AndroidJavaClass.Calls[0].args);
        Assert.Equal(new object[] { "s1", "u9", "Ann" }, AndroidJavaClass.Calls[1].args);
        Assert.Empty(AndroidJavaClass.Calls[2].args);

        p.Remove("userId");
        // The parameters are read with the dictionary indexer, so a missing key throws
        // KeyNotFoundException.
        Assert.Throws<KeyNotFoundException>(() => sdk.OnLogin(p));
    }

    [Fact]
    public void CallbacksStoreTokenWipePrefsAndRestart()
    {
        Application.isEditor = false;
        var sdk = new LoginSdkAndroid();
        // Init creates the named GameObject, and the Java side reports back through SendMessage
        // with a string argument.
        sdk.Init();
        GameObject o = GameObject.Find("AlveNixSDK");

        o.SendMessage("CallBackLoginOnSuccess", "a1");
        Assert.Equal("a1", sdk.GetLoginSession());
        Assert.Empty(AndroidJavaClass.Calls);

        PlayerPrefs.SetString("lastPackageVersion", "1.2");
        PlayerPrefs.SetInt("Lv", 3);
        // Switching account stores the new session, deletes the saved prefs except
        // lastPackageVersion, and restarts the app.
        o.SendMessage("CallBackLoginOnSwitchAccount", "b2");
        Assert.Equal("b2", sdk.GetLoginSession());
        Assert.False(PlayerPrefs.HasKey("Lv"));
        Assert.Equal("1.2", PlayerPrefs.GetString("lastPackageVersion"));
        Assert.Equal(new[] { "RestartApp" }, Java());

        o.SendMessage("CallBackLoginOnLogout", "");
        Assert.Equal(new[] { "RestartApp", "RestartApp" }, Java());
    }

    /// <summary>
    /// The delay is compared with the time left until at, measured now, with ±2000 ms of slack for
    /// time passing during the test.
    /// </summary>
    static void AssertDelay(int id, DateTime at, long interval)
    {
        Assert.True(LocalNotification.Pending.TryGetValue(id, out var n));
        long ms = (long)(at - DateTime.Now).TotalMilliseconds;
        Assert.InRange(n.Delay, ms - 2000, ms + 2000);
        Assert.Equal(interval, n.Interval);
    }

    [Fact]
    public void NotificationMessageDelays()
    {
        LocalNotification.Clear();
        DateTime now = DateTime.Now, day = now.Date;
        // The guards skip cases whose target would fall past the end of the current day or hour.
        if (now.Hour < 23)
        {
            // Hour + 1 at 30 minutes, repeating daily; 86400000 ms is one day.
            LocalNotificationSDK.NotificationMessage(1, "t", "m", now.Hour + 1, 30);
            AssertDelay(1, day.AddHours(now.Hour + 1).AddMinutes(30), 86400000);
        }
        if (now.Minute < 59)
        {
            // now.Hour:59:59 is 3599 seconds after the start of the hour.
            LocalNotificationSDK.NotificationMessage(2, "t", "m", now.Hour, 59, 59);
            AssertDelay(2, day.AddHours(now.Hour).AddSeconds(3599), 86400000);
        }
        // The start of the current hour is not in the future, so nothing is scheduled.
        LocalNotificationSDK.NotificationMessage(3, "t", "m", now.Hour, 0, 0);
        Assert.False(LocalNotification.Pending.ContainsKey(3));

        DateTime tomorrow = day.AddDays(1).AddHours(9);
        // The DateTime overload without repeat uses interval 0.
        LocalNotificationSDK.NotificationMessage(4, "t", "m", tomorrow, false);
        AssertDelay(4, tomorrow, 0);

        // Repeating targets 23 and 25 hours ahead keep their full delays; neither is wrapped to
        // within a day.
        DateTime earlier = now.AddDays(1).AddHours(-1), later = now.AddDays(1).AddHours(1);
        LocalNotificationSDK.NotificationMessage(5, "t", "m", earlier, true);
        AssertDelay(5, earlier, 86400000);
        LocalNotificationSDK.NotificationMessage(6, "t", "m", later, true);
        AssertDelay(6, later, 86400000);
    }

    [Fact]
    public void AwakeAndResumeCancelAndPauseQuitRunHandler()
    {
        LocalNotification.Clear();
        int paused = 0, quit = 0;
        LocalNotificationSDK.m_handerPause = () => paused++;
        LocalNotificationSDK.m_handerQuit = () => quit++;
        LocalNotificationSDK.notifacationId = new List<int> { 7 };
        // Cancelling covers the ids in notifacationId plus four fixed ids.
        int[] ids = { 7, 10030, 10031, 10032, 10033 };

        LocalNotificationSDK.Init();
        Assert.Equal(ids, LocalNotification.Cancelled);

        LocalNotification.Clear();
        // Pausing runs the pause handler without cancelling; resuming cancels, and quitting runs
        // the quit handler once.
        EngineLoop.Pause(true);
        Assert.Equal(1, paused);
        Assert.Empty(LocalNotification.Cancelled);
        EngineLoop.Pause(false);
        Assert.Equal(ids, LocalNotification.Cancelled);
        Application.Quit();
        Assert.Equal((1, 1), (paused, quit));

        LocalNotificationSDK.m_handerPause = LocalNotificationSDK.m_handerQuit = () => { };
        LocalNotificationSDK.notifacationId = new List<int>();
    }
}
