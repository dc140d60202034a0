using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test plays on a fresh engine with its own saved-record folder and reads what the host prints.</summary>
public abstract class HostTest : IDisposable
{
    protected readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;
    protected readonly string folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected HostTest()
    {
        PlayerPrefs.Folder = folder;
        Console.SetOut(output);
    }

    /// <summary>Boots the host to the title, as `dotnet run --project host` does.</summary>
    protected void Start() { Program.Start(); }

    protected void Run(params string[] lines) { foreach (var line in lines) Program.Run(line); }

    protected static GameObject Find(string name) { return Program.Find(name, false); }

    protected static T Get<T>(string name) { return Find(name).GetComponent<T>(); }

    /// <summary>Seeds the engine's random numbers so that the next Random.Range(0, n) is a wanted draw.</summary>
    protected static void Seed(int n, Predicate<int> wanted)
    {
        int seed = 0;
        do UnityEngine.Random.InitState(++seed); while (!wanted(UnityEngine.Random.Range(0, n)));
        UnityEngine.Random.InitState(seed);
    }

    protected static DBUser Record { get { return M_DataManager.Instance.dbUser; } }

    /// <summary>Posts an event as the game's scripts do, e.g. to set up a record through its update events.</summary>
    protected static void Post(EnumList.EVENT_TYPE eventType, object param = null)
    {
        ZennoVia.EventManager.M_EventManager.Instance.PostNotification(eventType, null, param);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Engine.Reset();
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }
}
