using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the app as the example does, in a fresh data folder, and reads what it prints.</summary>
public abstract class AppTest : IDisposable
{
    protected readonly StringWriter Log = new StringWriter();
    protected readonly string Data = Path.Combine(Path.GetTempPath(), "picturebook-test-" + Guid.NewGuid());
    private readonly TextWriter _console = Console.Out;
    private HttpListener _promoServer;

    protected AppTest()
    {
        Console.SetOut(Log);
        Application.persistentDataPath = Data;
        // No promo server unless a test starts one: a closed port on this machine.
        ServiceManager.API.ParseUrl = "http://127.0.0.1:9/";
        ServiceManager.IAdsManager.Instance.Answer = true;
    }

    protected void Start() { Host.Start(Data); }

    /// <summary>Starts and leaves the first-run guide, so the cover shows.</summary>
    protected void StartAtCover()
    {
        Start();
        Do("tap GuidePageButton", "wait 1");
    }

    /// <summary>Reads myself to the end page; the reader has shared before, so no share prompt stops the way.</summary>
    protected void ReadToEnd()
    {
        StartAtCover();
        Settings.Local.FBShareCount.Value = 1;
        Do("tap Read Myself", "swipe left", "wait 1.5", "swipe left", "wait 1.5", "swipe left", "wait 1.5");
    }

    /// <summary>The promo server on a free port of this machine, with the given data (its own by default).</summary>
    protected void StartPromoServer(string dataFile = null)
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        _promoServer = ParseServer.Start(port, dataFile);
        ServiceManager.API.ParseUrl = "http://127.0.0.1:" + port + "/";
    }

    /// <summary>The name of the page object in the book's current page holder.</summary>
    protected static string CurrentPage { get { return BookManager.Instance.CurrentPage.GetChild(0).name; } }

    protected static int Count(string text, string part) { return Regex.Matches(text, Regex.Escape(part)).Count; }

    protected void Do(params string[] commands)
    {
        foreach (var command in commands) Host.Execute(command);
    }

    protected static string Screen { get { return Host.Show(); } }

    /// <summary>What was printed since the last call.</summary>
    protected string TakeLog()
    {
        string text = Log.ToString();
        Log.GetStringBuilder().Clear();
        return text;
    }

    public void Dispose()
    {
        Engine.Reset();
        if (_promoServer != null) _promoServer.Close();
        Console.SetOut(_console);
        if (Directory.Exists(Data)) Directory.Delete(Data, true);
    }
}
