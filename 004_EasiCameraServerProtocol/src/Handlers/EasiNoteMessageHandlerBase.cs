/*
 * Sends an incoming message on to the EasiNote session that best fits it. Handle first calls
 * IsValidMessage, then gets a target identifier from GetLatestEasiNoteIdentifier. With no
 * identifier, the sender receives a response with code "0". Otherwise the sender receives code "1"
 * and the message goes to sessions whose Identifier equals that value. Subclasses change
 * validation or either branch by overriding the virtual hooks.
 */
using System;
using System.Linq;
using Sytazo.Pipe.Protocol;
using EasiCamera.Server.Protocol.Messages;

namespace EasiCamera.Server.Protocol.Handlers
{
    /// <summary>
    /// 与 EasiNote 进行通信的消息处理基类
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class EasiNoteMessageHandlerBase<T> : IChannelMessageHandler<T, ActionMessageSession> where T : IMessage
    {
        /// <inheritdoc />
        public virtual void Handle(T message, ActionMessageSession sender, MessageServer server,
            MessageChannel<ActionMessageSession> channel)
        {
            if (!IsValidMessage(message, sender, server, channel))
            {
                // An invalid message is dropped silently, so the sender gets no response at all.
                return;
            }

            var identifier = GetLatestEasiNoteIdentifier(server);
            if (string.IsNullOrEmpty(identifier))
            {
                OnEasiNoteInactive(message, sender, server, channel);
                return;
            }

            OnEasiNoteActive(message, sender, server, channel, identifier);
        }

        /// <summary>
        /// EasiNote 非活动时触发
        /// </summary>
        protected virtual void OnEasiNoteInactive(T message, ActionMessageSession sender, MessageServer server,
            MessageChannel<ActionMessageSession> channel)
        {
            // Code "0" means no identifier was resolved, so nothing was forwarded.
            sender.TrySend(new ResponseMessage
            {
                Code = "0",
            });
        }

        /// <summary>
        /// EasiNote 活动时触发
        /// </summary>
        protected virtual void OnEasiNoteActive(T message, ActionMessageSession sender, MessageServer server,
            MessageChannel<ActionMessageSession> channel, string identifier)
        {
            // The acknowledgement goes out before distribution, so the sender still gets "1" when
            // no live session carries the identifier.
            sender.TrySend(new ResponseMessage
            {
                Code = "1",
            });
            //仅当当前存在 EasiNote 进程时转发请求
            channel.DistributeMessage(message, s => !string.IsNullOrEmpty(s.Identifier) && s.Identifier.Equals(identifier));
        }

        /// <summary>
        /// 消息有效性验证
        /// </summary>
        /// <param name="message"></param>
        /// <param name="sender"></param>
        /// <param name="server"></param>
        /// <param name="channel"></param>
        /// <returns></returns>
        protected virtual bool IsValidMessage(T message, ActionMessageSession sender, MessageServer server,
            MessageChannel<ActionMessageSession> channel)
        {
            // By default every message is accepted.
            return true;
        }

        /// <summary>
        /// 获取最近活动的 EasiNote 启动标识
        /// 如果当前活动的 EasiNote 不存在则查找最近启动的 EasiNote
        /// </summary>
        protected static string GetLatestEasiNoteIdentifier(MessageServer server)
        {
            // A non-empty ActiviteApp wins even if no connected session carries it.
            var identifier = server.ActionContext.ActiviteApp;
            if (string.IsNullOrEmpty(identifier))
            {
                if (server.ActionContext.AppStartTimeDict.Any())
                {
                    // Entries are tried from the largest start value down, and the first key that
                    // matches a session in ActionChannel is returned. For example, with A=5 and
                    // B=9 and only A connected, the result is A.
                    foreach (var appStart in server.ActionContext.AppStartTimeDict.OrderByDescending(x => x.Value))
                    {
                        if (server.ActionChannel.GetSessions().Any(x => x.Identifier == appStart.Key))
                        {
                            return appStart.Key;
                        }
                    }
                }
            }

            // When nothing matches, this returns the null or empty ActiviteApp, which callers
            // treat as inactive.
            return identifier;
        }
    }
}
