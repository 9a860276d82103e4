/*
 * Keeps panel prefabs by name and a stack of opened panels. A repeated name overwrites the cached
 * prefab, and a missing name reads as null. Panels are only pushed or cleared here; no method pops
 * one.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 窗口管理器: panel prefabs cached by name, and the stack of open panels.
/// </summary>
public class PanelManager
{
    private Dictionary<string, GameObject> cachedPanels = new Dictionary<string, GameObject>();
    private Stack<GameObject> panelStack = new Stack<GameObject>();

    public void CachePanel(string name, GameObject prefab)
    {
        cachedPanels[name] = prefab;
    }

    public GameObject GetCachedPanel(string name)
    {
        GameObject prefab;
        cachedPanels.TryGetValue(name, out prefab);
        return prefab;
    }

    public void RemoveCachePanel(string name)
    {
        cachedPanels.Remove(name);
    }

    public void PushPanel(GameObject panel)
    {
        panelStack.Push(panel);
    }

    public void ClearStack()
    {
        panelStack.Clear();
    }
}
