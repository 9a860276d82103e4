/*
 * Keeps one GameController component, found on or added to a "GameController" object, and uses it
 * to host the component-based managers. Initialize registers each manager under the name that
 * SG.Global looks up, loads the click effects, starts the login and notification SDKs when
 * Global's flags ask for them, then calls done. A login SDK that was created is told when the
 * application quits.
 */
using System;
using UnityEngine;
using SG;

/// <summary>
/// 游戏控制器: lives on the persistent "GameController" object and registers the managers that
/// SG.Global reads by name.
/// </summary>
public class GameController : MonoBehaviour
{
    private static GameController instance;

    public static GameController Instance
    {
        get
        {
            if (instance == null)
            {
                // An existing object of that name is reused; only a newly created one is marked
                // DontDestroyOnLoad.
                GameObject go = GameObject.Find("GameController");
                if (go == null)
                {
                    go = new GameObject("GameController");
                    DontDestroyOnLoad(go);
                }
                instance = go.GetComponent<GameController>();
                if (instance == null)
                    instance = go.AddComponent<GameController>();
            }
            return instance;
        }
    }

    /// <summary>
    /// Untyped holder for the script game instance, which the player loop waits on.
    /// </summary>
    public object GameInstance { get; set; }

    public LoginSdkAdapter LoginSdk { get; private set; }

    public void InitResolution()
    {
        // Fullscreen at Global's reference resolution, truncated to whole pixels.
        Screen.SetResolution((int)Global.ReferenceResolution.x, (int)Global.ReferenceResolution.y, true);
    }

    public void Initialize(Action done)
    {
        ManagerCollect managers = TSingleton<ManagerCollect>.Instance;
        managers.AddManager("NetworkManager", TSingleton<NetworkManager>.Instance);
        managers.AddManager("TimerManager", gameObject.AddComponent<TimerManager>());
        managers.AddManager("SoundManager", new SoundManager(gameObject.AddComponent<AudioSource>()));
        managers.AddManager("PanelManager", TSingleton<PanelManager>.Instance);
        managers.AddManager("PopupsManager", TSingleton<PopupsManager>.Instance);
        managers.AddManager("AssetLoadManager", gameObject.AddComponent<AssetLoadManager>());
        // The TaskManager is registered under the name "CroutineManager".
        managers.AddManager("CroutineManager", gameObject.AddComponent<TaskManager>());
        managers.AddManager("GestureManager", gameObject.AddComponent<GestureManager>());

        // The click effects must load before the first tap.
        GlobalClick.getEffect();

        if (Global.IsLoginSDK)
        {
            LoginSdk = new LoginSdkAndroid();
            LoginSdk.Init();
        }
        if (Global.IsNotificationSDK)
        {
            LocalNotificationSDK.Init();
            ServerNotificationSDK.Init();
        }
        done();
    }

    void OnApplicationQuit()
    {
        if (LoginSdk != null)
            LoginSdk.OnApplicationQuit();
    }
}
