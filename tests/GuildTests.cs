/*
 * Tests the guild features that talk to the web site: a refused login, nickname rules, high scores
 * read from the site, and the nick, friend and avatar requests. Most tests use SiteFixture.shared,
 * which answers the game through http_proxy and logs one line per request. The last test instead
 * runs its own HttpListener on a free port, records each request's path and body, and answers by
 * path.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class GuildTests {
	/// <summary>
	/// One fixture instance serves every test, so its log accumulates across tests and checks look
	/// for a matching line rather than counting.
	/// </summary>
	readonly SiteFixture site;

	public GuildTests() {
		site = SiteFixture.shared;
	}

	[Fact]
	public void LoginIsRefusedAndStaysLoggedOut() {
		TestGame.Start();
		UI.instance.GoInto(Menu.EnterGuildInfo);
		Engine.RunUntilIdle();
		// With only field 1 filled, Login stays disabled and shows (off); once field 2 is typed
		// the click sends a request the site refuses with 403.
		Engine.Type(1, "someone@mail.example");
		var screen = TestGame.Click("Login");
		Assert.Contains("[Login] (off)", screen);
		Engine.Type(2, "secret");
		screen = TestGame.Click("Login");
		Assert.Contains("Bad login: not a Guild member", screen);
		Assert.Contains(site.log, l => l == "POST /games/MiterenHack/login.php 403");
		Assert.False(UI.instance.LoggedIn());
		// A refused login must leave both UI.instance and allipaca reporting no login.
		Assert.False(allipaca.IsRegistered());
	}

	[Fact]
	public void ValidNickCases() {
		TestGame.Start();
		var ui = UI.instance;
		// These cases bound the rule: three characters, letters with digits, and exactly 16
		// characters pass, while two characters, 17 characters, a space, underscores and the empty
		// string fail.
		Assert.True(ui.ValidNick("Bob") && ui.ValidNick("Hero42") && ui.ValidNick("abcdefghij123456"));
		Assert.False(ui.ValidNick("Al") || ui.ValidNick("abcdefghij1234567") || ui.ValidNick("Bad Nick") || ui.ValidNick("x_y_z") || ui.ValidNick(""));
	}

	[Fact]
	public void GuildHighScoresFromTheSite() {
		TestGame.Start();
		UI.instance.GoInto(Menu.Main);
		TestGame.Click("Guild Hall");
		UI.instance.GoInto(Menu.GuildHighScores);
		// RunUntilIdle waits for the score fetch to finish and returns the screen built from the
		// site's entries.
		var screen = Engine.RunUntilIdle();
		Assert.Contains("Brakka, level 27 Dwarf", screen);
		Assert.Contains("48210", screen);
		Assert.Contains("72'", screen);
		Assert.Contains("killed by a goblin", screen);
		Assert.Contains("Pip, level 13 Hobbit", screen);
	}

	// Logged in by the test's own set-up: a held key, and a recording site that accepts.
	[Fact]
	public void NickFriendAndAvatarRequestsOnceLoggedIn() {
		// The guild key is stored in fresh prefs before Start so the game begins already logged
		// in, without a login request.
		var prefs = TestGame.NewPrefsFile();
		Engine.Reset();
		PlayerPrefs.path = prefs;
		PlayerPrefs.SetString("guildKey", "KEY1");
		PlayerPrefs.Save();

		var requests = new ConcurrentQueue<string>();
		// Binding to port 0 lets the system pick a free port; the listener is stopped at once so
		// HttpListener can take that port.
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		var port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		var http = new HttpListener();
		http.Prefixes.Add("http://+:" + port + "/"); // any host: requests come in proxy form
		http.Start();
		Task.Run(() => {
			while(http.IsListening) {
				HttpListenerContext c;
				// GetContext throws once http.Stop runs in the finally block, and that is what
				// ends this loop.
				try { c = http.GetContext(); } catch { return; }
				var path = c.Request.Url.AbsolutePath;
				var body = new StreamReader(c.Request.InputStream).ReadToEnd();
				requests.Enqueue(path + " " + body);
				// friends.php gets two tab-separated rows, the write endpoints get ok, png paths
				// get PNG, and any other path gets 404 with an empty body.
				var answer = path.EndsWith("/friends.php") ? "Ann\t1\t0\t0\t\t0\t0\nBob\t0\t0\t0\t\t0\t0\n"
					: path.EndsWith("/nick.php") || path.EndsWith("/addfriend.php") || path.EndsWith("/avatar.php") || path.EndsWith("/removefriend.php") ? "ok"
					: path.EndsWith(".png") ? "PNG" : null;
				c.Response.StatusCode = answer == null ? 404 : 200;
				var bytes = System.Text.Encoding.UTF8.GetBytes(answer ?? "");
				c.Response.OutputStream.Write(bytes, 0, bytes.Length);
				c.Response.Close();
			}
		});
		// http_proxy is process-wide and SiteFixture sets it too, so the old value is kept and put
		// back in finally.
		var proxy = Environment.GetEnvironmentVariable("http_proxy");
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
		try {
			TestGame.Start(prefs);
			UI.instance.GoInto(Menu.Main);
			TestGame.Click("Guild Hall");
			Engine.Type(1, "Hero1");
			Assert.Contains("Registered", Engine.RunUntilIdle());
			Engine.Type(2, "http://img.example/me.png");
			Assert.Contains("<http://img.example/me.png>", Engine.RunUntilIdle());

			var screen = TestGame.Click("Guild Friends");
			Assert.Contains("[Ann]", screen);
			Assert.Contains("[Bob]", screen);
			TestGame.Click("Add Existing Member as a Friend...");
			Engine.Type(1, "Cid");
			TestGame.Click("Add");
			TestGame.Click("Ann");
			TestGame.Click("Delete");
			TestGame.Click("Back");
			TestGame.Click("Back");
		}
		finally {
			Environment.SetEnvironmentVariable("http_proxy", proxy);
			http.Stop();
		}
		Assert.Contains("/games/MiterenHack/nick.php key=KEY1&nick=Hero1", requests);
		Assert.Contains("/games/MiterenHack/addfriend.php key=KEY1&nick=Cid", requests);
		Assert.Contains("/games/MiterenHack/removefriend.php key=KEY1&nick=Ann", requests);
		// The avatar URL travels form-encoded in the body, with type=0.
		Assert.Contains("/games/MiterenHack/avatar.php key=KEY1&type=0&url=http%3A%2F%2Fimg.example%2Fme.png", requests);
		// The friend list must be fetched exactly twice over the whole flow, each time with the
		// stored key.
		Assert.Equal(2, requests.Count(r => r.StartsWith("/games/MiterenHack/friends.php key=KEY1")));
		Assert.Equal("Hero1", PlayerPrefs.GetString("guildNick"));
		Assert.Equal("http://img.example/me.png", PlayerPrefs.GetString("playerImageUrl"));
	}
}
