// Stand-in for the CALRIRO push notifications plugin: the registration is recorded in the log; no notification ever arrives, so badge and notification centre stay empty.
using UnityEngine;

namespace CALRIRO.Plugins.PushNotifications
{
	public static class PushNotificationsMgr
	{
		public static void RegisterForPushNotifications()
		{
			Debug.Log("PushNotifications: registered for push notifications");
		}

		public static void ClearApplicationIconBadgeNumber()
		{
		}

		public static void ClearNotificationCenter()
		{
		}
	}
}
