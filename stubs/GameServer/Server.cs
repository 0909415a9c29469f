// 替身: 游戏服务器 (stand-in for the game server, which cannot be had here)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using GameProtocol;
using GameProtocol.dto;
using GameProtocol.dto.charge;
using GameProtocol.OpCode;
using NetFrame.auto;

namespace GameServer
{
    /// <summary>
    /// 一个客户端连接: 一个接收线程, 写入用锁串行
    /// </summary>
    public class Connection
    {
        public readonly int id;
        readonly TcpClient client;
        readonly NetworkStream stream;
        readonly object writeLock = new object();
        public volatile bool closed;
        public Account account;     // 登录的账户
        public int bossSchool;      // 请求过关主 (GET_DEFEAT_LORD_CREQ) 的学校, 0 为无
        public Room room;

        public Connection(int id, TcpClient client)
        {
            this.id = id;
            this.client = client;
            stream = client.GetStream();
        }

        public SocketModel Read()
        {
            return MessageEncoding.Read(stream);
        }

        public void Send(byte type, int area, int command, object message)
        {
            byte[] data = MessageEncoding.Encode(new SocketModel(type, area, command, message));
            lock (writeLock)
            {
                if (closed)
                {
                    return;
                }
                try
                {
                    stream.Write(data, 0, data.Length);
                }
                catch (Exception)
                {
                    Close();
                }
            }
        }

        public void Close()
        {
            closed = true;
            try
            {
                client.Client.Shutdown(SocketShutdown.Both);
            }
            catch (Exception)
            {
            }
            client.Close();
        }
    }

    /// <summary>
    /// 游戏服务器替身: 客户端的套接字协议 (一级协议 0 登录, 1 用户, 2 匹配, 4/6/7 对战) 和 HTTP 接口.
    /// 状态都在内存里, 每个实例一份; 对状态的读写都在 sync 锁内.
    /// </summary>
    public partial class Server
    {
        static readonly JsonSerializerOptions logJson = new JsonSerializerOptions { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        readonly object sync = new object();
        readonly int socketPort;
        readonly int httpPort;
        readonly TextWriter log;
        readonly int matchWaitMillis;
        readonly Random random = new Random();
        readonly List<Question> bank;
        readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        readonly List<Connection> connections = new List<Connection>();
        readonly Dictionary<string, string> smsCodes = new Dictionary<string, string>();   // 手机号 -> 验证码
        readonly Dictionary<int, Seat> waiting = new Dictionary<int, Seat>();              // 学校 -> 等待匹配的玩家
        int nextUid = 10000001;
        int nextConnectionId = 1;
        TcpListener tcp;
        HttpListener http;
        bool running;

        /// <param name="matchWaitMillis"> 无人可配时等多久再配机器人 </param>
        public Server(int socketPort, int httpPort, TextWriter log = null, int matchWaitMillis = 3000)
        {
            this.socketPort = socketPort;
            this.httpPort = httpPort;
            this.log = TextWriter.Synchronized(log ?? Console.Out);
            this.matchWaitMillis = matchWaitMillis;
            bank = Question.Load();
        }

        public void Start()
        {
            lock (sync)
            {
                if (running)
                {
                    return;
                }
                running = true;
            }
            try
            {
                tcp = new TcpListener(IPAddress.Loopback, socketPort);
                tcp.Start();
                http = new HttpListener();
                http.Prefixes.Add("http://127.0.0.1:" + httpPort + "/");
                http.Start();
            }
            catch (Exception)
            {
                // 端口被占用等: 收回已开的监听, 把错误交给调用者
                tcp.Stop();
                if (http != null)
                {
                    http.Close();
                }
                running = false;
                throw;
            }
            StartThread(AcceptLoop);
            StartThread(HttpLoop);
            Log("listening on socket 127.0.0.1:" + socketPort + " and http://127.0.0.1:" + httpPort + "/");
        }

        /// <summary> 关闭监听和所有客户端连接 </summary>
        public void Stop()
        {
            List<Connection> all;
            lock (sync)
            {
                if (!running)
                {
                    return;
                }
                running = false;
                waiting.Clear();
                all = new List<Connection>(connections);
            }
            tcp.Stop();
            http.Close();
            foreach (Connection c in all)
            {
                c.Close();
            }
            Log("stopped");
        }

        void Log(string text)
        {
            log.WriteLine(text);
        }

        static void StartThread(ThreadStart body)
        {
            new Thread(body) { IsBackground = true }.Start();
        }

        void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = tcp.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                Connection c;
                lock (sync)
                {
                    if (!running)
                    {
                        client.Close();
                        return;
                    }
                    c = new Connection(nextConnectionId++, client);
                    connections.Add(c);
                }
                client.NoDelay = true;
                Log("connection " + c.id + " opened");
                StartThread(() => Receive(c));
            }
        }

        void Receive(Connection c)
        {
            while (true)
            {
                SocketModel m;
                try
                {
                    m = c.Read();
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException)
                {
                    break;
                }
                catch (Exception e)
                {
                    // 整帧已读出, 只是消息体解不开: 跳过这一帧
                    Log("connection " + c.id + ": bad message: " + e.Message);
                    continue;
                }
                if (m == null)
                {
                    break;
                }
                lock (sync)
                {
                    try
                    {
                        Dispatch(c, m);
                    }
                    catch (Exception e)
                    {
                        Log("connection " + c.id + ": error in " + m.type + "," + m.command + ": " + e);
                    }
                }
            }
            lock (sync)
            {
                connections.Remove(c);
                Logout(c);
            }
            c.Close();
            Log("connection " + c.id + " closed");
        }

        void Dispatch(Connection c, SocketModel m)
        {
            if (m.type != 1 || m.command != UserProtocol.ONLINE_CREQ)
            {
                string body = m.message == null ? string.Empty
                    : " " + (m.message as string ?? JsonSerializer.Serialize(m.message, m.message.GetType(), logJson));
                Log("connection " + c.id + " > " + m.type + "," + m.area + "," + m.command + body);
            }
            switch (m.type)
            {
                case 0:
                    OnLogin(c, m);
                    break;
                case 1:
                    OnUser(c, m);
                    break;
                case 2:
                    OnMatch(c, m);
                    break;
                case 4:
                case 6:
                case 7:
                    OnFight(c, m);
                    break;
                default:
                    Log("connection " + c.id + ": unknown type " + m.type);
                    break;
            }
        }

        // ---------------- 0 登录 ----------------

        void OnLogin(Connection c, SocketModel m)
        {
            Account a = null;
            LOGIN_CODE_SRES status;
            switch (m.command)
            {
                case LoginProtocol.LOGIN_GUEST_CREQ:
                    string uid = m.message as string;
                    if (string.IsNullOrEmpty(uid))
                    {
                        status = LOGIN_CODE_SRES.PARAMETER_EMPTY;
                    }
                    else if (!accounts.TryGetValue(uid, out a))
                    {
                        status = LOGIN_CODE_SRES.ACCOUNT_NOTEXIST;
                    }
                    else
                    {
                        status = OnlineElsewhere(a, c) ? LOGIN_CODE_SRES.ACCOUNT_ONLINE_ING : LOGIN_CODE_SRES.LOGIN_OK;
                    }
                    c.Send(0, 0, LoginProtocol.LOGIN_GUEST_SRES, LoginReply(c, a, status, new AccountInfoDTO { uid = uid }));
                    break;
                case LoginProtocol.GUEST_REQUID_CREQ:
                    a = new Account { uid = (nextUid++).ToString() };
                    a.name = string.IsNullOrEmpty(m.message as string) ? "游客" + a.uid : (string)m.message;
                    accounts[a.uid] = a;
                    Log("new guest account " + a.uid + " " + a.name);
                    c.Send(0, 0, LoginProtocol.GUEST_REQUID_SRES, LoginReply(c, a, LOGIN_CODE_SRES.LOGIN_OK, null));
                    break;
                case LoginProtocol.LOGIN_PHONE_CREQ:
                    AccountInfoDTO dto = m.message as AccountInfoDTO;
                    if (dto == null || string.IsNullOrEmpty(dto.phoneNr) || string.IsNullOrEmpty(dto.password))
                    {
                        status = LOGIN_CODE_SRES.PARAMETER_EMPTY;
                    }
                    else if ((a = ByPhone(dto.phoneNr)) == null)
                    {
                        status = LOGIN_CODE_SRES.ACCOUNT_NOTEXIST;
                    }
                    else if (!string.Equals(a.password, dto.password, StringComparison.OrdinalIgnoreCase))
                    {
                        status = LOGIN_CODE_SRES.PWD_ERROR;
                    }
                    else
                    {
                        status = OnlineElsewhere(a, c) ? LOGIN_CODE_SRES.ACCOUNT_ONLINE_ING : LOGIN_CODE_SRES.LOGIN_OK;
                    }
                    c.Send(0, 0, LoginProtocol.LOGIN_PHONE_SRES, LoginReply(c, a, status, new AccountInfoDTO { phoneNr = dto == null ? null : dto.phoneNr }));
                    break;
                case LoginProtocol.QUITGAME_CREQ:
                    Logout(c);
                    break;
            }
        }

        /// <summary> 登录成功则把账户绑到连接上, 回账户信息; 否则回只带状态的 DTO </summary>
        AccountInfoDTO LoginReply(Connection c, Account a, LOGIN_CODE_SRES status, AccountInfoDTO failed)
        {
            Log("connection " + c.id + ": login " + (a == null ? "?" : a.uid) + " -> " + status);
            if (status != LOGIN_CODE_SRES.LOGIN_OK)
            {
                failed.login_status = status;
                return failed;
            }
            if (c.account != null && c.account != a)
            {
                Logout(c);
            }
            c.account = a;
            a.conn = c;
            return a.Info(status);
        }

        static bool OnlineElsewhere(Account a, Connection c)
        {
            return a.conn != null && a.conn != c && !a.conn.closed;
        }

        /// <summary> 下线: 离开匹配与房间, 账户不再在线 </summary>
        void Logout(Connection c)
        {
            RemoveWaiter(c);
            LeaveRoom(c);
            c.bossSchool = 0;
            if (c.account != null && c.account.conn == c)
            {
                c.account.conn = null;
            }
            c.account = null;
        }

        Account ByPhone(string phone)
        {
            foreach (Account a in accounts.Values)
            {
                if (!string.IsNullOrEmpty(phone) && a.phone == phone)
                {
                    return a;
                }
            }
            return null;
        }

        // ---------------- 1 用户 ----------------

        void OnUser(Connection c, SocketModel m)
        {
            if (m.command == UserProtocol.ONLINE_CREQ)
            {
                c.Send(1, 0, UserProtocol.ONLINE_SRES, null);
                return;
            }
            Account a = c.account;
            if (a == null)
            {
                Log("connection " + c.id + ": not logged in");
                return;
            }
            switch (m.command)
            {
                case UserProtocol.UNLOCK_INFO_CREQ:
                    c.Send(1, 0, UserProtocol.UNLOCK_INFO_SRES, a.unlocked);
                    break;
                case UserProtocol.GETPROPS_CREQ:
                    c.bossSchool = 0;   // 选关重新开始, 之前的关主请求作废
                    c.Send(1, 0, UserProtocol.GETPROPS_SRES, a.Props());
                    break;
                case UserProtocol.GET_DEFEAT_LORD_CREQ:
                    c.bossSchool = Rules.School(m.area);
                    c.Send(1, 0, UserProtocol.GET_DEFEAT_LORD_SRES, Rules.BossTitles[c.bossSchool - 1]);
                    break;
                case UserProtocol.CHARGE_CREQ:
                    // 消息为 base64("钻石数|平台")
                    int count = 0;
                    try
                    {
                        string text = Encoding.UTF8.GetString(Convert.FromBase64String((string)m.message));
                        int.TryParse(text.Split('|')[0], out count);
                    }
                    catch (Exception)
                    {
                    }
                    if (count > 0)
                    {
                        a.diamond += count;
                        Log("charge " + a.uid + ": +" + count + " diamonds");
                    }
                    c.Send(1, 0, UserProtocol.CHARGE_SRES, a.diamond);
                    break;
                case UserProtocol.First_Charge_CREQ:
                case UserProtocol.Promotion_LowCharge_CREQ:
                case UserProtocol.Promotion_MidCharge_CREQ:
                case UserProtocol.Promotion_HighCharge_CREQ:
                    PromotionEntity p = Rules.Promotion(m.command);
                    a.diamond += p.zsCharge + p.zsBonus;
                    a.eggs += (uint)p.egg;
                    a.updown += (uint)p.updown;
                    a.expCards[0] += (uint)p.lowExpCard;
                    a.expCards[1] += (uint)p.midExpCard;
                    a.expCards[2] += (uint)p.highExpCard;
                    a.expCards[3] += (uint)p.topExpCard;
                    c.Send(1, 0, m.command + 1, p);
                    break;
            }
        }
    }
}
