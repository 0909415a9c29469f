/*
 * Owns the single TCP connection to the server. Connect drops any previous connection, opens a new
 * one and starts a background thread that queues decoded frames into messages. client and stream
 * are swapped under writeLock. Closed clears PhotonConnect's flag only when the failing stream is
 * still the current one, so a late failure on an old connection cannot mark a newer one as down.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using NetFrame.auto;
using UnityEngine;

/// <summary>
/// 与服务器的连接: 接收线程把解码后的消息放进队列, 发送可在任何线程调用
/// </summary>
public class NetIO
{
    private static NetIO instance;
    public static NetIO Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new NetIO();
            }
            return instance;
        }
    }

    /// <summary> 收到的消息, 由 PhotonConnect 在主线程处理 </summary>
    public ConcurrentQueue<SocketModel> messages = new ConcurrentQueue<SocketModel>();

    private TcpClient client;
    private NetworkStream stream;
    private readonly object writeLock = new object();

    /// <summary>
    /// 连接服务器, 地址来自设置 QUIZ_SOCKET_SERVER (host:port)
    /// </summary>
    public void Connect()
    {
        Quit();
        string server = Environment.GetEnvironmentVariable("QUIZ_SOCKET_SERVER") ?? "127.0.0.1:6650";
        TcpClient tcp = null;
        try
        {
            string[] address = server.Split(':');
            tcp = new TcpClient();
            tcp.Connect(address[0], int.Parse(address[1]));
            lock (writeLock)
            {
                client = tcp;
                stream = tcp.GetStream();
            }
            PhotonConnect.GetInstance.isConnected = true;
            Thread thread = new Thread(Receive);
            thread.IsBackground = true;
            // The stream is handed to the thread so that Receive can later report which stream it
            // read, and Closed compares that with the current one.
            thread.Start(stream);
        }
        catch (Exception e)
        {
            Debug.Log("连接服务器失败: " + e.Message);
            tcp?.Close();
            Closed(null);
        }
    }

    void Receive(object state)
    {
        NetworkStream ns = (NetworkStream)state;
        try
        {
            SocketModel model;
            while ((model = MessageEncoding.Read(ns)) != null)
            {
                messages.Enqueue(model);
            }
        }
        catch (Exception)
        {
        }
        // Reached both at end of stream and after any read or decode error.
        Closed(ns);
    }

    /// <summary> 连接断开: 只对当前的连接生效 </summary>
    void Closed(NetworkStream ns)
    {
        lock (writeLock)
        {
            if (ns != stream)
            {
                return;
            }
            stream = null;
        }
        if (PhotonConnect.GetInstance != null)
        {
            PhotonConnect.GetInstance.isConnected = false;
        }
    }

    public void Write(SocketModel model)
    {
        byte[] data = MessageEncoding.Encode(model);
        NetworkStream ns;
        lock (writeLock)
        {
            ns = stream;
            if (ns == null)
            {
                return;
            }
            try
            {
                ns.Write(data, 0, data.Length);
                return;
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }
        // Reached only after a failed write. The failure is reported outside the lock, and Closed
        // then takes the lock again itself.
        Closed(ns);
    }

    public void Quit()
    {
        lock (writeLock)
        {
            if (client != null)
            {
                client.Close();
            }
            client = null;
            stream = null;
        }
        if (PhotonConnect.GetInstance != null)
        {
            PhotonConnect.GetInstance.isConnected = false;
        }
    }
}
