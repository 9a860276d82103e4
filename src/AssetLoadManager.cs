/*
 * Loads assets through Resources one frame after each request and caches every found asset by
 * path, so later requests reuse it; UI panels live under "ui/".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// 资源管理器: loads assets asynchronously (the callback runs on a later frame) and keeps what it
/// loaded by path.
/// </summary>
public class AssetLoadManager : MonoBehaviour
{
    private Dictionary<string, Object> loaded = new Dictionary<string, Object>();

    public void LoadAsset<T>(string path, string name, Action<T> done) where T : Object
    {
        StartCoroutine(Load(path, done));
    }

    private IEnumerator Load<T>(string path, Action<T> done) where T : Object
    {
        // Waiting a frame keeps the callback off the caller's stack, even on a cache hit.
        yield return null;
        Object asset;
        if (!loaded.TryGetValue(path, out asset) || asset == null)
        {
            asset = Resources.Load<T>(path);
            if (asset != null)
                loaded[path] = asset;
        }
        // done gets null when nothing loads at path or the asset is not a T; misses are never
        // cached.
        done(asset as T);
    }

    public void LoadUIPanel(string name, Action<GameObject> done)
    {
        LoadAsset("ui/" + name, name, done);
    }

    public void UnloadUIPanel(string name)
    {
        loaded.Remove("ui/" + name);
    }
}
