/*
 * Hosts one action channel. The constructor loads message handlers from the concrete types of this
 * assembly, then builds the channel, parser and action context. HandleActionChannelMessage routes
 * each message that arrives on the channel to the matching handler's Handle method. It calls that
 * method by reflection with the message, its session, this server and the channel. Start must come
 * after InitServer. A socket error during Start clears ActionChannel, so a later Start throws
 * until InitServer runs again.
 */
using System;
using System.Linq;
using Sytazo.IO;
using Sytazo.Pipe.Protocol;
using Sytazo.Pipe.Socket;
using System.Reflection;

namespace EasiCamera.Server.Protocol
{
    public class MessageServer
    {
        private const string ActionName = "Action";
        private const int ActionHeartbeatInterval = 6 * 1000;
        private const int ActionBacklog = 9999;

        /// <summary>
        /// Gets or sets the action port.
        /// </summary>
        /// <value>The action port.</value>
        public int ActionPort { get; set; } = 55319;

        /// <summary>
        /// Gets the action channel.
        /// </summary>
        public MessageChannel<ActionMessageSession> ActionChannel { get; private set; }

        /// <summary>
        /// Gets the action handler loader.
        /// </summary>
        public IMessageHandlerLoader ActionHandlerLoader { get; private set; }

        /// <summary>
        /// Gets or sets the action context.
        /// Context infomation of action channel when serverApp run.
        /// </summary>
        /// <value>The action context.</value>
        internal ActionServerContext ActionContext { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageServer"/> class.
        /// </summary>
        public MessageServer()
        {
            // Handlers are loaded only once. InitServer runs here with the initializer's port
            // 55319, so using a different ActionPort needs another InitServer call after setting
            // it.
            InitHanlderLoader();
            InitServer();
        }

        /// <summary>
        /// Initialize handler loader.
        /// </summary>
        private void InitHanlderLoader()
        {
            ActionHandlerLoader = new MessageHandlerLoader<IChannelMessageHandler, ActionMessageSession>();
            ActionHandlerLoader.TryLoad(Assembly.GetExecutingAssembly().GetTypes().Where(x => !x.IsAbstract));
        }

        /// <summary>
        /// Inits the server.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">ActionPort must between 0 and 65535.</exception>
        public void InitServer()
        {
            if (ActionPort < 0 || ActionPort > 65535)
            {
                throw new ArgumentOutOfRangeException("ActionPort must between 0 and 65535.");
            }

            // Each InitServer call replaces the context, dropping the active app and the recorded
            // start times.
            ActionContext = new ActionServerContext();
            IMessageLoader loader = new MessageLoader();
            loader.TryLoad(Assembly.GetExecutingAssembly());
            IMessageParser parser = new BasicMessageParser();
            parser.SetLoader(loader);

            // With IsHeartbeat false, MessageChannel.Start never creates the heartbeat task, so
            // HeartbeatInterval goes unused. IsHostingSession keeps accepted sessions in the
            // channel so DistributeMessage can reach them.
            ActionChannel = new MessageChannel<ActionMessageSession>(ActionName, new AsyncSocketListener(ActionPort, ActionBacklog), parser)
            {
                IsHostingSession = true,
                IsHeartbeat = false,
                HeartbeatInterval = ActionHeartbeatInterval,
            };
            ActionChannel.OnChannelMessageReceived -= HandleActionChannelMessage;
            ActionChannel.OnChannelMessageReceived += HandleActionChannelMessage;
            
            // A placeholder GUID becomes the active app with a start time, so ActiviteApp is set
            // before any EasiCamera handshake arrives.
            string temporaryApp = Guid.NewGuid().ToString();
            ActionContext.AppStartTimeDict.Add(temporaryApp, DateTime.Now);
            ActionContext.ActiviteApp = temporaryApp;
        }

        /// <summary>
        /// Start Server.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">ActionChannel cannot be null.</exception>
        public void Start()
        {
            if (ActionChannel == null)
            {
                throw new InvalidOperationException("Must initialize server befort starting server.");
            }

            try
            {
                ActionChannel.Start();
            }
            catch (System.Net.Sockets.SocketException)
            {
                // Detaching and nulling the channel makes the failed start visible to the null
                // check above.
                ActionChannel.OnChannelMessageReceived -= HandleActionChannelMessage;
                ActionChannel = null;

                throw;
            }
        }

        /// <summary>
        /// Close all channels.
        /// </summary>
        public void Close()
        {
            ActionChannel.Close();
        }

        private void HandleActionChannelMessage(object sender, ChannelMessageReceivedEventArgs e)
        {
            IMessage message = e.Message;
            MessageSession session = e.Session;

            Log.Info($"Recevie message, message type is {message.GetType().Name}, content is {message}");
            try
            {
                if (ActionHandlerLoader.TryGetHandler(message, out IMessageHandler handler))
                {
                    // sender is the MessageChannel that raised the event, which matches the
                    // handler's fourth parameter.
                    handler.GetType().GetMethod("Handle")
                        .Invoke(handler, new object[] { message, session, this, sender });
                }
            } 
            catch(TargetInvocationException ex)
            {
                // An exception rethrown from this catch bypasses the next catch, so a handler's
                // own exception propagates out of the event. Lookup or reflection failures are
                // only logged.
                throw ex.InnerException;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }
    }
}
