using System;
using System.Collections.Generic;
using System.Reflection;
using Sytazo.IO;
using Sytazo.Pipe.Protocol;

namespace EasiCamera.Server.Protocol
{
    /// <summary>
    /// Message service that is abstract base class.
    /// </summary>
    public abstract class MessageServiceBase
    {
        protected MessageClient Client;
        /// <summary>
        /// Callbacks are keyed by concrete message type. A message reaches only callbacks
        /// registered for its exact runtime type, not for base types.
        /// </summary>
        private readonly IDictionary<Type, IList<Delegate>> _callbackDict;

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageServiceBase"/> class.
        /// </summary>
        protected MessageServiceBase()
        {
            _callbackDict = new Dictionary<Type, IList<Delegate>>();
        }

        /// <summary>
        /// Init this message service.
        /// </summary>
        public void Init()
        {
            // Init must run before Connect, Start or any send. Before it, Connect returns false
            // and the others do nothing.
            Client = new MessageClient();
            IMessageLoader loader = new MessageLoader();
            loader.TryLoad(Assembly.GetExecutingAssembly());
            // Types registered before Init decode too, from whatever assembly holds them (EasiNote's replies).
            foreach (var type in _callbackDict.Keys)
            {
                loader.TryLoad(type.Assembly);
            }
            IMessageParser parser = new BasicMessageParser();
            parser.SetLoader(loader);
            
            Client.SetParser(parser);
            // Every received message goes through HandleMessageReceived, which dispatches by type
            // to registered callbacks.
            Client.Received += HandleMessageReceived;
        }

        /// <summary>
        /// Connect with the specified ip and port.
        /// </summary>
        /// <param name="ip">Ip.</param>
        /// <param name="port">Port.</param>
        public bool Connect(string ip, int port)
        {
            return Client != null && Client.TryConnect(ip, port);
        }

        /// <summary>
        /// Starts the receiving.
        /// </summary>
        public void Start()
        {
            Client?.StartReceive();
        }

        /// <summary>
        /// Close the network connection.
        /// </summary>
        public void Close()
        {
            // Close before Init does nothing.
            if (Client == null)
            {
                return;
            }
            Client.Received -= HandleMessageReceived;
            Client.Close();
        }

        /// <summary>
        /// Sends the message to server.
        /// </summary>
        /// <param name="message">The instance of message.</param>
        public virtual void SendMessageSync(IMessage message)
        {
            Client?.SendSync(message, string.Empty);
        }
        
        /// <summary>
        /// Sends the message to server.
        /// </summary>
        /// <param name="message">The instance of message.</param>
        public virtual void SendMessage(IMessage message)
        {
            Client?.Send(message, string.Empty);
        }

        /// <summary>
        /// Sends the message to all specifed clients.
        /// </summary>
        /// <param name="message">The instance of message.</param>
        /// <param name="ids">Identifiers.</param>
        public virtual void SendMessage(IMessage message, IList<string> ids)
        {
            Client?.Send(message, string.Empty);
        }

        /// <summary>
        /// Register message received callback.
        /// </summary>
        /// <param name="callback">callback.The type argument must be spacifed, otherwise will throw ArgumentNullException .</param>
        /// <typeparam name="T">Message type.</typeparam>
        public void Register<T>(EventHandler<MessageEventArgs<T>> callback) where T : IMessage
        {
            // The key is the T in MessageEventArgs<T>, read from the callback's second parameter.
            var argType = callback.Method.GetParameters()[1].ParameterType.GetGenericArguments()[0];
            // Registering the same callback twice stores it twice, and it then runs twice per
            // message.
            if (!_callbackDict.TryGetValue(argType, out IList<Delegate> callbackList))
            {
                _callbackDict.Add(argType, new List<Delegate> {callback});
                return;
            }
            callbackList.Add(callback);
        }

        /// <summary>
        /// Unregister the callback of received message.
        /// </summary>
        /// <param name="callback">Callback.</param>
        /// <typeparam name="T">Message type.</typeparam>
        public void Unregister<T>(EventHandler<MessageEventArgs<T>> callback) where T : IMessage
        {
            var argType = callback.Method.GetParameters()[1].ParameterType.GetGenericArguments()[0];
            if (!_callbackDict.TryGetValue(argType, out IList<Delegate> callbackList))
            {
                return;
            }
            // Removes one registration; an emptied list stays in the dictionary.
            callbackList?.Remove(callback);
        }

        /// <summary>
        /// Callbacks run synchronously on the receive path, in registration order.
        /// </summary>
        private void HandleMessageReceived(object sender, MessageEventArgs args)
        {
            IMessage message = args.Message;
            var type = message.GetType();
            if (!_callbackDict.TryGetValue(type, out IList<Delegate> callbackList))
            {
                return;
            }
            foreach (var callback in new List<Delegate>(callbackList))
            {
                // A MessageEventArgs<T> of the runtime type is built so DynamicInvoke matches the
                // typed handler signature.
                var packageType = typeof(MessageEventArgs<>).MakeGenericType(message.GetType());
                object package = Activator.CreateInstance(packageType, args.From, message);
                try
                {
                    callback.DynamicInvoke(sender, package);
                }
                catch (TargetInvocationException ex)
                {
                    // A throwing callback is logged, and the remaining callbacks still run.
                    Log.Error(ex.InnerException);
                }
            }
        }
    }
}
