/*
 * Shows a full-screen menu ad fetched from a URL when the caller passes need "1"; otherwise it
 * goes straight to the menu scene. A failed download also loads the menu. Once the ad is showing,
 * a mouse release anywhere hides it and loads the menu, and runs moreGames first when the release
 * lands on the image. The static mee holds the most recently awakened instance.
 */
using UnityEngine;
using System.Collections;

public class ImageLoader : MonoBehaviour {

	public static ImageLoader mee;
	public static bool needChartBoost=true;
	public bool isPortraitGame=false;
	public string menuLevelName="cartMenu";
	GameObject menuAdImg;
	void Awake(){
		mee = this;
	}
	public void loadImageForMenuAd(string need,string imgPath){
		if(need=="1")
			StartCoroutine(loadMenuAd(imgPath));
		else
			Application.LoadLevel(menuLevelName);
	}
	IEnumerator loadMenuAd(string imgPath){
		WWW wwwLoadImage = new WWW(imgPath);
		yield return wwwLoadImage;
		if (wwwLoadImage.error == null){
			menuAdImg=new GameObject();
			DontDestroyOnLoad(menuAdImg);
			menuAdImg.AddComponent ("GUITexture");
			menuAdImg.transform.localScale=Vector3.zero;
			// The inset is centred on the anchor at (.5,.5). On an 800x480 screen it spans x 80 to
			// 720 and y 48 to 432.
			menuAdImg.guiTexture.pixelInset=new Rect (-Screen.width*.4f,-Screen.height*.4f,Screen.width*.8f,Screen.height*.8f);
			menuAdImg.transform.position=  new Vector3(.5f,.5f,12f);
			menuAdImg.guiTexture.texture = wwwLoadImage.texture;
			print("balatm menu ad shown");
		}else{
			print ("balatm menu ad png NOT loaded="+wwwLoadImage.error);
			Application.LoadLevel(menuLevelName);
		}
	}
	void Update(){
		if(menuAdImg && menuAdImg.activeInHierarchy && Input.GetMouseButtonUp(0)){
			if(menuAdImg.guiTexture.GetScreenRect().Contains(Input.mousePosition))
				gameConfigs.moreGames();
			menuAdImg.SetActive(false);
			Application.LoadLevel(menuLevelName);
		}
	}
}
