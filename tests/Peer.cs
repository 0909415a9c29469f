using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using GameProtocol;
using GameProtocol.dto;
using GameProtocol.dto.fight;
using GameProtocol.OpCode;
using NetFrame.auto;

/// <summary>
/// 测试用的第二个玩家: 用项目自己的编解码 (MessageEncoding) 经 TCP 说协议; 收到的消息按顺序留着, 由 Take 取走
/// </summary>
public sealed class Peer : IDisposable
{
    readonly TcpClient tcp = new TcpClient();
    readonly NetworkStream stream;
    /// <summary>
    /// Filled by the reader thread and drained by Take; every access locks this list.
    /// </summary>
    readonly List<SocketModel> inbox = new List<SocketModel>();
    public readonly string Uid;

    public Peer(Play play, string name)
    {
        tcp.Connect("127.0.0.1", play.SocketPort);
        stream = tcp.GetStream();
        // The reader stops when Read returns null or throws, for example after Dispose closes the
        // socket; the exception is swallowed so the background thread simply ends.
        new Thread(() =>
        {
            try
            {
                SocketModel m;
                while ((m = MessageEncoding.Read(stream)) != null)
                {
                    lock (inbox)
                    {
                        inbox.Add(m);
                    }
                }
            }
            catch (Exception)
            {
            }
        }) { IsBackground = true }.Start();
        Send(0, 0, LoginProtocol.GUEST_REQUID_CREQ, name);
        SocketModel reply = null;
        // Waits up to 5 seconds of real time without stepping frames; if no reply comes, reply
        // stays null and the cast below throws, so construction fails.
        SpinWait.SpinUntil(() => (reply = Take(0, LoginProtocol.GUEST_REQUID_SRES)) != null, 5000);
        Uid = ((AccountInfoDTO)reply.message).uid;
    }

    public void Send(byte type, int area, int command, object message = null)
    {
        byte[] data = MessageEncoding.Encode(new SocketModel(type, area, command, message));
        stream.Write(data, 0, data.Length);
    }

    /// <summary>等在学校 1 匹配</summary>
    public void Match() => Send(2, 1, MatchProtocol.ENTER_CREQ, new BeforeMatchDTO { expCardType = BEFORE_GAME_SELECTED_PROP_TYPE.NOT_SELECT });

    /// <summary>对战 (学校 1) 中的一条消息</summary>
    public void Fight(int command, object message = null) => Send(4, 1, command, message);

    /// <summary>答一题: 转给对手, 并请求下一题</summary>
    public void Answer(bool right, int itemId, int score, int streak = 0)
    {
        Fight(FightProtocol.FORWARD_OPPONENT_INFO_CREQ, new AnswerDTO { isRight = right, itemId = itemId, score = score, playerContinueAnswerRightCnt = streak });
        // Sent on the same stream after the forwarded answer, so the server receives the answer
        // before the request for the next problem.
        Fight(FightProtocol.REQ_PROBLEM_CREQ);
    }

    /// <summary>走帧直到收到 (type, command), 取走它</summary>
    public SocketModel Await(Play play, int command, byte type = 4, double seconds = 15)
    {
        SocketModel m = null;
        play.Until(() => (m = Take(type, command)) != null, "the opponent's " + type + "," + command, seconds);
        return m;
    }

    /// <summary>取走最早收到的那条 (type, command) 消息; 还没有则为 null</summary>
    public SocketModel Take(byte type, int command)
    {
        lock (inbox)
        {
            // Messages are appended in arrival order, so Find returns the oldest match; with no
            // match m is null and Remove changes nothing.
            SocketModel m = inbox.Find(x => x.type == type && x.command == command);
            inbox.Remove(m);
            return m;
        }
    }

    /// <summary>题目 JSON 里的题干与正确答案</summary>
    public static (string title, string answer, int right) Question(SocketModel m)
    {
        using (JsonDocument doc = JsonDocument.Parse((string)m.message))
        {
            // right is the index of the correct option, so right = 2 reads the answer from
            // property item2.
            int right = doc.RootElement.GetProperty("right").GetInt32();
            return (doc.RootElement.GetProperty("title").GetString(), doc.RootElement.GetProperty("item" + right).GetString(), right);
        }
    }

    public void Dispose() => tcp.Close();
}
