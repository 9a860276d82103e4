using System;

/// <summary>
/// One instance per type, created on first use through the type's non-public constructor.
/// </summary>
public class TSingleton<T> where T : class
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
                instance = (T)Activator.CreateInstance(typeof(T), true);
            return instance;
        }
    }
}
