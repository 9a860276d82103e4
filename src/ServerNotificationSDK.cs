/*
 * Creates a persistent GameObject named ServerNotificationSdk and attaches this component to it.
 */
using UnityEngine;

public class ServerNotificationSDK : MonoBehaviour
{
    private string topic = "TestTopic";
    private static GameObject ServerNotificationSdk;

    public static void Init()
    {
        if (GameObject.Find("ServerNotificationSdk") == null)
        {
            ServerNotificationSdk = new GameObject("ServerNotificationSdk");
        }
        DontDestroyOnLoad(ServerNotificationSdk);
        // Each call adds one more component to the shared object.
        ServerNotificationSdk.AddComponent<ServerNotificationSDK>();
    }
}
