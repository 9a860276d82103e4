using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A dialog's buttons in order: label (text before "#") and the action; true from the action hides the box.
/// </summary>
public class DialogActions : IEnumerable<KeyValuePair<string, Func<bool>>>
{
    private List<KeyValuePair<string, Func<bool>>> actions = new List<KeyValuePair<string, Func<bool>>>();

    public void Add(string label, Func<bool> action)
    {
        actions.Add(new KeyValuePair<string, Func<bool>>(label, action));
    }

    public IEnumerator<KeyValuePair<string, Func<bool>>> GetEnumerator()
    {
        return actions.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
