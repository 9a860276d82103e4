/*
 * Builds the raw resources folder path inside the application's data folder.
 */
using UnityEngine;

public static class AppPlatform
{
    public static string RawResourcesPath
    {
        get { return Application.dataPath + "/RawResources/"; }
    }
}
