// Stand-in for the Android local-notification plug-in (not the plug-in): keeps the scheduled notifications by id and reports each send and cancel; shows nothing.
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
    public enum NotificationExecuteMode
    {
        Inexact,
    }

    public class Notification
    {
        public long Delay;
        public string Title;
        public string Message;
    }

    /// <summary>Stand-in only: the notifications scheduled and not cancelled, by id.</summary>
    public static readonly Dictionary<int, Notification> Scheduled = new Dictionary<int, Notification>();

    // Called by Engine.Reset.
    private static void Reset()
    {
        Scheduled.Clear();
    }

    /// <summary>delay is as the caller passes it (the game passes seconds).</summary>
    public static void SendNotification(int id, long delay, string title, string message, Color32 bgColor, bool sound,
        string soundName, bool vibrate, bool lights, string bigIcon, NotificationExecuteMode executeMode)
    {
        Scheduled[id] = new Notification { Delay = delay, Title = title, Message = message };
        Engine.Report("Notification " + id + " scheduled in " + delay + " s: " + title + " / " + message);
    }

    public static void CancelNotification(int id)
    {
        bool had = Scheduled.Remove(id);
        Engine.Report("Notification " + id + " cancelled" + (had ? string.Empty : " (none scheduled)"));
    }
}
