using System.Collections.Generic;

/// <summary>
/// Managers by registration name; SG.Global reads them through GetManager.
/// </summary>
public class ManagerCollect
{
    private Dictionary<string, object> managers = new Dictionary<string, object>();

    public void AddManager(string name, object manager)
    {
        managers[name] = manager;
    }

    public T GetManager<T>(string name) where T : class
    {
        object manager;
        managers.TryGetValue(name, out manager);
        return manager as T;
    }
}
