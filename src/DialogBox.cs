/*
 * Shows a pooled dialog copy. Show puts it under the popups window, rebuilds one button per action
 * from the hidden Button child, sets up the Mask and registers the copy with the popups manager.
 * Hide undoes the registration and hands the copy back to the template cache, which deactivates it
 * for reuse.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SG;

/// <summary>
/// 弹出框: a copy of a template holding a "Content" text, a "Button" to clone per action and a "Mask".
/// </summary>
public class DialogBox : MonoBehaviour, ITemplatable
{
    /// <summary>
    /// A null parent makes the cache search every loaded DialogBox, inactive ones included, for a
    /// template.
    /// </summary>
    private static UITemplates<DialogBox> templates = new UITemplates<DialogBox>(null);

    private bool isTemplate = true;
    private List<GameObject> buttons = new List<GameObject>();

    public bool IsTemplate
    {
        get { return isTemplate; }
        set { isTemplate = value; }
    }

    public string TemplateName { get; set; }

    public static DialogBox Template(string name)
    {
        return templates.GetDuplicate(name);
    }

    public void Show(DialogActions actions, string message, string title = null, bool showMaskEntry = false, bool manualHide = false, bool showTips = false)
    {
        transform.SetParent(Global.PopupsWindow, false);
        gameObject.SetActive(true);
        Util.Get<Text>(gameObject, "Content").text = message;

        // Buttons left from an earlier Show of this reused copy are destroyed first, so actions
        // never pile up.
        foreach (GameObject button in buttons)
            Destroy(button);
        buttons.Clear();
        Transform buttonTemplate = Util.FindChild(gameObject, "Button");
        buttonTemplate.gameObject.SetActive(false);
        // With showTips set, or with no actions, the box shows no buttons at all.
        if (actions != null && !showTips)
        {
            foreach (KeyValuePair<string, Func<bool>> action in actions)
            {
                GameObject button = Instantiate(buttonTemplate.gameObject, buttonTemplate.parent);
                button.SetActive(true);
                // Only the text before '#' is shown, so "OK#confirm" reads "OK".
                button.GetComponentInChildren<Text>().text = action.Key.Split('#')[0];
                Func<bool> act = action.Value;
                button.GetComponent<Button>().onClick.AddListener(() =>
                {
                    if (act())
                        Hide();
                });
                buttons.Add(button);
            }
        }

        Transform mask = Util.FindChild(gameObject, "Mask");
        mask.gameObject.SetActive(showMaskEntry);
        Button maskButton = mask.GetComponent<Button>();
        // Old listeners are cleared because the copy is reused; without manualHide, a click on the
        // mask does nothing.
        maskButton.onClick.RemoveAllListeners();
        if (manualHide)
            maskButton.onClick.AddListener(Hide);

        Global.PopupsManager.Register(this);
    }

    public void Hide()
    {
        Global.PopupsManager.Unregister(this);
        templates.ReturnCache(this);
    }
}
