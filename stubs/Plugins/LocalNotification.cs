// Stand-in for the device local-notification plugin (device notifications are not rebuilt):
// keeps the pending notifications by id and the cancelled ids.
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
    public sealed class Notification
    {
        public Notification(int id, long delay, long interval, string title, string message)
        {
            Id = id;
            Delay = delay;
            Interval = interval;
            Title = title;
            Message = message;
        }

        public int Id { get; }
        /// <summary>Milliseconds until it fires.</summary>
        public long Delay { get; }
        /// <summary>Milliseconds between repeats; 0 for a one-off.</summary>
        public long Interval { get; }
        public string Title { get; }
        public string Message { get; }
    }

    static readonly Dictionary<int, Notification> pending = new Dictionary<int, Notification>();
    static readonly List<int> cancelled = new List<int>();

    public static IReadOnlyDictionary<int, Notification> Pending => pending;
    public static IReadOnlyList<int> Cancelled => cancelled;

    public static void SendNotification(int id, long delayMs, string title, string message, Color32 bgColor,
        bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "")
    {
        pending[id] = new Notification(id, delayMs, 0, title, message);
    }

    public static void SendRepeatingNotification(int id, long delayMs, long timeoutMs, string title, string message,
        Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "")
    {
        pending[id] = new Notification(id, delayMs, timeoutMs, title, message);
    }

    public static void CancelNotification(int id)
    {
        pending.Remove(id);
        cancelled.Add(id);
    }

    /// <summary>Forgets everything pending and cancelled (test reset).</summary>
    public static void Clear()
    {
        pending.Clear();
        cancelled.Clear();
    }
}
