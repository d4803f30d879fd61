using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Sytazo.IO;
using Sytazo.Pipe.Protocol;
using Sytazo.Pipe.Socket;

namespace EasiCamera.Server.Protocol
{
    /// <summary>
    /// Message channel.
    /// </summary>
    public class MessageChannel<TSession> where TSession : MessageSession, new()
    {
        /// <summary>
        /// Heartbeat is off unless a caller enables it before Start.
        /// </summary>
        private const bool DefaultIsHeartbeat = false;
        /// <summary>
        /// Milliseconds, passed straight to Thread.Sleep between heartbeat rounds.
        /// </summary>
        private const int DefaultHeartbeatInterval = 5000;

        private readonly ISocketListener _socketListener;
        private readonly IMessageParser _messageParser;
        private readonly ConcurrentDictionary<string, TSession> _sessionDicts;
        
        private Task _heartbeatTask;

        /// <summary>
        /// When false, accepted sessions still receive and raise messages but are not stored.
        /// Heartbeat checks and DistributeMessage then do not reach them.
        /// </summary>
        public bool IsHostingSession;

        /// <summary>
        /// Occurs when on message channel message received.
        /// </summary>
        public event EventHandler<ChannelMessageReceivedEventArgs> OnChannelMessageReceived;

        /// <summary>
        /// Occurs when on channel session disconnected.
        /// </summary>
        public event EventHandler<ChannelSessionDisconnectedEventArgs<TSession>> OnChannelSessionDisconnected;

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="MessageChannel`1"/> is heartbeat.
        /// </summary>
        /// <value><c>true</c> if is heartbeat; otherwise, <c>false</c>.</value>
        public bool IsHeartbeat { get; set; }

        /// <summary>
        /// Gets or sets the heartbeat interval.
        /// </summary>
        /// <value>The heartbeat interval.</value>
        public int HeartbeatInterval { get; set; }

        /// <summary>
        /// Gets the listening port.
        /// </summary>
        /// <value>The listening port.</value>
        public int ListeningPort => _socketListener.Port;

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageChannel`1"/> class.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="socketListener">Socket listener.</param>
        /// <param name="messageParser">Message parser.</param>
        public MessageChannel(string name, ISocketListener socketListener, IMessageParser messageParser)
        {
            Name = name;
            IsHeartbeat = DefaultIsHeartbeat;
            HeartbeatInterval = DefaultHeartbeatInterval;

            _socketListener = socketListener;
            _messageParser = messageParser;
            _sessionDicts = new ConcurrentDictionary<string, TSession>();
        }
        
        /// <summary>
        /// Start listening.
        /// </summary>
        public void Start()
        {
            // Unsubscribing first means a second Start does not attach the handler twice and
            // create two sessions per connection.
            _socketListener.OnSessionAccepted -= HandleSessionAccepted;
            _socketListener.OnSessionAccepted += HandleSessionAccepted;

            _socketListener.Start();

            // The heartbeat task is created once. IsHeartbeat must be true before Start, and
            // setting it false later ends the loop after the current sleep.
            if (IsHeartbeat && _heartbeatTask == null)
            {
                _heartbeatTask = new Task(DoHeartbeat);
                _heartbeatTask.Start();
            }
        }

        /// <summary>
        /// Closet the listener.
        /// </summary>
        public void Close()
        {
            try
            {
                // Task.Dispose throws InvalidOperationException while the task is unfinished,
                // which the heartbeat task is while IsHeartbeat stays true. The listener is closed
                // either way.
                _heartbeatTask?.Dispose();
            }
            catch (InvalidOperationException)
            {
            }
            finally
            {
                _socketListener.Close();
            }
        }

        /// <summary>
        /// Add the specified session.
        /// </summary>
        /// <param name="session">Session.</param>
        public void AddSession(TSession session)
        {
            // TryAdd keeps the existing entry when the id is already present; AddOrUpdateSession
            // replaces it.
            _sessionDicts.TryAdd(session.SessionId, session);
        }

        /// <summary>
        /// Adds or update the session.
        /// </summary>
        /// <param name="session">Session.</param>
        public void AddOrUpdateSession(TSession session)
        {
            // An existing session with this id is closed through RemoveSession before the new one
            // is stored.
            if (_sessionDicts.ContainsKey(session.SessionId))
            {
                RemoveSession(session.SessionId);
            }
            _sessionDicts.TryAdd(session.SessionId, session);
        }

        /// <summary>
        /// Removes the session with the specified sessionId.
        /// </summary>
        /// <param name="sessionId">Session identifier.</param>
        public void RemoveSession(string sessionId)
        {
            // If the id is absent, session is null and nothing is closed. Unlike the overload
            // taking a session, this one also closes the removed socket.
            _sessionDicts.TryRemove(sessionId, out TSession session);
            var client = session as MessageClient;
            client?.Close();
        }

        /// <summary>
        /// Removes the session.
        /// </summary>
        /// <param name="session">Session.</param>
        public void RemoveSession(TSession session)
        {
            // Removes only; the session is not closed. The out argument overwrites only the local
            // parameter.
            _sessionDicts.TryRemove(session.SessionId, out session);
        }

        /// <summary>
        /// Gets the sessions.
        /// </summary>
        /// <returns>The sessions.</returns>
        public IEnumerable<TSession> GetSessions()
        {
            // Returns a snapshot list, so callers can enumerate while sessions are added or
            // removed.
            return _sessionDicts.Select(x => x.Value).ToList();
        }

        /// <summary>
        /// Distributes the message to all matching sessions.
        /// </summary>
        /// <returns>The message.</returns>
        /// <param name="message">Message.</param>
        /// <param name="condition">Condition.</param>
        public void DistributeMessage(IMessage message, Func<TSession, bool> condition)
        {
            // condition runs for every stored session. A failed TrySend does not remove the
            // session; only the heartbeat does that.
            foreach (var session in _sessionDicts.Where(session => condition(session.Value)))
            {
                session.Value.TrySend(message);
            }
        }

        /// <summary>
        /// Wraps each accepted socket in a new TSession with a fresh Guid id. The parser must be
        /// set before StartReceive, because received data is parsed with it.
        /// </summary>
        private void HandleSessionAccepted(object sender, SocketChannelSessionAcceptedEventArgs e)
        {
            var session = e.Session;
            var messageSession = new TSession();
            messageSession.SetSession(session);
            // The closure captures messageSession, so handlers receive the typed session rather
            // than the event sender.
            messageSession.Received += (oo, ee) => HandleMessage(messageSession, ee.Message);
            messageSession.IsConnected = true;
            messageSession.SetParser(_messageParser);
            messageSession.StartReceive();

            if (IsHostingSession)
            {
                AddSession(messageSession);
            }
        }

        private void HandleMessage(TSession sender, IMessage message)
        {
            OnChannelMessageReceived?.Invoke(this, new ChannelMessageReceivedEventArgs(sender, message));
        }

        private void HandleSessionDisconnected(TSession session)
        {
            OnChannelSessionDisconnected?.Invoke(this, new ChannelSessionDisconnectedEventArgs<TSession>(session, this));

            session.Close();
            _sessionDicts.TryRemove(session.SessionId, out session);
        }

        private static void HandleError(Exception ex)
        {
            Log.Error(ex);
        }

        /// <summary>
        /// Runs on its own task. Every HeartbeatInterval ms it sends four zero bytes
        /// (BitConverter.GetBytes(0) of an int) to each stored session and disconnects those whose
        /// synchronous send fails.
        /// </summary>
        private void DoHeartbeat()
        {
            IList<TSession> disconnectedSessions = new List<TSession>();

            while (IsHeartbeat)
            {
                try
                {
                    // Failures are collected during the scan and handled after it, so the
                    // dictionary is not changed while the query over it runs.
                    disconnectedSessions.Clear();
                    foreach (var session in _sessionDicts.Where(session => !session.Value.TrySendDataSync(BitConverter.GetBytes(0))))
                    {
                        // Resets the id from the dictionary key, so removal uses the key the
                        // session was stored under.
                        session.Value.SessionId = session.Key;
                        disconnectedSessions.Add(session.Value);
                    }

                    foreach (var session in disconnectedSessions)
                    {
                        HandleSessionDisconnected(session);
                    }
                }
                catch (Exception ex)
                {
                    HandleError(ex);
                }
                finally
                {
                    // Sleeping in finally keeps the interval even when a round throws, so errors
                    // do not make the loop spin.
                    Thread.Sleep(HeartbeatInterval);
                }
            }
        }
    }
}
