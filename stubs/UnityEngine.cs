// Stand-in for the Unity engine: only the members that the project calls, and the engine's part that a host
// needs (Engine.frame). Nothing is drawn; the log and the device calls go to standard output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public static implicit operator bool(Object o){ return o != null; }
		public static void DontDestroyOnLoad(Object o){}
	}
	public class Component : Object {
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public void SendMessage(string m){ gameObject.SendMessage(m); }
	}
	public class Transform : Component {
		public Vector3 position, localScale;
	}
	public class Behaviour : Component {}
	public class MonoBehaviour : Behaviour {
		internal bool started;
		public static void print(object m){ Debug.Log(m); }
		/// <summary>
		/// Runs the whole coroutine to its end inside this call, unlike Unity, which resumes it
		/// frame by frame.
		/// </summary>
		public void StartCoroutine(IEnumerator e){ while(e.MoveNext()){} }
		public void Invoke(string m, float t){ Engine.invokes.Add(Tuple.Create(Time.time + t, this, m)); }
	}
	public class GameObject : Object {
		List<Component> comps = new List<Component>();
		public Transform transform;
		public bool activeInHierarchy = true;
		public GameObject(){ transform = new Transform { gameObject = this }; }
		public GUITexture guiTexture { get { return comps.OfType<GUITexture>().FirstOrDefault(); } }
		public T AddComponent<T>() where T : Component, new(){ return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string name){
			return AddComponent(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name) ?? a.GetType("UnityEngine." + name)).First(t => t != null));
		}
		Component AddComponent(Type t){
			Component c = (Component)Activator.CreateInstance(t);
			c.gameObject = this;
			comps.Add(c);
			if(c is MonoBehaviour) Engine.behaviours.Add((MonoBehaviour)c);
			Engine.call(c, "Awake");
			return c;
		}
		/// <summary>
		/// Only sets the flag, and Update still reaches its components, unlike Unity.
		/// </summary>
		public void SetActive(bool on){ activeInHierarchy = on; }
		public void SendMessage(string m){
			// Any stops at the first component that has the method, unlike Unity, which calls it
			// on every component.
			if(!comps.Any(c => Engine.call(c, m))) Debug.LogError("SendMessage " + m + " has no receiver!");
		}
	}
	public class GUITexture : Behaviour {
		public Rect pixelInset;
		public Texture texture;
		public Rect GetScreenRect(){
			return new Rect(transform.position.x * Screen.width + pixelInset.x, transform.position.y * Screen.height + pixelInset.y, pixelInset.width, pixelInset.height);
		}
	}
	public class Texture : Object {}
	public class Texture2D : Texture { public byte[] bytes; }
	public class TextAsset : Object { public string text; }
	public static class Resources {
		public static Object Load(string name){
			string f = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), name + ".*").FirstOrDefault();
			return f == null ? null : new TextAsset { text = File.ReadAllText(f) };
		}
	}
	public class WWW {
		public string text, error;
		byte[] bytes;
		public static HttpMessageHandler handler = new HttpClientHandler();
		public WWW(string url){
			try {
				// Blocks until the whole response has arrived, unlike Unity, whose WWW downloads
				// in the background.
				HttpResponseMessage r = new HttpClient(handler, false).GetAsync(url).Result;
				bytes = r.Content.ReadAsByteArrayAsync().Result;
				text = System.Text.Encoding.UTF8.GetString(bytes);
				if(!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
			} catch(Exception e){ error = e.GetBaseException().Message; }
		}
		public Texture2D texture { get { return new Texture2D { bytes = bytes }; } }
	}
	public class AndroidJavaClass {
		string name;
		public AndroidJavaClass(string c){ name = c; }
		public void CallStatic(string m, params object[] args){ Debug.Log("AndroidJavaClass " + name + "." + m + "(" + string.Join(",", args) + ")"); }
	}
	public static class Debug {
		public static void Log(object m){ Console.WriteLine(m); }
		public static void LogError(object m){ Console.WriteLine("ERROR: " + m); }
	}
	public static class PlayerPrefs {
		/// <summary>
		/// Kept in memory only, unlike Unity, which saves prefs between runs.
		/// </summary>
		static Dictionary<string, string> prefs = new Dictionary<string, string>();
		public static bool HasKey(string k){ return prefs.ContainsKey(k); }
		public static void SetString(string k, string v){ prefs[k] = v; }
		public static string GetString(string k){ return HasKey(k) ? prefs[k] : ""; }
	}
	public static class Time { public static float time; }
	public static class Screen { public static int width = 800, height = 480; }
	public enum KeyCode { None, Escape }
	public static class Input {
		public static Vector3 mousePosition;
		public static bool mouseUp;
		public static KeyCode keyDown;
		/// <summary>
		/// The button argument is ignored, unlike Unity.
		/// </summary>
		public static bool GetMouseButtonUp(int b){ return mouseUp; }
		public static bool GetKeyDown(KeyCode k){ return keyDown == k; }
	}
	public static class Application {
		public static string loadedLevelName = "LoadingScene";
		public static void Quit(){ Debug.Log("Application.Quit"); Environment.Exit(0); }
		public static void OpenURL(string u){ Debug.Log("Application.OpenURL " + u); }
		/// <summary>
		/// Only records the name: no scene loads and no object is destroyed, unlike Unity.
		/// </summary>
		public static void LoadLevel(string n){ loadedLevelName = n; Debug.Log("Application.LoadLevel " + n); }
	}
	public struct Vector2 { public float x, y; }
	public struct Vector3 {
		public float x, y, z;
		public static Vector3 zero = new Vector3();
		public Vector3(float x, float y, float z){ this.x = x; this.y = y; this.z = z; }
		public static implicit operator Vector2(Vector3 v){ return new Vector2 { x = v.x, y = v.y }; }
	}
	public struct Rect {
		public float x, y, width, height;
		public Rect(float x, float y, float w, float h){ this.x = x; this.y = y; width = w; height = h; }
		public bool Contains(Vector2 p){ return p.x >= x && p.x < x + width && p.y >= y && p.y < y + height; }
	}
	// The engine's loop: one call plays one frame of len seconds.
	public static class Engine {
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Tuple<float, MonoBehaviour, string>> invokes = new List<Tuple<float, MonoBehaviour, string>>();
		public static void frame(float len){
			Time.time += len;
			foreach(var i in invokes.Where(i => i.Item1 <= Time.time).ToList()){
				invokes.Remove(i);
				call(i.Item2, i.Item3);
			}
			foreach(MonoBehaviour b in behaviours.ToList()){
				if(!b.started){ b.started = true; call(b, "Start"); }
				call(b, "Update");
			}
			Input.mouseUp = false;
			Input.keyDown = KeyCode.None;
		}
		internal static bool call(Component c, string m){
			MethodInfo mi = c.GetType().GetMethod(m, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
			if(mi == null) return false;
			IEnumerator e = mi.Invoke(c, null) as IEnumerator;
			if(e != null) ((MonoBehaviour)c).StartCoroutine(e);
			return true;
		}
	}
}
