using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace DrareNex
{
    /// <summary>
    /// Each client connection is served on its own background thread. A new listener starts as soon
    /// as a client connects.
    /// </summary>
    public class NamedPipeServer
    {
        private readonly string _pipName;
        private readonly List<NamedPipeServerStream> _serverPool; 

        public event EventHandler<NamePipeEventArgs> MessageReceived;     //消息事件 

        public NamedPipeServer(string pipName)
        {
            _pipName = pipName;
            _serverPool = new List<NamedPipeServerStream>();
        }

        private static void DistroyObject(NamedPipeServerStream npss)
        {
            npss.Close();
        }
        private void OnMessageReceived(NamePipeEventArgs message)
        {
            // Handlers receive null as the sender.
            MessageReceived?.Invoke(null, message);
        }

        private NamedPipeServerStream CreateNamedPipeServerStream()
        {
            // 注意如果不指定 PipeSecurity Windows 会默认赋予创建者 ownner权限， 如果其他进程尝试连接会引发拒绝访问错误
            var ps = new PipeSecurity();
            ps.AddAccessRule(new PipeAccessRule("Users", PipeAccessRights.ReadWrite | PipeAccessRights.CreateNewInstance, AccessControlType.Allow)); 
            ps.AddAccessRule(new PipeAccessRule("CREATOR OWNER", PipeAccessRights.FullControl, AccessControlType.Allow)); 
            ps.AddAccessRule(new PipeAccessRule("SYSTEM", PipeAccessRights.FullControl, AccessControlType.Allow));

            // pipName		Name of the pipe. 这名字必须匹配客户端，管道名不区分大小写。 
            // PipeDirection.InOut	Specifies the direction of data flow in the pipe.  让客户端收发数据
            // The maximum allowed server instances.   最多64个服务端实例
            // PipeTransmissionMode.Message	Specifies how bytes will transit through the pipe. 以消息为单位传输数据  
            // PipeOptions.WriteThrough	Writes go straight through to the client without buffering. 
            // 1024	   Use the same number as your buffers.  
            // 1024	   Use the same number as your buffers.  
            // pipeSecurity	  Allows the setting of permissions for the pipe.
            var server = new NamedPipeServerStream(_pipName, PipeDirection.InOut, 64, PipeTransmissionMode.Message, 
                PipeOptions.WriteThrough, 1024, 1024, ps);

            // Every stream stays in the pool even after its thread closes it, so Stop may close
            // one twice.
            _serverPool.Add(server);    //服务端对象放入线程列表

            return server;
        }

        private void RunInternal()
        {
            using (NamedPipeServerStream pipeServer = CreateNamedPipeServerStream())
            {
                try
                {
                    pipeServer.WaitForConnection(); // 阻塞等待客户端连接

                    // Another listener is started before reading so that the next client can
                    // connect. The pipe allows at most 64 instances.
                    new Action(Run).BeginInvoke(null, null);   //服务端对象用线程异步启动
                    bool running = true;
                    while (running)
                    {
                        // 利用StreamReader 读取数据
                        // 如果一个客户端关闭了，文件结束（EOF）会被发送，读取的数据流会返回null
                        var sr = new StreamReader(pipeServer);

                        string temp;
                        // Each line raises one MessageReceived event. ReadLine returns null once
                        // the client disconnects.
                        while (pipeServer.CanRead && ((temp = sr.ReadLine()) != null))
                        {
                            OnMessageReceived(new NamePipeEventArgs(temp));
                            if (!pipeServer.IsConnected)
                            {
                                running = false;
                                break;
                            }
                        }

                        if (!pipeServer.IsConnected)
                            running = false;

                        Thread.Sleep(50); // 定时检测管道是否连通
                    }
                }
                catch (IOException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
                finally
                {
                    DistroyObject(pipeServer);
                }
            }
        }

        public void Run()
        {
            new Thread(RunInternal) { IsBackground = true }.Start();
        }

        /// <summary>
        /// This closes every stream ever created, including ones already closed by their own
        /// threads.
        /// </summary>
        public void Stop()
        {
            foreach (var pipeServer in _serverPool)
            {
                DistroyObject(pipeServer);
            }
        }
    }

    public class NamePipeEventArgs : EventArgs
    {
        public string Message { get; private set; }   //事件数据

        public NamePipeEventArgs(string message)
        {
            Message = message;
        }
    }


}
