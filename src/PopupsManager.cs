using System.Collections.Generic;

/// <summary>
/// 弹出框管理: the dialog boxes on show.
/// </summary>
public class PopupsManager
{
    private List<DialogBox> showing = new List<DialogBox>();

    public void Register(DialogBox box)
    {
        if (!showing.Contains(box))
            showing.Add(box);
    }

    public void Unregister(DialogBox box)
    {
        showing.Remove(box);
    }

    /// <summary>
    /// Returns every dialog box on show to its template cache.
    /// </summary>
    public void ClearCache()
    {
        foreach (DialogBox box in showing.ToArray())
        {
            if (box != null)
                box.Hide();
        }
        showing.Clear();
    }
}
