// 替身: 游戏服务器 (stand-in for the game server, which cannot be had here)
using System;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// 入口: 从设置读出端口, 启动服务器, 一直运行到进程被结束
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int socketPort = Port("QUIZ_SOCKET_SERVER", 6650);
            int httpPort = Port("QUIZ_HTTP_SERVER", 8080);
            if (socketPort < 0 || httpPort < 0)
            {
                return 1;
            }
            Server server = new Server(socketPort, httpPort);
            try
            {
                server.Start();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("GameServer: cannot listen on 127.0.0.1:" + socketPort + " / " + httpPort + ": " + e.Message);
                return 1;
            }
            Console.WriteLine("GameServer: socket 127.0.0.1:" + socketPort + ", http http://127.0.0.1:" + httpPort + "/");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        /// <summary>
        /// 设置的值为 "host:port" (与客户端读的是同一个), 未设置时用缺省端口; 只监听 127.0.0.1
        /// </summary>
        static int Port(string name, int defaultPort)
        {
            string value = Environment.GetEnvironmentVariable(name);
            if (string.IsNullOrWhiteSpace(value))
            {
                return defaultPort;
            }
            value = value.Trim().TrimEnd('/');
            int port;
            if (!int.TryParse(value.Substring(value.LastIndexOf(':') + 1), out port) || port <= 0 || port > 65535)
            {
                Console.Error.WriteLine("GameServer: bad setting " + name + "=" + value + " (want host:port)");
                return -1;
            }
            return port;
        }
    }
}
