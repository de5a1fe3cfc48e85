// Stand-in for the Chartboost plug-in, on the same GameObject as gameConfigs: nothing is fetched or shown.
using UnityEngine;

public class Chartboost : MonoBehaviour {
	bool cached;
	void startChartboost(){ print("Chartboost started"); }
	void CBcacheInterstitial(){ cached = true; print("Chartboost interstitial cached"); }
	void showCBInterstitial(){ print(cached ? "Chartboost interstitial shown" : "Chartboost no interstitial cached"); }
}
