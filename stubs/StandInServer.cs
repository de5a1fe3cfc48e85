// Stand-in for the remote hosts: WWW connects every host to this machine, trusting for https only the certificate
// made here. A host's files are served from the folder of its name; .php queries are counted and logged.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using UnityEngine;

public static class StandInServer {
	static Dictionary<string, int> counts = new Dictionary<string, int>();
	public static void start(string folder){
		TcpListener t = new TcpListener(IPAddress.Loopback, 0), h = new TcpListener(IPAddress.Loopback, 0);
		t.Start();
		h.Start();
		int http = ((IPEndPoint)h.LocalEndpoint).Port, https = ((IPEndPoint)t.LocalEndpoint).Port;
		h.Stop();
		HttpListener l = new HttpListener();
		l.Prefixes.Add("http://*:" + http + "/");
		l.Start();
		X509Certificate2 cert = new CertificateRequest("CN=stand-in", RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1).CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
		WWW.handler = new SocketsHttpHandler {
			ConnectCallback = async (c, k) => { TcpClient s = new TcpClient(); await s.ConnectAsync(IPAddress.Loopback, c.DnsEndPoint.Port == 443 ? https : http); return s.GetStream(); },
			SslOptions = { RemoteCertificateValidationCallback = (o, c, ch, e) => c.GetCertHashString() == cert.GetCertHashString() }
		};
		new Thread(() => { while(true) serve(l.GetContext(), folder); }) { IsBackground = true }.Start();
		new Thread(() => { while(true) tunnel(t.AcceptTcpClient(), cert, http); }) { IsBackground = true }.Start();
	}
	static async void tunnel(TcpClient c, X509Certificate2 cert, int http){
		SslStream s = new SslStream(c.GetStream());
		await s.AuthenticateAsServerAsync(cert);
		Console.WriteLine("stand-in server: https " + s.TargetHostName);
		NetworkStream p = new TcpClient("127.0.0.1", http).GetStream();
		_ = p.CopyToAsync(s);
		await s.CopyToAsync(p);
	}
	static void serve(HttpListenerContext c, string folder){
		string name = Path.GetFileName(c.Request.Url.AbsolutePath), f = Path.Combine(folder, c.Request.Url.Host, name);
		byte[] body = new byte[0];
		if(name.EndsWith(".php")){
			int n = counts[name] = counts.GetValueOrDefault(name) + 1;
			Console.WriteLine("stand-in server: " + name + c.Request.Url.Query + " (" + n + ")");
		}
		else if(File.Exists(f)) body = File.ReadAllBytes(f);
		else c.Response.StatusCode = 404;
		c.Response.OutputStream.Write(body);
		c.Response.Close();
	}
}
