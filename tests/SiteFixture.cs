/*
 * Starts the built site program as a child process on a free local port, collects every line it
 * prints into log, waits until it answers, then sets http_proxy so the game's requests reach it.
 * One static instance is shared by all test classes. It is disposed at process exit, which kills
 * the process, restores the proxy and deletes the uploads directory.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

// Runs the site stand-in (stubs/GameSite, built) on a free port, and points the game's http_proxy at it.
public class SiteFixture : IDisposable {
	public static readonly SiteFixture shared = new SiteFixture();

	public readonly ConcurrentQueue<string> log = new ConcurrentQueue<string>();
	readonly Process site;
	/// <summary>
	/// oldProxy is read by the field initializer, before the constructor changes the variable.
	/// </summary>
	readonly string uploads, oldProxy = Environment.GetEnvironmentVariable("http_proxy");

	public SiteFixture() {
		var root = AppContext.BaseDirectory;
		// Walks up from the test binary's directory until it finds the folder holding
		// stubs/GameSite.
		while(!Directory.Exists(Path.Combine(root, "stubs", "GameSite")))
			root = Path.GetDirectoryName(root);
		var l = new TcpListener(System.Net.IPAddress.Loopback, 0);
		l.Start();
		var port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		var psi = new ProcessStartInfo("dotnet", Path.Combine(root, "stubs", "GameSite", "bin", "Debug", "net10.0", "GameSite.dll")) { RedirectStandardOutput = true };
		psi.Environment["GAME_SITE_PORT"] = port.ToString();
		psi.Environment["GAME_SITE_UPLOADS"] = uploads = Path.Combine(Path.GetTempPath(), "site-uploads-" + port);
		site = Process.Start(psi);
		// The handler is attached before BeginOutputReadLine so no printed line is missed.
		site.OutputDataReceived += (s, e) => { if(e.Data != null) log.Enqueue(e.Data); };
		site.BeginOutputReadLine();
		using(var http = new HttpClient(new HttpClientHandler { UseProxy = false })) {
			// Polls up to 100 times, 100 ms apart, for about ten seconds, going direct instead of
			// through the proxy; if the site never answers, the loop simply ends.
			for(var i = 0; i < 100; i++) {
				try { http.GetStringAsync("http://127.0.0.1:" + port + "/").Wait(); break; }
				catch(AggregateException) { Thread.Sleep(100); }
			}
		}
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
		AppDomain.CurrentDomain.ProcessExit += (s, e) => Dispose();
	}

	public void Dispose() {
		site.Kill();
		site.WaitForExit();
		Environment.SetEnvironmentVariable("http_proxy", oldProxy);
		Directory.Delete(uploads, true);
	}
}
