/*
 * Schedules device notifications through `LocalNotification` by turning a target time into a delay
 * in milliseconds, with a one-day interval when the notification repeats. `Init` creates a
 * persistent component. That component cancels the ids in `notifacationId`, plus four fixed ids,
 * on `Awake` and whenever the app resumes. It also runs the assignable pause and quit handlers.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// 本地推送 
/// </summary>
public class LocalNotificationSDK : MonoBehaviour
{
    /// <summary>
    /// Every field is static, so all instances of this struct share one set of values.
    /// </summary>
    public struct Notification
    {
        public static int id;
        public static string title;
        public static string content;
        public static int time;
        public static int type = 0;
    }

    private static GameObject LocalNotificationSdk;

    public delegate void Handler();

    private static int signinTime = 12; // 签到提醒时间

    public static void Init()
    {
        if (GameObject.Find("LocalNotificationSdk") == null)
        {
            LocalNotificationSdk = new GameObject("LocalNotificationSdk");
        }
        DontDestroyOnLoad(LocalNotificationSdk);
        LocalNotificationSdk.AddComponent<LocalNotificationSDK>();
    }

    /// <summary>
    /// `Awake` runs when `Init` adds the component, so pending notifications are cleared at
    /// startup.
    /// </summary>
    private void Awake()
    {
        CleanNotification();
    }

    /// <summary>
    /// The target is built from today's date and the given clock time, for example hour 20 gives
    /// today at 20:00:00. The `DateTime` constructor throws if the hour, minute or second is out of
    /// range.
    /// </summary>
    public static void NotificationMessage(int id, string title, string message, int hour, int minute = 0, int second = 0, bool isRepeatDay = true)
    {
        var year = System.DateTime.Now.Year;
        var month = System.DateTime.Now.Month;
        var day = System.DateTime.Now.Day;
        System.DateTime dayTime = new DateTime(year, month, day, hour, minute, second);
        NotificationMessage(id, title, message, dayTime, isRepeatDay);
    }

    /// <summary>
    ///  设置通知 播报时间以24小时为准
    /// </summary>
    /// <param name="id">唯一标识</param>
    /// <param name="title">标题</param>
    /// <param name="message">消息内容</param>
    /// <param name="newDate">播报时间</param>
    public static void NotificationMessage(int id, string title, string message, System.DateTime newDate, bool isRepeatDay)
    {
        // Targets at or before the current moment schedule nothing. So an hour earlier than now,
        // passed to the overload above, is silently dropped.
        if (newDate > System.DateTime.Now)
        {
            if (isRepeatDay)
            {
                // Both branches compute the same delay. This one covers targets in a later hour,
                // for example now 09:15:00 and target 20:00:00 give 11 × 3600 − 15 × 60 = 38,700
                // s.
                if (System.DateTime.Now.Hour < newDate.Hour)
                {
                    // The day difference is cast to long, and negative minute or second terms are
                    // offset by the larger hour or day terms.
                    long delay = ((long)(newDate.Date - System.DateTime.Now.Date).Days * 24 * 60 * 60) + (newDate.Hour - System.DateTime.Now.Hour) * 60 * 60 + (newDate.Minute - System.DateTime.Now.Minute) * 60 + (newDate.Second - System.DateTime.Now.Second);
                    delay *= 1000;
                    // The repeat interval is 86,400,000 ms, which is one day.
                    long deltaTime = 24 * 60 * 60 * 1000;
                    LocalNotification.SendRepeatingNotification(id, delay, deltaTime, title, message, new Color32(0xff, 0x44, 0x44, 255), true, true, true, "");
                }
                else
                {
                    // Reached when the target is later in the current hour or on a later day at an
                    // earlier hour. For example, now 12:10 and target 12:40 give 1,800 s, sent as
                    // 1,800,000 ms.
                    var delay = ((long)(newDate.Date - System.DateTime.Now.Date).Days * 24 * 60 * 60) + (newDate.Hour - System.DateTime.Now.Hour) * 60 * 60 + (newDate.Minute - System.DateTime.Now.Minute) * 60 + (newDate.Second - System.DateTime.Now.Second);
                    delay *= 1000;
                    long deltaTime = 24 * 60 * 60 * 1000;
                    LocalNotification.SendRepeatingNotification(id, delay, deltaTime, title, message, new Color32(0xff, 0x44, 0x44, 255), true, true, true, "");
                }
            }
            else
            {
                // One-shot case: the same delay, but no repeat interval is passed.
                long delay = ((long)(newDate.Date - System.DateTime.Now.Date).Days * 24 * 60 * 60) + (newDate.Hour - System.DateTime.Now.Hour) * 60 * 60 + (newDate.Minute - System.DateTime.Now.Minute) * 60 + (newDate.Second - System.DateTime.Now.Second);
                delay *= 1000;
                LocalNotification.SendNotification(id, delay, title, message, new Color32(0xff, 0x44, 0x44, 255), true, true, true, "");
            }
        }
    }

    /// <summary>
    /// The handlers start as empty lambdas, so the null checks matter only if a caller assigns
    /// null.
    /// </summary>
    public static Handler m_handerPause = () => {
    };

    public static Handler m_handerResume = () => {
    };

    public static Handler m_handerQuit = () => {
    };

    /// <summary>
    /// On resume, every listed id is cancelled, including notifications scheduled during the pause
    /// handler.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            if(m_handerPause != null)
            {
                m_handerPause();
            }
        }
        else
        {
            CleanNotification();
        }
    }

    /// <summary>
    /// Quitting runs the handler but cancels nothing, so notifications scheduled earlier stay
    /// pending.
    /// </summary>
    void OnApplicationQuit()
    {
        if (m_handerQuit != null)
        {
            m_handerQuit();
        }
    }

    /// <summary>
    /// Callers must add ids here themselves, because `NotificationMessage` does not record the ids
    /// it schedules.
    /// </summary>
    public static List<int> notifacationId = new List<int>();

    void CleanNotification()
    {
        for (var i = 0; i < notifacationId.Count; i++)
        {
            LocalNotification.CancelNotification(notifacationId[i]);
        }
        // These four ids are cancelled on every cleanup, whether or not they were ever scheduled
        // or listed.
        LocalNotification.CancelNotification(10030);
        LocalNotification.CancelNotification(10031);
        LocalNotification.CancelNotification(10032);
        LocalNotification.CancelNotification(10033);
    }
}
