// Stand-in for the Parse server of the promo list (not the real server): answers GET of
// classes/PromoSettings/ with {"results": [...]} from promo.json beside it, and serves the icons
// beside it. "{port}" in the data reads as the port it listens on.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

public static class ParseServer
{
    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
        Start(port);
        Console.WriteLine("Parse server on http://127.0.0.1:" + port + "/");
        Thread.Sleep(Timeout.Infinite);
    }

    /// <summary>Listens on 127.0.0.1 in the background; dataFile defaults to promo.json beside the program.</summary>
    public static HttpListener Start(int port, string dataFile = null)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        dataFile = dataFile ?? Path.Combine(AppContext.BaseDirectory, "promo.json");
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                try
                {
                    Serve(listener.GetContext(), port, dataFile);
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                }
            }
        }) { IsBackground = true }.Start();
        return listener;
    }

    static void Serve(HttpListenerContext context, int port, string dataFile)
    {
        string path = context.Request.Url.AbsolutePath;
        string file = Path.Combine(AppContext.BaseDirectory, Path.GetFileName(path));
        byte[] body;
        if (path.EndsWith("/classes/PromoSettings/") && context.Request.Headers["X-Parse-Application-Id"] != null)
        {
            body = Encoding.UTF8.GetBytes(File.ReadAllText(dataFile).Replace("{port}", port.ToString()));
            context.Response.ContentType = "application/json";
        }
        else if (path.EndsWith(".png") && File.Exists(file))
        {
            body = File.ReadAllBytes(file);
            context.Response.ContentType = "image/png";
        }
        else
        {
            context.Response.StatusCode = path.EndsWith("/classes/PromoSettings/") ? 401 : 404;
            body = Encoding.UTF8.GetBytes("{\"error\": \"" + (context.Response.StatusCode == 401 ? "unauthorized" : "not found") + "\"}");
        }
        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
    }
}
