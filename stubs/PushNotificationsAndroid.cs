// Stand-in for the push notifications plug-in: logs the local notification and when it is due.
using UnityEngine;

public class PushNotificationsAndroid {
	public void scheduleLocalNotification(string text, int seconds){
		Debug.Log("Local notification \"" + text + "\" due in " + seconds + " s");
	}
}
