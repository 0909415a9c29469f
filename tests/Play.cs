extern alias server;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Example;
using UnityEngine;
using Xunit;

/// <summary>
/// 测试用: 回环端口上的替身服务器, 新的存档目录, 宿主搭建的场景; 快速走帧直到结果出现
/// </summary>
public sealed class Play : IDisposable
{
    public readonly server::GameServer.Server Server;
    /// <summary>
    /// Raw log buffer; the server writes only through the synchronized wrapper serverLog.
    /// </summary>
    readonly StringWriter ServerLog = new StringWriter();
    readonly TextWriter serverLog;
    public readonly int SocketPort = FreePort();
    readonly string dataPath = Path.Combine(Path.GetTempPath(), "quizduel-" + Guid.NewGuid().ToString("N"));

    public Play(int robotWaitMillis = 3000)
    {
        // These are process-wide settings, set before the server and the client start; Post reads
        // QUIZ_HTTP_SERVER back from here.
        Environment.SetEnvironmentVariable("QUIZ_DATA_PATH", dataPath);
        Environment.SetEnvironmentVariable("QUIZ_SOCKET_SERVER", "127.0.0.1:" + SocketPort);
        int httpPort = FreePort();
        Environment.SetEnvironmentVariable("QUIZ_HTTP_SERVER", "127.0.0.1:" + httpPort);
        serverLog = TextWriter.Synchronized(ServerLog);
        Server = new server::GameServer.Server(SocketPort, httpPort, serverLog, robotWaitMillis);
        Server.Start();
        Commands.Start();
        Frames(3);
    }

    /// <summary>
    /// Binding port 0 lets the OS pick an unused loopback port, which is read and then released for
    /// the caller.
    /// </summary>
    static int FreePort()
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// <summary>执行一条命令, 然后走几帧</summary>
    public Play Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            Commands.Execute(command);
            Frames(2);
        }
        return this;
    }

    /// <summary>
    /// Each step advances the game by deltaTime; Frames(3) at the default moves the game 0.15
    /// seconds.
    /// </summary>
    public void Frames(int n, float deltaTime = 0.05f)
    {
        for (int i = 0; i < n; i++)
        {
            Commands.Step(deltaTime);
        }
    }

    /// <summary>走帧 (每帧 0.05 秒游戏时间) 直到条件成立; 超过实际时间 seconds 则失败</summary>
    public void Until(Func<bool> condition, string what, double seconds = 15)
    {
        Stopwatch clock = Stopwatch.StartNew();
        // The condition is checked before each step, so one that already holds steps no frame; the
        // timeout counts real time, and Sleep(1) lets the server and Peer reader threads run.
        while (!condition())
        {
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out waiting for: " + what);
            Commands.Step(0.05f);
            Thread.Sleep(1);
        }
    }

    /// <summary>走够 seconds 秒游戏时间</summary>
    public void Wait(float seconds)
    {
        // Measured on the game clock, so this ends only as Commands.Step advances Time.time;
        // Wait(1) takes about 20 steps of 0.05 seconds.
        float end = Time.time + seconds;
        while (Time.time < end)
        {
            Commands.Step(0.05f);
            Thread.Sleep(1);
        }
    }

    /// <summary>服务器日志至今的文字 (服务器线程正在写: 与写入用同一把锁)</summary>
    public string ServerText()
    {
        lock (serverLog)
        {
            return ServerLog.ToString();
        }
    }

    /// <summary>像另一个客户端那样向替身服务器的 HTTP 接口发表单 (字段名, 值, ...)</summary>
    public static string Post(string endpoint, params string[] fields)
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        // Fields come as name/value pairs: an odd count makes fields[i + 1] throw, and a repeated
        // name keeps its last value.
        for (int i = 0; i < fields.Length; i += 2)
        {
            form[fields[i]] = fields[i + 1];
        }
        using (HttpClient http = new HttpClient())
        {
            // Blocks on .Result; the address comes from the variable the constructor set, and a
            // non-success status throws in EnsureSuccessStatusCode.
            HttpResponseMessage response = http.PostAsync("http://" + Environment.GetEnvironmentVariable("QUIZ_HTTP_SERVER") + "/" + endpoint, new FormUrlEncodedContent(form)).Result;
            response.EnsureSuccessStatusCode();
            return response.Content.ReadAsStringAsync().Result;
        }
    }

    public static GameObject Object(string path) => Commands.Resolve(path);

    public static bool Showing(string path)
    {
        GameObject go = Commands.Resolve(path);
        // A missing object counts as not showing; activeInHierarchy also needs every parent to be
        // active.
        return go != null && go.activeInHierarchy;
    }

    /// <summary>
    /// Assumes the path exists and carries a UILabel.
    /// </summary>
    public static string Text(string path) => Commands.Resolve(path).GetComponent<UILabel>().text;

    /// <summary>新游客: 连接, 注册, 首次运行进入引导, Esc 进入主菜单, 等主菜单的数据到齐</summary>
    public Play NewGuestToMenu()
    {
        Do("click LoginMgr/EnterSelect/UserButton");
        Until(() => Application.loadedLevelName == "Guide", "the guide");
        Do("key Escape");
        Until(() => Application.loadedLevelName == "Menu", "the menu");
        // The three flags mark the menu's server data as loaded; Frames(10) then gives the scene a
        // few more frames.
        Until(() => SelectOption.isRequireOK && AcquireGold.isRequireOK && AcquireSkill.isRequireOK, "the menu's data");
        Frames(10);
        return this;
    }

    public void Dispose()
    {
        // 答题倒计时是 System.Timers 的计时器, 不随场景销毁: 像进程结束一样停下它, 免得它在下一个测试里改 BattleInfo.timeIn
        GameObject battle = Commands.Resolve("UI Root/Menu/PlayerBattle");
        // Reads BattleInfo's private timerThread field by reflection; when the battle panel is
        // absent, nothing is stopped.
        object timer = battle == null ? null : typeof(BattleInfo).GetField("timerThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(battle.GetComponent<BattleInfo>());
        if (timer != null)
        {
            ((TimerThread)timer).time.Stop();
        }
        // Reset even when no timer ran, because timeIn is static and would otherwise carry into
        // the next test.
        BattleInfo.timeIn = false;
        NetIO.Instance.Quit();
        // The client connection closes before the server stops, and the queue is drained
        // afterwards so messages that arrived during shutdown are not handled in the next test.
        Server.Stop();
        Host.Reset();
        while (NetIO.Instance.messages.TryDequeue(out _))
        {
        }
        DbSqliteAccess.getInstance.CloseSqlConnection();
        // Static client state outlives the scene, so it is put back to its starting values.
        OverAndWin.achieveList.Clear();
        GlobalConst.defeatTimes = 0;
        GlobalConst.isPKAgain = false;
        // A directory still held open is left behind rather than failing teardown.
        try
        {
            Directory.Delete(dataPath, true);
        }
        catch (IOException)
        {
        }
    }
}
