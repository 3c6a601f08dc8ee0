using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the app as the example does, in a fresh data folder, and reads what it prints.</summary>
public abstract class AppTest : IDisposable
{
    protected readonly StringWriter Log = new StringWriter();
    protected readonly string Data = Path.Combine(Path.GetTempPath(), "picturebook-test-" + Guid.NewGuid());
    private readonly TextWriter _console = Console.Out;

    protected AppTest()
    {
        Console.SetOut(Log);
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
        Console.SetOut(_console);
        if (Directory.Exists(Data)) Directory.Delete(Data, true);
    }
}
