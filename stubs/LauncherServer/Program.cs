// Stand-in of the launcher's content/update/licence server, for local runs and tests (not the real server).
//
// Usage: LauncherServer [--port N] [--content DIR]   (env: LAUNCHER_SERVER_PORT, LAUNCHER_SERVER_CONTENT; args win)
// Listens on http://127.0.0.1:N/ (default 38172) until stdin closes or Ctrl+C. To keep it running in the
// background give it a stdin that stays open, e.g. `tail -f /dev/null | dotnet LauncherServer.dll &`.
//
// Content folder (all optional; with no folder, or no catalogue.json, the catalogue is empty:
// launcher ver "0.0.0", no apps, no base packages). catalogue.json is re-read on every request.
//   DIR/catalogue.json   {
//                          "launcher": { "ver": "1.0.2", "file": "Launcher_1.0.2.zip" },
//                          "appName":  { "<game folder name>": "<display name>", ... },
//                          "base": [ { "name": "Game1", "fullname": "Game One", "ver": "1.0.1",
//                                      "file": "Game1_1.0.1.zip", "install": true }, ... ]
//                        }   ("file" defaults to <name>_<ver>.zip, "install" to true;
//                            names must contain no '.' or '_': the client splits the file name on them)
//   DIR/icons/<name>.png  served at GET /img/apkicons/<name>.png
//   DIR/files/<file>      served at GET /files/<file>  (launcher zip, package zips)
//
// Endpoints: GET /bbs/SMT.Netcheck.php -> "OK"; POST (multipart fields mb_os, mb_pcbserial) /bbs/SMT.GetPackages.php,
// SMT.LauncherCheck.php, SMT.BaseCheck.php, SMT.BuyCheck.php / SMT.UpdateCheck.php (always nothing bought),
// SMT.ProductRegister.php / SMT.LoginCheck.php (always refused: this stand-in has no success path). Else 404.
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

public static class LauncherServer
{
    /// <summary>Where each request is logged (one line); null = silent. Main sets it to the console.</summary>
    public static TextWriter Log;

    /// <summary>Starts serving on http://127.0.0.1:port/ in the background; call Stop() on the result to end.</summary>
    public static HttpListener Start(int port, string contentDir)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        _ = Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); }
                catch (Exception) { break; } // stopped or closed
                _ = Task.Run(() => Handle(ctx, port, contentDir));
            }
        });
        return listener;
    }

    static void Handle(HttpListenerContext ctx, int port, string contentDir)
    {
        var req = ctx.Request;
        string path = req.Url.AbsolutePath, method = req.HttpMethod;
        int status = 500;
        try
        {
            var form = req.HasEntityBody ? ReadForm(req) : new Dictionary<string, string>();
            status = Route(ctx.Response, method, path, form, port, contentDir ?? "");
            Log?.WriteLine($"{method} {path} {string.Join(" ", form.Select(kv => kv.Key + "=" + kv.Value))} -> {status}");
        }
        catch (Exception e)
        {
            Log?.WriteLine($"{method} {path} -> 500 {e.Message}");
            try { Send(ctx.Response, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message)); } catch (Exception) { }
        }
        finally { try { ctx.Response.Close(); } catch (Exception) { } }
    }

    static int Route(HttpListenerResponse res, string method, string path, Dictionary<string, string> form, int port, string dir)
    {
        string filesUri = $"http://launcher-server.example:{port}/files/";
        if (method == "GET" && path == "/bbs/SMT.Netcheck.php")
            return Send(res, 200, "text/plain", Encoding.UTF8.GetBytes("OK"));
        if (method == "GET" && path.StartsWith("/img/apkicons/") && path.EndsWith(".png"))
            return SendFile(res, Path.Combine(dir, "icons"), path["/img/apkicons/".Length..], "image/png");
        if (method == "GET" && path.StartsWith("/files/"))
            return SendFile(res, Path.Combine(dir, "files"), path["/files/".Length..], null);
        if (method != "POST" || !path.StartsWith("/bbs/"))
            return Send(res, 404, "text/plain", Encoding.UTF8.GetBytes("Not Found"));

        JObject cat = LoadCatalogue(dir), answer;
        switch (path["/bbs/".Length..])
        {
            case "SMT.GetPackages.php":
                answer = new JObject { ["appName"] = cat["appName"] as JObject ?? new JObject() };
                break;
            case "SMT.LauncherCheck.php":
                string lfile = (string)cat["launcher"]?["file"] ?? "";
                answer = new JObject
                {
                    ["ver"] = (string)cat["launcher"]?["ver"] ?? "0.0.0",
                    ["uri"] = lfile == "" ? "" : filesUri + Uri.EscapeDataString(lfile),
                };
                break;
            case "SMT.BaseCheck.php":
                var list = new JArray();
                foreach (var b in cat["base"] as JArray ?? new JArray())
                {
                    string name = (string)b["name"], ver = (string)b["ver"] ?? "1.0.0";
                    list.Add(new JObject
                    {
                        ["name"] = name,
                        ["fullname"] = (string)b["fullname"] ?? name,
                        ["ver"] = ver,
                        ["install"] = (bool?)b["install"] ?? true,
                        ["uri"] = filesUri + Uri.EscapeDataString((string)b["file"] ?? $"{name}_{ver}.zip"),
                    });
                }
                answer = new JObject { ["package"] = list };
                break;
            case "SMT.BuyCheck.php":
            case "SMT.UpdateCheck.php": // unpaid: nothing bought
                answer = new JObject { ["package"] = new JArray() };
                break;
            case "SMT.ProductRegister.php": // the licence stand-in always refuses; there is no success path
                answer = new JObject { ["result"] = "fail", ["message"] = "THIS PRODUCT IS NOT REGISTERED." };
                break;
            case "SMT.LoginCheck.php":
                answer = new JObject { ["result"] = "fail", ["message"] = "LOGIN FAILED: THIS PRODUCT IS NOT REGISTERED." };
                break;
            default:
                return Send(res, 404, "text/plain", Encoding.UTF8.GetBytes("Not Found"));
        }
        return Send(res, 200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(answer.ToString()));
    }

    static JObject LoadCatalogue(string dir)
    {
        string file = Path.Combine(dir, "catalogue.json");
        if (dir == "" || !File.Exists(file))
            return new JObject();
        return JObject.Parse(File.ReadAllText(file));
    }

    static int SendFile(HttpListenerResponse res, string folder, string escapedName, string contentType)
    {
        string name = Uri.UnescapeDataString(escapedName);
        bool bad = name == "" || name.Contains('/') || name.Contains('\\') || name.Contains("..")
                   || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0;
        string file = Path.Combine(folder, name);
        if (bad || !File.Exists(file))
            return Send(res, 404, "text/plain", Encoding.UTF8.GetBytes("Not Found"));
        contentType ??= name.EndsWith(".zip", StringComparison.OrdinalIgnoreCase) ? "application/zip" : "application/octet-stream";
        return Send(res, 200, contentType, File.ReadAllBytes(file));
    }

    static int Send(HttpListenerResponse res, int status, string contentType, byte[] body)
    {
        res.StatusCode = status;
        res.ContentType = contentType;
        res.ContentLength64 = body.Length;
        res.OutputStream.Write(body, 0, body.Length);
        return status;
    }

    /// <summary>Text fields of a multipart/form-data or urlencoded body (for the log; answers do not depend on them).</summary>
    static Dictionary<string, string> ReadForm(HttpListenerRequest req)
    {
        var fields = new Dictionary<string, string>();
        string body;
        using (var reader = new StreamReader(req.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
        string type = req.ContentType ?? "";
        int bi = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
        if (bi >= 0)
        {
            string boundary = "--" + type[(bi + 9)..].Split(';')[0].Trim('"', ' ');
            foreach (string part in body.Split(boundary))
            {
                int ni = part.IndexOf("name=\""), hi = part.IndexOf("\r\n\r\n");
                if (ni < 0 || hi < 0 || ni > hi) continue;
                string name = part[(ni + 6)..part.IndexOf('"', ni + 6)];
                fields[name] = part[(hi + 4)..].TrimEnd('\r', '\n', '-');
            }
        }
        else if (type.StartsWith("application/x-www-form-urlencoded"))
            foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split('=', 2);
                fields[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
            }
        return fields;
    }
}

static class Program
{
    static int Main(string[] args)
    {
        string portText = Environment.GetEnvironmentVariable("LAUNCHER_SERVER_PORT");
        string content = Environment.GetEnvironmentVariable("LAUNCHER_SERVER_CONTENT");
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--port" && i + 1 < args.Length) portText = args[++i];
            else if (args[i] == "--content" && i + 1 < args.Length) content = args[++i];
            else { Console.Error.WriteLine("usage: LauncherServer [--port N] [--content DIR]"); return 2; }
        }
        int port = 38172;
        if (!string.IsNullOrEmpty(portText) && (!int.TryParse(portText, out port) || port < 1 || port > 65535))
        {
            Console.Error.WriteLine($"bad port: {portText}");
            return 2;
        }
        if (!string.IsNullOrEmpty(content) && !Directory.Exists(content))
            Console.Error.WriteLine($"warning: content folder {content} does not exist (serving an empty catalogue)");

        LauncherServer.Log = Console.Out;
        var listener = LauncherServer.Start(port, content);
        Console.WriteLine($"LauncherServer stand-in listening on http://127.0.0.1:{port}/ content: {(string.IsNullOrEmpty(content) ? "(none)" : content)}");

        var done = new ManualResetEventSlim();
        Console.CancelKeyPress += (_, e) => { e.Cancel = true; done.Set(); };
        new Thread(() => { while (Console.In.Read() >= 0) { } done.Set(); }) { IsBackground = true }.Start();
        done.Wait();
        listener.Stop();
        listener.Close();
        Console.WriteLine("LauncherServer stand-in stopped");
        return 0;
    }
}
