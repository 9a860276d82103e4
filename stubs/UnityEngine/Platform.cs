// Stand-in for UnityEngine's platform services (Unity engine cannot be had here): Application,
// Screen, Input, Time, PlayerPrefs, Resources, Debug, SystemInfo, Network, Handheld, AndroidJavaClass.
// Values that a device would supply are settable by a host or test; the rest is read from this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        WindowsEditor,
        WindowsPlayer,
        Android,
        IPhonePlayer,
        WebGLPlayer
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public static bool isEditor { get; set; }
        public static RuntimePlatform platform { get; set; }
        public static string version { get; set; }
        public static NetworkReachability internetReachability { get; set; }
        public static string persistentDataPath { get; set; }
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Assets");
        public static string streamingAssetsPath => dataPath + "/StreamingAssets";

        static Application() => Reset();

        internal static void Reset()
        {
            isEditor = true;
            platform = RuntimePlatform.WindowsEditor;
            version = "1.0";
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            persistentDataPath = Path.Combine(AppContext.BaseDirectory, "persistent");
        }

        /// <summary>Sends OnApplicationQuit to every component of every live object.</summary>
        public static void Quit() => EngineLoop.Broadcast("OnApplicationQuit", null);
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            Debug.Log($"Screen.SetResolution({width}x{height})");
        }

        internal static void Reset()
        {
            width = 1920;
            height = 1080;
        }
    }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
    }

    public struct LocationInfo
    {
        public float latitude, longitude;
    }

    public class LocationService
    {
        public LocationInfo lastData;
    }

    /// <summary>Input as the host or test sets it (touches, pressed buttons, mouse position).</summary>
    public static class Input
    {
        static Touch[] current = new Touch[0];
        static readonly HashSet<string> down = new HashSet<string>();

        public static Touch[] touches => (Touch[])current.Clone();
        public static int touchCount => current.Length;
        public static Vector3 mousePosition { get; set; }
        public static LocationService location { get; private set; } = new LocationService();

        public static bool GetButtonDown(string buttonName) => down.Contains(buttonName);

        public static void SetTouches(params Touch[] t) => current = (Touch[])(t ?? new Touch[0]).Clone();

        public static void SetButtonDown(string name, bool isDown)
        {
            if (isDown)
                down.Add(name);
            else
                down.Remove(name);
        }

        internal static void Reset()
        {
            current = new Touch[0];
            down.Clear();
            mousePosition = Vector3.zero;
            location = new LocationService();
        }
    }

    public static class Time
    {
        internal static double t;

        public static float time => (float)t;
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }

        /// <summary>frameCount keeps counting, as in Unity, where it never restarts while the game runs.</summary>
        internal static void Reset()
        {
            t = 0;
            deltaTime = 0;
        }
    }

    /// <summary>Kept in memory for the life of the process.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => values[key] = value;
        public static void DeleteKey(string key) => values.Remove(key);
        public static void DeleteAll() => values.Clear();

        /// <summary>Nothing to write: the values live in memory only.</summary>
        public static void Save()
        {
        }
    }

    /// <summary>Loads what a host or test registered under a path.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static void Register(string path, Object asset) => assets[path] = asset;
        public static T Load<T>(string path) where T : Object => assets.TryGetValue(path, out Object a) ? a as T : null;

        /// <summary>The engine caches nothing here, so there is nothing to release.</summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();

        /// <summary>Live objects and components of type T, inactive ones included, plus registered assets.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            var found = new List<T>(Object.FindObjectsOfType<T>(true));
            foreach (Object a in assets.Values)
                if (a is T t && Object.Alive(a) && !found.Contains(t))
                    found.Add(t);
            return found.ToArray();
        }

        internal static void Reset() => assets.Clear();
    }

    /// <summary>Each message is one line on standard output, also kept in Logs.</summary>
    public static class Debug
    {
        public static List<string> Logs = new List<string>();

        public static void Log(object message) => Write("[Log] ", message);
        public static void LogWarning(object message) => Write("[Warning] ", message);
        public static void LogError(object message) => Write("[Error] ", message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));

        static void Write(string kind, object message)
        {
            string line = kind + message;
            lock (Logs)
                Logs.Add(line);
            Console.Out.WriteLine(line);
        }
    }

    public static class SystemInfo
    {
        /// <summary>A SHA-1 of /etc/machine-id, or of the machine name where that file is missing.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
                return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(id))).ToLowerInvariant();
            }
        }

        public static string deviceModel => Environment.MachineName + " (" + Environment.OSVersion + ")";
    }

    public static class Network
    {
        public static NetworkPlayer player => new NetworkPlayer();
    }

    public struct NetworkPlayer
    {
        /// <summary>This machine's first non-loopback IPv4 address, else 127.0.0.1.</summary>
        public string ipAddress
        {
            get
            {
                try
                {
                    foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                        if (ni.OperationalStatus == OperationalStatus.Up)
                            foreach (UnicastIPAddressInformation a in ni.GetIPProperties().UnicastAddresses)
                                if (a.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a.Address))
                                    return a.Address.ToString();
                }
                catch (NetworkInformationException)
                {
                }
                return "127.0.0.1";
            }
        }
    }

    public enum FullScreenMovieControlMode
    {
        Hidden
    }

    public static class Handheld
    {
        /// <summary>No video player here: the call is logged.</summary>
        public static void PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
        {
            Debug.Log("Handheld.PlayFullScreenMovie(" + path + ")");
        }
    }

    /// <summary>No Java here: each static call is recorded in Calls and logged.</summary>
    public class AndroidJavaClass
    {
        public static List<(string className, string method, object[] args)> Calls = new List<(string, string, object[])>();
        readonly string className;

        public AndroidJavaClass(string className)
        {
            this.className = className;
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Calls.Add((className, methodName, args));
            Debug.Log("AndroidJavaClass " + className + "." + methodName + "(" + string.Join(", ", args) + ")");
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            CallStatic(methodName, args);
            return default(T);
        }
    }
}
