// The start: plays the engine's part for the game's loading scene, then takes a step a line on standard input.
using System;
using UnityEngine;

public class Program {
	// the loading scene's GameObject, as the Inspector sets it up
	public static gameConfigs loadingScene(){
		GameObject go=new GameObject();
		go.AddComponent<ImageLoader>();
		go.AddComponent<Chartboost>();
		gameConfigs gc=go.AddComponent<gameConfigs>();
		gc.gameName="examplegame";
		gc.gameXML_ID=1;
		Engine.frame(.1f);
		return gc;
	}
	static void Main(string[] args){
		StandInServer.start(args.Length>0 ? args[0] : "stubs/www");
		gameConfigs gc=loadingScene();
		string line;
		while((line=Console.ReadLine())!=null){
			string[] a=line.Split(' ');
			Func<int,float> f=i => float.Parse(a[i]);
			switch(a[0]){
			case "wait": for(float t=0;t<f(1);t+=.1f) Engine.frame(.1f); break;
			case "tap": Input.mousePosition=new Vector3(f(1),f(2),0); Input.mouseUp=true; Engine.frame(.1f); break;
			case "back": Input.keyDown=KeyCode.Escape; Engine.frame(.1f); break;
			case "moreGames": gameConfigs.moreGames(); break;
			case "setPoupPos": gc.setPoupPos(f(1),f(2),int.Parse(a[3])); break;
			case "setPoupSize": gc.setPoupSize(f(1)); break;
			case "hidePoup": gc.hidePoup(); break;
			case "clickstorePHP": gc.clickstorePHP(a[1],a[2]); break;
			default: gc.runActions(line); break;
			}
		}
	}
}
