using System;
using UnityEngine;
using UnityEngine.iOS;
using SmartLocalization;

/// <summary>
/// Local notifications for the moments the player waits for: a train refuelled or repaired for
/// free, the next free gift and the next sale. Everything is rescheduled on each SetNotifications.
/// </summary>
public class CLnotificationsManager : MonoBehaviour
{
	/// <summary>
	/// Asks the platform once for permission; the save data remembers that it was asked.
	/// </summary>
	public void RegisterForNotifications()
	{
		NotificationServices.RegisterForNotifications(NotificationType.Alert | NotificationType.Badge | NotificationType.Sound);
		CLsaveData.GetInstance().SetRegisteredForNotifications(true);
		CLsaveData.GetInstance().Save();
	}

	/// <summary>
	/// Cancels what was scheduled and, if the player allows notifications, schedules each one the
	/// save data has a time for.
	/// </summary>
	public void SetNotifications()
	{
		CancelAllNotifications();

		CLsaveData saveData = CLsaveData.GetInstance();
		if (!saveData.notificationsEnabled)
		{
			return;
		}

		CLsaveData.OwnedTrain train;
		int seconds = saveData.GetTimeToNextTrainRefuelled(out train);
		if (train != null)
		{
			schedule(seconds, string.Format(LanguageManager.Instance.GetTextValue("Notifications.TrainRefuelledFormat"), LanguageManager.Instance.GetTextValue(train.trainType.trainNameKey)));
		}

		seconds = saveData.GetTimeToNextTrainRepaired(out train);
		if (train != null)
		{
			schedule(seconds, string.Format(LanguageManager.Instance.GetTextValue("Notifications.TrainRepairedFormat"), LanguageManager.Instance.GetTextValue(train.trainType.trainNameKey)));
		}

		// A gift already due needs no reminder.
		seconds = saveData.GetTimeToFreeGift();
		if (seconds > 0)
		{
			schedule(seconds, LanguageManager.Instance.GetTextValue("Notifications.FreeGift"));
		}

		// 9999999 means no sale is scheduled.
		seconds = saveData.GetTimeToNextSale();
		if (seconds < 9999999)
		{
			schedule(seconds, LanguageManager.Instance.GetTextValue("Notifications.Sale"));
		}
	}

	public void CancelAllNotifications()
	{
		NotificationServices.CancelAllLocalNotifications();
	}

	private void schedule(int secondsFromNow, string text)
	{
		LocalNotification notification = new LocalNotification();
		notification.fireDate = DateTime.Now.AddSeconds(secondsFromNow);
		notification.alertBody = text;
		NotificationServices.ScheduleLocalNotification(notification);
	}
}
