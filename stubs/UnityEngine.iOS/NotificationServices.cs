// Stand-in for Unity 5's local notifications (UnityEngine.iOS): holds what is scheduled; nothing is delivered.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.iOS
{
	[Flags]
	public enum NotificationType { None = 0, Badge = 1, Sound = 2, Alert = 4 }

	public sealed class LocalNotification
	{
		public DateTime fireDate;
		public string alertBody;
		public string alertAction;
		public int applicationIconBadgeNumber;
		public bool hasAction = true;
		public string soundName;
		public IDictionary userInfo;
	}

	public static class NotificationServices
	{
		private static readonly List<LocalNotification> scheduled = new List<LocalNotification>();

		public static NotificationType enabledNotificationTypes { get; private set; }

		public static LocalNotification[] scheduledLocalNotifications { get { return scheduled.ToArray(); } }

		public static void RegisterForNotifications(NotificationType notificationTypes)
		{
			enabledNotificationTypes = notificationTypes;
		}

		public static void ScheduleLocalNotification(LocalNotification notification)
		{
			scheduled.Add(notification);
			Debug.Log("Notification scheduled: " + notification.fireDate.ToString("u") + " " + notification.alertBody);
		}

		public static void CancelLocalNotification(LocalNotification notification)
		{
			if (scheduled.Remove(notification)) Debug.Log("Notification cancelled: " + notification.alertBody);
		}

		public static void CancelAllLocalNotifications()
		{
			scheduled.Clear();
			Debug.Log("Notifications cancelled");
		}

		// Host-facing: nothing scheduled or registered, between in-process runs.
		public static void Reset()
		{
			scheduled.Clear();
			enabledNotificationTypes = NotificationType.None;
		}
	}
}
