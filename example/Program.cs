// 宿主的部分: 从登录场景开始, 以实时 (约每秒 30 帧) 运行帧, 从标准输入读命令; 输入结束或 quit 时退出。
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Runs the game in real time. A background thread queues lines from standard input. The main
    /// loop executes at most one command per frame, and only once Commands.WaitUntil has passed. It
    /// then steps one frame of 1/30 s and sleeps for what is left of that frame. The loop stops on
    /// a quit request, or when input has ended and every queued line has been taken.
    /// </summary>
    public static class Program
    {
        const float FrameTime = 1f / 30;

        public static void Main()
        {
            BlockingCollection<string> lines = new BlockingCollection<string>();
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    lines.Add(line);
                }
                lines.CompleteAdding();
            });
            // A background thread lets the process exit while the reader is still blocked in
            // ReadLine.
            reader.IsBackground = true;
            reader.Start();

            Commands.Start();
            Stopwatch clock = Stopwatch.StartNew();
            while (!Host.QuitRequested)
            {
                if (Time.time >= Commands.WaitUntil)
                {
                    if (lines.TryTake(out string line))
                    {
                        Commands.Execute(line);
                    }
                    else if (lines.IsCompleted)
                    {
                        break;
                    }
                }
                double start = clock.Elapsed.TotalSeconds;
                Commands.Step(FrameTime);
                // Example: if Step took 10 ms, rest is 33.3 minus 10, truncated to 23 ms; a frame
                // slower than 33.3 ms gets no sleep.
                int rest = (int)((FrameTime - (clock.Elapsed.TotalSeconds - start)) * 1000);
                if (rest > 0)
                {
                    Thread.Sleep(rest);
                }
            }
            NetIO.Instance.Quit();
        }
    }
}
