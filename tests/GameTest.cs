using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game afresh as Play does, against the server stand-in on a free local port.
/// </summary>
public abstract class GameTest
{
    static readonly string s_serverUrl = StartServer();

    static string StartServer()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        string url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        GameServer.Server.Start(url);
        return url;
    }

    protected GameTest(string serverUrl = null)
    {
        Environment.SetEnvironmentVariable("GAME_SERVER", serverUrl ?? s_serverUrl);
        Host.Reset();
        GameServer.Server.Reset();
        PlayerPrefs.DeleteAll();
        GameManager.m_isInGameSettings = false;
        Scenes.Register();
        Host.Start();
        Host.Wait(0.04f);
    }

    protected static string Active => SceneManager.GetActiveScene().name;

    protected static string Run(params string[] commands) => string.Concat(commands.Select(Program.Run));

    protected static T Find<T>(string name) where T : Component =>
        UnityEngine.Object.FindObjectsOfType<T>().First(c => c.name == name);

    /// <summary>
    /// Posts a form to the server stand-in, as test data; the reply must be a success.
    /// </summary>
    protected static void Post(string page, params (string key, string value)[] fields)
    {
        using HttpClient client = new HttpClient();
        FormUrlEncodedContent form = new FormUrlEncodedContent(fields.ToDictionary(f => f.key, f => f.value));
        string reply = client.PostAsync(Scenes.ServerUrl + "php/" + page, form).Result.Content.ReadAsStringAsync().Result;
        Assert.StartsWith("1", reply);
    }

    /// <summary>
    /// Runs frames until the condition holds, at most a few seconds.
    /// </summary>
    protected static void WaitFor(Func<bool> condition, float seconds = 3f)
    {
        for (float t = 0; t < seconds && !condition(); t += 0.02f) Host.Wait(0.02f);
        Assert.True(condition(), "condition not met in time");
    }

    protected static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Host.Wait(0.04f);
        Assert.Equal(scene, Active);
    }
}
