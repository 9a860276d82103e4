/*
 * Abstract contract for a platform login SDK. GameController creates the Android one when Global
 * enables login, calls Init, and forwards application quit. Because every operation is abstract, a
 * platform class supplies the login, logout, account center, exit and interface hooks, and reports
 * which of them it supports.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 登录SDK适配: one subclass per platform SDK.
/// </summary>
public abstract class LoginSdkAdapter
{
    public abstract void Init();
    public abstract void ReqLogin();
    public abstract void OnLogin(Dictionary<string, object> param);
    public abstract string GetLoginSession();
    public abstract void Registe(Dictionary<string, object> param);
    public abstract void Logout();
    public abstract void RestartGame();
    public abstract void OnApplicationQuit();
    public abstract void SDKExit();
    public abstract void ShowUserCenter();
    public abstract void ShowSDKInterface();
    public abstract void HideSDKInterface();
    public abstract void SwitchLogin();
    public abstract bool IsSupportAccountCenter();
    public abstract bool IsSupportExit();
    public abstract bool IsSupportLogout();
    public abstract void LoginCustom(Dictionary<string, object> param);
    public abstract void LoginCustom(string param, Action cb);
}
