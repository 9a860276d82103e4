/*
 * Implements the login adapter for Android by forwarding each call to static methods of the SDK
 * wrapper class. The constructor reuses or creates a GameObject named "SDK" that persists across
 * scene loads. OnLogin pushes the token and user details to the SDK and shows its floating widget,
 * and GetLoginSession reads that token back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LoginSdkAndroid : LoginSdkAdapter {
    private GameObject SDKObj;
    private string LoginSession;
    private Action CustomLoginCb;

    public LoginSdkAndroid() {
        // Reuses an existing "SDK" object so that creating a second adapter does not add a
        // duplicate.
        GameObject existing = GameObject.Find("SDK");
        if (existing == null) {
            SDKObj = new GameObject("SDK");
        } else {
            SDKObj = existing;
        }
        GameObject.DontDestroyOnLoad(SDKObj);
    }

    public override void Init() {
        AlveNixSDK.InitSDK();
    }

    public override void ReqLogin() {
        AlveNixSDK.Login();
    }

    public override void OnLogin(Dictionary<string, object> param) {
        // The keys token, server, userId and roleName must all be present, or the indexer throws
        // KeyNotFoundException; a non-string value becomes null through "as".
        AlveNixSDK.SetUserToken(param["token"] as string, true);
        AlveNixSDK.SetUserInfo(param["server"] as string, param["userId"] as string, param["roleName"] as string);
        AlveNixSDK.ShowFloat();
    }

    public override string GetLoginSession() {
        return AlveNixSDK.Token;
    }

    public override void Registe(Dictionary<string, object> param) {
    }

    public override void Logout() {
        AlveNixSDK.LoginOut();
    }

    public override void RestartGame() {
        AlveNixSDK.RestartApp();
    }

    public override void OnApplicationQuit() {
        AlveNixSDK.HideFloat();
        AlveNixSDK.ExitGame();
    }

    public override void SDKExit() {
    }
    public override void ShowUserCenter() {
        AlveNixSDK.ShowUserCenter();
    }

    public override void ShowSDKInterface() {
        AlveNixSDK.ShowFloat();
    }

    public override void HideSDKInterface() {
        AlveNixSDK.HideFloat();
    }

    public override void SwitchLogin() {

    }

    public override bool IsSupportAccountCenter() {
        return true;
    }

    public override bool IsSupportExit() {
        return true;
    }

    public override bool IsSupportLogout() {
        return true;
    }

    public override void LoginCustom(Dictionary<string, object> param) {

    }

    public override void LoginCustom(string param, Action cb) {
        CustomLoginCb = cb;
        DebugConsole.Log("LoginCustom ::::: " + param);
    }
}
