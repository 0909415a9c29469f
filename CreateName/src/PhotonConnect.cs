/*
 * A persistent Unity object that links NetIO and the handlers. Each frame it starts a heartbeat
 * when a connection appears, then empties the received-message queue on the main thread and passes
 * each message to the handler picked by its type byte. Sending wraps the arguments in a
 * SocketModel for NetIO.
 */
using GameProtocol;
using NetFrame.auto;
using UnityEngine;

/// <summary>
/// 网络消息的收发: 发送消息, 心跳, 在主线程把收到的消息交给对应一级协议的处理者
/// </summary>
public class PhotonConnect : MonoBehaviour
{
    private static PhotonConnect _instance;
    public static PhotonConnect GetInstance
    {
        get { return _instance; }
    }

    /// <summary>
    /// volatile because NetIO's threads set it while Update reads it on the main thread.
    /// </summary>
    public volatile bool isConnected = false;
    private bool isBeating = false;

    private IHandler login = new LoginHandler();
    private IHandler user = new UserHandler();
    private IHandler match = new MatchHandler();
    private IHandler fight = new FightHandler();
    private IHandler fightLord = new FightLordHandler();
    private IHandler fightRobot = new FightRobotHandler();

    void Awake()
    {
        _instance = this;
        DontDestroyOnLoad(this);
    }

    void Update()
    {
        //连接上后开启心跳
        if (isConnected && !isBeating)
        {
            new TimerThread().BeatThread();
        }
        // isBeating follows isConnected, so a new heartbeat starts once for each change from
        // disconnected to connected, for example after a reconnect.
        isBeating = isConnected;

        SocketModel model;
        while (NetIO.Instance.messages.TryDequeue(out model))
        {
            IHandler handler = GetHandler(model.type);
            if (handler != null)
            {
                handler.MessageReceive(model);
            }
        }
    }

    IHandler GetHandler(byte type)
    {
        switch (type)
        {
            case 0:
                return login;
            case 1:
                return user;
            case 2:
                return match;
            case 4:
                return fight;
            case 6:
                return fightLord;
            case 7:
                return fightRobot;
            default:
                // Messages with an unknown type are taken off the queue and dropped.
                return null;
        }
    }

    public void MessageSend(int type)
    {
        MessageSend(type, 0, 0, null);
    }

    public void MessageSend(int type, int area, int command, object message)
    {
        NetIO.Instance.Write(new SocketModel((byte)type, area, command, message));
    }

    public void sendHeartBeat()
    {
        MessageSend(1, 0, UserProtocol.ONLINE_CREQ, null);
    }
}
