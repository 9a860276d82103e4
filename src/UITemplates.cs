/*
 * Hands out copies of named templates. GetDuplicate pops a cached copy first, skipping any
 * destroyed since it was cached; otherwise it instantiates the first template whose name matches,
 * marks the copy as not a template and tags it with the key. ReturnCache deactivates a copy and
 * stacks it under its TemplateName for reuse.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Clones template objects by name and keeps returned copies for reuse.
/// </summary>
public class UITemplates<T> where T : Component, ITemplatable
{
    private Transform parent;
    private Dictionary<string, Stack<T>> cache = new Dictionary<string, Stack<T>>();

    /// <summary>
    /// parent holds the templates; null looks in the whole scene, inactive objects included.
    /// </summary>
    public UITemplates(Transform parent)
    {
        this.parent = parent;
    }

    public T GetDuplicate(string key)
    {
        Stack<T> cached;
        if (cache.TryGetValue(key, out cached))
        {
            while (cached.Count > 0)
            {
                T item = cached.Pop();
                if (item != null)
                    return item;
            }
        }

        T[] candidates = parent == null ? Resources.FindObjectsOfTypeAll<T>() : parent.GetComponentsInChildren<T>(true);
        foreach (T template in candidates)
        {
            // Copies have IsTemplate false, so a copy is never cloned; when no template matches,
            // the result is null.
            if (template.IsTemplate && template.name == key)
            {
                T copy = Object.Instantiate(template);
                copy.IsTemplate = false;
                copy.TemplateName = key;
                return copy;
            }
        }
        return null;
    }

    public void ReturnCache(T item)
    {
        item.gameObject.SetActive(false);
        Stack<T> cached;
        if (!cache.TryGetValue(item.TemplateName, out cached))
        {
            cached = new Stack<T>();
            cache[item.TemplateName] = cached;
        }
        // Returning the same copy twice stacks it only once.
        if (!cached.Contains(item))
            cached.Push(item);
    }
}
