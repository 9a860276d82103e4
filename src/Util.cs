using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

public static class Util
{
    /// <summary>
    /// The nearest ancestor, or t itself, that holds a Canvas; null when there is none.
    /// </summary>
    public static Transform FindCanvas(Transform t)
    {
        for (; t != null; t = t.parent)
        {
            if (t.GetComponent<Canvas>() != null)
                return t;
        }
        return null;
    }

    /// <summary>
    /// The first descendant of root with this name, depth first; null when absent.
    /// </summary>
    public static Transform FindChild(GameObject root, string name)
    {
        foreach (Transform child in root.transform)
        {
            if (child.name == name)
                return child;
            Transform found = FindChild(child.gameObject, name);
            if (found != null)
                return found;
        }
        return null;
    }

    public static T Get<T>(GameObject root, string name) where T : Component
    {
        Transform child = FindChild(root, name);
        return child == null ? null : child.GetComponent<T>();
    }

    public static void DelayCallForEndOfFrame(Action action)
    {
        GameController.Instance.StartCoroutine(EndOfFrame(action));
    }

    private static IEnumerator EndOfFrame(Action action)
    {
        yield return new WaitForEndOfFrame();
        action();
    }

    /// <summary>
    /// This machine's two-letter region code.
    /// </summary>
    public static string GetCounTry()
    {
        return RegionInfo.CurrentRegion.TwoLetterISORegionName;
    }
}
