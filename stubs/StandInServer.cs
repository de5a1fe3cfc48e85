// Stand-in for the remote hosts (configuration hosts, image hosts, stats server): an HTTP proxy on this machine
// that the whole process goes through. It serves files from one folder by name, whatever the host, counts and logs
// each .php query, and refuses https tunnels, so the https host fails as it does offline.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;

public static class StandInServer {
	static Dictionary<string, int> counts = new Dictionary<string, int>();
	public static void start(string folder){
		TcpListener t = new TcpListener(IPAddress.Loopback, 0);
		t.Start();
		string url = "http://127.0.0.1:" + ((IPEndPoint)t.LocalEndpoint).Port + "/";
		t.Stop();
		HttpListener l = new HttpListener();
		l.Prefixes.Add(url.Replace("127.0.0.1", "*"));
		l.Start();
		HttpClient.DefaultProxy = new WebProxy(url);
		new Thread(() => { while(true) serve(l.GetContext(), folder); }) { IsBackground = true }.Start();
	}
	static void serve(HttpListenerContext c, string folder){
		string name = Path.GetFileName(c.Request.Url.AbsolutePath), f = Path.Combine(folder, name);
		byte[] body = new byte[0];
		if(c.Request.HttpMethod == "CONNECT") c.Response.StatusCode = 403;
		else if(name.EndsWith(".php")){
			int n = counts[name] = counts.GetValueOrDefault(name) + 1;
			Console.WriteLine("stand-in server: " + name + c.Request.Url.Query + " (" + n + ")");
		}
		else if(File.Exists(f)) body = File.ReadAllBytes(f);
		else c.Response.StatusCode = 404;
		c.Response.OutputStream.Write(body);
		c.Response.Close();
	}
}
