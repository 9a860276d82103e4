/*
 * Shows one tip at a time. OnMsg first hides any current tip, takes a pooled copy of
 * "TipsTemplate", puts it under the message canvas, sets its Text and starts the fade. The fade
 * holds full opacity for 1.5 seconds, then lowers alpha by twice the frame time each frame, which
 * takes about half a second, and then returns the copy to the pool.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using SG;

/// <summary>
/// A floating tip: a copy of "TipsTemplate" under the message canvas that fades after a moment.
/// </summary>
public class TipsMessage : MonoBehaviour, ITemplatable
{
    private static UITemplates<TipsMessage> templates = new UITemplates<TipsMessage>(null);
    private static TipsMessage current;

    private bool isTemplate = true;

    public bool IsTemplate
    {
        get { return isTemplate; }
        set { isTemplate = value; }
    }

    public string TemplateName { get; set; }

    public static void OnMsg(string msg)
    {
        HideTipsRightNow();
        current = templates.GetDuplicate("TipsTemplate");
        current.transform.SetParent(Global.MessageCanvas, false);
        current.gameObject.SetActive(true);
        Util.Get<Text>(current.gameObject, "Text").text = msg;
        current.StartCoroutine(current.Fade());
    }

    private IEnumerator Fade()
    {
        CanvasRenderer[] renderers = GetComponentsInChildren<CanvasRenderer>();
        foreach (CanvasRenderer cr in renderers)
            cr.SetAlpha(1);
        yield return new WaitForSeconds(1.5f);
        for (float alpha = 1; alpha > 0; alpha -= Time.deltaTime * 2)
        {
            foreach (CanvasRenderer cr in renderers)
                cr.SetAlpha(alpha);
            yield return null;
        }
        HideTipsRightNow();
    }

    public static void HideTipsRightNow()
    {
        if (current != null)
        {
            current.StopAllCoroutines();
            templates.ReturnCache(current);
        }
        current = null;
    }
}
