/*
 * Builds the loading screen on the first Show, under "UIRoot" when that object exists, and reuses
 * it afterwards. The setters write straight to the stored Text and Slider and echo each change to
 * the log, so Show must run before them.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The loading screen: a "LoadingLayer" object under the UI root with a tips Text and a progress
/// Slider, built in code since no prefab ships.
/// </summary>
public class LoadingLayer : MonoBehaviour
{
    private static LoadingLayer layer;

    private Text tips;
    private Slider progress;

    public static void Show()
    {
        if (layer == null)
        {
            GameObject go = new GameObject("LoadingLayer");
            go.AddComponent<RectTransform>();
            GameObject uiRoot = GameObject.Find("UIRoot");
            if (uiRoot != null)
                go.transform.SetParent(uiRoot.transform, false);
            layer = go.AddComponent<LoadingLayer>();
            layer.tips = AddChild<Text>(go, "Tips");
            layer.progress = AddChild<Slider>(go, "Progress");
            // The slider spans 0 to 100, so SetProgressbarValue takes a percent; 50 fills it
            // halfway.
            layer.progress.maxValue = 100;
        }
        layer.gameObject.SetActive(true);
    }

    private static T AddChild<T>(GameObject parent, string name) where T : Component
    {
        GameObject child = new GameObject(name);
        child.AddComponent<RectTransform>();
        child.transform.SetParent(parent.transform, false);
        return child.AddComponent<T>();
    }

    public static void SetProgressbarTips(string tips, string detail)
    {
        // A null or empty detail shows tips alone; "Loading" with "3/10" shows as "Loading 3/10".
        layer.tips.text = string.IsNullOrEmpty(detail) ? tips : tips + " " + detail;
        DebugConsole.Log(layer.tips.text, "LoadingLayer");
    }

    public static void SetProgressbarValue(float percent)
    {
        layer.progress.value = percent;
        DebugConsole.Log(layer.progress.value + "%", "LoadingLayer");
    }
}
