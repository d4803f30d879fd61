/*
 * Runs a local message server for incoming channel messages. It also acts as a client that pushes
 * pictures or an activate request to a separate local server, and it sends user feedback through a
 * web service. The constructor registers the two reply handlers and starts both servers. Outgoing
 * messages are first queued in _cacheMessages, and SendMessage only connects and asks for server
 * info. The reply handlers then drain the queue, either directly for older servers or after a
 * note-info round trip for newer ones, and raise EasiNoteStatusNotify.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using Sytazo.Diagnostics.Annotations;
using Sytazo.IO;
using Sytazo.Net.WebServices.Feedback;
using Sytazo.Pipe.Protocol;
using EasiCamera.Communication.Remoting;
using EasiCamera.Server.Protocol;
using EasiCamera.Util;
using EasiNote.Server.Protocol;
using EasiNote.Server.Protocol.Messages;
using Microsoft.Win32;
using Action = System.Action;

namespace EasiCamera.Communication
{
    public class CommunicationService : ICommunicationService
    {
        private const string AppName = "EasiCamera";
        #region Events
        public event EventHandler<ChannelMessageReceivedEventArgs> MessageReceived;
        public event EventHandler<EasiNoteStatusEventArgs> EasiNoteStatusNotify;
        #endregion

        /// <summary>
        /// The public send methods and the reply handlers share this queue. ConcurrentBag gives no
        /// ordering, so queued messages may be sent in any order.
        /// </summary>
        private readonly ConcurrentBag<IMessage> _cacheMessages = new ConcurrentBag<IMessage>();
        private readonly ActionMessageClient _actionMessageClient;
        private MessageServer _messageServer;
        #region Feedback Config
        //希沃视频展台反馈服务平台配置
        private readonly FeedbackWebService _feedbackService = new FeedbackWebService("feedback.example/api", 24, "<FEEDBACK_APP_KEY>",
           "<FEEDBACK_APP_SECRET>");//初始化反馈服务
        #endregion

        #region Constructors
        public CommunicationService()
        {
            _actionMessageClient = new ActionMessageClient();
            _feedbackService.Init(EC.Info.ProductName, "希沃视频展台", EC.Info.Version);
            // These handlers must be registered before any SendMessage call, because queued
            // messages are only sent from these callbacks.
            _actionMessageClient.Register<ResponseNoteInfo2Message>(MessageReceivedCallBack);
            _actionMessageClient.Register<ResponseServerInfoMessage>(ServerContactedMessageHandler);


            StartCameraServer();
            RemotingCameraServer.Start();
        }

        private void StartCameraServer()
        {
            try
            {
                _messageServer = new MessageServer() { ActionChannel = { IsHeartbeat = true, HeartbeatInterval = 500 } };
                _messageServer.Start();
                Log.Info("Camera server has started.");
            }
            catch (SocketException ex)
            {
                Log.Warn($"Network error, error code is {ex.ErrorCode}", ex);

                // Only these two codes lead to a retry through RestartServer. Any other failure
                // leaves the server unstarted and falls through to the checks below.
                if (ex.ErrorCode == 10048 /*Port used */ || ex.ErrorCode == 10013 /*Port Permission*/)
                {
                    RestartServer();
                }
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
            // Session and message handlers are wired, and the port is saved, only when both the
            // server object and its action channel exist.
            if (_messageServer?.ActionChannel != null)
            {
                // Each disconnected session is removed from the channel so it is not kept after
                // the peer leaves.
                _messageServer.ActionChannel.OnChannelSessionDisconnected += (sender,args) =>
                {
                    Log.Info("Seesion has disconnected.");
                    _messageServer.ActionChannel.RemoveSession(args.Session);
                };
                _messageServer.ActionChannel.OnChannelMessageReceived += ActionChannel_OnChannelMessageReceived;
                // The stored port comes from ListeningPort rather than ActionPort, so after a
                // restart the registry holds the port actually in use.
                SaveListeningPortToRegistry();
                Log.Info($"Now server listening port is {_messageServer.ActionChannel.ListeningPort}");
            }
            else
            {
                Log.Error("[CameraServer] 启动失败");
            }
        }

        /// <summary>
        /// Re-raises channel messages through MessageReceived with the original sender, so
        /// subscribers need no reference to the server.
        /// </summary>
        private void ActionChannel_OnChannelMessageReceived(object sender, ChannelMessageReceivedEventArgs e)
        {
            MessageReceived?.Invoke(sender,e);
        }

        private void RestartServer()
        {
            try
            {
                Log.Info($"{_messageServer.ActionPort} has already used, now to restart server.");
                // ActionPort is reset to 0 before InitServer so the failed port is not reused. The
                // port actually obtained is read back later from ActionChannel.ListeningPort.
                _messageServer.ActionPort = 0;
                _messageServer.InitServer();
                _messageServer.Start();
                Log.Info("Finish restarting.");
            }
            catch (SocketException ex)
            {
                Log.Warn($"Server restart fail with socket error, error code is {ex.ErrorCode}", ex);
            }
            catch (Exception ex)
            {
                Log.Warn("Server restart fail.", ex);
            }
        }

        private void SaveListeningPortToRegistry()
        {
            var register = RegistryHelper.GetInstance();

            try
            {
                // The port is written as ServerPort under the current user's hive. The finally
                // block then sets BaseRegistryKey to LocalMachine whether or not the write
                // succeeded, so the helper instance is not left pointing at CurrentUser.
                register.BaseRegistryKey = Registry.CurrentUser;
                register.SubKey = @"SOFTWARE\Velsatec\EasiCamera";
                register.Write("ServerPort", _messageServer.ActionChannel.ListeningPort);
            }
            catch (Exception ex)
            {
                Log.Warn("Save listening port error.", ex);
            }
            finally
            {
                register.BaseRegistryKey = Registry.LocalMachine;
            }
        }
        #endregion

        #region 希沃视频展台相关调用接口

        #region SendImageToEasinote v1.0
        /// <summary>
        /// 发送图片至希沃个性化白板
        /// </summary>
        /// <param name="filePaths">图片完整路径集合。当集合为空的时候将打开希沃个性化白板应用到前台显示。</param>
        /// <returns></returns>
        public CommunicationModel.SendDataResult SendImageToEasinote([NotNull]List<string> filePaths)
        {
            // Clearing first means each call sends only its own files. A message still queued from
            // an earlier call whose reply never came is dropped here.
            ClearCacheMessages();//发送图片前清理消息缓存
            var isAllMessageNotExisted = true;//集合中文件是否都不存在
            foreach (var filePath in filePaths)
            {
                if (File.Exists(filePath))
                {
                    isAllMessageNotExisted = false;//文件路径不为空则说明File Exist为True
                    Log.Info($"Cache file path:{filePath}, tag:{AppName}");
                    _cacheMessages.Add(new InsertPictureMessage { FilePath = filePath, Tag = AppName });
                }
                else
                {
                    Log.Info("[SendMessage] Can not detect file path:" + filePath);
                }
            }
            // If no path exists, including when the list is empty, nothing is sent and
            // AllFilePathNotFound is returned. Otherwise missing paths are skipped, and Success
            // only means the connection step succeeded.
            return isAllMessageNotExisted ? CommunicationModel.SendDataResult.AllFilePathNotFound : SendMessage();
        }

        private void ClearCacheMessages()
        {
            while (_cacheMessages.Count > 0)
            {
                _cacheMessages.TryTake(out _);
            }
        }
        #endregion
        
        #region SendActivateEn5Message v1.0
        /// <summary>
        /// 发送命令至希沃个性化白板将应用显示在前台
        /// </summary>
        /// <returns></returns>
        public CommunicationModel.SendDataResult SendActivateEn5Message()
        {
            ClearCacheMessages();
            _cacheMessages.Add(new ActivateEasiNoteMessage());
            return SendMessage();
        }
        #endregion

        #region 反馈 v1.0
        /// <summary>
        /// 反馈
        /// </summary>
        /// <param name="content">反馈内容</param>
        /// <param name="number">邮箱或手机号</param>
        /// <param name="attachments">附件地址集合</param>
        /// <param name="sentAction">回调方法（true：成功，false：失败</param>
        public void FeedBack(string content, string number, IList<string> attachments, Action<bool> sentAction)
        {
            // The whole submission runs on a pool thread and the method returns at once. The
            // result reaches the caller only through sentAction.
            Task.Run(async () =>
            {
                var sendsucceed = false;

                // Any exception, including one from a null content or number, is logged and
                // reported as false. The finally block always invokes sentAction exactly once, on
                // the application dispatcher, so Application.Current must exist.
                try
                {
                    //通过反馈服务进行反馈
                    var userInfo = new UserInfo { UserId = number };
                    // The pattern has no end anchor. It matches one or more 1s, then one or more
                    // of 3, 5 or comma, then nine digits, so "13800000000" matches as 1, 3, then
                    // 800000000. A null number makes Regex.IsMatch throw ArgumentNullException,
                    // which the ArgumentException catch turns into a false result.
                    if (Regex.IsMatch(number, @"^[1]+[3,5]+\d{9}"))//正则表达式匹配，检测手机号
                    {
                        userInfo.Mobile = number;
                    }
                    // This pattern is also unanchored, so one value may set both Mobile and Email.
                    // UserId always keeps the raw value.
                    if (Regex.IsMatch(number, @"\w{1,}@\w{1,}\.\w{1,}"))//正则表达式匹配，检测邮箱
                    {
                        userInfo.Email = number;
                    }
                    string title;
                    // Content longer than 200 characters is cut to 200 characters plus "..." for
                    // the title. For example, a 250-character text gives a 203-character title,
                    // while the full content is still sent.
                    if (content.Length > 200)
                    {
                        title = content.Substring(0, 200) + "...";
                    }
                    else
                    {
                        title = content;
                    }

                    // A null attachment list is replaced with an empty one before Commit.
                    if (attachments == null)
                    {
                        attachments = new List<string>();
                    }
                    sendsucceed = await _feedbackService.Commit(userInfo, title, content, attachments, new List<string>(), new CustomInfo[0]);
                }
                catch (ArgumentException agEx)
                {
                    sendsucceed = false;
                    Log.Warn("Feed back in CommunicationService ArgumentException error.", agEx);//调用反馈失败
                }
                catch (Exception ex)
                {
                    sendsucceed = false;
                    Log.Warn("Feed back in CommunicationService error.", ex);//调用反馈失败
                }
                finally
                {
                    //通过回调方法告知当前反馈动作结果
                    Application.Current.Dispatcher.Invoke(new Action(()=> sentAction.Invoke(sendsucceed)));
                }
            });
        }
        #endregion
        #endregion

        #region 私有方法
        private CommunicationModel.SendDataResult SendMessage()
        {
            try
            {
                _actionMessageClient.Init();
                // Success means the handshake and server-info request were sent; queued
                // messages go out only from the reply handlers.
                var connectResult = _actionMessageClient.Connect("127.0.0.1", 3123);
                if (connectResult)
                {
                    Log.Info("[SendMessage]Connect successful.");
                    // The handshake is sent before Start and the server-info request after it. The
                    // reply to the server-info request triggers ServerContactedMessageHandler.
                    _actionMessageClient.SendMessage(new AppHandshakeMessage { AppName = AppName });
                    _actionMessageClient.Start();
                    _actionMessageClient.SendMessage(new RequestServerInfoMessage());
                    return CommunicationModel.SendDataResult.Success;
                }
                else
                {
                    Log.Info("[SendMessage]Connect fail.");
                    return CommunicationModel.SendDataResult.ProgramServerConnectFail;
                }
            }
            catch (Exception ex)
            {
                Log.Warn("error sending message to swenserver:" + ex);
                // Any exception from Init, Connect or sending is logged and mapped to
                // OtherException.
                return CommunicationModel.SendDataResult.OtherException;
            }
        }
        private void MessageReceivedCallBack(object sender, MessageEventArgs<ResponseNoteInfo2Message> args)
        {
            var isRunning = false;
            if (args.Message != null && !args.Message.Version.Equals(Version.Parse("0.0.0.0")))
            {
                while (_cacheMessages.Count > 0)
                {
                    if (_cacheMessages.TryTake(out var message))
                    {
                        Log.Info($"To send message, message type is {message.GetType().Name}");
                        // This path sends with SendMessageSync, while the older-server path below
                        // uses SendMessage.
                        _actionMessageClient.SendMessageSync(message);
                    }
                }
                isRunning = true;
            }
            else
            {
                Log.Info("EasiNote is not running");
            }
            // Raised on every reply, with IsRunning true only when the version check passed and
            // the queue was drained.
            EasiNoteStatusNotify?.Invoke(this, new EasiNoteStatusEventArgs { IsRunning = isRunning });
        }

        private void ServerContactedMessageHandler(object sender, MessageEventArgs<ResponseServerInfoMessage> args)
        {


            Log.Info($"EN server version: {args.Message.Version}");
            if (args.Message.Version >= Version.Parse("2.1.0.32"))
            {
                Log.Info("EN server version is greater than 2.1.0.32, so to RequestNoteInfo2Message");
                _actionMessageClient.SendMessage(new RequestNoteInfo2Message());
            }
            else
            {
                Log.Info("To send InsertPictureMessage directly.");
                while (_cacheMessages.Count > 0)
                {
                    if (_cacheMessages.TryTake(out var message))
                    {
                        Log.Info($"To send message, message type is {message.GetType().Name}");
                        _actionMessageClient.SendMessage(message);
                    }
                }
                EasiNoteStatusNotify?.Invoke(this, new EasiNoteStatusEventArgs { IsRunning = true });
            }
        }

        public void CloseCameraServer()
        {
            _messageServer.Close();
        }

        #endregion
    }
}
