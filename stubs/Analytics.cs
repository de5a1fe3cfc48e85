// Stand-in for the Google Analytics plug-in: logs each event hit.
using UnityEngine;

public class Analytics {
	public static Analytics gua = new Analytics();
	public void sendEventHit(string category, string action, string label, int value){
		Debug.Log("Analytics event " + category + "/" + action);
	}
}
