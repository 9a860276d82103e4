/*
 * Bridges the game to the Android Java class named in `class_name`. The static methods forward
 * each call by name to a static Java method, and in the editor they do nothing. The public
 * one-string instance methods on the persistent `AlveNixSDK` object look like targets for calls
 * back from the native side. `InitSDK` must run first so that this object exists. Login success
 * and account switch both store the received string in `Token`, and switch and logout both restart
 * the app.
 */
using UnityEngine;

/// <summary>
/// 登录与支付SDK
/// </summary>
public class AlveNixSDK : MonoBehaviour
{
    /**java调用接口的命名空间的类名 */
    private static string class_name = "com.calsavik.slg.AlveNixSDK";
    /// <summary>
    /// Host object for the callback component; it is kept across scene loads once `InitSDK` has
    /// run.
    /// </summary>
    private static GameObject AlveNixSDKObj;
    /// <summary>
    /// Stays empty until `CallBackLoginOnSuccess` or `CallBackLoginOnSwitchAccount` assigns it.
    /// </summary>
    public static string Token = string.Empty;

    /// <summary>
    /// Each call adds another component to the persistent AlveNixSDK object.
    /// </summary>
    public static void InitSDK()
    {
        // A later call finds the existing object and keeps the earlier reference, so only one
        // GameObject is created.
        if (GameObject.Find("AlveNixSDK") == null)
        {
            AlveNixSDKObj = new GameObject("AlveNixSDK");
        }
        // Without this, a scene change would destroy the object and the callback methods would
        // lose their target.
        DontDestroyOnLoad(AlveNixSDKObj);
        AlveNixSDKObj.AddComponent<AlveNixSDK>();
    }

    private static void CallJava(string methodName, params object[] args)
    {
        // `AndroidJavaClass` needs an Android runtime, so editor runs skip the call entirely.
        if (Application.isEditor)
        {
            return;
        }
        // A fresh `AndroidJavaClass` is resolved by its fully qualified name on every call, and
        // the arguments are converted for the Java static method.
        AndroidJavaClass jc = new AndroidJavaClass(class_name);
        jc.CallStatic(methodName, args);
    }

    private static ReturnType CallJava<ReturnType>(string methodName, params object[] args)
    {
        if (Application.isEditor)
        {
            // Editor callers get the type default, for example null for string, 0 for int or false
            // for bool.
            return default(ReturnType);
        }
        AndroidJavaClass jc = new AndroidJavaClass(class_name);
        return jc.CallStatic<ReturnType>(methodName, args);
    }




    /// <summary>
    /// The three flags go in this order, so the Java `Init` must accept three booleans in that
    /// order.
    /// </summary>
    public static void Init(bool debugModel, bool backEable, bool showLoginView)
    {
        CallJava("Init", debugModel, backEable, showLoginView);
    }

    public static void Login()
    {
        CallJava("Login");
    }

    public static void SetUserToken(string token, bool showFloatView)
    {
        CallJava("SetUserToken", token, showFloatView);
    }

    public static void VerifyUserCard()
    {
        CallJava("VerifyUserCard");
    }

    public static void HideFloat()
    {
        CallJava("HideFloat");
    }

    public static void ShowFloat()
    {
        CallJava("ShowFloat");
    }

    public static void LoginOut()
    {
        CallJava("LoginOut");
    }

    public static void ShowUserCenter()
    {
        CallJava("ShowUserCenter");
    }

    public static void SetUserInfo(string gameService, string userId, string roleName)
    {
        CallJava("SetUserInfo", gameService, userId, roleName);
    }

    public static void SetFloatListenter()
    {
        CallJava("SetFloatListenter");
    }

    public static void RestartApp()
    {
        CallJava("RestartApp");
    }

    public static void ExitSDK()
    {
        CallJava("ExitSDK");
    }

    public static void ExitGame()
    {
        CallJava("ExitGame");
    }


    public void CallBackInitOnFailed(string msg)
    {
    }

    public void CallBackInitOnSuccess(string msg)
    {
        DebugConsole.Log("CallBackInitOnSuccess", "SDKLog");
    }

    public void CallBackLoginOnCancel(string msg)
    {
    }

    public void CallBackLoginOnFailed(string msg)
    {
    }

    public void CallBackLoginOnLogout(string msg)
    {
        DebugConsole.Log("CallBackLoginOnLogout", "Unity Java CallBack");
        // A logout notice from the native side restarts the whole app instead of returning to a
        // login screen.
        RestartApp();
    }

    public void CallBackLoginOnSuccess(string authCode)
    {
        // The auth code is only stored here, and nothing in this class sends it on.
        Token = authCode;
        DebugConsole.Log("CallBackLoginOnSuccess", "SDK_Login");
    }

    public void CallBackLoginOnSwitchAccount(string auth_str)
    {
        DebugConsole.Log("CallBackLoginOnSwitchAccount", "SDK_Login");
        Token = auth_str;
        // The value is read before `DeleteAll` so that this one key survives the wipe. If the key
        // was missing, `GetString` returns its default, and that default is what gets written
        // back.
        var lastPackageVersion = UnityEngine.PlayerPrefs.GetString("lastPackageVersion");
        UnityEngine.PlayerPrefs.DeleteAll();
        UnityEngine.PlayerPrefs.SetString("lastPackageVersion", lastPackageVersion);
        // The restart happens after the prefs are reset, so the next session starts with cleared
        // local data.
        RestartApp();
    }

    public void CallBackPayOnCancel(string msg)
    {
    }

    public void CallBackPayOnFailed(string msg)
    {
    }

    public void CallBackPayOnSuccess(string msg)
    {
    }

    public void CallBackExitOnExit(string msg)
    {
    }

    public void CallBackTokenOnFailed(string msg)
    {
    }

    public void CallBackTokenOnSuccess(string msg)
    {
    }

}
