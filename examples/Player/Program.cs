using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Plays the engine's part: puts a Launcher on a new GameObject and advances frames until the
/// Launcher is gone and the script game instance is stored, then quits the application.
/// </summary>
public static class Program
{
    public static int Main()
    {
        Launcher launcher = new GameObject("Launcher").AddComponent<Launcher>();
        for (int frame = 0; frame < 600 && (launcher != null || GameController.Instance.GameInstance == null); frame++)
            EngineLoop.Frame();
        if (launcher != null)
        {
            Console.Error.WriteLine("Launcher did not finish");
            return 1;
        }
        Debug.Log("Launcher gone; game instance: " + GameController.Instance.GameInstance);
        foreach (Transform t in Object.FindObjectsOfType<Transform>())
        {
            if (t.parent == null)
                Debug.Log("Scene object: " + t.name);
        }
        Application.Quit();
        return 0;
    }
}
