using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the game as the host does: a fresh engine and save folder, the Application prefab, then
/// frames and input. Every line the game logs is kept; an exception line fails the test at Dispose.
/// </summary>
public sealed class Play : IDisposable
{
    public const int INPUT_FRAMES = 30;

    public readonly List<string> log = new List<string>();
    public readonly string prefsFolder;
    public ApplicationController app;

    static Play()
    {
        ConfigServer.start();
    }

    private Play(string p_prefsFolder)
    {
        prefsFolder = p_prefsFolder ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    }

    /// <summary>
    /// Starts the game up to the main menu. The same prefs folder again is a restart of the game.
    /// </summary>
    public static Play start(RuntimePlatform p_platform = RuntimePlatform.Android, bool p_online = true, string p_prefsFolder = null)
    {
        Play l_play = new Play(p_prefsFolder);
        Application.platform = p_platform;
        Application.internetReachability = p_online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        Directory.CreateDirectory(l_play.prefsFolder);
        Environment.SetEnvironmentVariable("PLAYERPREFS_DIR", l_play.prefsFolder);
        Engine.Reset();
        Engine.Start();
        l_play.app = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Application")).GetComponent<ApplicationController>();
        l_play.frames(300);
        return l_play;
    }

    /// <summary>
    /// Replaces the level list with the given level texts, as the Application prefab would list them.
    /// </summary>
    public void useLevels(params string[] p_levels)
    {
        typeof(LevelData).GetField("m_levels", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(app.levelData, p_levels.Select(x => new TextAsset(x)).ToList());
        while (app.playerData.levelData.Count < p_levels.Length)
        {
            app.playerData.levelData.Add(new PlayerLevelData());
        }
    }

    /// <summary>
    /// From the main menu: Play, then the level selection's Play, until the level takes input.
    /// </summary>
    public GameController playLevel()
    {
        click("PlayButton");
        click("PlayButton");
        frames(150);
        return app.gameController;
    }

    public void frames(int p_count)
    {
        Engine.Frames(p_count);
        log.AddRange(Engine.TakeLog());
    }

    public void click(string p_name)
    {
        Assert.True(Engine.Click(p_name), "no active, uncovered UI object " + p_name);
        frames(2 + INPUT_FRAMES);
    }

    public void swipe(Vector2 p_direction)
    {
        Vector2 l_centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
        Engine.PointerDown(l_centre);
        frames(3);
        Engine.PointerUp(l_centre + p_direction * 200f);
        frames(INPUT_FRAMES);
    }

    public void tap()
    {
        Vector2 l_centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
        Engine.PointerDown(l_centre);
        frames(1);
        Engine.PointerUp(l_centre);
        frames(INPUT_FRAMES);
    }

    public void key(KeyCode p_key)
    {
        Engine.KeyDown(p_key);
        frames(INPUT_FRAMES);
    }

    /// <summary>
    /// The live, active view of that class, or null.
    /// </summary>
    public T view<T>() where T : View
    {
        return UnityEngine.Object.FindObjectsOfType<T>().LastOrDefault(x => x.gameObject.activeInHierarchy);
    }

    public bool logged(string p_line)
    {
        return log.Any(x => x.Contains(p_line));
    }

    public void Dispose()
    {
        Assert.DoesNotContain(log, x => x.StartsWith("Exception"));
    }
}

/// <summary>
/// The server the game's configs and images come from in tests: a plain HTTP server on 127.0.0.1
/// that the standard http_proxy setting points every request at. It answers a request whose address
/// contains a key of `files` with that body, and any other with 404.
/// </summary>
public static class ConfigServer
{
    public static readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
    public static readonly List<string> requests = new List<string>();

    public static void start()
    {
        TcpListener l_listener = new TcpListener(IPAddress.Loopback, 0);
        l_listener.Start();
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ((IPEndPoint)l_listener.LocalEndpoint).Port);
        new Thread(() => serve(l_listener)) { IsBackground = true }.Start();
    }

    private static void serve(TcpListener p_listener)
    {
        while (true)
        {
            TcpClient l_client = p_listener.AcceptTcpClient();
            ThreadPool.QueueUserWorkItem(x => answer(l_client));
        }
    }

    /// <summary>
    /// One request a connection; a client that gives up early costs only its own connection.
    /// </summary>
    private static void answer(TcpClient p_client)
    {
        try
        {
            using (p_client)
            using (NetworkStream l_stream = p_client.GetStream())
            {
                StreamReader l_reader = new StreamReader(l_stream, Encoding.ASCII);
                string l_address = l_reader.ReadLine()?.Split(' ')[1] ?? string.Empty;
                while (!string.IsNullOrEmpty(l_reader.ReadLine())) { }
                byte[] l_body;
                lock (files)
                {
                    requests.Add(l_address);
                    l_body = files.Where(x => l_address.Contains(x.Key)).Select(x => x.Value).FirstOrDefault();
                }
                string l_head = l_body == null ? "HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\n" : "HTTP/1.1 200 OK\r\nContent-Length: " + l_body.Length + "\r\n";
                byte[] l_headBytes = Encoding.ASCII.GetBytes(l_head + "Connection: close\r\n\r\n");
                l_stream.Write(l_headBytes, 0, l_headBytes.Length);
                l_stream.Write(l_body ?? new byte[0], 0, l_body?.Length ?? 0);
            }
        }
        catch (IOException)
        {
        }
    }

    public static void serve(string p_key, string p_text)
    {
        serve(p_key, Encoding.UTF8.GetBytes(p_text));
    }

    public static void serve(string p_key, byte[] p_body)
    {
        lock (files)
        {
            files[p_key] = p_body;
        }
    }

    public static void clear()
    {
        lock (files)
        {
            files.Clear();
            requests.Clear();
        }
    }
}
