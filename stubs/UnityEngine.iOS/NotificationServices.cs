// Stand-in for Unity 5's local notifications (UnityEngine.iOS): holds and prints what is scheduled; nothing is delivered.
using System;
using System.Collections.Generic;

namespace UnityEngine.iOS
{
	[Flags]
	public enum NotificationType { Badge = 1, Sound = 2, Alert = 4 }

	public sealed class LocalNotification
	{
		public DateTime fireDate;
		public string alertBody;
	}

	public static class NotificationServices
	{
		private static readonly List<LocalNotification> scheduled = new List<LocalNotification>();

		// Host-facing: what is scheduled now.
		public static LocalNotification[] scheduledLocalNotifications { get { return scheduled.ToArray(); } }

		public static void RegisterForNotifications(NotificationType notificationTypes)
		{
			Debug.Log("Notifications registered: " + notificationTypes);
		}

		public static void ScheduleLocalNotification(LocalNotification notification)
		{
			scheduled.Add(notification);
			Debug.Log("Notification scheduled in " + Math.Round((notification.fireDate - DateTime.Now).TotalSeconds) + " s: " + notification.alertBody);
		}

		public static void CancelAllLocalNotifications()
		{
			scheduled.Clear();
			Debug.Log("Notifications cancelled");
		}

		// Host-facing: nothing scheduled, between in-process runs.
		public static void Reset()
		{
			scheduled.Clear();
		}
	}
}
