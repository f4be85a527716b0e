// Stand-in of the play metering program GPCalculate (billing), for local runs and tests; not the real
// service. Its process name is what the games look for; it serves on http://127.0.0.1:PORT/ (args
// `--port N`, env GPCALCULATE_PORT, default 38190) and answers unpaid: no credit, every play refused.
// Only a test's own call, Metering.Start(port, paid: true), makes an in-process instance answer paid.
//   GET  /count          -> {"count": credits}
//   GET  /local?key=K    -> {"count": plays recorded for K}
//   POST /play?key=K&n=N -> {"count": plays recorded for K}, or {"count": -1} when the play is refused
//   POST /result?key=K   -> {"count": 0} (the round's result rows, kept in Results)
using System.Collections.Concurrent;
using System.Net;
using System.Text;

public static class Metering
{
    public static readonly ConcurrentDictionary<string, int> Plays = new ConcurrentDictionary<string, int>();
    public static readonly ConcurrentQueue<string> Results = new ConcurrentQueue<string>();

    public static HttpListener Start(int port, bool paid = false)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        _ = Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                string key = context.Request.QueryString["key"] ?? "";
                int count = 0;
                switch (context.Request.Url.AbsolutePath)
                {
                    case "/count":
                        count = paid ? 99 : 0;
                        break;
                    case "/local":
                        count = Plays.GetValueOrDefault(key);
                        break;
                    case "/play":
                        int n = int.TryParse(context.Request.QueryString["n"], out int v) ? v : 1;
                        count = paid ? Plays.AddOrUpdate(key, n, (_, old) => old + n) : -1;
                        break;
                    case "/result":
                        Results.Enqueue(new StreamReader(context.Request.InputStream).ReadToEnd());
                        break;
                    default:
                        context.Response.StatusCode = 404;
                        break;
                }
                byte[] body = Encoding.UTF8.GetBytes($"{{\"count\": {count}}}");
                context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(body);
                context.Response.Close();
            }
        });
        return listener;
    }

    public static int Main(string[] args)
    {
        string portText = args.Length == 2 && args[0] == "--port" ? args[1] : Environment.GetEnvironmentVariable("GPCALCULATE_PORT") ?? "38190";
        HttpListener listener = Start(int.Parse(portText));
        Console.WriteLine($"GPCalculate stand-in (unpaid) on http://127.0.0.1:{portText}/");
        while (Console.In.Read() >= 0)
        {
        }
        listener.Stop();
        return 0;
    }
}
