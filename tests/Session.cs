using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the example as a new user would and types its commands; no script may throw.</summary>
public abstract class Session : System.IDisposable
{
    protected Session()
    {
        Levels.Start(false);
    }

    /// <summary>Types the commands and gives what the last one printed.</summary>
    protected static string Type(params string[] commands)
    {
        string printed = "";
        foreach (string command in commands) printed = Program.Run(command);
        return printed;
    }

    protected static UnityMasterServer Master { get { return UnityMasterServer.Instance; } }

    protected static void Arrive(string rpc, params object[] args)
    {
        Engine.Receive(Master.networkView, rpc, args);
    }

    public void Dispose()
    {
        Assert.Empty(Engine.errors);
    }
}
