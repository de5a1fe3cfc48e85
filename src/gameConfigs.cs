/*
 * Downloads an XML ad and promo config at startup, parses it into per-screen action lists, and
 * later runs those actions when game code reports which screen is showing. Start tries the first
 * URL. On an error, loadBackupUrl tries a second one, and if that also fails, forlocalXML reads
 * the copy bundled in Resources; every path ends in xmlparseNSetData. Parsing fills the static
 * page lists through checkpages, resets the ad and rating timers, may start loading a promo popup
 * image, and loads the menu scene when no menu ad is needed. runActions then picks a list by page
 * key, and loadActions calls Android static methods or sends messages to components on this
 * persistent GameObject, which other code reaches through mee.
 */
using UnityEngine;
using System.Collections;
using System.Xml; 
using System.Collections.Generic;

public class gameConfigs : MonoBehaviour {

	
	/// <summary>
	/// Minimum gap in seconds between two interstitial shows in showAdMobAd; after parsing it also
	/// sets requestAt to AdmobTimer - 15.
	/// </summary>
	public int AdmobTimer=90;
	string menuAdImgPath="";
	string backupLink="https://mg.example/mg/allcomman.xml";
	public static gameConfigs mee;
	public static string imgLinkTo,needChartBoost;
	public static AndroidJavaClass jo;
	public int gameXML_ID=0;
	/// <summary>
	/// Starting at -90 lets the first check pass at once, because Time.time &gt; -90 + 90 = 0;
	/// xmlparseNSetData later sets it to -AdmobTimer for the same effect.
	/// </summary>
	float adShownAt=-90;
	/// <summary>
	/// Delay before nextRequest preloads the next ad; parsing overwrites it, so AdmobTimer 90 gives
	/// 75.
	/// </summary>
	int requestAt=75;//should be lesser than ::::: adShownAt + AdmobTimer
	public int ratingTimeInSec=180;
	/// <summary>
	/// The rating prompt is allowed only once Time.time passes popUpTiming + ratingTimeInSec.
	/// </summary>
	float popUpTiming=1;	
	bool needMenuAd=false;
	string actionn="";
	string popupImgLink="";
	/// <summary>
	/// Shared loop index used by both loadActions and checkpages, since it is a field rather than a
	/// local.
	/// </summary>
	int k;
	GameObject popupImg;
	public string gameName="yourgamename";
	public string localNotifText="Tap to run now..";
	/// <summary>
	/// Sets mee and keeps the object across scene loads, so the static instance stays valid after
	/// every level change.
	/// </summary>
	void Awake(){
		DontDestroyOnLoad(transform.gameObject);
		print("AWAke function called in gameconfigs");
		mee = this;
	}
	
	IEnumerator Start(){	
	
	
		// The PlayerPrefs flag makes the install report go out once, as long as prefs are kept.
		if(ForMobile && !PlayerPrefs.HasKey("firsttimeinstall")){
			PlayerPrefs.SetString("firsttimeinstall", "true");
			StartCoroutine(installstore()); //for install store
		}
	
		if(gameName=="yourgamename"){
			Debug.LogError("Nullll error gamename not mentioned...");
		}
		// Falls back to 1 so the config lookup uses node g1 rather than g0.
		if(gameXML_ID==0){
			gameXML_ID=1;
			Debug.LogError("Nullll Error...You forgot to change gameXML_ID..?");
		}
	
	string url = "https://s3-us-west-2.amazonaws.com/xmltimuz/allcomman.xml";
		WWW www = new WWW(url);
		yield return www;
	
		if (www.error == null) {
			xmlparseNSetData(www.text);
		} else {
			Debug.Log("Unity XMl S3 ERROR111: "+www.error);
			StartCoroutine(loadBackupUrl());
			Analytics.gua.sendEventHit("gamexml", "s3error", null, -1);
		}
	}
	
	IEnumerator loadBackupUrl(){	
		WWW wwwB=new WWW(backupLink);
		yield return wwwB;
		if (wwwB.error == null) {
			Debug.Log("Balutm xml is loading from backup bribevia");
			xmlparseNSetData(wwwB.text);
		} else {
			Debug.Log("Unity XMl Backup Bribevia ERROR22: "+wwwB.error);
			Analytics.gua.sendEventHit("gamexml", "timuzerror", null, -1);
			forlocalXML();	
		}
	}
	void showAdMobAd(){
		
		print("balatm showAbMobAd in showAbMobAdFinal");
		// A missing no-ads key reads as "", which is not "true", so ads still show. Example with a
		// timer of 90: a show at t=100 blocks the next one until t=190, and Invoke preloads at
		// t=175.
		if(Time.time > adShownAt+AdmobTimer && (PlayerPrefs.GetString(NoAdsDone)!="true")){
			adShownAt=Time.time;
			print("balatm unity showing admob1");
			jo = new AndroidJavaClass("com.example.passmsg.MainActivity");
			jo.CallStatic("SHOWADMOB");
			Invoke("nextRequest",requestAt);
		}
		else
		{
			print("balatm showing rating1");
			if(Time.time > popUpTiming + ratingTimeInSec)
			{
				// Needs the exact value "false", which xmlparseNSetData writes as the default.
				if(PlayerPrefs.GetString("rated")=="false")
				{
					jo = new AndroidJavaClass("com.example.passmsg.MainActivity");
					jo.CallStatic("SHOWRATING");
					print("balatm showing rating2");
					// Pushes the base forward, so the next prompt waits about three rating
					// periods: with 180, that is 540 s after this one.
					popUpTiming=Time.time+ratingTimeInSec*2; 
				}else 	print("mirono tm already rated..");
			}
			else print("balatm no rating popup..");
		}
	}
	void nextRequest(){
		jo = new AndroidJavaClass("com.example.passmsg.MainActivity");
		jo.CallStatic("LOADADMOB");
		print("balatm requesteddd admob...");
	}
	void checkBackKey(){
		if(Input.GetKeyDown(KeyCode.Escape)){
			Debug.Log("unity Clicked...onEscp");
			Application.Quit(); 
		}
	}void localnotif(){
		PushNotificationsAndroid pn = new PushNotificationsAndroid ();
		//  1 day=86400
		pn.scheduleLocalNotification (localNotifText,86400);
	}
	
	// Update is called once per frame
	void Update()
	{
		checkBackKey();
		if (Input.GetMouseButtonUp(0))
			checkPopupClick(Input.mousePosition);
	}
	
	/// <summary>
	/// Compares the key with the static page strings; an unknown key does nothing. Each page passes
	/// its own GPLUS argument and sets the popup's visibility.
	/// </summary>
	public void runActions(string actionn){
		if(!ForMobile){
			print("runActions..You Don't Have Mobile..?"+actionn);
			return;
		}
		print("balatm Running ADActions"+actionn + " firsttimeAd"+firstTimeAdmob);
		if(actionn==MENU_page){
			loadActions(MENUfs);
			jo = new AndroidJavaClass("com.example.passmsg.MainActivity");
			jo.CallStatic("GPLUS","false");
			Analytics.gua.sendEventHit("pagesn", "Menu", null, -1);
			// firstTimeAdmob is static, so the first preload happens on the first menu visit only.
			if(firstTimeAdmob && (PlayerPrefs.GetString(NoAdsDone)!="true")){
				jo = new AndroidJavaClass("com.example.passmsg.MainActivity");
				jo.CallStatic("LOADADMOB");
				print("balatm requesteddd admob...");
				firstTimeAdmob=false;
			}
			if(popupImg)	popupImg.SetActive(false);
		}else if(actionn==INGAME_page){
			loadActions(INGAMEfs);
			jo = new AndroidJavaClass("com.example.passmsg.MainActivity");
			jo.CallStatic("GPLUS","f");
			print("balatm Inmgame...");
			if(popupImg)	popupImg.SetActive(false);
			Analytics.gua.sendEventHit("pagesn", "INGame", null, -1);
		}else if(actionn==LEVELCOMPLETE_page){
			loadActions(LEVELCOMPLETEfs);
			print("balatm in LEVELCOMPLETE_page");
			jo = new AndroidJavaClass("com.example.passmsg.MainActivity");
			jo.CallStatic("GPLUS","true");
			// The promo popup is shown only on level complete and level fail screens.
			if(popupImg)	popupImg.SetActive(true);
			Analytics.gua.sendEventHit("pagesn", "LComplete", null, -1);
		}else if(actionn==LEVELFAIL_page){
			loadActions(LEVELFAILfs);
			print("balatm in LEVELFAIL_page");
			jo = new AndroidJavaClass("com.example.passmsg.MainActivity");
			jo.CallStatic("GPLUS","true");
			if(popupImg)	popupImg.SetActive(true);
			Analytics.gua.sendEventHit("pagesn", "LFail", null, -1);
		}
	}
	/// <summary>
	/// Runs actions in list order, so a duplicate entry runs twice. This loop acts only on the
	/// admob and interstitial action strings; any other entry is skipped.
	/// </summary>
	void loadActions(List<string> allActions){
		for(k=0;k<allActions.Count;k++){
			actionn= allActions[k];
			Debug.Log("unity Run Action****************"+actionn);
			if(actionn==ACTION_Admob){			
				showAdMobAd();
			}
			else if(actionn==ACTION_Chart){
				// SendMessage expects a component on this GameObject with a showCBInterstitial
				// method.
				if(PlayerPrefs.GetString(NoAdsDone)!="true")
					gameObject.SendMessage("showCBInterstitial");
			}
		}
	}
	public static void moreGames(){
		Application.OpenURL(menuAdClickLink);
	} 
	public static string MENU_page="menupage";
	public static string INGAME_page="ingamepage";
	public static string LEVELCOMPLETE_page="levelcompletpage";
	public static string LEVELFAIL_page="levelfailpage";
	public static string ACTION_Rate="Actionrate";
	public static string ACTION_Promo="Actionpromo";
	public static bool promoRequire=false;
	public static string ACTION_Admob="Actionadmob";
	public static string ACTION_Chart="Actionchartboost";
	
	public static List <string> MENUfs=new List <string>();
	public static List <string> INGAMEfs=new List <string>();
	public static List <string> LEVELCOMPLETEfs=new List <string>();
	public static List <string> LEVELFAILfs=new List <string>();
	
	public static string moregameLinkNormal="";
	public static string moregamelinkExit="";
	public static string menuAdClickLink="";
	public static string NoAdsDone="noadsdata";
	static bool firstTimeAdmob=true;
	/// <summary>
	/// Each character in keyys picks a page: '1' menu, '2' in-game, '3' level complete, '4' level
	/// fail; any other character is ignored. For example, "13" adds the action to MENUfs and
	/// LEVELCOMPLETEfs. The lists are appended to and never cleared here.
	/// </summary>
	void checkpages(string keyys, string actionn){
		for(k=0;k<keyys.Length;k++){
			if(keyys[k]=='1'){
				print ("balutm Action Menu="+actionn);
				MENUfs.Add(actionn);
			}else if(keyys[k]=='2'){
				print ("balutm Action Ingame="+actionn);
				INGAMEfs.Add(actionn);
			}else if(keyys[k]=='3'){
				print ("balutm Action LevelComplete="+actionn);
				LEVELCOMPLETEfs.Add(actionn);
			}else if(keyys[k]=='4'){
				print ("balutm Action Levelfail="+actionn);
				LEVELFAILfs.Add(actionn);
			}
		}
	}
	/// <summary>
	/// Builds a scene-persistent GUITexture square 18% of the screen width wide at viewport
	/// position (.78, .38). It starts hidden until runActions turns it on; if the download fails,
	/// popupImg stays null.
	/// </summary>
	IEnumerator LoadPopup(string popupImgPath) {
		Debug.Log("----- IEnumerator LoadImage----:"+"imgg");
		WWW wwwLoadImage = new WWW(popupImgPath);
		yield return wwwLoadImage;
		
		if (wwwLoadImage.error == null){
			
			popupImg=new GameObject();	
			DontDestroyOnLoad(popupImg);	
			popupImg.AddComponent ("GUITexture");
			popupImg.transform.localScale=Vector3.zero;
			popupImg.guiTexture.pixelInset=new Rect (0,0,Screen.width*.18f,Screen.width*.18f);
			popupImg.transform.position=  new Vector3(.78f,.38f,11f);
			popupImg.guiTexture.texture = wwwLoadImage.texture; 
			popupImg.SetActive(false);
			
			
		}else{
			print ("balatm popup png NOT loaded=");
			
		}
	}
	/// <summary>
	/// The bundled copy is the final fallback and the reference text that ends the retry in
	/// xmlparseNSetData.
	/// </summary>
	void forlocalXML(){	
		TextAsset bindata= Resources.Load("allcomman") as TextAsset;
		xmlparseNSetData(bindata.text);
	}
	void xmlparseNSetData(string wwwtext){
		XmlDocument doc= new XmlDocument(); 
		try{ doc.LoadXml(wwwtext); }catch(XmlException e){ doc=new XmlDocument(); Debug.Log("Unity XMl parse ERROR: "+e.Message); }
		// Selects the orientation-specific nodes: 1 for portrait and 2 for landscape.
		int mg=ImageLoader.mee.isPortraitGame ? 1 : 2;
		// The XPath requires that the menu ad is either off or has its image and link, that g<ID>
		// has st, that mg<n> has both links, and that promo is either off or has its image and
		// link. A failed parse leaves an empty document, which also fails this check. Comparing
		// with the bundled text stops endless reparsing when the local copy is itself incomplete.
		if(doc.SelectSingleNode("gameconfigs[(mpad/@need!='true' or mpad/@img"+mg+" and mpad/@linkto) and g"+gameXML_ID+"/@st and mg"+mg+"/@linktowithclose and mg"+mg+"/@exitlinkto and (promo/@need!='true' or promo/@popupimg and promo/@linkto)]")==null && wwwtext!=(Resources.Load("allcomman") as TextAsset).text){
			Debug.Log("Unity XMl incomplete, loading the local one");
			forlocalXML();
			return;
		}
		
		Debug.Log("xml taken from S3 server");
		XmlNode menuAd=doc.SelectNodes("gameconfigs/mpad")[0];
		if(menuAd.Attributes.GetNamedItem("need").Value=="true"){
			
			if(ImageLoader.mee.isPortraitGame)
				menuAdImgPath=menuAd.Attributes.GetNamedItem("img1").Value;
			else
				menuAdImgPath=menuAd.Attributes.GetNamedItem("img2").Value;
			needMenuAd=true;
			menuAdClickLink=menuAd.Attributes.GetNamedItem("linkto").Value;
			print("menu link to "+menuAdClickLink);
		}
		
		XmlNode selectedGame=doc.SelectNodes("gameconfigs/g"+gameXML_ID)[0];		
		// st is split on '_': index 0 goes to the menu ad loader, 1 holds page digits for the
		// interstitial, 2 holds page digits for the timed ad, and 3 is the promo flag. For
		// example, "5_12_34_1" puts the interstitial on menu and in-game, the timed ad on level
		// complete and fail, and loads the promo.
		string[] AllActiveActions=selectedGame.Attributes.GetNamedItem("st").Value.Split ('_');
		if(needMenuAd && AllActiveActions[0]!=null){			 
			ImageLoader.mee.loadImageForMenuAd(AllActiveActions[0],menuAdImgPath);
		}	
		if(AllActiveActions.Length>1){			
			checkpages(AllActiveActions[1],ACTION_Chart);
		}
		if(AllActiveActions.Length>2){
			checkpages(AllActiveActions[2],ACTION_Admob);
		}
		XmlNode moregame,promo;
		if(ImageLoader.mee.isPortraitGame)
			moregame=doc.SelectNodes("gameconfigs/mg1")[0];
		else
			moregame=doc.SelectNodes("gameconfigs/mg2")[0];
		
		moregameLinkNormal=moregame.Attributes.GetNamedItem("linktowithclose").Value;
		moregamelinkExit=moregame.Attributes.GetNamedItem("exitlinkto").Value;
		
		
		promo=doc.SelectNodes("gameconfigs/promo")[0];
		if(promo.Attributes.GetNamedItem("need").Value=="true" && AllActiveActions.Length>3){
			int pp;
			// If parsing fails, pp stays 0, so no promo is loaded.
			int.TryParse(AllActiveActions[3],out pp);
			if(pp==1){
				StartCoroutine(LoadPopup(promo.Attributes.GetNamedItem("popupimg").Value));
				popupImgLink=promo.Attributes.GetNamedItem("linkto").Value;
			}
		}
		//END : - ALL Menu / ingame / level Complete & fail things to be shown
		
		//START : - Admob Setup
		
		requestAt = AdmobTimer -15 ;//;  15 sec before 
		
		// Resets the timers so the first ad check passes at once and the rating prompt waits
		// ratingTimeInSec from now.
		adShownAt=-AdmobTimer;
		popUpTiming=Time.time;
		
		
		print("Pellato(TM) Adsetup_Version_5.5 Jan 2015, this Should Be ONE time only ***********balatm.requestAt:" + requestAt+ "adShownAt:" +adShownAt);
		//END : - Admob Setup
		
		if(ForMobile){
			gameObject.SendMessage("startChartboost");
			if(ImageLoader.needChartBoost)
				gameObject.SendMessage("CBcacheInterstitial");
		}
		
		// Defaults are written only when the keys are missing, so a stored "true" survives later
		// launches.
		if(!PlayerPrefs.HasKey(NoAdsDone)) PlayerPrefs.SetString(NoAdsDone,"false");// this kept here, for this function run only one time, while app install...
		if(!PlayerPrefs.HasKey("rated")) PlayerPrefs.SetString("rated","false");
		// When a menu ad is needed, this method leaves the scene unchanged.
		if(!needMenuAd){
			Debug.Log("balutm No need menuAd going menu");
			Application.LoadLevel(ImageLoader.mee.menuLevelName);
		} 
		localnotif();
	}
	/// <summary>
	/// Does nothing until LoadPopup has created the image.
	/// </summary>
	public void setPoupPos(float xx,float yy,int zz){
		if(popupImg)
			popupImg.transform.position=new Vector3(xx,yy,zz);
	}
	public void setPoupSize(float allsize){
		if(popupImg)
			popupImg.guiTexture.pixelInset=new Rect (0,0,Screen.width*allsize,Screen.width*allsize);
	}
	public void hidePoup(){
		if(popupImg && popupImg.activeInHierarchy)
			popupImg.SetActive(false);
	}
	
	
	void OnLevelWasLoaded(int level) {
		if(Application.loadedLevelName=="LoadingScene"){
		}
		if(Application.loadedLevelName=="cartMenu"){
		}
	}
	
	/// <summary>
	/// Fire-and-forget click report; its result is only logged.
	/// </summary>
	public void clickstorePHP(string to,string typee){
		StartCoroutine(clickstore(to,typee));
	}
	IEnumerator clickstore(string to,string typee){
		WWW wwww= new WWW("http://gamestats.example/gamedownload/click.php?click_from="+gamePackageID+"&click_to="+to+"&click_type="+typee);
		yield return wwww;
		if (wwww.error == null) {
			print("balatm stored click to server.."+to +" "+typee);
		} else {
			print ("Error at click to server.."+wwww.error);
			
		}
	}
	IEnumerator installstore(){
		WWW wwww= new WWW("http://gamestats.example/gamedownload/installcount.php?gamesid="+gamePackageID);
		yield return wwww;
		if (wwww.error == null) {
			print("balatm stored install to server..");
		} else {
			print ("Error at install to server.."+wwww.error);
			
		}
	}
	/// <summary>
	/// Hit-tests the visible popup's screen rect. The click is reported with the text after the
	/// first '=' in the link, so "?id=abc" reports "abc". A referrer parameter is appended unless
	/// the link already contains "referrer".
	/// </summary>
	void checkPopupClick(Vector2 position){
		if(popupImg && popupImg.guiTexture && popupImg.activeInHierarchy)
			if(popupImg.guiTexture.GetScreenRect().Contains(position)){
				Analytics.gua.sendEventHit("pages", "popupadclick", null, -1);
				mee.clickstorePHP(popupImgLink.Split('=')[1],"mgpopup");
				if(popupImgLink.Contains("referrer")){
					Application.OpenURL(popupImgLink);
				}
				else
					Application.OpenURL(popupImgLink+"&referrer="+gamePackageID+"_mgpopup");
			}
	}
	
	public static bool ForMobile=true;
	public static string ImgPath="forshare.png";
	public static string gamePackageID="com.timuzsolutions.freeball3d2";
}
