/*
 * Plays the logo movie, waits a second, shows a full loading bar, then initializes the game
 * controller with Startup as its callback and destroys this object a frame later. Startup starts
 * the timers and the script runtime, stores the script-side game instance and calls its PreInit.
 */
using UnityEngine;
using System.Collections;
using SG;

public class Launcher : MonoBehaviour
{
    public void Awake()
    {
        // Awake runs before Start, so the resolution is set before the movie plays.
        GameController.Instance.InitResolution();
    }

    IEnumerator Start()
    {
        Handheld.PlayFullScreenMovie("LogoAnimation/logoVertical.mp4", Color.black, FullScreenMovieControlMode.Hidden);

        yield return new WaitForSeconds(1f);

        Global.GetChangeBg += 1;
        LoadingLayer.Show();
        LoadingLayer.SetProgressbarTips("游戏初始化中", string.Empty);
        LoadingLayer.SetProgressbarValue(100);
        yield return null;

        GameController.Instance.Initialize(Startup);
        yield return null;
        Destroy(gameObject);
    }

    void Startup()
    {
        Global.TimerManager.Initialize();
        // The script runtime has to be started before the static and instance calls below can
        // reach script code.
        ScriptClient.Startup("HotFixCode");
        var gameInstance = ScriptClient.CallStaticFunction("main", "GetGameInstance", new object[0]);
        Global.GameController.GameInstance = gameInstance;
        ScriptClient.CallFunction(gameInstance, "GameInstance", "PreInit", new object[0]);
    }

}
