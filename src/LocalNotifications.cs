/*
 * Schedules local notifications through LocalNotification, with each kind under its own fixed id.
 * The schedule methods first cancel their id, then send a localized title and message from
 * Language, set to fire after the given number of seconds.
 */
using UnityEngine;

public class LocalNotifications : MonoBehaviour 
{
	void Update () 
	{
	}
	void OnGUI ()
	{
	}
	public static void CanceNotification (int id)
	{
		LocalNotification.CancelNotification (id);
	}
	public static void SetGoldBlockNotification (int secondsLeft)
	{
		// Cancelling id 1 first means a repeat call replaces the pending notice; calling with 600
		// and then 300 leaves only the 300-second one.
		CanceNotification (1);

		LocalNotification.SendNotification (
			1,
			secondsLeft,
			Language.Get("Notification_Goldland_Title"),
			Language.Get("Notification_Goldland_Message"),
			new Color32 (185, 50, 0, 255),
			true,
			null,
			true,
			true,
			"app_icon",
			LocalNotification.NotificationExecuteMode.Inexact
		);
	}
	public static void SetRainEndNotification (int secondsLeft)
	{
		// Id 2 keeps rain-end notices apart from the gold ones under id 1.
		CanceNotification (2);

		LocalNotification.SendNotification (
			2,
			secondsLeft,
			Language.Get("Notification_RainEnd_Title"),
			Language.Get("Notification_RainEnd_Message"),
			new Color32 (185, 50, 0, 255),
			true,
			null,
			true,
			true,
			"app_icon",
			LocalNotification.NotificationExecuteMode.Inexact
		);
	}
	/// <summary>
	/// The body is empty, so calling this schedules nothing.
	/// </summary>
	public static void TapEventNotification (int secondsLeft)
	{
	}
}
