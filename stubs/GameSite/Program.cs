// Stand-in for the game's web site, written for this project: not the real site.
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http.Features;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.ClearProviders();
builder.Services.Configure<FormOptions>(o => { o.ValueLengthLimit = 64 << 20; o.MultipartBodyLengthLimit = 64 << 20; });
builder.WebHost.ConfigureKestrel(o => {
	o.Limits.MaxRequestBodySize = 64 << 20;
	o.Listen(System.Net.IPAddress.Loopback, int.TryParse(Environment.GetEnvironmentVariable("GAME_SITE_PORT"), out var p) ? p : 8765);
});
var app = builder.Build();

// Data and help files sit beside the program (copied to the build output); uploads go to GAME_SITE_UPLOADS.
string root = Directory.Exists(Path.Combine(app.Environment.ContentRootPath, "data")) ? app.Environment.ContentRootPath : AppContext.BaseDirectory;
string uploads = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_SITE_UPLOADS") is { Length: > 0 } u ? u : "uploads");
Directory.CreateDirectory(uploads);
string Data(string name) => File.ReadAllText(Path.Combine(root, "data", name));
IResult Text(string body, int status = 200) => Results.Text(body, "text/plain; charset=utf-8", null, status);
IResult NotFound() => Text("Not Found", 404);
var safeName = new Regex("^[A-Za-z0-9_-]+$");
var guid = new Regex("^[0-9a-f]{32}$");

// Kestrel routes proxy absolute-form targets ("GET http://host/path") by path itself; the host is ignored.
app.Use(async (ctx, next) => {
	await next();
	Console.WriteLine($"{ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString} {ctx.Response.StatusCode}");
});

app.MapGet("/", () => Text("game site stand-in"));
var g = app.MapGroup("/games/MiterenHack");
g.MapGet("/help/{page}.html", (string page) => {
	var file = Path.Combine(root, "help", page + ".html");
	return safeName.IsMatch(page) && File.Exists(file) ? Results.Text(File.ReadAllText(file), "text/html; charset=utf-8") : NotFound();
});
g.MapGet("/version.php", () => Text(Data("build.txt").Trim()));
g.MapGet("/news.php", () => Text(Data("news.txt")));
g.MapGet("/wishlist.php", () => Text(Data("wishlist.txt")));
g.MapGet("/guildnews.php", () => Text(Data("guildnews.txt")));
g.MapGet("/highscores.php", (string user) => {
	var lines = Data("highscores.txt").Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0);
	if (!string.IsNullOrEmpty(user)) lines = lines.Where(l => l.Split('\t')[0] == user);
	return Text(string.Concat(lines.Select(l => l + "\n")));
});
g.MapPost("/pastebin.php", async (HttpRequest req) => {
	var form = req.HasFormContentType ? await req.ReadFormAsync() : null;
	string data = form?["data"].ToString(), shot = form?["screenshot"].ToString();
	if (string.IsNullOrEmpty(data)) return Text("Bad request: no game data");
	var id = Guid.NewGuid().ToString("N");
	await File.WriteAllTextAsync(Path.Combine(uploads, id + ".txt"), data);
	if (!string.IsNullOrEmpty(shot)) await File.WriteAllTextAsync(Path.Combine(uploads, id + ".png.b64"), shot);
	return Text($"OK http://www.game-site.example/games/MiterenHack/games/{id}.txt");
});
g.MapGet("/games/{id}.txt", (string id) => {
	var file = Path.Combine(uploads, id + ".txt");
	return guid.IsMatch(id) && File.Exists(file) ? Text(File.ReadAllText(file)) : NotFound();
});
g.MapPost("/resetlogin.php", () => Text("No Guild member uses that email address."));
// Login, key, account, membership and payment checks: always refused, whatever the input.
foreach (var name in new[] { "login", "account-android", "paypal", "nick", "avatar", "friends", "addfriend", "removefriend", "friendscores", "gamesharing", "invite", "cdkey" })
	g.Map($"/{name}.php", () => Text("Bad login: not a Guild member", 403));
app.MapFallback("{*path}", () => NotFound());

app.Run();
